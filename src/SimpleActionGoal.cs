using UnityEngine;

/// <summary>
/// A class of goals with one clear action associated: Head down, slow down, turn left, turn right, etc.
/// </summary>
public class SimpleActionGoal : Goal
{
	public ActionParams actionParams;
	protected ActionTypes _actionType;
    /// <summary>
    /// Stage where the action is started, letting it begin partway through instead of from its
    /// first stage.
    /// </summary>
    public ActionStages ActionStageToStartFrom;

	public SimpleActionGoal (ActionTypes actionType, ActionParams actionParams) : base()
	{
		this._actionType = actionType;
		this.actionParams = actionParams;
	}

	public override int Priority {
		get {
			return 220;
		}
	}
	
	public override bool IsCritical {
		get {
			return false;
		}
	}
	
	public ActionTypes ActionType {
		get {
			return _actionType;
		}
	}
	
	public override float MaximumDurationSeconds {
		get {
			switch (_actionType) {

			case ActionTypes.SlowDown:

				// Slowing down gets three seconds before the goal times out.
				return 3.0f;

			case ActionTypes.Turn:

				// Turning must expire so that it doesnt get stuck in a goal stack.
				return 1.0f;

			case ActionTypes.Jumping:

				return 20.0f;

			default:
				// Jumping and every type not listed get twenty seconds.
				return 20.0f;
			}
		}
	}
	
	public override int MaximumNumberOfActionsAllowed {
		get {
			// One action per goal: the goal stands for a single action.
			return 1;
		}
	}
	
	public override string ToString ()
	{
		return string.Format ("[SimpleActionGoal: Priority={0}, IsCritical={1}, ActionType={2}, MaximumDurationSeconds={3}, MaximumNumberOfActionsAllowed={4}, ActionParams={5}]",
		                       Priority, IsCritical, ActionType, MaximumDurationSeconds, MaximumNumberOfActionsAllowed, actionParams);
	}
}
