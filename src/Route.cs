/*
 * Unity component that builds an ordered route from child objects named Waypoint1, Waypoint2 and
 * so on. Start scans the children in numeric order, and AddWaypoint records each WaypointScript
 * and picks up start and finish by role. The first and last waypoints fill any role left unset.
 * Obstacle lookups search from the end, so with duplicate obstacle numbers the last match wins.
 */
using UnityEngine;
using System.Collections.Generic;

public class Route : MonoBehaviour {

	public const float DEFAULT_WAYPOINT_REACHED_DISTANCE = 2.0f;
	public const int MAXIMUM_NUMBER_OF_WAYPOINTS = 1000;

	public bool temporary = false;
	public RouteTypes type = RouteTypes.Mandatory;

	public float waypointReachedDistance = DEFAULT_WAYPOINT_REACHED_DISTANCE;
	private WaypointScript _startWaypoint;
	private WaypointScript _finishWaypoint;

	protected List<WaypointScript> _waypoints = new List<WaypointScript>();

	public int NumWaypoints { get { return _waypoints.Count; } }
	public List<WaypointScript> Waypoints { get { return _waypoints; } }

	public List<string> ObstacleNumbers {
		get {
			var obstacleNumbers = new List<string> ();
			foreach (var waypointScript in Waypoints) {
				// Selects by role rather than by component type, unlike the index lookups below.
				if (waypointScript.waypointRole == WaypointRoles.Obstacle) {
					var obstacleScript = waypointScript as ObstacleScript;
					obstacleNumbers.Add (obstacleScript.ObstacleNumber);
				}
			}
			return obstacleNumbers;
		}
	}

	public int NumObstacles { 
		get { 
			var counter = 0;
			foreach (var waypointScript in Waypoints) {
				if (waypointScript.waypointRole == WaypointRoles.Obstacle) {
					counter++;
				}
			}
			return counter;
		}
	}

	public string Name { get { return gameObject.name; } }

	public WaypointScript StartWaypoint { get { return _startWaypoint; } }
	public WaypointScript FinishWaypoint { get { return _finishWaypoint; } }

	/// <summary>
	/// Loads the waypoints named "Waypoint1", "Waypoint2", ... from the children of this route
	/// and sets the start and finish waypoints.
	/// </summary>
	public void Start() {
		// The list is replaced here, so earlier additions through Waypoints are rebuilt from
		// children. The scan stops at the first gap, so Waypoint1, Waypoint2 and Waypoint4 yield
		// two waypoints.
		_waypoints = new List<WaypointScript>();
		for (var i = 0; i < MAXIMUM_NUMBER_OF_WAYPOINTS; i++) { 
			int waypointIndex = i + 1;
			var waypointTransform = gameObject.transform.Find ("Waypoint" + waypointIndex);
			if (waypointTransform != null) {
				AddWaypoint (waypointTransform);
			} else {
				break;
			}
		}

		// Roles take precedence; first and last are used only when no child had the Start or
		// Finish role.
		if (_waypoints.Count > 0) {
			if (_startWaypoint == null) {
				_startWaypoint = _waypoints [0];
			}
			if (_finishWaypoint == null) {
				_finishWaypoint = _waypoints [_waypoints.Count - 1];
			}
		}
	}

	private void AddWaypoint(Transform waypointTransform) {
		var waypointObject = waypointTransform.gameObject;
		var waypoinScript = waypointObject.GetComponent<WaypointScript>();
		if (waypoinScript != null) {
			_waypoints.Add(waypoinScript);

			if (waypoinScript.waypointRole == WaypointRoles.Start) {
				_startWaypoint = waypoinScript;
			} else if (waypoinScript.waypointRole == WaypointRoles.Finish) {
				_finishWaypoint = waypoinScript;
			}
		} else {
			Debug.LogError ("Waypoint component " + waypointObject.name + " is missing in route " + Name);
		}
	}

	public int FindWaypointIndexForObstacleNumber(string obstacleNumber) {
		for (int i = Waypoints.Count - 1; i >= 0; i--) {
			var waypoint = Waypoints [i];
			if (waypoint is ObstacleScript) {
				var obstacle = waypoint as ObstacleScript;
				if (string.Equals (obstacleNumber, obstacle.ObstacleNumber)) {
					return i;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Finds the obstacle, steps back to the nearest plain waypoint, then walks back until an
	/// earlier obstacle or five steps, returning the index just after the stop. Example: with
	/// obstacles at 3 and 6, the obstacle at 6 gives plain waypoint 5 and a stop at 3, so 4 is
	/// returned. The result is -1 when the obstacle or a plain waypoint before it is missing.
	/// </summary>
	public int FindApprochWaypointIndexForObstacleNumber(string obstacleNumber, out List<int> intermediateObstacleWaypointIndices) {
		intermediateObstacleWaypointIndices = new List<int> ();
		int obstacleIndex = -1;
		int obstacleBeforeIndex = -1;
		int approachOutsideCornerWaypointIndex = -1;
		bool foundWaypoint = false;
		for (int i = Waypoints.Count - 1; i >= 0; i--) {
			var waypoint = Waypoints [i];
			if (waypoint is ObstacleScript) {
				var obstacle = waypoint as ObstacleScript;
				if (string.Equals (obstacleNumber, obstacle.ObstacleNumber)) {
					foundWaypoint = true;
					obstacleIndex = i;
					break;
				}
			}
		}
		if (!foundWaypoint) {
			return -1;
		}
		for (int i = obstacleIndex - 1; i >= 0; i--) {
			var waypoint = Waypoints [i];
			if (!(waypoint is ObstacleScript)) {
				obstacleBeforeIndex = i;
				break;
			}
		}
		if (obstacleBeforeIndex == -1) {
			return -1;
		}
		for (int i = obstacleBeforeIndex; i >= 0; i--) {
			var waypoint = Waypoints [i];
			if ((waypoint is ObstacleScript) || (obstacleBeforeIndex - i) >= 5) {
				approachOutsideCornerWaypointIndex = i + 1;
				break;
			}
		}
		// This is reached only when the walk hits index 0 without stopping, which needs
		// obstacleBeforeIndex below 5, so the result is 0.
		if (approachOutsideCornerWaypointIndex == -1) {
			approachOutsideCornerWaypointIndex = Mathf.Max (obstacleBeforeIndex - 5, 0);
		}
		return approachOutsideCornerWaypointIndex;
	}

}
