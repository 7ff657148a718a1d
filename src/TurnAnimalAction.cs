/*
 * Steers an animal toward a target direction by setting its angular speed, moving through three
 * stages. Beginning clears the turn rate and records the starting speed. Running holds a minimum
 * speed and applies a constant turn rate until the heading is within 20 degrees or overshoots.
 * Ending zeroes the rate for 0.1 seconds. With barn behaviour enabled, the constructor sets the
 * timeout and sharpness from the turn angle and route progress.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sets angular speed
/// </summary>
public class TurnAnimalAction : AnimalAction
{
	public DirectionChange directionChange;

	public float timeoutSeconds = 0.4f;

	/// <summary>
	/// Smoothed speed captured at the start, restored when the turn finishes or nears its timeout.
	/// </summary>
	private float initialSpeed;
	/// <summary>
	/// Speed kept during the turn: the starting speed, raised to at least 1.2 times the idle
	/// threshold.
	/// </summary>
	private float roundSpeed;
	/// <summary>
	/// Left at 0 until the first Running frame, then set to 1 or -1 so that a later overshoot past
	/// the target can be detected.
	/// </summary>
	private float initialDiffAngleSign;

	private float SHARPNESS_COEFF = 1.0f;

	public TurnAnimalAction(Animal animal, DirectionChange directionChange) : base (animal, ActionTypes.Turn)
	{
		this.directionChange = directionChange;

		if (animal.barnBehaviourEnabled)
		{
			timeoutSeconds = 0.4f;
			// Sharpness grows with the turn's size: 45 degrees gives 2.0, 90 gives 4.0 and 180
			// gives 8.0.
			SHARPNESS_COEFF = 4.0f * Mathf.Abs(directionChange.AngleDegrees / 90.0f);

			// Once the route has passed its first waypoint, turns become shorter and gentler, with
			// 0.2 seconds and sharpness 0.5. Without barn behaviour the field defaults of 0.4 and
			// 1.0 stay.
			if (animal.routeGoal != null && animal.routeGoal.currentWaypointIndex > 0)
			{
				timeoutSeconds = 0.2f;
				SHARPNESS_COEFF = 0.5f;
			}
		}
	}

	public override float TimeoutSeconds
	{
		get
		{
			return this.timeoutSeconds;
		}
	}

	public override bool MovingAllowed
	{
		get
		{
			return true;
		}
	}

	public override float RequiredMinimumSpeed
	{
		get
		{
			return 2.0f;
		}
	}

	public override bool RepeatRunningStageAllowed
	{
		get
		{
			return false;
		}
	}

	public override bool IsCancellable
	{
		get
		{
			return false;
		}
	}

	public override float CancelSpeedUpCoeff
	{
		get
		{
			return 2.0f;
		}
	}

	public override float CancelNormalizedLength
	{
		get
		{
			return 1.0f;
		}
	}

	public override bool SendsEventWhenCompleted
	{
		get
		{
			return false;
		}
	}

	public override AnimatorCommand AnimatorCommandForAction
	{
		get
		{
			return AnimatorCommand.None;
		}
	}
		
	public override List<int> AnimatorStatesForAction
	{
		get
		{
			return new List<int>(); // Empty
		}
	}

	public override int MaxAnimatonIndex
	{
		get
		{
			return -1;
		}
	}

	public override int AnimationLayerIndex
	{
		get
		{
			return 0;
		}
	}

	public override bool MoveTailAllowed
	{
		get
		{
			return false;
		}
	}


	public override void Update()
	{
		switch (_stage)
		{
		case ActionStages.Begining :

			// Init
			animal.directionChangeDegreesPerSecond = 0;

			float idleThreshold = animal.IDLE_SPEED_THRESHOLD * 1.2f;

			this.initialSpeed = animal.smoothedSpeed;
			this.roundSpeed = animal.smoothedSpeed;

			if (this.roundSpeed < idleThreshold)
			{
				this.roundSpeed = idleThreshold;
			}

			NextStage();

			break;

			case ActionStages.Running :
				
				if (animal.currentSpeed < roundSpeed)
				{
					animal.currentSpeed = roundSpeed;
				}

				Vector3 forward = animal.Forward;
				Vector3 targetDirection = directionChange.TargetDirection;

				forward.y = 0;
				targetDirection.y = 0;

				// Both vectors are flattened first, so only the horizontal heading counts;
				// Vector3.Angle gives 0 to 180 degrees, and the cross product's y supplies the
				// sign.
				float diffAngle = Vector3.Angle(targetDirection, forward);

				// Decide about direction of turning, clockwise or counter clock?
				if (Vector3.Cross(targetDirection, forward).y >= 0) // Counter-clock
				{
					diffAngle = -diffAngle;
				}

				if (this.initialDiffAngleSign == 0)
				{
					this.initialDiffAngleSign = Mathf.Sign(diffAngle);
				}

				// The turn ends either close to the target or on the first frame the sign flips,
				// meaning the heading swung past it.
				if (Mathf.Abs(diffAngle) < 20 || Mathf.Sign(diffAngle) != this.initialDiffAngleSign)
				{
					animal.currentSpeed = initialSpeed;

					NextStage();
				}
				else
				{
					// The rate comes from the requested angle rather than the remaining gap, so it
					// stays constant; for example, 90 degrees with sharpness 4 gives 360 degrees
					// per second.
					animal.directionChangeDegreesPerSecond = directionChange.AngleDegrees * SHARPNESS_COEFF;

					// Speed is restored 0.05 seconds before the timeout: at 0.35 seconds for a
					// 0.4-second timeout.
					if (SecondsSinceActionStarted > this.TimeoutSeconds - 0.05f)
					{
						animal.currentSpeed = initialSpeed;
					}
				}

			break;

			case ActionStages.Ending :
				
				animal.directionChangeDegreesPerSecond = 0;

				if (this.SecondsSinceActionStageStart > 0.10f)
				{
					NextStage();
				}

			break;
		}
	}
}
