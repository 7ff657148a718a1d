// The start (Unity's part, which is not in the source): chooses the app, makes the settings of the engine
// stand-in, and on every scene load creates the objects that the game's own code finds in that scene by name
// (GameObject.Find) or by type (FindObjectOfType, GetComponent on Camera.main or on Game).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Play
{
	const string EveryScene = "", FarmScene = "farm", BarnScene = "barn", PaddockScene = "paddock";
	static readonly Type[] None = new Type[0];

	// Scene (EveryScene = all but BlankScene, FarmScene = the Breeding farm scenes, BarnScene = those with barns,
	// PaddockScene = the Show Jumping breed paddocks, or a name) → object path → components. A path may stand for
	// several (Paths).
	// Created in this order: the camera first, since the farm script reads Camera.main when it is added.
	static readonly (string scene, string path, Type[] components)[] SceneObjects =
	{
		(EveryScene, "Main Camera", new[] { typeof(Camera), typeof(ZoomAndPanScene), typeof(TakeSnapshotScript), typeof(SkyboxManagerScript) }),
		(PaddockScene, "Main Camera", new[] { typeof(PickAnimal) }),
		("Jumping", "Main Camera", new[] { typeof(PickAnimal) }),
		(EveryScene, "Lights/Directional light", new[] { typeof(Light) }),
		// The award previews' lights, in every scene, since the menus that light them show in the scene of the last ride.
		(EveryScene, "Lights/DL1", new[] { typeof(Light) }),
		(EveryScene, "Lights/DL2", new[] { typeof(Light) }),
		(EveryScene, "Lights/DL3", new[] { typeof(Light) }),
		(EveryScene, "Lights/Point light", new[] { typeof(Light) }),
		(EveryScene, "Terrain", new[] { typeof(Terrain), typeof(TerrainCollider) }),
		(PaddockScene, "Terrain", new[] { typeof(FoodField) }),
		(FarmScene, "Terrain", new[] { typeof(FoodField) }),
		(EveryScene, "Terrain/PaintCenter", None),
		(EveryScene, "Terrain/BigPaddockCenter", None),
		(EveryScene, "Terrain/AerialViewCenter", None),
		(FarmScene, "Terrain/BigPaddockCenter/Center", None),
		(FarmScene, "{paddock}", None),
		(BarnScene, "Barn/Stall#Center", None),
		(BarnScene, "Barn/Stall#Door", None),
		(BarnScene, "Barn/Stall#DoorExt", None),
		(BarnScene, "Barn/SmallPaddock#Center", None),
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
		("MaresAndStallionsBarnPaddock", "BreedingPaddock", None),
		("LungingPaddock", "Routes/LungingRoute", new[] { typeof(Route) }),
		("LungingPaddock", "Routes/LungingRoute/Waypoint#", new[] { typeof(WaypointScript) }),
		("HorseShowScene", "Routes/HorseShowEnterRoute1", new[] { typeof(Route) }),
		("HorseShowScene", "Routes/HorseShowEnterRoute1/Waypoint#", new[] { typeof(WaypointScript) }),
		("HorseShowScene", "Routes/HorseShowEnterRoute2", new[] { typeof(Route) }),
		("HorseShowScene", "Routes/HorseShowEnterRoute2/Waypoint#", new[] { typeof(WaypointScript) }),
		("HorseShowScene", "Routes/HorseShowEnterRoute3", new[] { typeof(Route) }),
		("HorseShowScene", "Routes/HorseShowEnterRoute3/Waypoint#", new[] { typeof(WaypointScript) }),
		("HorseShowScene", "Routes/HorseShowExitRoute1", new[] { typeof(Route) }),
		("HorseShowScene", "Routes/HorseShowExitRoute1/Waypoint#", new[] { typeof(WaypointScript) }),
		("HorseShowScene", "Routes/HorseShowExitRoute2", new[] { typeof(Route) }),
		("HorseShowScene", "Routes/HorseShowExitRoute2/Waypoint#", new[] { typeof(WaypointScript) }),
		("HorseShowScene", "Routes/HorseShowExitRoute3", new[] { typeof(Route) }),
		("HorseShowScene", "Routes/HorseShowExitRoute3/Waypoint#", new[] { typeof(WaypointScript) }),
		(FarmScene, "Clock", new[] { typeof(BoxCollider), typeof(BreedingClockScript) }),
		(FarmScene, "Clock/HourArrow", new[] { typeof(MeshRenderer) }),
		(FarmScene, "Clock/MinuteArrow", new[] { typeof(MeshRenderer) }),
		(EveryScene, "Game", None),
		(FarmScene, "Game", new[] { typeof(GrowthManagerScript), typeof(ParticleSystem), typeof(BreedingBrowseBarnAndPaddockScript) }),
		(EveryScene, "Menu", new[] { typeof(NavigationControllerScript) }),
	};

	// The skyboxes of the scenes (missing art): blank materials with the skybox shader's default tint. A scene shows
	// the day's.
	static readonly Material[] Skyboxes = new[] { "Morning", "Day", "Evening", "Night" }.Select(Skybox).ToArray();

	// The scripts' settings that the scenes made in the editor: scene (as above) → object → field → value (a bool, a
	// material, a waypoint's role, or the path of an object above for a GameObject or Transform; "{paddock}" gives each
	// paddock for a Transform[]). A route's last waypoint is its finish, whose passing the game waits for.
	static readonly (string scene, string path, string field, object value)[] ScriptSettings =
	{
		(EveryScene, "Main Camera", "MorningSkyboxMaterial", Skyboxes[0]),
		(EveryScene, "Main Camera", "DaySkyboxMaterial", Skyboxes[1]),
		(EveryScene, "Main Camera", "EveningSkyboxMaterial", Skyboxes[2]),
		(EveryScene, "Main Camera", "NightSkyboxMaterial", Skyboxes[3]),
		(PaddockScene, "Terrain", "centerGameObject", "Terrain"),
		(FarmScene, "Terrain", "centerGameObject", "Terrain"),
		(FarmScene, "Clock", "hourArrow", "Clock/HourArrow"),
		(FarmScene, "Clock", "minuteArrow", "Clock/MinuteArrow"),
		("MaresAndStallionsBarnPaddock", "Game", "breedingPaddock", "BreedingPaddock"),
		("LungingPaddock", "Game", "lungingEnabledOnPaddock", true),
		("LungingPaddock", "Game", "lungingRoute", "Routes/LungingRoute"),
		("LungingPaddock", "Routes/LungingRoute/Waypoint9", "waypointRole", WaypointRoles.Finish),
		("RoundPenPaddock", "Game", "roundPenEnabledOnPaddock", true),
		("HydrotherapyPaddock", "Game", "hydrotherapyEnabledOnPaddock", true),
		("LungingPaddock", "Game", "multiBigPaddockCameraPositions", "{paddock}"),
		("RoundPenPaddock", "Game", "multiBigPaddockCameraPositions", "{paddock}"),
		("HydrotherapyPaddock", "Game", "multiBigPaddockCameraPositions", "{paddock}"),
		("HorseShowScene", "Routes/HorseShowEnterRoute1/Waypoint9", "waypointRole", WaypointRoles.Finish),
		("HorseShowScene", "Routes/HorseShowEnterRoute2/Waypoint9", "waypointRole", WaypointRoles.Finish),
		("HorseShowScene", "Routes/HorseShowEnterRoute3/Waypoint9", "waypointRole", WaypointRoles.Finish),
		("HorseShowScene", "Routes/HorseShowExitRoute1/Waypoint9", "waypointRole", WaypointRoles.Finish),
		("HorseShowScene", "Routes/HorseShowExitRoute2/Waypoint9", "waypointRole", WaypointRoles.Finish),
		("HorseShowScene", "Routes/HorseShowExitRoute3/Waypoint9", "waypointRole", WaypointRoles.Finish),
	};

	// Where the farm scenes' centres and the horse show's routes stood, one layout for all on the 1000 by 1000 terrain:
	// object path → position; the stalls or waypoints of a # path stand 15 apart along x (the show's routes lead in to
	// the ring at the origin and out of it).
	static readonly (string path, float x, float y, float z)[] Positions =
	{
		("Terrain/BigPaddockCenter/Center", 500, 0, 650),
		("Barn/Stall#Center", 400, 0, 400),
		("Barn/SmallPaddock#Center", 400, 0, 430),
		("Routes/HorseShowEnterRoute1/Waypoint#", -120, 0, 0),
		("Routes/HorseShowEnterRoute2/Waypoint#", -120, 0, -5),
		("Routes/HorseShowEnterRoute3/Waypoint#", -120, 0, 5),
		("Routes/HorseShowExitRoute1/Waypoint#", 15, 0, 0),
		("Routes/HorseShowExitRoute2/Waypoint#", 15, 0, -5),
		("Routes/HorseShowExitRoute3/Waypoint#", 15, 0, 5),
	};

	// The waypoints of a route that goes round: path → centre and radius, the first waypoint north of the centre and
	// the others clockwise (the lunging route round the big paddock's centre above, where the paddock's horses stand).
	static readonly (string path, float x, float z, float radius)[] Circles =
	{
		("Routes/LungingRoute/Waypoint#", 500, 650, 10),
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
		// The user's folders are the data folder's: the desktop game saves its photos to the user's Pictures.
		Environment.SetEnvironmentVariable("HOME", Application.persistentDataPath);
		Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Pictures"));
		Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), platform, true);
		SystemInfo.deviceType = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer ? DeviceType.Handheld : DeviceType.Desktop;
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
		bool barn = BreedingSceneNames.BarnNamesInScene(sceneName).Count > 0;
		bool paddock = BuiltInSpritePackages.ShowJumpingPaddockSceneNames.Contains(sceneName);
		Func<string, bool> inScene = scene => scene == EveryScene || scene == sceneName || (scene == FarmScene && farm) || (scene == BarnScene && barn)
			|| (scene == PaddockScene && paddock);
		foreach (var row in SceneObjects)
		{
			if (!inScene(row.scene))
				continue;
			foreach (string path in Paths(row.path, sceneName))
			{
				GameObject go = GameObject.Find(path) ?? MakePath(path);
				foreach (Type type in row.components)
					go.AddComponent(type);
				if (go.GetComponent<Camera>() != null)
					go.tag = "MainCamera";
				if (path.Contains("Door"))
					go.tag = "Door";
				if (path == "Clock")
					go.tag = "Clock";
			}
		}
		foreach (var position in Positions)
		{
			int n = 0;
			foreach (GameObject go in Paths(position.path, sceneName).Select(GameObject.Find).Where(go => go != null))
				go.transform.position = new Vector3(position.x + 15 * n++, position.y, position.z);
		}
		foreach (var circle in Circles)
		{
			GameObject[] waypoints = Paths(circle.path, sceneName).Select(GameObject.Find).Where(go => go != null).ToArray();
			for (int n = 0; n < waypoints.Length; n++)
				waypoints[n].transform.position = new Vector3(circle.x, 0, circle.z) + Quaternion.Euler(0, 360f * n / waypoints.Length, 0) * Vector3.forward * circle.radius;
		}
		RenderSettings.skybox = Skyboxes[1];
		foreach (var setting in ScriptSettings.Where(s => inScene(s.scene)))
		{
			Component script = GameObject.Find(setting.path).GetComponents<MonoBehaviour>().First(c => c.GetType().GetField(setting.field) != null);
			FieldInfo field = script.GetType().GetField(setting.field);
			object value = setting.value;
			if (value is string path)
			{
				Transform[] objects = Paths(path, sceneName).Select(p => GameObject.Find(p).transform).ToArray();
				value = field.FieldType == typeof(Transform[]) ? objects : field.FieldType == typeof(Transform) ? objects[0] : objects[0].gameObject;
			}
			field.SetValue(script, value);
		}
	}

	// {paddock}: each paddock of the farm scene (BreedingSceneNames); #: each stall of the barn the farm script
	// looks up when the scene names none ("Barn", numStallsPerBarn = 9), or 9 waypoints of a route.
	static IEnumerable<string> Paths(string path, string sceneName)
	{
		if (path == "{paddock}")
			return BreedingSceneNames.PaddockNamesInScene(sceneName);
		if (path.Contains("#"))
			return Enumerable.Range(1, 9).Select(n => path.Replace("#", n.ToString()));
		return new[] { path };
	}

	static Material Skybox(string name)
	{
		Material material = new Material { name = name + " Skybox" };
		material.SetColor("_Tint", new Color(0.5f, 0.5f, 0.5f, 0.5f));
		return material;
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
