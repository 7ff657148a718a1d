using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Drives a follow goal: picks a jittered point beside the followed object and either walks there
/// directly or, with barn behaviour on, plans a temporary route to it.
/// </summary>
public class FollowGoalProcessor : GoalProcessor
{
	public FollowGoalProcessor( Animal animal ) : base( animal )
	{
	}

	public override GoalStatus PerformGoalActions( Goal currentGoal )
	{
		var goal = currentGoal as FollowGoal;
		if( goal == null ) {
			return GoalStatus.Skipped;
		}

		if( goal.gameObject == null ) {           
			return GoalStatus.Failed;
		}

		// An action belonging to this goal or to one of its child goals counts as ours; anything
		// else must be cancelled or waited out first.
		if( animal.currentAction != null ) {
			if( animal.currentAction.goal != goal
			    && animal.currentAction.goal.parentGoal != goal )
			{
				// Another goal is being run right now
				// Cancel its action if possible and wait
				if( animal.currentAction.IsCancellable ) {
					animal.currentAction = null;
				}
				return GoalStatus.InProgress;
			}

			if( animal.currentAction.IsCompleted ) {
				// On completion the speed is set to gallop, so the next goal starts from a fast
				// pace.
				animal.currentSpeed = animal.MAX_GALLOP_SPEED; 
				return GoalStatus.Success;
			}
		}

		if( animal.currentGoal is RouteGoal ) {
			RouteGoal routeGoal = animal.currentGoal as RouteGoal;
			// A temporary route spawned by this goal that runs past its time limit is dropped, and
			// its object is destroyed after a 3 second delay.
			if( routeGoal.parentGoal == goal &&
			   routeGoal.routeToFollow.temporary &&
			   routeGoal.SecondsElapsed > routeGoal.MaximumDurationSeconds ) {
				UnityEngine.Object.Destroy( routeGoal.routeToFollow.gameObject, 3f );
				animal.currentGoal = null;
			}
		}

		if( !IsRunningGoalAction( currentGoal ) && !(animal.currentGoal is RouteGoal) ) {
			Vector3 lateralDirection = Quaternion.AngleAxis( -90f, Vector3.up ) * animal.Forward;
			float lateralOffset = Mathf.Min( goal.minDistance / 2, 3f );
			// Each axis gets a uniform offset in [-lateralOffset, lateralOffset]; with minDistance
			// 4 the offset is at most 2 m, and it is never more than 3 m.
			Vector3 randomOffset = new Vector3( lateralOffset - 2 * lateralOffset * UnityEngine.Random.value, 
			                                   0,
			                                   lateralOffset - 2 * lateralOffset * UnityEngine.Random.value );
			Vector3 positionToGo = goal.gameObject.transform.position + lateralDirection * goal.sideOffset + randomOffset;

			GameObject childGameObject = GameObjectUtils.gameObjectFromChild( goal.gameObject.transform );
			// Assumes the followed object, or a child found from it, carries an AnimalBehavior
			// whose animal is an Animal; otherwise this line throws.
			Animal followedAnimal = childGameObject.GetComponent<AnimalBehavior>().animal as Animal;

			// Metres per second times 3.6 gives km/h, then scaled randomly between 0.9 and 1.4.
			// For example, 5 m/s gives 18 to 25.2 km/h.
			float currentSpeedKMHours = followedAnimal.velocity.magnitude * 3.6f * (0.9f + 0.5f * UnityEngine.Random.value);
			if( currentSpeedKMHours < animal.MAX_WALK_SPEED ) { // follow at trot at least
				currentSpeedKMHours = animal.MAX_WALK_SPEED;
			}

			double distance = Vector3.Distance( animal.gameObject.transform.position, goal.gameObject.transform.position );
			if( distance > goal.maxDistance &&
			    currentSpeedKMHours < animal.MAX_SPEED ) {
				currentSpeedKMHours = animal.MAX_SPEED;
			}
			// This check runs after the maxDistance check, so past half of maxDistance the speed
			// is at least gallop even when MAX_SPEED is lower.
			if( distance > goal.maxDistance / 2 &&
			    currentSpeedKMHours < animal.MAX_GALLOP_SPEED ) { // catch up at gallop at least
				currentSpeedKMHours = animal.MAX_GALLOP_SPEED;
			}

			if( animal.barnBehaviourEnabled ) {
				// Route planning is throttled to one attempt every 5 seconds; an empty route
				// leaves the animal idle until the next attempt.
				if( animal.timing.SecondsSinceLastFollowFindRoute > 5 ) {
					animal.timing.lastFollowFindRouteDateTime = DateTime.Now;
					List<Vector3> route = animal.sensoryInput.findRouteToPoint( positionToGo );
					if( route.Count > 0 ) {
						// The route start distance is the current distance, kept between the idle
						// threshold and 9 m.
						float startRouteDistance = Mathf.Clamp( (float)distance, animal.IDLE_SPEED_THRESHOLD, 9f );
						GameObject routeGameObject = RouteFactory.CreateMandatoryTemporaryRoute( route, startRouteDistance );
						RouteGoal newRouteGoal = new RouteGoal( routeGameObject.GetComponent<Route>() );
						newRouteGoal.parentGoal = goal;
						newRouteGoal.maxDurationSeconds = 12f; // This route goal is mandatory, and should not interfer with
						// the goal to follow another horse
						// After this goal has finished it does not matter where to go to, if 
						// the horse will be further or closer to the pasture exit
						// The most important thing is not to let the horse down the rider
						animal.gameObject.GetComponent<AnimalBehavior>().AssignRouteGoal( newRouteGoal );
					}
				}
			} else {
				GoToPointAnimalAction action = new GoToPointAnimalAction( animal, positionToGo, currentSpeedKMHours, false );
				StartAction( action, goal );
			}
			goal.NumberOfActionsRun++;
		}

		return GoalStatus.InProgress;
	}

}
