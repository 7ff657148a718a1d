/*
 * Declares a jump-refusal animator action through its settings only. Update is empty, so its
 * effect comes from the animator state it names. It allows movement, cannot be cancelled, times
 * out after 12 seconds and sends an event on completion.
 */
using System.Collections.Generic;

/// <summary>
/// Refusing from jumping. Necessary animation should be added to an animal to play.
/// </summary>
public class JumpRefuseAnimalAction : AnimalAction
{
	
	
	
	public JumpRefuseAnimalAction (Animal animal) : base(animal, ActionTypes.JumpRefuse)
	{
	}
	
	
	public override int AnimationLayerIndex {
		get {
			return 0;
		}
	}

	public override AnimatorCommand AnimatorCommandForAction {
		get {
			return AnimatorCommand.JumpRefuse;
		}
	}

	public override List<int> AnimatorStatesForAction {
		get {
			List<int> states = new List<int>();
			states.Add(AnimatorStates.JumpRefuseState);
			return states;
		}
	}

	public override float CancelNormalizedLength {
		get {
			return 0.5f;
		}
	}

	public override float CancelSpeedUpCoeff {
		get {
			return 2f;
		}
	}

	public override bool IsCancellable {
		get {
			return false;
		}
	}

	public override int MaxAnimatonIndex {
		get {
			return 1;
		}
	}

	public override bool MoveTailAllowed {
		get {
			return false;
		}
	}

	public override bool MovingAllowed {
		get {
			return true;
		}
	}

	public override bool RepeatRunningStageAllowed {
		get {
			return false;
		}
	}

	/// <summary>
	/// Uses the animal's own idle threshold instead of a constant, so the minimum speed differs
	/// from animal to animal.
	/// </summary>
	public override float RequiredMinimumSpeed {
		get {
			return animal.IDLE_SPEED_THRESHOLD;
		}
	}

	public override bool SendsEventWhenCompleted {
		get {
			return true;
		}
	}

	public override float TimeoutSeconds {
		get {
			return 12f;
		}
	}

	public override void Update ()
	{
	}
}
