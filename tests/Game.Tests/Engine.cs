using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The engine stand-in is one static world: each test starts a fresh scene or app in its own data folder.
/// </summary>
public static class Engine
{
	static string NewDataFolder()
	{
		return Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
	}

	public static string StartScene(string sceneName)
	{
		string data = Directory.CreateDirectory(NewDataFolder()).FullName;
		Application.persistentDataPath = data;
		UnityEngine.Random.seed = 1;
		PlayerLoop.LoadFirstScene(sceneName);
		return data;
	}

	/// <summary>
	/// Starts the app through play as a first run: the game's once-a-process statics (the startup flag, the
	/// cached settings) are cleared, and the menu tree of the app is built, which a process does only once.
	/// </summary>
	public static void StartApp(string app)
	{
		typeof(ShowJumpingMainMenuScript).GetField("runOnceAtGameStartup", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
		foreach (FieldInfo field in typeof(Settings).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
			field.SetValue(null, null);
		Play.Start(app, NewDataFolder());
		BuildTree();
	}

	/// <summary>Back to Show Jumping, the app the other tests run.</summary>
	public static void StopApp()
	{
		App.breeding = App.jumpyhorse = false;
		BuildTree();
	}

	static void BuildTree()
	{
		string tree = App.IsJumpyHorse ? "CreateJumpyHorseNavigationPath" : "CreateShowJumpingNavigationPath";
		MenuNavigationPath.NavigationPath = App.IsBreeding ? MenuNavigationPath.CreateBreedingNavigationPath()
			: (MenuNavigationPath)typeof(MenuNavigationPath).GetMethod(tree, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
	}

	public static bool Shows(string text)
	{
		return GUIRecorder.Controls.Any(c => c.Text == text || c.TextureName == text);
	}

	/// <summary>Runs frames until the condition holds, at most maxFrames.</summary>
	public static bool RunUntil(Func<bool> condition, int maxFrames)
	{
		for (int i = 0; i < maxFrames && !condition(); i++)
			PlayerLoop.RunFrame();
		return condition();
	}

	public static bool RunUntilShown(string text, int maxFrames)
	{
		return RunUntil(() => Shows(text), maxFrames);
	}
}
