using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("Engine")]
public class FarmTests : IDisposable
{
	public FarmTests()
	{
		// A horse picked in an earlier test would be sought again on the new farm.
		NavigationController.GameParams.SelectedAnimalName = null;
	}

	public void Dispose()
	{
		Engine.StopApp();
	}

	// The first frame replaces the controls an earlier test left.
	static void StartFarm()
	{
		Engine.StartApp("breeding");
		PlayerLoop.RunFrame();
	}

	// Starts the farm, goes to the barn and taps the horse of the stall in view, which opens its commands.
	internal static void PickHorseInBarn()
	{
		StartFarm();
		Assert.True(Engine.RunUntilShown("Barn", 400));
		Assert.True(GUIRecorder.ClickNext("Barn"));
		Assert.True(Engine.RunUntilShown("GUI/ArrowRight", 200));
		// The horse of the stall in view stands just below the middle of the screen.
		Input.SimulateTouch(new Vector2(Screen.width / 2, Screen.height * 0.46f));
		Assert.True(Engine.RunUntilShown("Customize", 20));
	}

	static bool ClickLabelled(string label)
	{
		int index = GUIRecorder.Controls.ToList().FindIndex(c => c.Text == label);
		return index > 0 && GUIRecorder.ClickNext(index - 1);
	}

	[Fact]
	public void LettingAHorseOutOpensItsStallDoor()
	{
		PickHorseInBarn();
		Assert.True(GUIRecorder.ClickNext("Go to small paddock"));

		Assert.True(Engine.RunUntil(() => Enumerable.Range(1, 9).Any(n =>
			Mathf.Abs(GameObject.Find("Barn/Stall" + n + "DoorExt").transform.localRotation.eulerAngles.y - 260) < 0.5f), 1000));
	}

	[Fact]
	public void AHorseMovedToTheSeasideStandsInItsBarn()
	{
		PickHorseInBarn();
		string horse = NavigationController.GameParams.SelectedAnimalName;
		Assert.True(GUIRecorder.ClickNext("Move to other place"));
		Assert.True(Engine.RunUntilShown("Seaside Paddock", 20));
		Assert.True(ClickLabelled("Seaside Paddock"));

		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "SeasidePaddock", 100));
		Assert.Contains(horse, SpritePackages.LoadPlaceConfig("SeasidePaddock", "SeasideBarn").sceneAnimalNames);
	}

	[Fact]
	public void PlacesTakesThePlayerToAnotherFarm()
	{
		StartFarm();
		Assert.True(Engine.RunUntilShown("Places", 400));
		Assert.True(GUIRecorder.ClickNext("Places"));
		Assert.True(Engine.RunUntilShown("Forest Paddock", 20));
		Assert.True(ClickLabelled("Forest Paddock"));

		Assert.True(Engine.RunUntilShown("Paddock\n Forest Paddock ", 100));
		Assert.Equal("ForestPaddock", Settings.BreedingGameSettings.SelectedSceneName);
	}
}
