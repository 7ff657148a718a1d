/*
 * Holds the settings for a digging action. The animal stays in place, one animator state is used,
 * the running stage may repeat, the timeout is 7 seconds, and the action can be cancelled but
 * sends no completion event. Update does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class DigAnimalAction : AnimalAction {

	#region Constructors
	// Usually it repeats only once
	public DigAnimalAction (Animal animal) : base(animal, ActionTypes.Dig) {
		
	}
	#endregion

	#region Implementatoin of AnimalAction members

	public override float TimeoutSeconds {
		get { return 7; }
	}

	public override float CancelSpeedUpCoeff {
		get { return 2; }
	}

	public override float CancelNormalizedLength {
		get { return 0.95f; }
	}

	public override bool MovingAllowed {
		get { return false; }
	}

	public override float RequiredMinimumSpeed {
		get { return 0; }
	}
	
	public override bool RepeatRunningStageAllowed {
		get { return true; }
	}
	
	public override bool IsCancellable {
		get { return true; }
	}

	public override bool SendsEventWhenCompleted {
		get { return false; }
	}

	public override AnimatorCommand AnimatorCommandForAction {
		get { return AnimatorCommand.Dig; }
	}
	
	public override List<int> AnimatorStatesForAction {
		get { 
			List<int> result = new List<int>();
			result.Add(AnimatorStates.DiggingState);
			return result; 
		}
	}

	/// <summary>
	/// A maximum of 0 makes init always choose animation index 0.
	/// </summary>
	public override int MaxAnimatonIndex {
		get { return 0; }
	}

	public override bool MoveTailAllowed {
		get { return true; }
	}

	public override int AnimationLayerIndex {
		get { return 0; }
	}

	public override void Update () {
		
	}
	#endregion
}
