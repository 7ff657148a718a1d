/*
 * Holds per-animal timestamps of recent actions and derives how long ago each happened, plus a
 * measure of distance travelled per animation cycle. The DateTime fields are public and set by
 * callers; each SecondsSince property subtracts its field from DateTime.Now.
 * CalculateOneAnimationCycleDistance is meant to be called repeatedly with the current animator
 * state, and it updates the cycle fields that the animation-cycle properties read.
 */
using UnityEngine;
using System;

public class Timing {

	public const float COLLISIONS_TIMES_STORE_SECONDS = 3f;

	/// <summary>
	/// MinValue stands for "never happened", so the matching SecondsSince value is very large and
	/// any minimum-interval check passes on first use.
	/// </summary>
	public DateTime lastMoveDateTime = DateTime.MinValue;
	public DateTime lastNeighTime = DateTime.MinValue;
	public DateTime lastPlayerActionTime = DateTime.MinValue;
	public DateTime lastSpeedAndDirectionCommandTime = DateTime.MinValue;
	public DateTime lastRoundObstacleTime = DateTime.MinValue;
	public DateTime lastStuckConditionDateTime = DateTime.MinValue;
	public DateTime lastFollowRandomizeDateTime = DateTime.MinValue;
	public DateTime lastFollowFindRouteDateTime = DateTime.MinValue;
	public DateTime lastRespondToOtherAnimalActionTime = DateTime.MinValue;
	public DateTime lastBehaviorCorrectionTime = DateTime.MinValue;
	public DateTime lastActionCancelledTime = DateTime.MinValue;
	public DateTime lastHeadUpDownMoveTime = DateTime.MinValue;
	public DateTime lastTailMoveDateTime = DateTime.MinValue;
	public DateTime lastJumpCommandDateTime = DateTime.MinValue;
	public DateTime lastGoalFinishedDateTime = DateTime.MinValue;
	public DateTime lastDrinkAnimalActionTime = DateTime.MinValue;

	/// <summary>
	/// Starting lastNormalizedTime at 1 makes the first call to CalculateOneAnimationCycleDistance,
	/// whose fraction is below 1, start a new cycle.
	/// </summary>
	protected Vector3 animationCycleStartPosition = Vector3.zero;
	protected int lastAnimationCycleNameHash;
	protected float animationCycleStartNormalizedTime = 1;
	protected float lastNormalizedTime = 1;
	protected float oneAnimationCycleDistance;
	protected float previousAnimationCycleDistance;
	protected double previousAnimationCycleTimeSeconds;
	protected DateTime animationCycleStartTime = DateTime.Now;

	public double SecondsSinceLastMove { get { return DateTime.Now.Subtract(lastMoveDateTime).TotalSeconds; } }

	public double SecondsSinceLastFollowRandomize { get { return DateTime.Now.Subtract(lastFollowRandomizeDateTime).TotalSeconds; } }

	public double SecondsSinceLastFollowFindRoute { get { return DateTime.Now.Subtract(lastFollowFindRouteDateTime).TotalSeconds; } }
	
	public double SecondsSinceLastRoundObstacle { get { return DateTime.Now.Subtract(lastRoundObstacleTime).TotalSeconds; } }

	public double SecondsSinceLastStuckCondition { get { return DateTime.Now.Subtract(lastStuckConditionDateTime).TotalSeconds; } }

	public double SecondsSinceLastPlayerAction { get { return DateTime.Now.Subtract(lastPlayerActionTime).TotalSeconds; } }

	public double SecondsSinceLastSpeedAndDirectionCommandTime {	get { return DateTime.Now.Subtract(lastSpeedAndDirectionCommandTime).TotalSeconds; } }

	public double SecondsSinceLastRespondToOtherAnimalAction { get { return DateTime.Now.Subtract(lastRespondToOtherAnimalActionTime).TotalSeconds; } }

	public double SecondsSinceLastBehaviorCorrectionTime { get { return DateTime.Now.Subtract(lastBehaviorCorrectionTime).TotalSeconds; } }

