/*
 * Holds the animal's speed, and optionally its turn rate, while the jump animation plays, and
 * marks the action Completed once the animation passes 90%. All three constructors start the held
 * speed at the animal's max trot speed. The action cannot be cancelled, needs a minimum speed of
 * 12, and does not move the tail. jumpHeight and jumpObstacleLength are stored from the
 * constructor and are not read in this class.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Action that makes the animal jump over an obstacle.
/// </summary>
public class JumpAnimalAction : AnimalAction
{
	/// <summary>
	/// Applied to the animal only when its size exceeds 0.001, so the default 0 leaves the animal's
	/// own turning alone.
	/// </summary>
	public float directionChangeDegreesPerSecond;
	/// <summary>
	/// Copied to both currentSpeed and smoothedSpeed every frame while it is above the idle
	/// threshold.
	/// </summary>
	public float currentSpeed;
	
	public float jumpHeight = 0.5f;
	public float jumpObstacleLength = 0.1f;
	

	public JumpAnimalAction (Animal animal, float jumpHeight, float jumpObstacleLength) : base(animal, ActionTypes.Jumping)
	{
		this.jumpHeight = jumpHeight;
		this.jumpObstacleLength = jumpObstacleLength;
		currentSpeed = animal.MAX_TROT_SPEED;
	}
	
	public JumpAnimalAction (Animal animal, float jumpHeight, float jumpObstacleLength, int timesToRepeat) 
		: base(animal, ActionTypes.Jumping, timesToRepeat)
	{
		this.jumpHeight = jumpHeight;
		this.jumpObstacleLength = jumpObstacleLength;
		currentSpeed = animal.MAX_TROT_SPEED;
	}
	
	public JumpAnimalAction (Animal animal, float jumpHeight, float jumpObstacleLength, int timesToRepeat, float speed) 
		: base(animal, ActionTypes.Jumping, timesToRepeat, speed)
	{
		this.jumpHeight = jumpHeight;
		this.jumpObstacleLength = jumpObstacleLength;
		currentSpeed = animal.MAX_TROT_SPEED;
	}

	public override float TimeoutSeconds {
		get {
			return 7f;
		}
	}
	
	public override bool MovingAllowed {
		get {
			return true;
		}
	}

	public override float RequiredMinimumSpeed {
		get {
			return 12f;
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
			return AnimatorCommand.Jump;
		}
	}

	public override List<int> AnimatorStatesForAction {
		get {
			List<int> states = new List<int>();
			states.Add(AnimatorStates.JumpState);
			return states;
		}
	}

	public override int MaxAnimatonIndex {
		get {
			return 0;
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
		// Checked before the speed writes, so the frame that completes the action still holds the
		// speed.
		if (normalizedTime > 0.9) {
			_stage = ActionStages.Completed;
		}
		
		if (currentSpeed > animal.IDLE_SPEED_THRESHOLD) {
			animal.currentSpeed = currentSpeed;
			animal.smoothedSpeed = currentSpeed;
		}
		if (Mathf.Abs(directionChangeDegreesPerSecond) > 0.001) {
			animal.directionChangeDegreesPerSecond = directionChangeDegreesPerSecond;
		}
	}
}
