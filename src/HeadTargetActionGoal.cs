using UnityEngine;

/// <summary>
/// Distances, in metres, set when the look, head-height adjustment and action stages begin. The
/// duration limit is a field, so subclasses can change it.
/// </summary>
public class HeadTargetActionGoal : Goal {

    public HeadTargetActionGoal() { }

    public Transform headTarget;
    public ActionTypes actionType;
    public bool actionStarted;
    public float minimumHeadPosition = 0;

    public ActionParams actionParams = ActionParams.RandomActionParams;
    
	// ## Destination
	public bool goToTarget = true; // if false just look at the target without moving
	public float goToTargetSpeed = 12;
	public float targetReachedDistance = 2.5f; // 2.5f - normally. Used here to determine if the goal is finished
	
	// ##  Targeting 
	public float startLookAtTargetDistance = 8; // m
	public float startAdjustHeadVerticalPositionToTargetDistance = 4; // m
	public float startActionDistanceToTarget = 1.5f; // m
	/// <summary>
	/// MaxValue keeps the time trigger from firing, leaving distance as the only trigger.
	/// </summary>
	public float startActionSecondsAfterGoalStart = float.MaxValue;
	
	// ## End conditions
	public float maximumDurationSeconds = 40;
	public float maximumHeadTurnAngle = 90;	// If head turn angle has been exceeded then giveup


    public override int Priority
    {
        get
        {
			return 30; // NOTE:  Should be below critical goals, below player goals
        }
    }

    public override bool IsCritical
    {
        get {
            return false;
        }
    }

    public override float MaximumDurationSeconds {
		get {
			return maximumDurationSeconds;
		}
	}
	
	public override int MaximumNumberOfActionsAllowed {
		get {
			return 16;
		}
	}

} //public class	
