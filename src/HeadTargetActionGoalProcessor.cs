/*
 * Turns an animal's head toward a goal's target, optionally walking to it, and then starts the
 * goal's action. Each call measures horizontal distance at neck height and runs stages gated by
 * the goal's distance thresholds: walk to the target, adjust head height using the mouth bone, and
 * turn the head toward the target. The action starts once the animal is close enough or enough
 * time has passed. Neck speeds scale with pedigree agility and are set once, at construction.
 */
using UnityEngine;

public class HeadTargetActionGoalProcessor : GoalProcessor
{
	const float neckPosY = 1.2f;
	float moveUpDownSpeed = 0f; // deg per sec
	float moveLeftRightSpeed = 0f; // deg per sec

	Transform mouth;

	public HeadTargetActionGoalProcessor( Animal animal ) : base( animal )
	{
		// The mouth bone is looked up once here. Every later call reads its position and forward
		// direction.
		mouth = GameObjectUtils.SearchHierarchy( animal.gameObject.transform, "G_Chelust_1" ); // G_Chelust_1 (bone) is mouth bone - at the end of the head

		// Make agile horses move neck faster
		moveUpDownSpeed = 20f * animal.GetPedigree().agility;
		moveLeftRightSpeed = 20f * animal.GetPedigree().agility;
	}
	
	public override GoalStatus PerformGoalActions( Goal currentGoal )
	{
		var goal = currentGoal as HeadTargetActionGoal;
		// Both points use the same y, so the measured distance ignores height differences.
		Vector3 animalsPointXY = new Vector3( animal.GetGrazePosition().x,
		                                      animal.GetGrazePosition().y + neckPosY,
		                                      animal.GetGrazePosition().z );
		Vector3 headTargetPointXY = new Vector3( goal.headTarget.position.x,
		                                         animal.GetGrazePosition().y + neckPosY,
		                                         goal.headTarget.position.z );
		float horizontalDistanceToTarget = Vector3.Distance( animalsPointXY, headTargetPointXY );

		// Go to target
		if( goal.goToTarget && horizontalDistanceToTarget > goal.targetReachedDistance ) {
			if( !IsRunningGoalActionOfType( goal, typeof( GoToPointAnimalAction ) ) ) {
				GoToPointAnimalAction action = new GoToPointAnimalAction( animal, goal.headTarget.position, goal.goToTargetSpeed, true );
				// For grazing, the walk stops at 90% of targetReachedDistance, so it ends inside
				// the reach distance. Other actions stop within 2 units.
				action.maxDistanceToTargetAtStop = ( goal.actionType != ActionTypes.Graze ) ? 2f : goal.targetReachedDistance * 0.9f;
				action.stopAtTargetPoint = true;
				action.grazePositionHeight = neckPosY;
				StartAction( action, goal );
			} else {
				// While already walking, the target position is re-read each call, so a moving
				// target is followed.
				var action = animal.currentAction as GoToPointAnimalAction;
				if( action != null ) {
					action.targetPoint = goal.headTarget.position;
				}
			}
		}

		// Adjust head vertical position
		if( horizontalDistanceToTarget < goal.startAdjustHeadVerticalPositionToTargetDistance ) {
			if( goal.headTarget.GetComponent<AnimalBehavior>() != null ) { // Simply raise head for another animal
				animal.headPosition = 1;
			} else {
				float targetYAddition = (goal.actionType != ActionTypes.Graze) ? 0 : 0.15f;
				float headTargetHeight = goal.headTarget.transform.position.y + targetYAddition;

				float movingHeadByPointDistance = headTargetHeight - mouth.position.y;
				if( Mathf.Abs( movingHeadByPointDistance ) > 0.08f ) {
					// The step is the gap clamped to 0.02–0.3, signed, times speed and
					// fixedDeltaTime. Example: a gap of 0.5 with agility 1 (speed 20) and
					// fixedDeltaTime 0.02 gives 0.3 × 20 × 0.02 = 0.12 per call. Gaps of 0.08 or
					// less are ignored.
					animal.headPosition = animal.headPosition + Mathf.Clamp( Mathf.Abs( movingHeadByPointDistance ), 0.02f, 0.3f ) * Mathf.Sign( movingHeadByPointDistance ) * moveUpDownSpeed * Time.fixedDeltaTime;
					animal.headPosition = Mathf.Clamp( animal.headPosition, goal.minimumHeadPosition, neckPosY );
				}
			}
		}

		// Look towards target
		if( horizontalDistanceToTarget < goal.startLookAtTargetDistance ) {
			Vector3 mouthDirection = mouth.TransformDirection( Vector3.forward );
			mouthDirection.y = 0;
			Vector3 targetDirection = (goal.headTarget.position - animal.GetPosition()).normalized;
			targetDirection.y = 0;
			float angle = DirectionUtils.AngleBetweenDirections( mouthDirection, targetDirection );
			if( Mathf.Abs( angle ) > 10f ) {
				// Same scheme for turning: the angle is clamped to 2–30 degrees, angles of 10
				// degrees or less are ignored, and the result stays within ±maximumHeadTurnAngle.
				animal.lookAngleDegrees += Mathf.Clamp( Mathf.Abs( angle ), 2f, 30f ) * Mathf.Sign( angle ) * moveLeftRightSpeed * Time.fixedDeltaTime;
				animal.lookAngleDegrees = Mathf.Clamp( animal.lookAngleDegrees, -goal.maximumHeadTurnAngle, goal.maximumHeadTurnAngle );
			}
		}

		// Perform action
		if( horizontalDistanceToTarget < goal.startActionDistanceToTarget || goal.SecondsElapsed > goal.startActionSecondsAfterGoalStart ) {
			// The action stage is reached when the animal is close enough or the goal has run past
			// startActionSecondsAfterGoalStart. ActionTypes.None succeeds at once.
			switch( goal.actionType ) {
			case ActionTypes.None:
				return GoalStatus.Success;
			default:
				if( !IsRunningGoalAction( goal ) ) {
					// actionStarted tells "never started" apart from "started and finished". Once
					// the started action is no longer this goal's current action, the goal
					// succeeds instead of starting the action again.
					if( goal.actionStarted ) {
						return GoalStatus.Success;
					}
					AnimalAction action = SimpleActionGoalProcessor.CreateActionOfType( animal, goal.actionType, goal.actionParams );

					StartAction( action, goal );
					goal.actionStarted = true;
				}
				break;
			}
		}

		return GoalStatus.InProgress;
	}

}
