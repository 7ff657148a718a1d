/*
 * Falling action. It cannot be cancelled, sends an event on completion and keeps the tail still.
 * Each frame it holds the animal's speed just above the idle threshold.
 */
using System.Collections.Generic;
using UnityEngine;

public class FallAnimalAction : AnimalAction {

	#region Public Member Variables
	/// <summary>
	/// FallLength and FallDirection stay 0 unless the three-argument constructor sets them, which
	/// happens after the base constructor has run.
	/// </summary>
	public float FallLength;

	public float FallDirection;
	#endregion

	#region Constructors
	// Fall looking forward by default
	public FallAnimalAction (Animal animal) : base(animal, ActionTypes.Fall) {
		
	}
	
	public FallAnimalAction (Animal animal, float fallLength, float fallDirection) : base(animal, ActionTypes.Fall) {
		FallLength = fallLength;
		FallDirection = fallDirection;
	}
	#endregion

	#region Implementation
	public override float TimeoutSeconds {
		get { return 12; }
	}
	
	public override float CancelSpeedUpCoeff {
		get { return 1; }
	}
	
	public override float CancelNormalizedLength {
		get { return 0.5f; }
	}
	
	public override bool MovingAllowed {
		get { return true; }
	}
	
	public override float RequiredMinimumSpeed {
		// Update sets the speed to 1.2× the idle threshold, so this 1.1× minimum is always met: a
		// threshold of 1 gives 1.2 against 1.1.
		get { return animal.IDLE_SPEED_THRESHOLD * 1.1f; }
	}
	
	public override bool RepeatRunningStageAllowed {
		get { return false; }
	}
	
	public override bool IsCancellable {
		// Calling Cancel on a fall throws InvalidOperationException.
		get { return false; }
	}
	
	public override bool SendsEventWhenCompleted {
		get { return true; }
	}

	public override AnimatorCommand AnimatorCommandForAction {
		get { return AnimatorCommand.Fall; }
	}

	public override List<int> AnimatorStatesForAction {
		get { 
			List<int> result = new List<int>();
			result.Add(AnimatorStates.FallState);
			result.Add(AnimatorStates.FallState2);
			return result;
		}
	}
	
	public override int MaxAnimatonIndex {
		get { return 0; }
	}

	public override int AnimationLayerIndex {
		get { return 0; }
	}
	
	public override bool MoveTailAllowed {
		get { return false; }
	}
	
	public override void Update () {
		animal.currentSpeed 
				= animal.IDLE_SPEED_THRESHOLD * 1.2f;
	}
	#endregion
}
