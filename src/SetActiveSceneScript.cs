/*
 * On the first trigger entry, finds the loaded tile scene whose Terrain root object directly
 * parents this object, and makes that scene active.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

public class SetActiveSceneScript : MonoBehaviour {
	
	/// <summary>
	/// Latch so that later trigger entries do nothing.
	/// </summary>
	bool sceneSet = false;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnTriggerEnter(Collider other) {
		
		
		try {
			
			if (sceneSet) {
				return;
			}
			
			sceneSet = true;

			// Locks the shared scene list, the same object that UnloadLastTile locks.
			System.Object sceneLocker = TileSceneManager.loadedScenes;
			lock (sceneLocker) {

				foreach (Scene aScene in TileSceneManager.loadedScenes) {
					if (!aScene.IsValid()) {
						continue;
					}
					
					foreach (GameObject go in aScene.GetRootGameObjects()) {
						if (go.name.StartsWith ("Terrain")) {
							
							foreach (Transform trans in go.transform) {
								if (trans==this.transform) {
									
									SceneManager.SetActiveScene (aScene);
									
									return;
								}
							}
						}
					}
					
				}
			}
		
		} catch (Exception e) {
			Debug.Log (e);
		}
	}
}
