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

	// Starts the farm where the first run puts it and taps the horse in view, which opens its commands.
	internal static void TapHorseOnFarm()
	{
		Engine.StartApp("breeding");
		PlayerLoop.RunFrame();
		Assert.True(Engine.RunUntilShown("Places", 400));
		Engine.Tap(Screen.width / 2, Screen.height / 2);
	}

	[Fact]
	public void FoodPickedFromTheTrayAsksForTheGroundToDropItOn()
	{
		TapHorseOnFarm();
		Assert.True(GUIRecorder.ClickNext("Feed and groom"));
		Engine.Run(5);
		// The food lies at the lower left of the tray that hangs in front of the camera, the brush to its right.
		Engine.Tap(93, 197);

		Assert.True(Engine.RunUntilShown("Touch the ground\nto give me food", 5));
	}
}
