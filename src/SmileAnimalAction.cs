/*
 * Describes a smile for an animal as fixed property overrides: a 10-second timeout, no movement,
 * cancellable at 0.9 with a speed-up coefficient of 2, and one head animator state on layer 3 with
 * the tail allowed to move. It differs from the teeth-showing action only in its command, its
 * state and a maximum animation index of 7. Update is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class SmileAnimalAction : AnimalAction
{
	public SmileAnimalAction(Animal animal) : base (animal, ActionTypes.Smile)
	{

	}

	/// <summary>
	/// Overloads forward an optional repeat count, and optionally a speed, unchanged to the base
	/// constructor.
	/// </summary>
	public SmileAnimalAction(Animal animal, int timesToRepeat) : base (animal, ActionTypes.Smile, timesToRepeat)
	{

	}

	public SmileAnimalAction(Animal animal, int timesToRepeat, float speed) : base (animal, ActionTypes.Smile, timesToRepeat, speed)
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
			return AnimatorCommand.Smile;
		}
	}

	public override List<int> AnimatorStatesForAction
	{
		get
		{
			List<int> res = new List<int>();
			res.Add(AnimatorStates.SmileHeadState);
			return res;
		}
	}

	public override int MaxAnimatonIndex
	{
		get
		{
			return 7; // 8 smile animations, starting from index 0
		}
	}

	public override int AnimationLayerIndex
	{
		get
		{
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
