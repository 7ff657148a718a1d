using System;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class FeedAndGroomTests : IDisposable
{
	public FeedAndGroomTests()
	{
		// A horse picked in an earlier test would be sought again on the new farm.
		NavigationController.GameParams.SelectedAnimalName = null;
	}

	public void Dispose()
	{
		Engine.StopApp();
	}

	[Fact]
	public void FoodPickedFromTheTrayAsksForTheGroundToDropItOn()
	{
		FarmTests.PickHorseInBarn();
		Assert.True(GUIRecorder.ClickNext("Feed and groom"));
		Engine.Run(5);
		// The food lies at the lower left of the tray that hangs in front of the camera, the brush to its right.
		Engine.Tap(93, 197);

		Assert.True(Engine.RunUntilShown("Touch the ground\nto give me food", 5));
	}
}
