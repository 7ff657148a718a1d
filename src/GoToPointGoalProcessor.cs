using UnityEngine;

/// <summary>
/// Walks the animal to a fixed point at the goal's speed. Returns Skipped, not InProgress, while
/// the walk is running.
/// </summary>
public class GoToPointGoalProcessor : GoalProcessor
{
	public GoToPointGoalProcessor( Animal animal ) : base( animal )
	{
	}

	public override GoalStatus PerformGoalActions( Goal currentGoal )
	{
		var goal = currentGoal as GoToPointGoal;
		if( goal == null ) {
			return GoalStatus.Skipped;
		}

		// Speeds below the idle threshold would never move the animal, so the goal fails at once
		// instead of hanging.
		if( goal.targetSpeed < animal.IDLE_SPEED_THRESHOLD ) {
			// Cannot move with this speed, doing nothing
			return GoalStatus.Failed;
		}

		if( goal.IsCorrectionGoal && animal.currentGoal is RouteGoal ) {
			RouteGoal routeGoal = animal.currentGoal as RouteGoal;
			// Only when at least two waypoints remain after the current one, so the index stays
			// inside the route. Obstacle waypoints are never skipped.
			if( routeGoal.currentWaypointIndex < routeGoal.routeToFollow.NumWaypoints - 2 ) {
				for( int i = 0; i < 2; i++ ) {
					// Move forward to information route goal about correction goal executed
					// so that route goal could show error feedback to the player
					if( !(routeGoal.CurrentWaypoint is ObstacleScript) ) {
						routeGoal.currentWaypointIndex++;
					}
				}
				goal.IsCorrectionGoal = false; // Needed for route goal to ignore it in the ProcessRoutePoints
			}
		}

		// Distance is measured in the horizontal plane, so height differences in the terrain do
		// not keep the goal from counting as near.
		Vector3 pointOnAnimalsLevel = new Vector3( goal.targetPoint.x,
		                                          animal.GetPosition().y,
		                                           goal.targetPoint.z );
		float distance = Vector3.Distance( animal.GetPosition(), pointOnAnimalsLevel );
		// Reachability is only tested within 6 m; farther points are approached regardless.
		if( distance < 6f && !animal.sensoryInput.CanGoToPoint( goal.targetPoint ) ) {
			return GoalStatus.Failed;
		}

		if( !IsRunningGoalActionOfType( currentGoal, typeof( GoToPointAnimalAction ) ) ) {
			GoToPointAnimalAction action = new GoToPointAnimalAction( animal, goal.targetPoint, goal.targetSpeed, goal.stopAtTargetPoint );
			StartAction( action, goal );
			goal.NumberOfActionsRun++;
		}

		if( animal.currentAction != null && animal.currentAction.goal == currentGoal && animal.currentAction.IsCompleted ) {
			return GoalStatus.Success;
		}

		return GoalStatus.Skipped;
	}

}
