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
	/// <summary>No test calls the game's own host: until a test starts the server stand-in, the game's server is a
	/// closed port of this machine.</summary>
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void PointTheGameAtThisMachine()
	{
		ApiClient.ServerUrl = "http://localhost:1/";
	}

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
	/// cached settings) are cleared, the random numbers start over, and the menu tree of the app is built, which
	/// a process does only once.
	/// </summary>
	public static void StartApp(string app)
	{
		typeof(ShowJumpingMainMenuScript).GetField("runOnceAtGameStartup", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
		foreach (FieldInfo field in typeof(Settings).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
			field.SetValue(null, null);
		UnityEngine.Random.seed = 1;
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

	/// <summary>Runs frames a millisecond apart until the condition holds, at most maxFrames: for what waits on
	/// the clock (a web answer, the game's timers on DateTime.Now).</summary>
	public static bool RunUntilInRealTime(Func<bool> condition, int maxFrames)
	{
		for (int i = 0; i < maxFrames && !condition(); i++)
		{
			PlayerLoop.RunFrame();
			System.Threading.Thread.Sleep(1);
		}
		return condition();
	}

	public static bool RunUntilShown(string text, int maxFrames)
	{
		return RunUntil(() => Shows(text), maxFrames);
	}

	public static void Run(int frames)
	{
		RunUntil(() => false, frames);
	}

	/// <summary>The index of the first control of the kind whose trimmed text is the given one, or -1.</summary>
	public static int Find(string kind, string text)
	{
		return GUIRecorder.Controls.ToList().FindIndex(c => c.Kind == kind && c.Text.Trim() == text);
	}

	/// <summary>Runs frames until such a control shows, at most maxFrames, and gives its index.</summary>
	public static int RunUntilShown(string kind, string text, int maxFrames)
	{
		RunUntil(() => Find(kind, text) >= 0, maxFrames);
		return Find(kind, text);
	}

	public static void ClickButton(string text, int maxFrames = 50)
	{
		Assert.True(GUIRecorder.ClickNext(RunUntilShown("Button", text, maxFrames)));
		Run(5);
	}

	/// <summary>Clicks the list row whose title label has the text (the row's button is drawn just before it).</summary>
	public static void ClickRow(string label, int maxFrames = 50)
	{
		Assert.True(GUIRecorder.ClickNext(RunUntilShown("Label", label, maxFrames) - 1));
		Run(5);
	}

	/// <summary>The screen point at which the main camera shows a point of the world.</summary>
	public static Vector2 ScreenPoint(Vector3 world)
	{
		Vector3 p = Quaternion.Inverse(Camera.main.transform.rotation) * (world - Camera.main.transform.position);
		float tan = Mathf.Tan(Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad);
		return new Vector2((p.x / p.z / tan / Camera.main.aspect + 1) * Screen.width / 2, (p.y / p.z / tan + 1) * Screen.height / 2);
	}

	public static void Tap(float x, float y)
	{
		Input.SimulateTouch(new Vector2(x, y));
		Run(5);
	}

	public static void Type(int index, string text)
	{
		Assert.True(GUIRecorder.TypeNext(index, text));
		Run(5);
	}
}
