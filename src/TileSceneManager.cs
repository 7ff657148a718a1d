/*
 * Tracks the additively loaded tile scenes of the current level and decides which tile comes next.
 * The level is kept in the saved settings, and the number of tiles grows with it. LoadNextTile is
 * capped per level, and UnloadLastTile trims the oldest scenes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TileSceneManager : MonoBehaviour {
	
	public const int NUM_GAME_LEVELS = 7;
	public const int NUM_RUNTIME_TILES = 2;
	
	public static List<Scene> loadedScenes = new List<Scene> ();
	
	private static int numTilesLoaded = 0;

	public static int NumTilesLoaded {
		get {
			return numTilesLoaded;
		}
	}

	public static int Level {
		get {
			return Settings.RideWildHorseSettings.Level;
		}
		set {
			Settings.RideWildHorseSettings.Level = value;
			Settings.RideWildHorseSettings.Save ();
		}
	}
	
	/// <summary>
	/// Level 1 gives 6 tiles, and level 7 gives 18.
	/// </summary>
	public static int NumLevelTiles {
		get {
			return 4 + Level*2;
		}
	}

	/// <summary>
	/// With 6 tiles, the first five loads return Tile01, and the sixth returns LevelEndTile, or
	/// FinishTile at level 7.
	/// </summary>
	public static string NextTileName {
		get {
			if (numTilesLoaded < NumLevelTiles - 1) {
				return "Tile01";
			}
			else if (Level < NUM_GAME_LEVELS) {
				return "LevelEndTile";
			} else {
				return "FinishTile";
			}
		}
	}

	// Use this for initialization
	void Start () {
		SceneManager.sceneLoaded += SceneManager_sceneLoaded;
	}
	
	void OnDestroy () {
		SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
	}
	
	public static void Reset () {
		numTilesLoaded = 0;
		loadedScenes.Clear ();
	}
	
	void SceneManager_sceneLoaded (Scene arg0, LoadSceneMode arg1)
	{
		// Skips a scene that is already the newest entry.
		if (loadedScenes.Count > 0 && loadedScenes [loadedScenes.Count - 1] == arg0) {
			return;
		}
		
		loadedScenes.Add (arg0);
	}
	
	public static void LoadNextTile () {
		if (numTilesLoaded < NumLevelTiles) {
			SceneManager.LoadSceneAsync (NextTileName, LoadSceneMode.Additive);
			// Counted when the async load starts, not when it completes.
			numTilesLoaded++;
		}
	}
	
	public static void UnloadLastTile () {
			System.Object sceneLocker = loadedScenes;
			lock (sceneLocker) {
				// Keeps at most NUM_RUNTIME_TILES + 1 = 3 scenes, unloading the oldest first;
				// invalid or already unloaded scenes are only dropped from the list.
				while (loadedScenes.Count>TileSceneManager.NUM_RUNTIME_TILES+1) {
					Scene scene = loadedScenes [0];
					loadedScenes.RemoveAt (0);
					if (scene.IsValid () && scene.isLoaded) {
						SceneManager.UnloadScene (scene);
					}
				}
			}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
