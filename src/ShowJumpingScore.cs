/*
 * Extends Score with the course and three penalty counts. ToString gives a one-line summary, and
 * ToString2 appends every field to the base format.
 */
using System;

[Serializable]
public class ShowJumpingScore : Score {
	public string courseDesignName;
	public Guid courseDesignGuid;
	public int penaltyPointsForDisobedience;
	public int penaltyPointsForHitObstacles;
	public int penaltyPointsForTime;

	public override string ToString() {
		// Time is rounded to two decimals and the penalties are summed, so 42.126 s with 4, 0 and
		// 1 gives "42.13 sec / 5 penalty pts".
		return string.Format ("{0} Best Score {1:0.00} sec / {2} penalty pts", animalName, timeSeconds, penaltyPointsForDisobedience + penaltyPointsForHitObstacles + penaltyPointsForTime);
	}

	public string ToString2() {
		return base.ToString() + string.Format("[ShowJumpingScore courseDesignName={0} courseDesignGuid={1} penaltyPointsForDisobedience={2} penaltyPointsForHitObstacles={3} penaltyPointsForTime={4}]", 
		                     courseDesignName, courseDesignGuid, penaltyPointsForDisobedience, penaltyPointsForHitObstacles, penaltyPointsForTime);
	}
}
