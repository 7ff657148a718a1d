/*
 * Declares a rearing action through its settings only; Update is empty. The constructors forward
 * the repeat count, speed and magnitude to the base constructor. The animal may not move, the tail
 * is not moved, the action times out after 10 seconds, and it sends an event when completed.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An action that animal stands on its back legs.
/// </summary>
public class RearAnimalAction : AnimalAction
{
	
	
	public RearAnimalAction (Animal animal) : base(animal, ActionTypes.Rear)
	{
		
	}
	
	public RearAnimalAction (Animal animal, int timesToRepeat) : base(animal, ActionTypes.Rear, timesToRepeat)
	{
		
	}
	
	public RearAnimalAction (Animal animal, int timesToRepeat, float speed) : base(animal, ActionTypes.Rear, timesToRepeat, speed)
	{
		
	}
	
	public RearAnimalAction (Animal animal, int timesToRepeat, float speed, float magnitude) : base(animal, ActionTypes.Rear, timesToRepeat, speed, magnitude)
	{
		
	}

	public override float TimeoutSeconds {
		get {
			return 10f;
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

	/// <summary>
	/// 0.7 is the lowest cancel length among the cancellable actions in these files.
	/// </summary>
	public override float CancelNormalizedLength {
		get {
			return .7f;
		}
	}
	
	public override bool SendsEventWhenCompleted {
		get {
			return true;
		}
	}

	public override AnimatorCommand AnimatorCommandForAction {
		get {
			return AnimatorCommand.Rear;
		}
	}

	public override List<int> AnimatorStatesForAction {
		get {
			List<int> states = new List<int>();
			states.Add(AnimatorStates.RearState);
			return states;
		}
	}

	public override int MaxAnimatonIndex {
		get {
			return 2;
		}
	}

	public override int AnimationLayerIndex {
		get {
			return 0;
		}
	}
	
	public override bool MoveTailAllowed{
		get{
			return false;
		}
	}
	
	public override void Update ()
	{
	}
}
