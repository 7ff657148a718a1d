/*
 * Turns an animal around by playing the TurnBack animator state on layer 0 while Update feeds the
 * requested angle to the animal as its turn rate every frame. Movement is allowed, the action
 * cannot be cancelled, and it times out after 3 seconds. The constructors differ only in whether a
 * repeat count is forwarded to the base.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sets angular speed
/// </summary>
public class TurnBackAnimalAction : AnimalAction
{
	public DirectionChange directionChange;

	private bool reachedDirection;

	public TurnBackAnimalAction(Animal animal, DirectionChange directionChange) : base (animal, ActionTypes.TurnBack)
	{
		this.directionChange = directionChange;
	}

	public TurnBackAnimalAction(Animal animal, DirectionChange directionChange, int timesToRepeat) : base (animal, ActionTypes.TurnBack, timesToRepeat)
	{
		this.directionChange = directionChange;
	}

	public override float TimeoutSeconds
	{
		get
		{
			return 3;
		}
	}
	
	public override bool MovingAllowed
	{
		get
		{
			return true;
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
			return false;
		}
	}

	public override float CancelSpeedUpCoeff
	{
		get
		{
			return 1.0f;
		}
	}

	public override float CancelNormalizedLength
	{
		get
		{
			return 1.0f;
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
			return AnimatorCommand.TurnBack;
		}
	}

	public override List<int> AnimatorStatesForAction
	{
		get
		{
			List<int> res = new List<int>();
			res.Add(AnimatorStates.TurnBackState);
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
		// Angles within 0.1 degrees of zero are replaced by a rate of 1 degree per second, so the
		// rate is never near zero: -0.05 gives 1.0, while -120 is passed through unchanged.
		this.animal.directionChangeDegreesPerSecond = Mathf.Abs(directionChange.AngleDegrees) > 0.1f ? directionChange.AngleDegrees : 1.0f;
	}
}
