/*
 * Describes a teeth-showing action for an animal as fixed property overrides: a 10-second timeout,
 * no movement, cancellable at 0.9 with a speed-up coefficient of 2, and one head animator state.
 * Unlike the shake, it uses animation layer 3 and allows the tail to move. Update is empty, so the
 * action changes no animal fields per frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShowsTeethAnimalAction : AnimalAction
{
	public ShowsTeethAnimalAction(Animal animal) : base (animal, ActionTypes.ShowsTeeth)
	{

	}

	/// <summary>
	/// The three constructors differ only in what they forward to the base: a repeat count, or a
	/// repeat count plus a speed.
	/// </summary>
	public ShowsTeethAnimalAction(Animal animal, int timesToRepeat) : base (animal, ActionTypes.ShowsTeeth, timesToRepeat)
	{

	}

	public ShowsTeethAnimalAction(Animal animal, int timesToRepeat, float speed) : base (animal, ActionTypes.ShowsTeeth, timesToRepeat, speed)
	{

	}

	public override float TimeoutSeconds
	{
		get
		{
			return 10.0f;
		}
	}

	public override bool MovingAllowed
	{
		get
		{
			return false;
		}
	}

	public override float RequiredMinimumSpeed
	{
		get
		{
			return 0.0f;
		}
	}

	public override bool RepeatRunningStageAllowed
	{
		get
		{
			return true;
		}
	}

	public override bool IsCancellable
	{
		get
		{
			return true;
		}
	}

	public override float CancelSpeedUpCoeff
	{
		get
		{
			return 2.0f;
		}
	}

	public override float CancelNormalizedLength
	{
		get
		{
			return 0.9f;
		}
	}

	public override bool SendsEventWhenCompleted
	{
		get
		{
			return false;
		}
	}

	public override AnimatorCommand AnimatorCommandForAction
	{
		get
		{
			return AnimatorCommand.ShowsTeeth;
		}
	}

	public override List<int> AnimatorStatesForAction
	{
		get
		{
			List<int> res = new List<int>();
			res.Add(AnimatorStates.ShowTeethHeadState);
			return res;
		}
	}

	public override int MaxAnimatonIndex
	{
		get
		{
			return 0;
		}
	}

	public override int AnimationLayerIndex
	{
		get
		{
			// Layer 3 is also used by the smile action, while the shake and turn actions use layer
			// 0.
			return 3;
		}
	}

	public override bool MoveTailAllowed
	{
		get
		{
			return true;
		}
	}

	public override void Update()
	{

	}
}
