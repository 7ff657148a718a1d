/*
 * Serializable course waypoint with a number, position, angle, role, action, camera preset and
 * speed. Position packs and unpacks the three coordinate fields as a Vector3.
 */
using UnityEngine;

[System.Serializable]
public class Waypoint {

	public int number;
	public float x;
	public float y;
	public float z;
	public float angle;
	public WaypointRoles waypointRole;
	public ActionTypes ActionType;
	public CameraPresetTypes CameraPresetType;
  public float speed = 20;

	public Waypoint() {}

	public Vector3 Position {
		get { 
			return new Vector3 (x, y, z);
		}
		set {
			x = value.x; y = value.y; z = value.z;
		}
	}

	public override string ToString() {
		return string.Format ("Waypoint {0}", number);
	}

	public string ToString2() {
		return string.Format ("[Waypoint {0} ({1},{2},{3}) speed={4} role={5}]", number, x, y, z, speed, waypointRole);
	}

}
