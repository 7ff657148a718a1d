/*
 * Plain data for obstacle detection: ObstacleCheckInfo pairs a hit object and raycast with its
 * distance and size, and finds the waypoint that owns the object. ObstacleSize holds serializable
 * dimensions.
 */
using System;
using UnityEngine;

public class ObstacleCheckInfo {
	public GameObject gameObject;
	public RaycastHit hit;
	/// <summary>
	/// MaxValue means not yet measured, so any real hit is closer.
	/// </summary>
	public float distance = float.MaxValue;
	public ObstacleSize obstacleSize;

	public WaypointScript ParentWaypoint {
		get {
			if (gameObject == null) {
				return null;
			}
			Transform transform = gameObject.transform;
			// Starts at the parent and stops at the first ancestor whose name contains "Waypoint";
			// that ancestor may still lack a WaypointScript.
			do {
				transform = transform.transform.parent;
			} while (transform != null && !transform.name.Contains ("Waypoint"));
			if (transform != null) {
				WaypointScript waypointScript = transform.gameObject.GetComponent<WaypointScript> ();
				return waypointScript;
			}
			return null;
		}
	}

	public override string ToString()
	{
		// Prints hit.distance rather than the distance field and needs gameObject to be set.
		return string.Format ("[ObstacleCheckInfo obstacle={0} distance={1} obstacleSize={2}]", this.gameObject.name, this.hit.distance, this.obstacleSize);
	}
}

[System.Serializable]
public class ObstacleSize {
	public float height;
	public float length;
	public float frontHeight;
	public float endHeight;

	public ObstacleSize() {
	}
	/// <summary>
	/// frontHeight and endHeight stay 0.
	/// </summary>
	public ObstacleSize(float height, float length) {
		this.height = height;
		this.length = length;
	}

	public override string ToString()
	{
		return string.Format("[ObstacleSize height = {0}, length = {1}, frontHeight={2}, endHeight={3}]", height, length, frontHeight, endHeight);
	}
}
