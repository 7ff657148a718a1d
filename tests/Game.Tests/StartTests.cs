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
	}
}
