using System;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class StartTests : IDisposable
{
	public void Dispose()
	{
		Engine.StopApp();
	}

	[Fact]
	public void ShowJumpingStartsOnItsMainMenuAndOpensCompetitions()
	{
		Engine.StartApp("show-jumping");

		Assert.True(Engine.RunUntilShown("Show Jumping", 100));
		Assert.True(Engine.Shows("Cross Country") && Engine.Shows("Free Jumping") && Engine.Shows("GUI/CompetitionsButton"));
		Assert.True(GUIRecorder.ClickNext("CompetitionsButton"));
		Assert.True(Engine.RunUntilShown("PLAY", 20));
		Assert.True(GUIRecorder.ClickNext("Back"));
		Assert.True(Engine.RunUntilShown("Show Jumping", 20));
	}

	[Fact]
	public void BreedingStartsOnItsFarmAndOpensTheMainMenu()
	{
		Engine.StartApp("breeding");

		Assert.True(Engine.RunUntilShown("Menu", 400));
		Assert.True(Engine.Shows("Places"));
		Assert.True(GUIRecorder.ClickNext("Menu"));
		Assert.True(Engine.RunUntilShown("Compete", 40));
		Assert.Equal("BreedingMainMenuScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void TheThreeDAppStartsOnItsMainMenuAndStartsLetsJump()
	{
		Engine.StartApp("3d");

		Assert.True(Engine.RunUntilShown("GUI/JumpyHorseMainScreen", 20));
		int button = GUIRecorder.Controls.ToList().FindIndex(c => c.Kind == "Button" && c.TextureName == null);
		Assert.True(GUIRecorder.ClickNext(button));
		Assert.True(Engine.RunUntilShown("GUI/Menu", 100));
		Assert.Equal(typeof(LetsJumpGameMenuScript), MenuNavigationPath.NavigationPath.currentNode.Value.menuScriptType);

		// The herd is the chosen horse with its rider mounted; a tap on the horse starts the game.
		Assert.True(Engine.RunUntil(() => GameController.mainGameController.GameState == GameStates.BeforePlay, 100));
		Transform horse = GameObject.Find(NavigationController.GameParams.SelectedAnimalName).transform;
		Assert.True(GameObject.Find("ShowJumpingRider").transform.IsChildOf(horse));
		// The camera glides from where it stands to the horse on the clock; the tap aims at the horse's collider once
		// the camera has arrived and stands still.
		Vector3 start = Camera.main.transform.position, last = start;
		Assert.True(Engine.RunUntilInRealTime(() => last == (last = Camera.main.transform.position) && last != start, 5000));
		Vector2 tap = Engine.ScreenPoint(horse.position + Vector3.up);
		Engine.Tap(tap.x, tap.y);
		Assert.Equal(GameStates.Play, GameController.mainGameController.GameState);
	}
}
