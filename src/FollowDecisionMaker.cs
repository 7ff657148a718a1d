/*
 * Decides when an animal with a follow goal must move after its leader right away. When it must,
 * it returns a clone of the follow goal; otherwise it returns null. NeedsToFollowImmediately
 * compares distance, heading, speed and idle time against the follow goal's settings.
 * FollowAngleError supplies the heading part of that check.
 */
using UnityEngine;

public class FollowDecisionMaker : DecisionMaker
{
	public FollowDecisionMaker(Animal animal) : base(animal)
	{
	}

	public override Goal CreateGoal()
	{
		if (NeedsToFollowImmediately)
		{
			// We should copy the object, because otherwise currentGoal
			// will point to this followGoal in redecide, and makes the followGoal
			// invalid when it gets overridden
			var goal = (Goal)animal.followGoal.Clone();
			return goal;
		}

		return null;
	}

	/// <summary>
	/// The checks run in a fixed order, and the first match decides. A leader closer than
	/// minDistance never triggers following. A slow animal that moved within the follow delay
	/// waits. A leader faster than FOLLOW_IMMEDIATELY_MIN_SPEED triggers following. A large heading
	/// or speed mismatch triggers following. Otherwise, following happens only when the leader is
	/// too far.
	/// </summary>
	bool NeedsToFollowImmediately
	{
		get
		{
			if (animal.followGoal == null)
			{
				return false;
			}

			// Can become null suddenly (maybe if the animal is destroyed)
			if (animal.followGoal.gameObject == null)
			{
				return false;
			}

			var goal = animal.followGoal;

			float distanceToLeader = Vector3.Distance(goal.gameObject.transform.position, animal.gameObject.transform.position);
			Animal leader = goal.gameObject.GetComponent<AnimalBehavior>().animal;
			float leaderSpeed = leader.velocity.magnitude * 3.6f; // Speed in km/h
			// While grazing, drinking or doing a simple action, the animal tolerates distance up
			// to 1.5 × maxDistance before following; otherwise the limit is 0.75 ×.
			bool breakCurrentGoal = (animal.currentGoal is GrazeGoal || animal.currentGoal is DrinkGoal || animal.currentGoal is SimpleActionGoal);

			bool leaderTooClose = distanceToLeader < goal.minDistance;
			bool leaderTooFar = distanceToLeader > (breakCurrentGoal ? 1.5f : 0.75f) * goal.maxDistance;
			bool moreThan60DegreesAngle = Mathf.Abs(FollowAngleError(animal, goal)) > 60;
			// Relative speed difference; the +1 keeps the divisor above zero. For example, speeds
			// of 10 and 14 give 4 / 12.5 = 0.32, which is above 0.30, so the speeds differ.
			bool speedDiffers = Mathf.Abs(animal.currentSpeed - leaderSpeed) / (0.5f * (1 + animal.currentSpeed + leaderSpeed)) > 0.30f;
			bool movedSomeTimeAgo = animal.timing.SecondsSinceLastMove > goal.delay;
			bool speedSmallerThanMaxWalkSpeed = animal.currentSpeed < animal.MAX_WALK_SPEED;
			bool leaderSpeedTooBigToWalk = leaderSpeed > animal.FOLLOW_IMMEDIATELY_MIN_SPEED;

			if (leaderTooClose)
			{
				return false;
			}

			if (speedSmallerThanMaxWalkSpeed && !movedSomeTimeAgo)
			{
				return false;
			}

			if (leaderSpeedTooBigToWalk)
			{
				return true;
			}

			if (moreThan60DegreesAngle || speedDiffers)
			{
				return true;
			}

			return leaderTooFar;
		}
	}

	/// <summary>
	/// Returns the horizontal angle, from 0 to 180 degrees, between the animal's facing and the
	/// direction to the leader. The y components are zeroed so height differences are ignored.
	/// </summary>
	static float FollowAngleError(Animal animal, FollowGoal goal)
	{
		Vector3 animalDir = animal.Forward;
		animalDir.y = 0;

		Vector3 diff = goal.gameObject.transform.position - animal.gameObject.transform.position;
		diff.y = 0;

		float angle = Vector3.Angle(diff, animalDir);
		return angle;
	}
}
