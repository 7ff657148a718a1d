/*
 * On the first trigger entry, starts a coroutine that waits one frame, then trims old tile scenes
 * through TileSceneManager.UnloadLastTile and logs any exception.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class UnloadLastTerrainTileScript : MonoBehaviour {
	
	/// <summary>
	/// Latch so the trigger acts only once.
	/// </summary>
	bool unloaded = false;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnTriggerEnter (Collider other) {
		if (unloaded) {
			return;
		}
		Debug.Log ("UnloadLastTerrainTileScript OnTriggerEnter");
		unloaded = true;
		
		try {
			StartCoroutine (Unload());
		} catch (Exception e) {
			Debug.Log (e);
		}
	}
	
	IEnumerator Unload() {
		yield return null;
		
		try {
			TileSceneManager.UnloadLastTile ();
		} catch (Exception e) {
			Debug.Log (e);
		}
		yield return null;
	}
	
}
