/*
 * Lowers the animal's current speed each frame toward a floor just above the idle speed threshold,
 * while movement stays allowed. No animator command or states are used, so the effect comes only
 * from Update writing animal.currentSpeed. The action times out after 2 seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class SlowDownAnimalAction : AnimalAction
{
	public SlowDownAnimalAction(Animal animal) : base (animal, ActionTypes.SlowDown)
	{

	}

	public override float TimeoutSeconds
	{
		get
		{
			return 2.0f;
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
			return AnimatorCommand.None;
		}
	}

	public override List<int> AnimatorStatesForAction
	{
		get
		{
			return new List<int>();
		}
	}

	public override int MaxAnimatonIndex
	{
		get
		{
			return -1;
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
		// Speed falls by 40 units per second of frame time; at 60 frames per second deltaTime is
		// about 0.0167, so each frame removes about 0.67.
		float deltaSpeed = Time.deltaTime * 40.0f;

		// Subtracting only when speed exceeds the step keeps it from going below zero; a speed of
		// 0.5 with a step of 0.67 is left unchanged here.
		if (animal.currentSpeed > deltaSpeed)
		{
			animal.currentSpeed -= deltaSpeed;
		}

		// We should not stop completely, send a value less than the "IDLE_THRESHOLD_SPEED"
		if (animal.currentSpeed < animal.IDLE_SPEED_THRESHOLD * 1.1f)
		{
			// With an idle threshold of 1.0 the floor is 1.1, and any lower speed, including one
			// that started below it, is raised to 1.1.
			animal.currentSpeed = animal.IDLE_SPEED_THRESHOLD * 1.1f;
		}
	}
}
