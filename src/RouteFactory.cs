/*
 * Builds a temporary mandatory route from a list of positions, with one child waypoint per
 * position at the given speed.
 */
using UnityEngine;
using System.Collections.Generic;

public class RouteFactory {

	public static GameObject CreateMandatoryTemporaryRoute(IList<Vector3> positions, float speed) {
		var routeGameObject = new GameObject ();
		var route = routeGameObject.AddComponent<Route> ();
		route.type = RouteTypes.Mandatory;
		route.temporary = true;
		for (var i = 0; i < positions.Count; i++) {
			var waypointIndex = i + 1;
			var waypointRole = WaypointRoles.None;
			// The first position gets the Start role and the last the Finish role, so a single
			// position gets only Start. The Waypoint1-onward names let Route.Start rebuild this
			// same list.
			if (i == 0) {
				waypointRole = WaypointRoles.Start;
			} else if (i == positions.Count - 1) {
				waypointRole = WaypointRoles.Finish;
			}
			var waypointGameObject = new GameObject ();
			waypointGameObject.transform.parent = routeGameObject.transform;
			waypointGameObject.name = "Waypoint" + waypointIndex;
			waypointGameObject.transform.position = positions [i];
			var waypointScript = waypointGameObject.AddComponent<WaypointScript> ();
			waypointScript.Speed = speed;
			waypointScript.waypointRole = waypointRole;
			route.Waypoints.Add (waypointScript);
		}
		return routeGameObject;
	}

}
