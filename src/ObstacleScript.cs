/*
 * Obstacle waypoint component that carries its number and destroys its assigned number texture
 * when destroyed.
 */
using UnityEngine;
using System;

public class ObstacleScript : WaypointScript {

	public string ObstacleNumber;

	public Texture2D NumberTextureToDestroyOnDestroy;

	void OnDestroy() {
		try {
			if (NumberTextureToDestroyOnDestroy != null) {
				Destroy (NumberTextureToDestroyOnDestroy);
				NumberTextureToDestroyOnDestroy = null;
			}
		} catch (Exception e) {
			Debug.Log (e);
		}
	}

}
