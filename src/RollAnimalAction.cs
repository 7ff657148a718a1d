/*
 * Plays the roll animation while raising the animal's dirtiness by 0.1 per second of update time,
 * capped at 1. The action can be cancelled and times out after 25 seconds, and the animal may not
 * move meanwhile.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Animal lies down and rolls on the ground, getting dirty.
/// </summary>
public class RollAnimalAction : AnimalAction
{
	
	
	public RollAnimalAction (Animal animal) : base(animal, ActionTypes.Roll)
	{
		
	}
	
	public RollAnimalAction (Animal animal, int timesToRepeat) : base(animal, ActionTypes.Roll, timesToRepeat)
	{
		
	}
	
	public RollAnimalAction (Animal animal, int timesToRepeat, float speed) : base(animal, ActionTypes.Roll, timesToRepeat, speed)
	{
		
	}

	public override float TimeoutSeconds {
		get {
			return 25f;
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
			return 1.5f;
		}
	}

	public override float CancelNormalizedLength {
		get {
			return 0.9f;
		}
	}
	
	public override bool SendsEventWhenCompleted {
		get {
			return true;
		}
	}

	public override AnimatorCommand AnimatorCommandForAction {
		get {
			return AnimatorCommand.Roll;
		}
	}

	public override List<int> AnimatorStatesForAction {
		get {
			List<int> states = new List<int>();
			states.Add(AnimatorStates.RollState);
			return states;
		}
	}

	public override int MaxAnimatonIndex {
		get {
			return 1;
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
		// Scaled by deltaTime, so the rate holds at any frame rate: from 0 the value reaches 1
		// after 10 seconds, and from 0.5 after 5.
		animal.dirtyQuantity += 0.1f * Time.deltaTime;
		
		// The cap keeps dirtiness at 1 however long the roll continues.
		if (animal.dirtyQuantity > 1f) {
			animal.dirtyQuantity = 1f;
		}
	}
}
