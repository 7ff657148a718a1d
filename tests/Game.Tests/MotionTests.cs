using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Rides and walks that the animals' placeholder controller carries to their end.
/// </summary>
[Collection("Engine")]
public class MotionTests : IDisposable
{
	public void Dispose()
	{
		NavigationController.GameParams = new GameParameters();
		GameMenuScript.showMenuButtons = false;
		Time.timeScale = 1;
		Engine.StopApp();
	}

	// Runs the round to its end, the player pressing the jump key all along, at most maxFrames.
	static bool RideToTheEnd(int maxFrames)
	{
		return Engine.RunUntil(() => {
			Input.SimulateKey(KeyCode.Space);
			return GameController.mainGameController != null && GameController.mainGameController.GameState == GameStates.GameIsOver;
		}, maxFrames);
	}

	[Fact]
	public void ARoundOfCourse1IsRiddenToItsResult()
	{
		Engine.StartApp("show-jumping");
		Engine.ClickButton("Show Jumping", 400);
		Assert.True(RideToTheEnd(2000));
		// A clean round: no penalty points, then the time.
		Assert.True(Engine.RunUntil(() => GUIRecorder.Controls.Any(c => c.Kind == "Label" && c.Text.StartsWith("0 SP /")), 50));
		Assert.True(GUIRecorder.ClickNext("Menu"));
		Engine.Run(5);

		Assert.True(Engine.Shows("Course 1") && Engine.Shows("Play Again"));
	}

	[Fact]
	public void ACleanTestRideOffersToPublishTheDesign()
	{
		ArtAndDesignTests.DesignAndOpenSaveDialog(50);
		Engine.ClickButton("Test | Publish");
		Assert.True(RideToTheEnd(2000));
		Assert.True(GUIRecorder.ClickNext("Menu"));

		Assert.True(Engine.RunUntilShown("Button", "Publish Course Design", 50) >= 0);
	}

	[Fact]
	public void AHorseLetOutWalksFromItsStallToItsSmallPaddock()
	{
		// A horse picked in an earlier test would be sought again on the new farm.
		NavigationController.GameParams.SelectedAnimalName = null;
		FarmTests.PickHorseInBarn();
		Transform horse = GameObject.Find(NavigationController.GameParams.SelectedAnimalName).transform;
		// The player reads the horse's commands while it ends its greeting and stands.
		Animal animal = horse.GetComponent<AnimalBehavior>().animal;
		Assert.True(Engine.RunUntilInRealTime(() => animal.currentGoal == null && animal.currentAction == null && horse.GetComponent<AnimalBehavior>().IsStandingInOnePlace, 3000));
		// Its stall's small paddock is the one nearest to it.
		Transform paddock = Enumerable.Range(1, 9).Select(n => GameObject.Find("Barn/SmallPaddock" + n + "Center").transform)
			.OrderBy(p => Vector3.Distance(p.position, horse.position)).First();
		Assert.True(GUIRecorder.ClickNext("Go to small paddock"));
		// As in a session, the walk goes on more than a second after the order, when a horse without a goal stops.
		Assert.True(Engine.RunUntil(() => animal.currentGoal is RouteGoal, 500));
		animal.timing.lastPlayerActionTime = DateTime.MinValue;

		Assert.True(Engine.RunUntilInRealTime(() => Vector3.Distance(horse.position, paddock.position) < 2, 3000));
	}
}
