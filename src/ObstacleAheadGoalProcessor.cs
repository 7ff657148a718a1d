using System;
using UnityEngine;

/// <summary>
/// Handles an obstacle ahead by jumping, steering round it or slowing down. For jumps it plans the
/// approach so that a whole number of strides, plus half a stride, ends at the takeoff point.
/// </summary>
public class ObstacleAheadGoalProcessor : GoalProcessor
{
	float modelJumpLengthCoeff;
	float modelJumpHeightCoeff;

	StrideData strideData;

	public ObstacleAheadGoalProcessor( Animal animal ) : base( animal )
	{
		strideData = SpritePackages.LoadStrideData( animal.Type );
		for( int i = 0; i < strideData.data.Length; i++ ) { // Strides depend on animals length
			// This scales the data in place on the loaded StrideData; if LoadStrideData returns a
			// shared instance, every processor built for the same type scales it again.
			strideData.data[i][2] *= animal.gameObject.transform.localScale.z; // x, y are stride length and babsolute speed (absolute is not used)            
		}
		// Smaller models get a reduced jump: height by scale^1.33 and length by scale^2, so 0.8
		// gives about 0.74 and 0.64. Scales of 1 or more keep 1.
		modelJumpHeightCoeff = (animal.gameObject.transform.localScale.y >= 1f) ? 1f : Mathf.Pow( animal.gameObject.transform.localScale.y, 1.33f );
		modelJumpLengthCoeff = (animal.gameObject.transform.localScale.z >= 1f) ? 1f : Mathf.Pow( animal.gameObject.transform.localScale.z, 2.0f );
	}
	
	public override GoalStatus PerformGoalActions( Goal currentGoal )
	{
		var goal = currentGoal as ObstacleGoal;

		if( goal != null ) {
			// A zero lastPosition means no earlier iteration. After that the per-call travel is
			// averaged with weight 1/2, and later used as a threshold for jump timing.
			if( goal.lastPosition != Vector3.zero ) {
				float absoluteDist = Vector3.Distance( animal.GetPosition(), goal.lastPosition );
				if( goal.averageDistanceBetweenIterations > 0f ) {
					goal.averageDistanceBetweenIterations = goal.averageDistanceBetweenIterations / 2 + absoluteDist / 2;
				} else {
					goal.averageDistanceBetweenIterations = absoluteDist;
				}
			}

			switch( goal.obstacleAheadOvercome ) {
			case ObstacleOvercomeType.Jump:
				DoJump( goal );
				break;
			case ObstacleOvercomeType.Round:
				DoRound( goal );
				break;
			case ObstacleOvercomeType.SlowDown:
				DoSlowDown( goal );
				break;
			case ObstacleOvercomeType.Undetermined:
				Debug.Log( "ObstacleOvercomeType is Undetermined" );
				break;
			}
			// Recorded after the action work so that the next call measures one iteration's
			// travel.
			goal.lastPosition = animal.GetPosition();
			if( animal.currentAction != null && animal.currentAction.goal == currentGoal && animal.currentAction.IsCompleted ) {
				if( animal.currentAction is JumpRefuseAnimalAction || animal.currentAction is FallAnimalAction ) {
					return GoalStatus.Failed;
				}
				// A finished turn with something still within 2 m keeps the goal running, so
				// another turn is chosen on the next call.
				if( animal.currentAction is TurnAnimalAction && animal.sensoryInput.CheckForObstacleAhead( 0f, 2f ) != null ) {
					return GoalStatus.InProgress; // Run turn action more to avoid obstacle, and check again if the obstacle exists after turn
				}
				return GoalStatus.Success;
			} else {
				return GoalStatus.InProgress;
			}
		}

		return GoalStatus.Skipped;
	}

