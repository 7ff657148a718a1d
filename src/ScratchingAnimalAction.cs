/*
 * Declares a scratching animation action through its settings only. Update is empty. The animal
 * may not move, the action can be cancelled, it times out after 7 seconds, and it sends no event
 * when completed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Action playing scratching animation.
/// </summary>
public class ScratchingAnimalAction : AnimalAction {

	public ScratchingAnimalAction(Animal animal) : base(animal, ActionTypes.Scratching)
	{
		
	}

	public override int AnimationLayerIndex {
		get {
			return 0;
		}
	}

	public override AnimatorCommand AnimatorCommandForAction {
		get {
			return AnimatorCommand.Scratching;
		}
	}

	public override List<int> AnimatorStatesForAction {
		get {
			List<int> states = new List<int>();
			states.Add(AnimatorStates.ScratchingState);
			return states;
		}
	}

	public override float CancelNormalizedLength {
		get {
			return 0.95f;
		}
	}

	public override float CancelSpeedUpCoeff {
		get {
			return 2f;
		}
	}

	public override bool IsCancellable {
		get {
			return true;
		}
	}

	/// <summary>
	/// The maximum animation index is 0, so this action has no alternative animation index to pick
	/// from.
	/// </summary>
	public override int MaxAnimatonIndex {
		get {
			return 0;
		}
	}

	public override bool MoveTailAllowed {
		get {
			return false;
		}
	}

	public override bool MovingAllowed {
		get {
			return false;
		}
	}

	public override bool RepeatRunningStageAllowed {
		get {
			return true;
		}
	}

	public override float RequiredMinimumSpeed {
		get {
			return 0f;
		}
	}

	public override bool SendsEventWhenCompleted {
		get {
			return false;
		}
	}

	public override float TimeoutSeconds {
		get {
			return 7f;
		}
	}

	public override void Update ()
	{
	}
}
