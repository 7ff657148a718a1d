// The start (Unity's part, which is not in the source): chooses the app, makes the settings of the engine
// stand-in, and on every scene load creates the objects that the game's own code finds in that scene by name
// (GameObject.Find) or by type (FindObjectOfType, GetComponent on Camera.main or on Game).
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Play
{
	const string EveryScene = "", FarmScene = "farm";
	static readonly Type[] None = new Type[0];

	// Scene (EveryScene = all but BlankScene, FarmScene = the Breeding farm scenes, or a name) → object path →
	// components.
	// Created in this order: the camera first, since the farm script reads Camera.main when it is added.
	static readonly (string scene, string path, Type[] components)[] SceneObjects =
	{
		(EveryScene, "Main Camera", new[] { typeof(Camera), typeof(ZoomAndPanScene), typeof(TakeSnapshotScript) }),
		(EveryScene, "Lights/Directional light", new[] { typeof(Light) }),
		(EveryScene, "Terrain", new[] { typeof(Terrain), typeof(TerrainCollider) }),
		(EveryScene, "Terrain/PaintCenter", None),
		(EveryScene, "Terrain/BigPaddockCenter", None),
		(EveryScene, "Terrain/AerialViewCenter", None),
		(FarmScene, "Terrain/BigPaddockCenter/Center", None),
		(EveryScene, "Animal Herds", new[] { typeof(HerdFactory) }),
		(EveryScene, "Animal Herds/Horses", None),
		(EveryScene, "Animal Herds/Wolves", None),
		(EveryScene, "Animal Herds/Humans", None),
		(EveryScene, "Chat", new[] { typeof(ChatScript) }),
		("BreedingMainMenuScene", "SyncHorses", new[] { typeof(SyncHorsesScript) }),
		("Jumping", "JumpingPlane", new[] { typeof(MeshRenderer) }),
		("Jumping", "Routes/JumpingRoute/Borders", None),
		("Jumping", "CourseDesignImagePlane", new[] { typeof(MeshRenderer) }),
		("Jumping", "SelectionLight", new[] { typeof(Light) }),
		("Jumping", "SelectionLight/SelectionMarker", None),
		(EveryScene, "Game", None),
		(FarmScene, "Game", new[] { typeof(GrowthManagerScript), typeof(ParticleSystem), typeof(BreedingBrowseBarnAndPaddockScript) }),
		(EveryScene, "Menu", new[] { typeof(NavigationControllerScript) }),
	};

	static bool hooked;

	/// <summary>Sets the app (show-jumping, breeding or 3d) and the engine's settings, hooks the scene loads,
	/// and returns the name of the app's first scene.</summary>
	public static string Setup(string app, string data = "data", string server = null, string platform = "WindowsPlayer")
	{
		App.breeding = app == "breeding";
		App.jumpyhorse = app == "3d";
		if (!App.breeding && !App.jumpyhorse && app != "show-jumping")
			throw new ArgumentException("unknown app: " + app);
		Application.persistentDataPath = Directory.CreateDirectory(data).FullName;
		Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), platform, true);
		if (server != null)
			ApiClient.ServerUrl = server;
		if (!hooked)
			SceneManager.sceneLoaded += (scene, mode) => CreateSceneObjects(scene.name);
		hooked = true;
		return App.breeding ? "BreedingPaddock" : App.jumpyhorse ? "JumpyHorseMainMenu" : "MainMenu";
	}

	/// <summary>Sets up the app and loads its first scene, as Unity does before the first frame.</summary>
	public static void Start(string app, string data = "data", string server = null, string platform = "WindowsPlayer")
	{
		PlayerLoop.LoadFirstScene(Setup(app, data, server, platform));
	}

	static void CreateSceneObjects(string sceneName)
	{
		if (sceneName == "BlankScene")
			return;
		bool farm = BreedingSceneNames.SceneIndex(sceneName) >= 0;
		foreach (var row in SceneObjects)
		{
			if (row.scene != EveryScene && row.scene != sceneName && !(row.scene == FarmScene && farm))
				continue;
			GameObject go = GameObject.Find(row.path) ?? MakePath(row.path);
			foreach (Type type in row.components)
				go.AddComponent(type);
			if (go.GetComponent<Camera>() != null)
				go.tag = "MainCamera";
		}
	}

	static GameObject MakePath(string path)
	{
		int slash = path.LastIndexOf('/');
		GameObject go = new GameObject(path.Substring(slash + 1));
		if (slash > 0)
			go.transform.parent = (GameObject.Find(path.Substring(0, slash)) ?? MakePath(path.Substring(0, slash))).transform;
		return go;
	}
}
