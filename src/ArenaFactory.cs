/*
 * Lists the built-in arenas and manages the one arena instance placed under the active terrain.
 * AddShowJumpingFacility first clears any existing instance through RemoveShowJumpingFacility. It
 * then loads a prefab through a chain of path fallbacks and positions it from the course's base
 * coordinates. ApplyCourseDesignTextureOnJumpingPlane works on its own, finding the plane by
 * object name and setting its texture and tiling.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ArenaFactory {
	
	public ArenaFactory ()
	{
	}

	/// <summary>
	/// A line with fewer than two fields is skipped; otherwise field 0 is the name and field 1 must
	/// exactly match an ArenaTypes member, because Enum.Parse throws on an unknown name and that
	/// ends the whole call.
	/// </summary>
	public static List<Arena> GetBuiltinArenas () {
		List<Arena> list = new List<Arena>();
		List<string[]> lines = BuiltInSpritePackages.ReadLinesAtPath (Paths.PathToArenasList);
		foreach (string[] a in lines) {
			if (a.Length < 2) continue;
			Arena arena = new Arena ();
			arena.name = a[0];
			arena.type = (ArenaTypes) System.Enum.Parse (typeof (ArenaTypes),	a[1]);
			list.Add (arena);
		}
		return list;
	}

	public static void AddShowJumpingFacility (CourseDesign courseDesign) {
		AddShowJumpingFacility (courseDesign, false);
	}

	public static void AddShowJumpingFacility (CourseDesign courseDesign, bool semiTransparent) {
		RemoveShowJumpingFacility ();
		// X and Z are the course base offset by 1000, and Y is the terrain height sampled at that
		// same point, so the arena sits on the ground.
		Vector3 position = new Vector3 (1000f+courseDesign.baseX, TerrainSensoryData.SampleHeight (new Vector3 (1000f+courseDesign.baseX, 0f, 1000f+courseDesign.baseZ)), 1000f+courseDesign.baseZ);
		string arenaName = !string.IsNullOrEmpty (courseDesign.ArenaName) ? courseDesign.ArenaName : "Outdoor";
		string resourcePath = Paths.PathToArena (arenaName, courseDesign.type, courseDesign.training, semiTransparent);
		// Lookup order is the requested type at the requested transparency, then the requested
		// type opaque, then ShowJumping at the requested transparency, then ShowJumping opaque;
		// each later step runs only while the prefab is still null.
		GameObject prefab = (GameObject)Resources.Load(resourcePath);
		if (prefab == null) {
			resourcePath = Paths.PathToArena (arenaName, courseDesign.type, courseDesign.training, false);
			prefab = (GameObject)Resources.Load(resourcePath);
		}
		if (prefab == null) {
			resourcePath = Paths.PathToArena (arenaName, CourseDesignTypes.ShowJumping, courseDesign.training, semiTransparent);
			prefab = (GameObject)Resources.Load(resourcePath);
		}
		if (prefab == null) {
			resourcePath = Paths.PathToArena (arenaName, CourseDesignTypes.ShowJumping, courseDesign.training, false);
			prefab = (GameObject)Resources.Load(resourcePath);
		}
		GameObject obj = GameObject.Instantiate (prefab);
		obj.transform.position = position;
		// RemoveShowJumpingFacility searches only under the terrain transform, so the instance has
		// to stay parented there to be found and replaced later.
		obj.transform.parent = Terrain.activeTerrain.transform;
	}

	public static void RemoveShowJumpingFacility () {
		if (Terrain.activeTerrain != null) {
			List<Transform> childrenToRemove = GameObjectUtils.SearchHierarchyAllTag (Terrain.activeTerrain.transform, "Arena");
			foreach (Transform child in childrenToRemove) {
				GameObject.Destroy (child.gameObject);
			}
		}
	}

	/// <summary>
	/// A missing plane is logged and the method returns. An empty texture name falls back to the
	/// first built-in terrain asset, and the same name keys the tiling lookup, which is applied
	/// equally on both axes.
	/// </summary>
	public static void ApplyCourseDesignTextureOnJumpingPlane (CourseDesign courseDesign) {
		var jumpingPlane = GameObject.Find ("JumpingPlane");
		if (jumpingPlane == null) {
			Debug.Log ("JumpingPlane not found in scene. Course design type = " + courseDesign.type);
			return;
		}

		string assetName = courseDesign.terrainTextureName;
		if (string.IsNullOrEmpty (assetName)) {
			assetName = BuiltInSpritePackages.TerrainAssetNames[0];
		}
		string path = Paths.BuiltInTerrainAssetPath (assetName);
		var texture = (Texture2D)Resources.Load (path);
		jumpingPlane.GetComponent<Renderer>().material.mainTexture = texture;
		jumpingPlane.GetComponent<Renderer>().material.SetTexture("_MainTex", texture);
		float scale = BuiltInSpritePackages.TerrainAssetNamesWithScale[assetName];
		jumpingPlane.GetComponent<Renderer>().material.mainTextureScale = new Vector2 (scale, scale);
	}
}