	void DoJump( ObstacleGoal goal )
	{
		if( IsRunningGoalActionOfType( goal, typeof( FallAnimalAction ) ) ) {
			return;
		}

		if( IsRunningGoalActionOfType( goal, typeof( JumpRefuseAnimalAction ) ) ) {
			return;
		}

		if( IsRunningGoalActionOfType( goal, typeof( JumpAnimalAction ) ) ) {
			// Only in the second half of the jump is the turn rate aimed at the next waypoint, so
			// the takeoff stays straight.
			if( animal.currentAction.normalizedTime > 0.5 && animal.routeGoal != null ) {
				// Turn slightly towards the next waypoint
				int nextWaypointIndex = animal.routeGoal.currentWaypointIndex + 1;
				if( animal.routeGoal.routeToFollow.Waypoints.Count > nextWaypointIndex ) {
					WaypointScript nextWaypoint = animal.routeGoal.routeToFollow.Waypoints[nextWaypointIndex];
					float angleToNextWaypoint = animal.sensoryInput.angleToPointAhead( nextWaypoint.transform.position );
					animal.directionChangeDegreesPerSecond = angleToNextWaypoint;
				}
			}
			// Wait for jump to finish
			return;
		}

		float currentAnimationCycleTravelDistance = animal.timing.OneAnimationCycleDistance;
		// The distance left in the current animation cycle; the jump can only begin after it.
		float currentGoalActionFinishDistance = currentAnimationCycleTravelDistance * (1 - animal.timing.LastNormalizedTime);

		// The takeoff distance grows with height, shrinks with length and is scaled for model
		// size. For example, with h=1.2, length 0.6 and coefficient 1: 0.43+1.26-0.18 = 1.51 m.
		float jumpStartingBeforeObstacleDistance = 0.43f * modelJumpHeightCoeff + goal.obstacleSize.height * 1.05f * modelJumpHeightCoeff - goal.obstacleSize.length / 3.33f * modelJumpHeightCoeff; // 0.43f is necessary length for a jump, length is also needed to keep distance dependant on the angle of jump (0.3f => 1m)
		jumpStartingBeforeObstacleDistance += goal.obstacleSize.frontHeight - goal.obstacleSize.endHeight;
		// For long obstacles (over 1.7 m) the takeoff is never closer than the front height.
		if( goal.obstacleSize.length > 1.7f && jumpStartingBeforeObstacleDistance < goal.obstacleSize.frontHeight ) {
			jumpStartingBeforeObstacleDistance = goal.obstacleSize.frontHeight;
		}
		float angleXZ = animal.sensoryInput.angleToPointAhead( goal.obstacleAhead.transform.position ) * (float)Math.Cos( animal.currentFrontBackRotationAngleDeg * Mathf.Deg2Rad ); // if obstacle is at the same level, the angle is low
		float distance = animal.sensoryInput.DistanceToGameObjectAhead( goal.obstacleAhead, animal.crossCountryJumps ? 16 : 12);

		// Cross country chances
		if( animal.crossCountryJumps && !goal.crossCountryDetected ) { // Not goal.crossCountry, because it is not defined before shortage
			// Cross-country adds 0.8 m of length and 0.5 m of advance until detection; the
			// height-based advance below is added only once, on detection.
			goal.addedJumpLengthMeters = 0.8f;
			goal.addedJumpAdvanceMeters = goal.addedJumpLengthMeters / 1.6f;
		}
		if( animal.crossCountryJumps && !goal.crossCountryDetected && distance < 2.5f ) {
			float obstacleHeight = TerrainSensoryData.SampleHeight( goal.obstacleAhead.transform.position );
			float animalHeight = TerrainSensoryData.SampleHeight( animal.GetPosition() );
			float heightDifference = Mathf.Abs( obstacleHeight - animalHeight );
			goal.crossCountryDetected = true;
			// Uphill obstacles add 0.25 to 0.4 m of height and up to 0.4 m of advance. Downhill
			// ones add 0.25 m of height and bring the takeoff up to 0.3 m closer.
			if( obstacleHeight > animalHeight + 0.01f ) {
				goal.addedJumpHeightMeters = Mathf.Clamp( heightDifference, 0.25f, 0.4f );
				goal.addedJumpAdvanceMeters += Mathf.Clamp( heightDifference, 0f, 0.4f );
			} else {
				goal.addedJumpHeightMeters = 0.25f;
				goal.addedJumpAdvanceMeters += Mathf.Clamp( -heightDifference, -0.3f, 0f );
			}
		}

		jumpStartingBeforeObstacleDistance += goal.addedJumpAdvanceMeters;

		float farthestPossibleForHighObstacleTakeoffPosition = (animal.crossCountryJumps ? goal.obstacleSize.height + 0.25f : 2f) * modelJumpLengthCoeff;

		// Cannot jump higher without speeding up
		if( goal.obstacleSize.length > 0.9f || goal.obstacleSize.height > 1.6f ) {
			if( jumpStartingBeforeObstacleDistance > farthestPossibleForHighObstacleTakeoffPosition ) {
				jumpStartingBeforeObstacleDistance = farthestPossibleForHighObstacleTakeoffPosition;
			}
		}

		// The coefficient is squared twice here, so a 0.8 scale gives 1.07 × 0.41 ≈ 0.44 m.
		float closestPossibleTakeoffPositionSmallObstacle = (animal.crossCountryJumps ? 1.35f : 1.07f) * modelJumpLengthCoeff * modelJumpLengthCoeff;
		if( jumpStartingBeforeObstacleDistance < closestPossibleTakeoffPositionSmallObstacle ) {
			jumpStartingBeforeObstacleDistance = closestPossibleTakeoffPositionSmallObstacle;
		}

		float distanceToJumpStart = distance - jumpStartingBeforeObstacleDistance;
		float distanceToJumpFinish = distanceToJumpStart - currentGoalActionFinishDistance;

		goal.currentDistanceToObstacle = distance;
		goal.currentDistanceToJumpPosition = distanceToJumpStart;

		// Received distance must be (approximately) integer times stride wide
		// Choosing stride wide for approaching obstacle
		int numApproachStepsLeft = 0;
		float smallestStrideError = Single.MaxValue;
		Vector3 lscale = animal.gameObject.transform.localScale;
		float strideStep = lscale.z; // Speed is proportional to animal body length
		float approachStepLength = strideData.MinStride * strideStep;
		float strideApproximationStep = 0.02f * strideStep;
		// Should use MaxStride but it might too large for horses which do not run
		// And use MinStride, which depends on velocity, for horses which gallop
		for( float larger = strideData.MaxStride * strideStep; larger > strideData.MinStride * strideStep; larger -= strideApproximationStep ) {
			int numSteps = Mathf.RoundToInt( distanceToJumpFinish / larger - 0.5f );
			float strideError = Mathf.Abs( distanceToJumpFinish - larger * (numSteps + 0.5f));
			if( strideError < smallestStrideError ) {
				numApproachStepsLeft = numSteps;
				approachStepLength = larger;
				smallestStrideError = strideError;
			}
			if( strideError < 0.1f ) {
				break;
			}
		}
		goal.approachStepLength = approachStepLength;
		goal.numApproachStepsLeft = numApproachStepsLeft;
		// The approach speed is only updated near the end of a cycle (normalized time over 0.8),
		// so the pace changes at stride boundaries.
		if( numApproachStepsLeft >= 0 && animal.timing.LastNormalizedTime > 0.8 ) {
			// Horse can trot lighter so computed approach speed may be unsufficient for the horse to
			// walk with this stride after slowing down. We should consider this
			// Speed is proportional to animal body length
			goal.approachStepSpeed = strideData.SpeedForStride( approachStepLength ) / strideStep;
			goal.lastAnimationCycleDistance = currentAnimationCycleTravelDistance;
		}
		bool controllerGivesSpeed = false;
		// A speed command under 90% of trot in the last 0.2 s overrides the planned approach
		// speed.
		if( animal.timing.SecondsSinceLastSpeedAndDirectionCommandTime < 0.2f ) {
			if( animal.lastSpeedSetByPlayer < animal.MAX_TROT_SPEED * 0.90f ) {
				controllerGivesSpeed = true;
			}
		}
		if( controllerGivesSpeed ) {
			animal.currentSpeed = animal.lastSpeedSetByPlayer;
		} else {
			if( goal.approachStepSpeed > animal.IDLE_SPEED_THRESHOLD ) {
				animal.currentSpeed = goal.approachStepSpeed;
				// Within about 10.8 m, smoothing is bypassed so the planned speed takes effect at
				// once.
				if( distance < 10.799999f ) {
					animal.smoothedSpeed = animal.currentSpeed;
				}
			}
		}

		/**
		 * Adjust how close the animal must be to an obstacle when jump starts
		 */
		animal.directionChangeDegreesPerSecond = angleXZ; // direction to the obstacle (ahead when zero degrees)            
		goal.lastNormalizedTime = animal.timing.LastNormalizedTime;
		bool jump = true;
		if( animal.jumpOnCommandOnly ) { // Must jump only on command - obstacle avoidance is off
			float maxTimeSinceLastJumpCommand = animal.jumpOnCommandImmediate ? 0.75f : 3f;
			jump = animal.timing.SecondsSinceLastJumpCommand < maxTimeSinceLastJumpCommand;
		}
		if( jump ) {
			// Jumps when the takeoff point is less than one iteration's travel away, divided by
			// 1.3, so the next call would not already be past it.
			if( distanceToJumpStart <= goal.averageDistanceBetweenIterations / 1.3f
				|| animal.jumpOnCommandImmediate
				) { // 1.3 because iteration time diff (how often is goal actions executed) from animation cycle diff (how often jump is started) 
				AnimalBehavior animalBehavior = animal.gameObject.GetComponent<AnimalBehavior>();

				// Demand reducing speed lighten
				float targetSpeed = 20f;

				// Check another obstacle ahead closer to this one
				// Need to get animation cycle time to plan really (with any speed) reaching the next obstacle
				float anotherObstacleDistanceBonus = 0;
				// Looks from 1.8 m beyond this obstacle to 12 m beyond it for a following
				// obstacle.
				var anotherObtacleAheadCheck = animal.sensoryInput.CheckForObstacleAhead( distance + 1.8f, distance + 12f ); // 1.8f excludes current obstacle
				if( anotherObtacleAheadCheck != null) {
					float distanceToAnotherObstacleAhead = anotherObtacleAheadCheck.distance;
					float horsingDistance = distanceToAnotherObstacleAhead - distance;
					// A following obstacle 8.6 to 10 m past this one lowers the jump speed to 14;
					// between 6.7 and 8.6 m the distance is only passed to the animator.
					if( horsingDistance > 6.7f ) {
						float SmallHorsingDistanceSlowdownMinDistance = 8.6f;
						if( horsingDistance > 6.7f && horsingDistance < SmallHorsingDistanceSlowdownMinDistance ) {
							// Experimental
							float horsingDistancePercentLeft = horsingDistance / animal.gameObject.transform.localScale.z;
							animalBehavior.animator.SetFloat( "DistanceBetweenObstacles", horsingDistancePercentLeft );
						}
						if( horsingDistance > SmallHorsingDistanceSlowdownMinDistance && horsingDistance < 10f ) {
							targetSpeed = 14f;
						}
					}
				}

				// Experimental = turn earlier at low speed for turning by next waypoint
				float turnToNextWaypointDegSec = 0f;
				if( animal.routeGoal != null ) {
					if( animal.routeGoal.currentWaypointIndex < animal.routeGoal.routeToFollow.NumWaypoints - 2 ) {
						WaypointScript next = animal.routeGoal.routeToFollow.Waypoints[animal.routeGoal.currentWaypointIndex + 1];
						turnToNextWaypointDegSec = animal.sensoryInput.angleToPointAhead( next.gameObject.transform.position );
					}
					// The waypoint two ahead replaces the one ahead whenever both exist.
					if( animal.routeGoal.currentWaypointIndex < animal.routeGoal.routeToFollow.NumWaypoints - 3 ) {
						WaypointScript next = animal.routeGoal.routeToFollow.Waypoints[animal.routeGoal.currentWaypointIndex + 2];
						turnToNextWaypointDegSec = animal.sensoryInput.angleToPointAhead( next.gameObject.transform.position );
					}
				}

				// Jump
				float obstacleLength = goal.obstacleSize.length * 1.04f / modelJumpLengthCoeff + anotherObstacleDistanceBonus + goal.addedJumpLengthMeters;
				float obstacleHeight = goal.obstacleSize.height * 1.04f / modelJumpHeightCoeff + goal.addedJumpHeightMeters;

				if( animal.crossCountryJumps ) {
					// Cross-country jumps are capped at 1.85 m high and 2.2 m long.
					if( obstacleHeight > 1.85f ) {
						obstacleHeight = 1.85f;
					}
					if( obstacleLength > 2.2f ) {
						obstacleLength = 2.2f;
					}
				}

				Debug.Log( string.Format( goal.obstacleSize + " Jump height = {0:0.00} length = {1:0.00} jumpStartReadyDistance = {2:0.00} next waypoint direction = {3:0.00}", obstacleHeight, obstacleLength, jumpStartingBeforeObstacleDistance, turnToNextWaypointDegSec ) );

				var action = new JumpAnimalAction( animal, obstacleHeight, obstacleLength );
				action.currentSpeed = targetSpeed;
				action.directionChangeDegreesPerSecond = turnToNextWaypointDegSec;
				StartAction( action, goal );
			}                
		} else {
			// A refusal or fall can only occur very close to the obstacle, or 0.3 m past the
			// takeoff point outside cross-country.
			float distanceBeforeObstacleWhenRefuseJumpIsAllowed = animal.crossCountryJumps ? 0.35f : 0.95f;
			if( distance < distanceBeforeObstacleWhenRefuseJumpIsAllowed
				|| (!animal.crossCountryJumps && distanceToJumpStart <= -0.3f)
			  ) { // just in front of the obstacle
				// A fall happens when concentration is below a random value in [0, 0.5), so
				// concentration of 0.5 or more never falls. At 0.35 or below a fall is serious.
				bool fall = animal.concentrationCoefficient < UnityEngine.Random.value * 0.5f; // 0.5f sets chance of fall per second (+ this horse is not concentrated at all)
				bool seriousFall = fall && animal.concentrationCoefficient <= 0.35f;
				if( seriousFall ) {
					var action = new FallAnimalAction( animal );
					StartAction( action, goal );
				} else if( fall ) {
					var action = new JumpRefuseAnimalAction( animal );
					StartAction( action, goal );
				} else if( goal.horseWillAssistInJump ) {
					// Help horse jump
					System.Random random = new System.Random();
					float jumpBonus = (float)random.NextDouble();
					float smallJumpLengthBonus = (animal.crossCountryJumps ? 0.8f : 0.7f) * jumpBonus;
					// With assistance, cross-country jump height is never under 70% of the
					// obstacle.
					if( animal.crossCountryJumps && smallJumpLengthBonus < 0.7f ) {
						smallJumpLengthBonus = 0.7f;
					}
					float smallObstacleHeight = goal.obstacleSize.height * smallJumpLengthBonus;
					var action = new JumpAnimalAction( animal, smallObstacleHeight, goal.obstacleSize.length * (0.4f + 0.4f * jumpBonus) );
					action.currentSpeed = 21;
					StartAction( action, goal );
				}
			}
		}

		if( animal.collectMotionData ) {
			var animalBehavior = animal.gameObject.GetComponent<AnimalBehavior>();

			MotionData motionData = new MotionData();
			// This subtracts the takeoff distance a second time from distanceToJumpStart.
			motionData.approachErrorLength = distanceToJumpStart - jumpStartingBeforeObstacleDistance;
			motionData.approachStepsToObstacleLength = approachStepLength;
			motionData.currentActionFinishDistance = currentGoalActionFinishDistance;
			motionData.currentAnimationCycleDistance = currentAnimationCycleTravelDistance;
			motionData.currentAnimatorState = animalBehavior.animatorStatus.DebugString;
			motionData.currentSpeed = animal.currentSpeed;
			motionData.directionChangeDegreesPerSecond = animal.directionChangeDegreesPerSecond;
			motionData.distanceToObstacle = distance;
			motionData.jumpStartBeforeObstacleDistance = jumpStartingBeforeObstacleDistance;
			motionData.numApproachStepsToObstacle = numApproachStepsLeft;
			motionData.obstacleNumber = GameObjectUtils.ObstacleNumberFromGameObject( goal.obstacleAhead );
			motionData.obstacleSize = goal.obstacleSize;
			motionData.position = animal.gameObject.transform.position;
			motionData.rotationAngleY = animal.gameObject.transform.rotation.eulerAngles.y;
			motionData.smoothedSpeed = animal.smoothedSpeed;
			motionData.time = DateTime.Now;
			motionData.velocity = animal.velocity.magnitude * 3.6f;
			
			animal.motionDataCollection.data.Add( motionData );
		}
	}

