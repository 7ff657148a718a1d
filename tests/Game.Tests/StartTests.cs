using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class StartTests : IDisposable
{
	static void StartApp(string app)
	{
		Play.Start(app, Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
		BuildTree();
	}

	// The static constructor builds the tree of the app once a process; the tests start other apps.
	static void BuildTree()
	{
		string tree = App.IsJumpyHorse ? "CreateJumpyHorseNavigationPath" : "CreateShowJumpingNavigationPath";
		MenuNavigationPath.NavigationPath = App.IsBreeding ? MenuNavigationPath.CreateBreedingNavigationPath()
			: (MenuNavigationPath)typeof(MenuNavigationPath).GetMethod(tree, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
	}

	public void Dispose()
	{
		App.breeding = App.jumpyhorse = false;
		BuildTree();
	}

	static bool Shows(string text)
	{
		return GUIRecorder.Controls.Any(c => c.Text == text || c.TextureName == text);
	}

	// Runs frames until the text shows, at most maxFrames.
	static bool RunUntilShown(string text, int maxFrames)
	{
		for (int i = 0; i < maxFrames && !Shows(text); i++)
			PlayerLoop.RunFrame();
		return Shows(text);
	}

	[Fact]
	public void ShowJumpingStartsOnItsMainMenuAndOpensCompetitions()
	{
		StartApp("show-jumping");

		Assert.True(RunUntilShown("Show Jumping", 100));
		Assert.True(Shows("Cross Country") && Shows("Free Jumping") && Shows("GUI/CompetitionsButton"));
		Assert.True(GUIRecorder.ClickNext("CompetitionsButton"));
		Assert.True(RunUntilShown("PLAY", 20));
		Assert.True(GUIRecorder.ClickNext("Back"));
		Assert.True(RunUntilShown("Show Jumping", 20));
	}

	[Fact]
	public void BreedingStartsOnItsFarmAndOpensTheMainMenu()
	{
		StartApp("breeding");

		Assert.True(RunUntilShown("Menu", 400));
		Assert.True(Shows("Places"));
		Assert.True(GUIRecorder.ClickNext("Menu"));
		Assert.True(RunUntilShown("Compete", 40));
		Assert.Equal("BreedingMainMenuScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void TheThreeDAppStartsOnItsMainMenuAndStartsLetsJump()
	{
		StartApp("3d");

		Assert.True(RunUntilShown("GUI/JumpyHorseMainScreen", 20));
		int button = GUIRecorder.Controls.ToList().FindIndex(c => c.Kind == "Button" && c.TextureName == null);
		Assert.True(GUIRecorder.ClickNext(button));
		Assert.True(RunUntilShown("GUI/Menu", 100));
		Assert.Equal(typeof(LetsJumpGameMenuScript), MenuNavigationPath.NavigationPath.currentNode.Value.menuScriptType);
	}
}
