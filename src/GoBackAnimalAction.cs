/*
 * Walking-backwards action. Each frame it sets a negative speed and a 10-degree-per-second turn
 * rate. It uses the two backward-walk animator states with no animator command and times out after
 * 2 seconds.
 */
using System.Collections.Generic;
using UnityEngine;

// A kind of goal and animal action for Trainer mode
public class GoBackAnimalAction : AnimalAction {

	#region Constructors
	public GoBackAnimalAction (Animal animal) : base(animal, ActionTypes.GoBack) {
		
	}

	// Usually it is not repeated.
	public GoBackAnimalAction (Animal animal,
	                     int timesToRepeat, float speed) : base(animal, ActionTypes.GoBack, timesToRepeat, speed) {
		
	}
	#endregion

	#region Implementatoin of AnimalAction members

	public override float TimeoutSeconds {
		get { return 2f; }
	}
	
	public override float CancelSpeedUpCoeff {
		get { return 1; }
	}
	
	public override float CancelNormalizedLength {
		get { return 1f; }
	}
	
	public override bool IsCancellable {
		get { return true; }
	}
	
	public override bool MovingAllowed {
		// Animal should move backwards
		get { return true; }
	}
	
	public override float RequiredMinimumSpeed {
		get { 
			// The minimum is negative because the speed while going back is below zero.
			return -4;
		}
	}
	
	public override bool RepeatRunningStageAllowed {
		get { return true; }
	}
	
	public override bool SendsEventWhenCompleted {
		get { return false; }
	}

	public override AnimatorCommand AnimatorCommandForAction {
		get { return AnimatorCommand.None; }
	}

	public override List<int> AnimatorStatesForAction {
		get {
			List<int> result = new List<int>();
			result.Add(AnimatorStates.WalkBackwardsLeftState);
			result.Add(AnimatorStates.WalkBackwardsRightState);
			return result;
		}
		
	}

	public override int MaxAnimatonIndex {
		// init clamps -1 to 0, so the animation index is always 0.
		get { return -1; }
	}
	
	public override bool MoveTailAllowed {
		get { return true; }
	}

	public override int AnimationLayerIndex {
		get { return 0; }
	}

	public override void Update () {
		// Both values are rewritten every frame, overriding any other change while the action
		// updates; for example, a MAX_WALK_SPEED of 3 gives a speed of -2.
		animal.currentSpeed = -animal.MAX_WALK_SPEED / 1.5f;
		animal.directionChangeDegreesPerSecond = 10;
	}
	#endregion
}
