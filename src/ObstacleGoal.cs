using UnityEngine;
using System;

/// <summary>
/// Obstacle goal group is used for selecting right actions (and goals?) between the approach and the jump.
/// A class of goals relating to replanning the route each time an obstacle is about to be overcome.
/// There are following goals in a group ordered by priority during runtime are the following:
/// 
/// Control the approach (steps before jump)
/// Check whether verticalDistanceToObstacleTop is overcome - then goal is finished
/// Find number of steps I can afford before takeoff
/// Sample the step length (speedup)
/// Invoke step actions while verticalDistanceToObstacleTop is big
/// 
/// Start jump up at the right moment: if vertical distance is small enough && horizontal distance to takeoff position is small enough 
/// Jump up & Air time - control verticalDistanceToObstacleTop
/// Fall from the jump - no more control, no actions - just observation of what's going on
/// </summary>
/// 

public class ObstacleGoal : Goal
{
	public GameObject obstacleAhead;
	/// <summary>
	/// Distances start at float.MaxValue so that any first measured distance counts as closer.
	/// </summary>
	public float currentDistanceToObstacle = float.MaxValue;
	public float currentDistanceToJumpPosition = float.MaxValue;
	public Vector3 lastPosition = Vector3.zero;
	/// <summary>
	/// -1 marks that no animation time has been recorded yet, since normalized time is never
	/// negative.
	/// </summary>
	public float lastNormalizedTime = -1;
	
	public ObstacleSize obstacleSize;
	
	public float approachStepSpeed;
	public float lastAnimationCycleDistance;
	
	public ObstacleOvercomeType obstacleAheadOvercome;

	public bool crossCountryDetected;
	public float addedJumpHeightMeters;
	public float addedJumpLengthMeters;
	public float addedJumpAdvanceMeters;
	public float numApproachStepsLeft;
	public float approachStepLength;
	public bool horseWillAssistInJump = false;

	// This accumulates the distance in a given goal and signals when the half was reached, to see the correct decision for route from the middle.
	public float averageDistanceBetweenIterations;
	
	public ObstacleGoal (ObstacleSize obstacleSize) : base() 
	{
		this.obstacleSize = obstacleSize;

		// 2 out of 3 horses will help
		System.Random randomGen = new System.Random ();
		float randomValue = (float)randomGen.NextDouble ();
		// Sampled once per goal: assistance needs both a random value above 0.33 (about two in
		// three) and an obstacle higher than 0.7.
		horseWillAssistInJump = randomValue > 0.33f && obstacleSize.height > 0.7f; // sampled once throughout this goal
	}

	public override int Priority {
		get {
			return 40;
		}
	}

	public override bool IsCritical {
		get {
			return true;
		}
	}
	
	// jumping can take ~3 seconds
	public override float MaximumDurationSeconds {
		get {
			// Several times the roughly three seconds a jump takes, leaving slack for the approach
			// steps.
			return 16f;
		}
	}
	
	// jumping is limited to 1 action exactly per jump - this will trigger a ACTION_LIMIT selection if repeated without success of the obstacle overcome.
	// it can also trigger if a single action does not reach the point where 'task finish' is invoked, which would highlight a malfunction.
	public override int MaximumNumberOfActionsAllowed {
		get {
			// Exactly one action per jump; a second action on the same goal exceeds the limit.
			return 1;
		}
	}
	
	public override string ToString ()
	{
		return String.Format ("[ObstacleGoal obstacleAhead={0}, currentDistanceToObstacle={1}, obstacleAheadOvercome={2} obstacleSize={3}]",
	     obstacleAhead, currentDistanceToObstacle, obstacleAheadOvercome, obstacleSize);
	}
}
