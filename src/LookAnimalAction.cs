/*
 * Declares a neck look-around action that plays on animator layer 2 rather than the layer 0 used
 * by most actions here. Update is empty. The constructors pass the repeat count, speed and
 * magnitude through to the base constructor unchanged. The animal may not move during it. It can
 * be cancelled, with the largest cancel speed-up coefficient in these files (4).
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The action makes the animal look around by moving its neck.
/// </summary>
public class LookAnimalAction : AnimalAction
{

	
	public LookAnimalAction (Animal animal) : base(animal, ActionTypes.Look)
	{
		
	}
	
	public LookAnimalAction (Animal animal, int timesToRepeat) : base(animal, ActionTypes.Look, timesToRepeat)
	{
		
	}
	
	public LookAnimalAction (Animal animal, int timesToRepeat, float speed) : base(animal, ActionTypes.Look, timesToRepeat, speed)
	{
		
	}
	
	public LookAnimalAction (Animal animal, int timesToRepeat, float speed, float magnitude) : base(animal, ActionTypes.Look, timesToRepeat, speed, magnitude)
	{
		
	}

	public override float TimeoutSeconds {
		get {
			return 12f;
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

	public override float CancelNormalizedLength {
		get {
			return 0.95f;
		}
	}

	public override float CancelSpeedUpCoeff {
		get {
			return 4f;
		}
	}

	public override bool SendsEventWhenCompleted {
		get {
			return false;
		}
	}

	public override AnimatorCommand AnimatorCommandForAction {
		get {
			return AnimatorCommand.Look;
		}
	}

	public override List<int> AnimatorStatesForAction {
		get {
			List<int> states = new List<int>();
			states.Add(AnimatorStates.LookAroundNeckState);
			return states;
		}
	}

	public override int MaxAnimatonIndex {
		get {
			return 2;
		}
	}

	/// <summary>
	/// Layer 2 keeps this neck animation separate from layer 0, where the body actions in these
	/// files play.
	/// </summary>
	public override int AnimationLayerIndex {
		get {
			return 2;
		}
	}
	
	public override bool MoveTailAllowed{
		get{
			return true;
		}
	}
	
	public override void Update ()
	{

	}
	

}
