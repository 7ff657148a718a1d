/*
 * Keeps the animal standing while the idle animator state plays, by forcing its speed to zero
 * every frame. It times out after 2 seconds and can be cancelled. Its constructor passes
 * ActionTypes.Graze to the base rather than a type of its own.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Animal goes to idle state. Several idle animations are allowed.
/// The animal stands still while the action runs.
/// </summary>
public class IdleAnimalAction : AnimalAction
{
	
	public IdleAnimalAction (Animal animal) : base(animal, ActionTypes.Graze)
	{
		
	}
	
	public override float TimeoutSeconds {
		get {
			return 2f;
		}
	}

	public override bool MovingAllowed {
		get {
			return false;
		}
	}

	public override float RequiredMinimumSpeed {
		get {
			return 0f;
		}
	}

	public override bool RepeatRunningStageAllowed {
		get {
			return true;
		}
	}

	public override bool IsCancellable {
		get {
			return true;
		}
	}

	public override float CancelSpeedUpCoeff {
		get {
			return 2f;
		}
	}

	public override float CancelNormalizedLength {
		get {
			return 0.9f;
		}
	}

	public override bool SendsEventWhenCompleted {
		get {
			return false;
		}
	}

	public override AnimatorCommand AnimatorCommandForAction {
		get {
			return AnimatorCommand.None;
		}
	}

	public override List<int> AnimatorStatesForAction {
		get {
			List<int> states = new List<int>();
			states.Add(AnimatorStates.IdleState);
			return states;
		}
	}

	public override int MaxAnimatonIndex {
		get {
			return 3;
		}
	}

	public override int AnimationLayerIndex {
		get {
			return 0;
		}
	}
	
	public override bool MoveTailAllowed{
		get{
			return true;
		}
	}
	
	public override void Update ()
	{
		// Reset on every frame rather than once, so any speed written during the action is
		// overridden for its whole length.
		animal.currentSpeed = 0f;
	}
}
