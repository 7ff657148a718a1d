/*
 * Makes a head-target goal that only looks at a transform, from any distance, for the given
 * duration, without moving.
 */
using UnityEngine;

public class LookAtTargetGoal : HeadTargetActionGoal
{

	public LookAtTargetGoal(Transform target, float durationSeconds) {
		headTarget = target;
		maximumDurationSeconds = durationSeconds;
		goToTarget = false;
		startAdjustHeadVerticalPositionToTargetDistance = float.MaxValue;
		startLookAtTargetDistance = float.MaxValue;
	}

	

}
