/*
 * Starts the show jumping app and drives its main menu, round menu and paddock menu. Each test
 * then checks where the horse stands, what Settings or PlayerPrefs store, or which files are
 * written. RoundReady is the shared wait point: StartRound, OpenPaddockMenu and the tests that
 * return to a round all poll it until a GameController reaches BeforePlay. Dispose resets the game
 * parameters, the menu-button flag and Time.timeScale before stopping the app.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ShowJumpingTests : IDisposable
{
	public void Dispose()
	{
		// What the game keeps for the process: a test may end with a horse chosen, or in an open menu that paused the game.
		NavigationController.GameParams = new GameParameters();
		GameMenuScript.showMenuButtons = false;
		Time.timeScale = 1;
		Engine.StopApp();
	}

	static void Click(string text, int maxFrames = 50)
	{
		// Unlike a bare ClickNext, this waits until the text or texture is shown, clicks once, and
		// then gives the screen five frames.
		Assert.True(Engine.RunUntilShown(text, maxFrames));
		Assert.True(GUIRecorder.ClickNext(text));
		Engine.Run(5);
	}

	static bool RoundReady()
	{
		// Null until the round's scene has loaded, so the check is needed while polling.
		GameController game = UnityEngine.Object.FindObjectOfType<GameController>();
		return game != null && game.GameState == GameStates.BeforePlay;
	}

	static void StartRound(string gameType)
	{
		Engine.StartApp("show-jumping");
		Click(gameType, 400);
		Assert.True(Engine.RunUntil(RoundReady, 1000));
	}

	// Opens the paddock of the horse the game has selected (the first one) and its menu for that horse.
	static void OpenPaddockMenu()
	{
		Engine.StartApp("show-jumping");
		Click("GUI/BreedsButton", 400);
		Click("Appaloosa");
		Assert.True(Engine.RunUntil(RoundReady, 1000));
		Click("GUI/Menu");
	}

	[Fact]
	public void CrossCountryPutsTheHorseAndRiderAtTheStartOfItsCourse()
	{
		StartRound("Cross Country");

		// The positions are compared to three decimal places.
		GameObject horse = HerdFactory.GetSelectedAnimal();
		Assert.Equal(951, horse.transform.position.x, 3);
		Assert.Equal(1000, horse.transform.position.z, 3);
		Assert.True(horse.GetComponent<AnimalBehavior>().animal.IsMounted);
		Click("GUI/Menu");
		Assert.True(Engine.Shows("Cross Country 1") && Engine.Shows("Play Again"));
	}

	[Fact]
	public void AHorseChosenInTheRoundRidesTheNextOne()
	{
		StartRound("Show Jumping");
		Click("GUI/Menu");
		Click("GUI/HorsesButton");
		Engine.ClickRow("Arabian 1", 100);
		Click("Select");

		// Select returns to a round, so the test waits for BeforePlay again before checking the
		// chosen horse.
		Assert.True(Engine.RunUntil(RoundReady, 1000));
		Assert.Equal("Arabian 1", HerdFactory.GetSelectedAnimal().name);
		Assert.Equal("Arabian 1", Settings.ShowJumpingSettings.SelectedHorseName);
	}

	[Fact]
	public void ChosenControlsAreShownInTheRound()
	{
		StartRound("Show Jumping");
		Click("GUI/Menu");
		Click("GUI/ControlsButton");
		Click("Speed and Jump");

		Assert.True(Engine.RunUntil(RoundReady, 1000));
		Assert.True(Engine.RunUntilShown("GUI/Controls/HorseControlsSpeed", 20));
		Assert.Equal(GameControlsType.SpeedAndJumpControls, Settings.ShowJumpingSettings.SelectedGameControlsType);
		// On a desktop computer the pads show their keys, in a copy of the shared label style that keeps its size.
		Assert.True(Engine.RunUntilShown("UpArrow", 20));
		Engine.Run(5);
		// The expected size is rounded from FontSize × 1.6 × GUIScale; for example FontSize 20 at
		// scale 1 gives 32.
		Assert.Equal(Mathf.RoundToInt(UIUtils.FontSize * 1.6f * UIUtils.GUIScale), UIUtils.GameLabelStyle.fontSize);
	}

	[Fact]
	public void ChosenRiderAndSaddleAreSaved()
	{
		Engine.StartApp("show-jumping");
		Click("GUI/RidersButton", 400);
		Engine.ClickRow("ShowJumpingRider 2", 100);
		Click("GUI/BreedingGUISkin/Back");
		Click("GUI/AmmunitionButton");
		Engine.ClickRow("Saddle", 100);
		// Choosing the "None" row leaves SelectedSaddleName null.
		Engine.ClickRow("None", 100);

		Assert.Equal("ShowJumpingRider 2", Settings.ShowJumpingSettings.SelectedRiderName);
		Assert.Null(Settings.ShowJumpingSettings.SelectedSaddleName);
	}

	[Fact]
	public void APhotoOfTheRoundIsSavedToPictures()
	{
		StartRound("Free Jumping");
		Click("GUI/Photo");

		Assert.True(Engine.RunUntilShown("Saved to Pictures", 20));
		// Exactly one file must be in the app's folder under Pictures.
		Assert.Single(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Pictures", App.Name)));
	}

	[Fact]
	public void RidingInAPaddockMountsTheRiderAndDismountingLeavesTheHorse()
	{
		OpenPaddockMenu();
		Click("Ride in Paddock");

		Animal horse = HerdFactory.GetHerdAnimal("Appaloosa 1");
		Assert.True(Engine.RunUntil(() => horse.IsMounted, 100));
		// The ridden horse's name is stored under the HerdLeaderHorse key.
		Assert.Equal("Appaloosa 1", PlayerPrefs.GetString("HerdLeaderHorse"));
		Click("GUI/Menu");
		Click("Dismount Appaloosa 1");
		// Click's five frames are enough for the dismount to take effect.
		Assert.False(horse.IsMounted);
	}

	[Fact]
	public void APortraitTakenFromThePedigreeIsSavedWithTheHorse()
	{
		OpenPaddockMenu();
		Click("Pedigree");
		Assert.True(Engine.Shows("CERTIFICATE OF PEDIGREE"));
		// Clicks the control two places before the AddPhoto button.
		Assert.True(GUIRecorder.ClickNext(GUIRecorder.Controls.ToList().FindIndex(c => c.TextureName == "GUI/BreedingGUISkin/AddPhoto") - 2));
		Click("Photo");
		Click("Save");

		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Animals", "Appaloosa 1", "Portrait.jpg")));
	}
}
