/*
 * Follows a Route waypoint by waypoint, with currentWaypointIndex marking progress. Lookahead
 * properties return the waypoint at the index, one after it or two after it, or null once past the
 * end. The obstacle lookups scan forward from the index for waypoints whose role is Obstacle. The
 * goal is non-critical, has priority 300, allows 100 actions and takes its time limit from
 * maxDurationSeconds.
 */
using UnityEngine;

/// <summary>
/// A class of goals leads a horse from one position to another
/// through a route consisting of one or more waypoints.
/// </summary>
/// 
public class RouteGoal : Goal
{
	public Route routeToFollow = null;
	public int currentWaypointIndex = 0;
	public float maxDurationSeconds = float.MaxValue;
	public bool isStarted = false;
	public bool isFinished = false;

	public RouteGoal (Route routeToFollow)
	{
		this.routeToFollow = routeToFollow;
	}

	public WaypointScript CurrentWaypoint {

		get {
			// Returns null once the index reaches NumWaypoints; with 3 waypoints and index 2 the
			// current waypoint is the last one and NextWaypoint is null.
			if (currentWaypointIndex < routeToFollow.NumWaypoints) {
				return routeToFollow.Waypoints [currentWaypointIndex];
			}
			else {
				return null;
			}
		}

	}

	public WaypointScript NextWaypoint {

		get {
			if (currentWaypointIndex+1 < routeToFollow.NumWaypoints) {
				return routeToFollow.Waypoints [currentWaypointIndex + 1];
			}
			else {
				return null;
			}
		}

	}
	
	public WaypointScript NextNextWaypoint {
		
		get {
			if (currentWaypointIndex+2 < routeToFollow.NumWaypoints) {
				return routeToFollow.Waypoints [currentWaypointIndex + 2];
			}
			else {
				return null;
			}
		}
		
	}

	public override bool IsCritical {
		get {
			return false;
		}
	}

	// This length of time has to be enough to overcome obstacles and water bodies.
	public override float MaximumDurationSeconds {
		get {
			return maxDurationSeconds;
		}
	}
	
	public override int MaximumNumberOfActionsAllowed {
		get {
			return 100;
		}
	}

	public override int Priority {
		get {
			return 300;
		}
	}
	
	// Next obstacle means the next to the currently approached waypoint
	public ObstacleScript NextObstacle
	{
		get
		{	
			// The scan starts at the current waypoint itself, so an obstacle being approached
			// counts as the next one.
			for (int i=currentWaypointIndex;i < routeToFollow.NumWaypoints; i++)
			{	
				WaypointScript currWaypoint = routeToFollow.Waypoints [i];
				if (currWaypoint.waypointRole == WaypointRoles.Obstacle)
				{
					// The as cast gives null if a waypoint has the Obstacle role but is not an
					// ObstacleScript.
					ObstacleScript currObstacle = currWaypoint as ObstacleScript;
					return currObstacle;
				}	
			}
			return null;
		}
		
	}
	
	public Vector3 NextObstaclePosition
	{
		get
		{
			ObstacleScript currObstacle = NextObstacle;
			if (currObstacle != null)
			{
				return currObstacle.Position;
			}
			
			// Vector3.zero is returned when no obstacle waypoint remains from the current index
			// on.
			return Vector3.zero;
		}
	}
	
	public ObstacleScript NextNextObstacle
	{
		get
		{	
			bool thisIsTheFirst = true;
			for (int i=currentWaypointIndex;i < routeToFollow.NumWaypoints; i++)
			{	
				WaypointScript currWaypoint = routeToFollow.Waypoints [i];
				if (currWaypoint.waypointRole == WaypointRoles.Obstacle)
				{
					// The first obstacle found is skipped; with obstacles at indices 1 and 4 and
					// index 0, this returns the one at 4.
					if (thisIsTheFirst)
					{
						thisIsTheFirst = false;
						continue;
					}
					
					ObstacleScript currObstacle = currWaypoint as ObstacleScript;
					return currObstacle;
				}	
			}
			return null;
		}
		
	}
	
	public Vector3 NextNextObstaclePosition
	{
		get
		{
			ObstacleScript currObstacle = NextNextObstacle;
			if (currObstacle != null)
			{
				return currObstacle.Position;
			}
			
			// Vector3.zero is returned when fewer than two obstacle waypoints remain.
			return Vector3.zero;
		}
	}

	public override string ToString ()
	{
		return string.Format ("[RouteGoal: Route={0} currentWaypointIndex={1}, CurrentWaypoint={2}, NextWaypoint={3}]",
		                       routeToFollow, currentWaypointIndex, CurrentWaypoint, NextWaypoint);
	}
}
