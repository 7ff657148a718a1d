/*
 * Drinking action. While its running stage lasts, each frame the animal stands in drinking
 * position for its current drink goal adds water to the animal. It cancels itself if the drink
 * object is gone, and it keeps its own total alongside the animal's.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DrinkAnimalAction : AnimalAction {

	/// <summary>
	/// Water drunk during this action only; the animal's drunkWaterQuantity grows by the same
	/// amounts.
	/// </summary>
	public float drunkQuantity = 0;

	#region Constructors
	public DrinkAnimalAction (Animal animal) : base(animal, ActionTypes.Drink) {

	}

	// Usually it is not repeated.
	public DrinkAnimalAction (Animal animal, int timesToRepeat) : base(animal, ActionTypes.Drink, timesToRepeat) {
		
	}
	
	public DrinkAnimalAction (Animal animal, int timesToRepeat, float speed) : base(animal, ActionTypes.Drink, timesToRepeat, speed) {
		
	}
	#endregion
	
	#region Implementatoin of AnimalAction members
	
	public override float TimeoutSeconds {
		get { return 25; }
	}
	
	public override float CancelSpeedUpCoeff {
		get { return 2.0f; }
	}
	
	public override float CancelNormalizedLength {
		get { return 0.72f; }
	}
	
	public override bool IsCancellable {
		get { return true; }
	}
	
	public override bool MovingAllowed {
		// Animal should usually stop when it reaches the drink.
		get { return false; }
	}

	public override float RequiredMinimumSpeed {
		get { return 0; }
	}

	public override bool RepeatRunningStageAllowed {
		get { return true; }
	}
	
	public override bool SendsEventWhenCompleted {
		get { return false; }
	}
	
	public override AnimatorCommand AnimatorCommandForAction {
		get {
			return AnimatorCommand.Drink;
		}
	}
	
	public override List<int> AnimatorStatesForAction {
		get {
			List<int> result = new List<int>();
			result.Add(AnimatorStates.DrinkState);
			return result;
		}
	}
	
	public override int MaxAnimatonIndex {
		get { return 0; }
	}
	
	public override bool MoveTailAllowed {
		get { return true; }
	}
	
	public override int AnimationLayerIndex {
		get { return 0; }
	}
	
	public override void Update () {
		DrinkGoal goal = animal.currentGoal as DrinkGoal;
		if (goal == null) {
			return;
		}
		
		if (_stage == ActionStages.Running && !this.IsCancelled) {
			// Unity's null check also catches a destroyed object; Cancel cannot throw here because
			// IsCancellable is true.
			if (goal.drinkGameObject == null) {
				this.Cancel();
				return;
			}

			if (animal.IsInPositionToDrink(goal.drinkGameObject)) {
				// Scaled by frame time: with OneDrinkQuantity 0.5 and a 0.02-second frame, 0.01 is
				// added per frame, or 0.5 per second.
				float quantity = animal.OneDrinkQuantity *  Time.deltaTime;
				drunkQuantity += quantity;
				animal.drunkWaterQuantity += quantity;
				animal.timing.lastDrinkAnimalActionTime = DateTime.Now;
			}
		}
	}

	#endregion

}
