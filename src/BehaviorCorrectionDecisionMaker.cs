/*
 * Detects an animal that keeps circling or keeps making sharp turns and returns a correction goal
 * to break the pattern. CheckForCircleMotion adds up heading changes while the animal turns hard.
 * Once the total passes 340 degrees, it stores a recovery goal in pendingCircleMotionRecoveryGoal.
 * CreateGoal hands that stored goal out once and clears it. Without a stored goal, CreateGoal
 * counts recent turn-like actions in the animal's history and may return a slow-down or
 * go-straight goal instead.
 */
using UnityEngine;

public class BehaviorCorrectionDecisionMaker : DecisionMaker {

	/// <summary>
	/// Turn rate seen when the current turn began; 0 means no turn is being tracked. Its sign gives
	/// the turn direction that must persist.
	/// </summary>
	float initialAngle = 0;
	/// <summary>
	/// Degrees turned since the current turn began, summed from frame-to-frame heading changes.
	/// </summary>
	float totalRotation = 0;

	Vector3 lastDirection = Vector3.zero;

	/// <summary>
	/// Holds at most one recovery goal; it stays set until CreateGoal returns it.
	/// </summary>
	Goal pendingCircleMotionRecoveryGoal;

	public BehaviorCorrectionDecisionMaker(Animal animal) : base(animal) {
	}

	/// <summary>
	/// Meant to be called repeatedly so the rotation can build up over many calls. It does nothing
	/// while a recovery goal is still waiting to be taken.
	/// </summary>
	public void CheckForCircleMotion()
	{
		if (pendingCircleMotionRecoveryGoal != null)
		{
			// Pending circle motion recovery goal will be handled in CreateGoal
			return;
		}

		// Check for 360 rotations (in some cases it can take a while)
		if (Mathf.Abs(animal.smoothedSpeed) > animal.IDLE_SPEED_THRESHOLD)
		{
			float dirchangeAngle = animal.directionChangeDegreesPerSecond;
			// Only turns faster than 75 degrees per second start or extend the tracked turn.
			if (Mathf.Abs(dirchangeAngle) > 75f)
			{
				if (initialAngle == 0)
				{
					initialAngle = dirchangeAngle;
					totalRotation = 0;
					lastDirection = animal.Forward;
				}
				else
				{
					// Adds the heading change since the last call. For example, 36 calls of 10
					// degrees each give 360, which passes the 340 limit.
					totalRotation += Mathf.Abs(DirectionUtils.AngleBetweenDirections(animal.Forward, lastDirection));

					if (totalRotation > 340)
					{
						// A slow animal just goes idle. A faster one is steered a couple of units
						// ahead instead.
						if (animal.smoothedSpeed < 10)
						{
							pendingCircleMotionRecoveryGoal = new SimpleActionGoal(ActionTypes.Idle, ActionParams.RandomActionParams);
							pendingCircleMotionRecoveryGoal.IsCorrectionGoal = true;

							initialAngle = 0;
							totalRotation = 0;
						}
						else
						{
							// Random.value - 0.25 gives a sideways offset between -0.25 and 0.75,
							// so the target usually lies slightly to the right.
							pendingCircleMotionRecoveryGoal = new GoToPointGoal(animal.GetPosition() + animal.Forward * 2 + animal.gameObject.transform.right * (Random.value - 0.25f), 7, true);
							pendingCircleMotionRecoveryGoal.IsCorrectionGoal = true;

							initialAngle = 0;
							totalRotation = 0;
						}
					}

					lastDirection = animal.Forward;
				}
			}

			// Tracking is reset when the turn changes direction or slows below 25 degrees per
			// second, so only one continuous turn can reach the limit.
			if (Mathf.Sign(dirchangeAngle) != Mathf.Sign(initialAngle) || Mathf.Abs(dirchangeAngle) < 25f)
			{
				initialAngle = 0;
				totalRotation = 0;
			}
		}
	}

	/// <summary>
	/// A stored circle-recovery goal takes priority over the history check.
	/// </summary>
	public override Goal CreateGoal()
	{
		// When slow and not yet past a full turn, no goal is created unless a recovery goal is
		// queued.
		if (pendingCircleMotionRecoveryGoal == null && animal.smoothedSpeed < 14 && totalRotation < 360)
		{
			return null;
		}

		if (pendingCircleMotionRecoveryGoal != null)
		{
			var goal = pendingCircleMotionRecoveryGoal;
			pendingCircleMotionRecoveryGoal = null;
			return goal;
		}

		// Check for unnatural actions
		if (Mathf.Abs(animal.smoothedSpeed) > animal.IDLE_SPEED_THRESHOLD)
		{
			// Both history queries use the same 3.5 window, so all three counts cover the same
			// span.
			int numTurnActions = animal.history.NumberOfActionsOfType(ActionTypes.Turn, 3.5f);
			int numTurnBackActions = animal.history.NumberOfActionsOfType(ActionTypes.TurnBack, 3.5f);

			var goToPointActions = animal.history.GetActionsOfType(ActionTypes.GoToPoint, 3.5f);
			int numGoToPointActions = 0;
			foreach (var goToPointAction in goToPointActions)
			{
				GoToPointAnimalAction action = goToPointAction as GoToPointAnimalAction;
				if (action != null)
				{
					// Counts only sharp go-to-point moves: more than 15 degrees, and more than 2
					// degrees per unit of distance. For example, 20 degrees over 5 units gives
					// 20/5.25 ≈ 3.8 and counts; 20 degrees over 12 units gives ≈ 1.63 and does
					// not.
					if (Mathf.Abs(action.DirectionChangeAngle) > 15 && Mathf.Abs(action.DirectionChangeAngle) / (action.InitialDistance + 0.25f) > 2f)
					{
						numGoToPointActions++;
					}
				}
			}

			// Two such moves of any mix are enough to trigger a correction, unless the animal is
			// stuck.
			int numUnnaturalActions = numTurnActions + numTurnBackActions + numGoToPointActions;
			if (!animal.IsStuck && numUnnaturalActions >= 2)
			{
				// Below a third of MAX_SPEED the animal slows down. Otherwise it goes straight
				// ahead 4 to 8 units, a bit faster than its current smoothed speed.
				if (animal.smoothedSpeed < animal.MAX_SPEED/3)
				{
					var correctionGoal = new SimpleActionGoal(ActionTypes.SlowDown, ActionParams.RandomActionParams);
					correctionGoal.IsCorrectionGoal = true;
					return correctionGoal;
				}

				var recoveryGoal = new GoToPointGoal(animal.GetPosition() + animal.Forward * (4 + Random.value * 4), animal.IDLE_SPEED_THRESHOLD * 1.2f + animal.smoothedSpeed, false);

				recoveryGoal.IsCorrectionGoal = true;
				return recoveryGoal;
			}
		}

		return null;
	}
}
