/*
 * Describes a shake for an animal purely through fixed property overrides: a 7-second timeout, no
 * movement or tail movement, cancellable with a speed-up coefficient of 2, and one animator state
 * on layer 0. Update is empty, so this class changes no animal fields from frame to frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShakeAnimalAction : AnimalAction
{
	public ShakeAnimalAction(Animal animal) : base (animal, ActionTypes.Shake)
	{

	}

	public override float TimeoutSeconds
	{
		get
		{
			return 7.0f;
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
			// Shake is cancelled at 0.95, slightly later than the 0.9 used by the smile and teeth
			// actions.
			return 0.95f;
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
			return AnimatorCommand.Shake;
		}
	}

	public override List<int> AnimatorStatesForAction
	{
		get
		{
			// A fresh list is built on every read, so a caller that edits the returned list does
			// not change what later reads return.
			List<int> res = new List<int>();
			res.Add(AnimatorStates.ShakingState);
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
			return 0;
		}
	}

	public override bool MoveTailAllowed
	{
		get
		{
			return false;
		}
	}

	public override void Update()
	{
	}
}