	void DoRound( ObstacleGoal goal )
	{
		if( IsRunningGoalActionOfType( goal, typeof( TurnAnimalAction ) ) ) {
			return;
		}

		DirectionChange avoidanceDirection = null;

		// Slower animals scan from farther out: at a speed of 0 the step is 4, at 8 it is 1. The
		// probe distance is 12/i m.
		int scanStep = (int)Mathf.Clamp( (16f / (Mathf.Abs( animal.smoothedSpeed ) + 0.1f)), 1f, 4f );
		// The scan limit falls as speed rises, kept between scanStep+1 and 10.
		int scanMax = (int)Mathf.Clamp( (15 - animal.smoothedSpeed), scanStep + 1, 10f );
		for( int i = scanStep; i < scanMax; i ++ ) {
			avoidanceDirection = animal.sensoryInput.determineRoundObstacleAngle( 12f / i );
			if( avoidanceDirection != null ) {
				break;
			}
		}

		// Try random turnings
		if( avoidanceDirection == null ) {
			// With no clear direction, half the time the animal turns by a random angle within
			// ±60°, otherwise it backs off.
			if( UnityEngine.Random.value > 0.5f ) {
				float angle = 60 - 120 * UnityEngine.Random.value;
				avoidanceDirection = new DirectionChange( animal.Forward, Quaternion.Euler( 0f, angle, 0f ) * animal.Forward, angle );
			} else {
				DoGoBack( goal );
				return;
			}
		}

		var action = new TurnAnimalAction( animal, avoidanceDirection );
		StartAction( action, goal );
	}

	void DoSlowDown( ObstacleGoal goal )
	{
		if( IsRunningGoalActionOfType( goal, typeof( SlowDownAnimalAction ) ) ) {
			return;
		}

		var action = new SlowDownAnimalAction( animal );
		StartAction( action, goal );
	}

	void DoGoBack( ObstacleGoal goal )
	{
		if( IsRunningGoalActionOfType( goal, typeof( GoBackAnimalAction ) ) ) {
			return;
		}

		var action = new GoBackAnimalAction( animal );
		StartAction( action, goal );
	}
}
