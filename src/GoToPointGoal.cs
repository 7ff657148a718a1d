/*
 * Describes travel to a fixed world point at a target speed, optionally stopping there. It has a
 * 20-second limit, a five-action limit and priority 260.
 */
using UnityEngine;

public class GoToPointGoal : Goal {

	public Vector3 targetPoint = Vector3.zero;
	public float targetSpeed;
	public bool stopAtTargetPoint;
	
	public GoToPointGoal(Vector3 targetPoint, float targetSpeed, bool stopAtTargetPoint) {

		this.targetPoint = targetPoint;
		this.targetSpeed = targetSpeed;
	    this.stopAtTargetPoint = stopAtTargetPoint;
	}
	
	public override int Priority {
		get {
			return 260;
		}
	}

    public override bool IsCritical {
        get {
            return false;
        }
    }

    public override float MaximumDurationSeconds {
		get {
			return 20;
		}
	}
	
	public override int MaximumNumberOfActionsAllowed {
		get {
			return 5;
		}
	}

	public override string ToString() {
		return string.Format("[GoToPointGoal targetPoint={0} targetSpeed={1}]"
		                                     ,targetPoint , targetSpeed);
	}

	/// <summary>
	/// Places the target at position + Forward*distanceForward and always asks the animal to stop
	/// there; e.g. distance 10 gives a point ten Forward vectors ahead.
	/// </summary>
	public static GoToPointGoal CreateForwardGoal(Animal animal, float distanceForward, float targetSpeed) {
		return new GoToPointGoal(animal.GetPosition() + animal.Forward*distanceForward, targetSpeed, true);
	}
	
}