	public double SecondsSinceActionCancelled { get { return DateTime.Now.Subtract(lastActionCancelledTime).TotalSeconds; } }

	public double SecondsSinceLastHeadUpDownMove { get { return DateTime.Now.Subtract(lastHeadUpDownMoveTime).TotalSeconds; } }

	public double SecondsSinceLastTailMove { get { return DateTime.Now.Subtract(lastTailMoveDateTime).TotalSeconds; } }

	public double SecondsSinceLastJumpCommand { get { return DateTime.Now.Subtract(lastJumpCommandDateTime).TotalSeconds; } }

	public double SecondsSinceLastGoalFinished { get { return DateTime.Now.Subtract(lastGoalFinishedDateTime).TotalSeconds; } }

	public double SecondsSinceLastDrinkAction { get { return DateTime.Now.Subtract(lastDrinkAnimalActionTime).TotalSeconds; } }

	public float LastNormalizedTime { get { return lastNormalizedTime; } }
	/// <summary>
	/// Blends the previous and current cycle values by progress through the cycle. Example:
	/// previous 2, current 3, normalized time 0.25 gives 2.25.
	/// </summary>
	public float OneAnimationCycleDistance { get { return Mathf.Lerp(previousAnimationCycleDistance, oneAnimationCycleDistance, lastNormalizedTime); } }
	public double PreviousAnimationCycleTimeSeconds { get { return previousAnimationCycleTimeSeconds; } }
	/// <summary>
	/// Uses the distance value of the previous cycle and the wall-clock length of that cycle.
	/// </summary>
	public float PreviousAnimationCycleSpeedMetersPerSecond { get { return (float)(previousAnimationCycleDistance / previousAnimationCycleTimeSeconds); } }
	public float PreviousAnimationCycleSpeedMetersPerMinute { get { return (this.PreviousAnimationCycleSpeedMetersPerSecond * 60); } }
	/// <summary>
	/// Metres per second times 3.6 gives kilometres per hour.
	/// </summary>
	public float PreviousAnimationCycleSpeedKilometersPerHour { get { return (this.PreviousAnimationCycleSpeedMetersPerSecond * 3.6f); } }

	public void CalculateOneAnimationCycleDistance(Vector3 position, int animationCycleNameHash, float normalizedTime) {
		// Keeps only the fractional part, so 2.3 becomes 0.3 regardless of how many loops the
		// animator has played.
		normalizedTime -= Mathf.FloorToInt(normalizedTime);
		// A new cycle starts when the fraction wraps back (e.g. 0.9 then 0.1) or the animation
		// state changes; the finished cycle's value and duration are saved first.
		if ((lastNormalizedTime > normalizedTime) || (lastAnimationCycleNameHash != animationCycleNameHash)) {
			previousAnimationCycleDistance = oneAnimationCycleDistance;
			animationCycleStartNormalizedTime = normalizedTime;
			animationCycleStartPosition = new Vector3(position.x, position.y, position.z);
			previousAnimationCycleTimeSeconds = (DateTime.Now - animationCycleStartTime).TotalSeconds;
			animationCycleStartTime = DateTime.Now;
		}
		// The value is only recomputed after more than a quarter of a cycle has elapsed, so tiny
		// elapsed fractions are not used as divisors. Example: start 0.1, now 0.6, 1.5 moved gives
		// 1.5 / 0.5 = 3.
		const float DELAY = 0.25f;
		float elapsed = normalizedTime - animationCycleStartNormalizedTime;
		if (elapsed > DELAY)
			oneAnimationCycleDistance = Vector3.Distance(animationCycleStartPosition, position) / elapsed;
		// Caps the value at 5 per cycle.
		const float AnimationCycleDistanceUpperLimit = 5;
		if (oneAnimationCycleDistance > AnimationCycleDistanceUpperLimit)
			oneAnimationCycleDistance = AnimationCycleDistanceUpperLimit;
		lastNormalizedTime = normalizedTime;
		lastAnimationCycleNameHash = animationCycleNameHash;
	}

}
