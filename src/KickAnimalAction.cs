/*
 * Declares a kick action whose animator states are KickState and KickFromIdleState. Update is
 * empty. Each constructor stores the animal's smoothed speed at creation in speedBeforeKick, which
 * this class does not read again. The action allows movement, cannot be cancelled, sends an event
 * on completion and times out after 25 seconds.
 */
using UnityEngine;
using System.Collections.Generic;


public class KickAnimalAction : AnimalAction
{
	
	protected float kickSpeed;
	/// <summary>
	/// A snapshot taken once in the constructor; it is not refreshed while the action runs.
	/// </summary>
	protected float speedBeforeKick;

	
	public KickAnimalAction (Animal animal) : base(animal, ActionTypes.Kick)
	{
		speedBeforeKick = animal.smoothedSpeed;
	}
	
	public KickAnimalAction (Animal animal, int timesToRepeat) : base(animal, ActionTypes.Kick, timesToRepeat)
	{
		speedBeforeKick = animal.smoothedSpeed;
	}
	
	public KickAnimalAction (Animal animal, int timesToRepeat, float speed) : base(animal, ActionTypes.Kick, timesToRepeat, speed)
	{
		speedBeforeKick = animal.smoothedSpeed;
	}

	public override float TimeoutSeconds {
		get {
			return 25f;
		}
	}

	public override bool MovingAllowed {
		get {
			return true;
		}
	}

	public override float RequiredMinimumSpeed {
		get {
			return 0f;
		}
	}

	public override bool RepeatRunningStageAllowed {
		get {
			return false;
		}
	}

	public override bool IsCancellable {
		get {
			return false;
		}
	}

	public override float CancelSpeedUpCoeff {
		get {
			return 1f;
		}
	}

	public override float CancelNormalizedLength {
		get {
			return 1f;
		}
	}

	public override bool SendsEventWhenCompleted {
		get {
			return true;
		}
	}

	public override AnimatorCommand AnimatorCommandForAction {
		get {
			return AnimatorCommand.Kick;
		}
	}

	/// <summary>
	/// A new list is built on every call and holds both kick states.
	/// </summary>
	public override List<int> AnimatorStatesForAction {
		get {
			List<int> states = new List<int>();
			states.Add(AnimatorStates.KickState);
			states.Add(AnimatorStates.KickFromIdleState);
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
