using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The 3D app's main menu screens besides Let's Jump (which StartTests rides), as a user opens them.
/// </summary>
[Collection("Engine")]
public class JumpyHorseTests : IDisposable
{
	public JumpyHorseTests()
	{
		Engine.StartApp("3d");
		// The first frame replaces the controls an earlier test left.
		PlayerLoop.RunFrame();
	}

	public void Dispose()
	{
		Engine.StopApp();
	}

	[Fact]
	public void ControlsOpensTheControlsSettings()
	{
		Engine.ClickButton("Controls");

		Assert.True(Engine.RunUntilShown("Controls Settings", 20));
	}

	[Fact]
	public void SettingsKeepAChangedVolume()
	{
		Engine.ClickButton("Settings");
		Engine.Type(Engine.RunUntilShown("Slider", "0.5", 20), "0.8");
		Assert.True(GUIRecorder.ClickNext("Back"));
		Engine.ClickButton("Settings");

		Assert.True(Engine.RunUntilShown("Sound Volume: 80%", 20));
	}

	[Fact]
	public void AboutKeepsItsLinkClosedOnAWrongAnswer()
	{
		Engine.ClickButton("About");
		Engine.ClickButton("support@game.example");
		Assert.True(Engine.RunUntilShown("Parental Control", 10));
		// The question takes typed answers half a second after it opens.
		Thread.Sleep(600);
		Engine.Run(1);
		Engine.Type(GUIRecorder.Controls.ToList().FindIndex(c => c.Kind == "TextField"), "1000");

		// A right answer would close the question and open the link together.
		Assert.True(Engine.Shows("Parental Control") && Engine.Shows("1000"));
	}

	[Fact]
	public void FeedbackAsksTheParentalQuestion()
	{
		Engine.ClickButton("Feedback");
		Engine.ClickButton("I have a suggestion!");

		Assert.True(Engine.RunUntilShown("Parental Control", 10));
	}

	// The main menu's first button, Let's Jump, until the herd stands ready.
	static void RideLetsJump()
	{
		Assert.True(Engine.RunUntilShown("GUI/JumpyHorseMainScreen", 20));
		Assert.True(GUIRecorder.ClickNext(GUIRecorder.Controls.ToList().FindIndex(c => c.Kind == "Button" && c.TextureName == null)));
		Assert.True(Engine.RunUntil(() => GameController.mainGameController?.GameState == GameStates.BeforePlay, 300));
	}

	[Fact]
	public void LetsJumpOnALaterStartRidesTheHorseTheFirstStartMade()
	{
		RideLetsJump();
		// A new start on the same data: the menu at its root, the horses made, and no horse chosen yet.
		NavigationController.GameParams.SelectedAnimalName = null;
		MenuNavigationPath.NavigationPath.Reset();
		Play.Start("3d", Application.persistentDataPath);
		RideLetsJump();

		Assert.Equal("Hanoverian 1", NavigationController.GameParams.SelectedAnimalName);
		// Back from the game's menu returns to the main menu it was started from.
		Assert.True(Engine.RunUntilShown("GUI/Menu", 100) && GUIRecorder.ClickNext("GUI/Menu"));
		Assert.True(Engine.RunUntilShown("GUI/BreedingGUISkin/Back", 20));
		Assert.True(GUIRecorder.ClickNext("GUI/BreedingGUISkin/Back"));
		Assert.True(Engine.RunUntilShown("GUI/JumpyHorseMainScreen", 200));
	}

	[Fact]
	public void HorseBreedsOpensABreedPaddockWithItsHorses()
	{
		Engine.ClickButton("Horse Breeds");
		Assert.True(Engine.Shows("Appaloosa") && Engine.Shows("Zebra"));
		Engine.ClickButton("Arabian");

		Assert.True(Engine.RunUntilShown("Choose your horse and touch it!", 200));
		Assert.NotNull(GameObject.Find("Arabian 1"));
	}
}
