/*
 * Drives a graze goal. It first checks that the food item exists, is edible by this animal, still
 * has quantity, and can be reached. It succeeds once this goal's GrazeAnimalAction reports the
 * food eaten, and starts grazing when the animal is in position. Otherwise it starts a
 * GoToPointAnimalAction toward the food. While that walk runs, it keeps the walk's target and
 * graze height current and eases the head toward a height chosen once near the food.
 */
using UnityEngine;

public class GrazeGoalProcessor : GoalProcessor
{
	public GrazeGoalProcessor( Animal animal ) : base( animal )
	{
	}
	
	public override GoalStatus PerformGoalActions( Goal currentGoal )
	{
		var goal = currentGoal as GrazeGoal;
		if( goal == null ) {
			return GoalStatus.Skipped;
		}

		var foodItem = goal.grazedFoodGameObject.GetComponent( "FoodItem" ) as FoodItem;
		if( foodItem == null ) {
			return GoalStatus.Failed;
		}

		if( !animal.CanEatFoodType( foodItem.type ) ) { // Perhaps spawner could prevent adding food this way, but there might be other processes
			return GoalStatus.Failed;
		}
		if( foodItem.quantity <= 0 ) {
			return GoalStatus.Failed;
		}

		// Within 5 units of the target, an unreachable point fails the goal instead of starting
		// another walk.
		if( Vector3.Distance( animal.GetPosition(), goal.targetPoint ) < 5f && !animal.sensoryInput.CanGoToPoint( goal.targetPoint ) ) {
			return GoalStatus.Failed;
		}

		GrazeAnimalAction grazeAction = animal.currentAction as GrazeAnimalAction;
		if( grazeAction != null
		    && grazeAction.goal == goal
		    && grazeAction.FoodEaten ) {
			return GoalStatus.Success;
		}

		if( !IsRunningGoalAction( goal ) && animal.IsInPositionToGraze( goal.grazedFoodGameObject ) ) {
			Debug.Log( animal.Name + " is in position to graze" );
			// A graze action is started only if none is current. The goal stays InProgress either
			// way.
			if( grazeAction == null ) {
				GrazeAnimalAction action = new GrazeAnimalAction( animal );
				StartAction( action, goal );
				goal.NumberOfActionsRun++;
			}
			return GoalStatus.InProgress;
		}

		if( !IsRunningGoalAction( currentGoal ) ) {
			float distance = Vector3.Distance( animal.gameObject.transform.position, goal.targetPoint );
			float startSpeed = animal.IDLE_SPEED_THRESHOLD * 1.5f;
			// Example start speeds: at 20 units with jumpAtStart, 0.8 × MAX_GALLOP_SPEED; at 10
			// units without it, 0.7 × MAX_TROT_SPEED; at 5 units, 0.75 × MAX_WALK_SPEED; at 3
			// units or less, 1.5 × IDLE_SPEED_THRESHOLD.
			if( distance > 14f ) {
				startSpeed = goal.jumpAtStart ? animal.MAX_GALLOP_SPEED * 0.8f : animal.MAX_TROT_SPEED * 0.8f;
			} else if( distance > 8f ) {
				startSpeed = goal.jumpAtStart ? animal.MAX_GALLOP_SPEED * 0.7f : animal.MAX_TROT_SPEED * 0.7f;
			} else {
				if( distance > 3f ) {
					startSpeed = animal.MAX_WALK_SPEED * 0.75f;
				}
			}
			GoToPointAnimalAction action = new GoToPointAnimalAction( animal, goal.targetPoint, startSpeed, true );
			StartAction( action, goal );
			goal.NumberOfActionsRun++;
		} else if( animal.currentAction is GoToPointAnimalAction ) {
			GoToPointAnimalAction action = animal.currentAction as GoToPointAnimalAction;
			action.targetPoint = goal.targetPoint;

			float foodHeight = animal.sensoryInput.foodYOverTerrain( goal.grazedFoodGameObject );
			action.grazePositionHeight = foodHeight;

			if( !goal.headPositionSet ) {
				if( Vector3.Distance( animal.GetGrazePosition(), goal.targetPoint ) < goal.headPositionSetDistance ) {
					// The head height is chosen only once per goal. Example: foodHeight 0.6 gives
					// 0.4 + 0.1 + up to 0.2, so 0.5 to 0.7, and any result above 1 is capped at 1.
					goal.headPosition = ((float)(foodHeight / 1.5f)) + 0.1f + UnityEngine.Random.value * 0.2f;
					if( goal.headPosition > 1 ) {
						goal.headPosition = 1;
					}
					goal.headPositionSet = true;
				}
			}
			if( Mathf.Abs( animal.headPosition - goal.headPosition ) > 0.05f ) {
				// The Lerp by Time.deltaTime closes a fraction of the gap each call and stops once
				// the head is within 0.05 of the goal height.
				animal.headPosition = Mathf.Lerp( animal.headPosition, goal.headPosition, Time.deltaTime );
			}
		}

		return GoalStatus.InProgress;
	}
}
