/*
 * Eats the food item tied to the animal's current goal and adds each bite to the animal's eaten
 * total. Every Update looks the item up again. Eating happens only in the Running stage, once the
 * animal is in position (or has already begun), and only during the middle of the animation unless
 * the goal is head-targeted. When the food runs out, its renderer is hidden, FoodEaten is set and
 * the action cancels itself.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GrazeAnimalAction : AnimalAction
{
	
	/// <summary>
	/// Once true, the position check is skipped, so eating continues even if the animal leaves
	/// grazing position.
	/// </summary>
	public bool grazingStarted;

	public bool FoodEaten;
	
	protected float initialHeadPosition = 1f;

	
	public GrazeAnimalAction (Animal animal) : base(animal, ActionTypes.Graze)
	{
		initialize();
	}
	
	public GrazeAnimalAction (Animal animal, int timesToRepeat) : base(animal, ActionTypes.Graze, timesToRepeat)
	{
		initialize();
	}

	public GrazeAnimalAction (Animal animal, int timesToRepeat, float speed) : base(animal, ActionTypes.Graze, timesToRepeat, speed)
	{
		initialize();
	}
	
	public void initialize() {
		DetermineAnimationIndex();
		initialHeadPosition = animal.headPosition;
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
			return 3f;
		}
	}

	public override float CancelNormalizedLength {
		get {
			return 0.79f;
		}
	}

	public override bool SendsEventWhenCompleted {
		get {
			return true;
		}
	}

	public override AnimatorCommand AnimatorCommandForAction {
		get {
			return AnimatorCommand.Graze;
		}
	}

	public override List<int> AnimatorStatesForAction {
		get {
			List<int> states = new List<int>();
			states.Add(AnimatorStates.GrazeState);
			return states;
		}
	}

	public override int MaxAnimatonIndex {
		get {
			return 2;
		}
	}

	public override bool MoveTailAllowed{
		get{
			return true;
		}
	}
	public override int AnimationLayerIndex {
		get {
			return 0;
		}
	}
	
	
	/// <summary>
	/// Returns 0 when there is no food or the food is grass, straw or hay; otherwise 1 +
	/// round(random × 1), so a random value of 0.3 gives 1 and 0.7 gives 2.
	/// </summary>
	private int DetermineAnimationIndex() {
		FoodItem foodItem = GetFoodItem();
		if (foodItem == null) {
			return 0;
		}

		if (foodItem.type == FoodItemTypes.Grass
		    || foodItem.type == FoodItemTypes.GrassChunkSmall
		    || foodItem.type == FoodItemTypes.StrawBale
		    || foodItem.type == FoodItemTypes.HayBale) {
			return 0;
		}

		int randomIndex = 1 + Mathf.RoundToInt(UnityEngine.Random.value * (this.MaxAnimatonIndex-1));
		return randomIndex;
	}
	
		
	/// <summary>
	/// Returns null when the goal is neither kind, holds no object, or the object has no FoodItem
	/// component.
	/// </summary>
	private FoodItem GetFoodItem() {
		GameObject foodItemGameObject = null;
		GrazeGoal grazeGoal = animal.currentGoal as GrazeGoal;
		if (grazeGoal != null && grazeGoal.grazedFoodGameObject != null) {
			foodItemGameObject = grazeGoal.grazedFoodGameObject;
		}
		HeadTargetActionGoal headTargetGoal = animal.currentGoal as HeadTargetActionGoal;
		if (headTargetGoal != null && headTargetGoal.headTarget != null) {
			foodItemGameObject = headTargetGoal.headTarget.gameObject;
		}

		if (foodItemGameObject != null) {
			FoodItem foodItem = (FoodItem)foodItemGameObject.GetComponent("FoodItem");
			if (foodItem != null) {
				return foodItem;
			}
		}
		return null;
	}
	

	public override void Update ()
	{
		FoodItem foodItem = GetFoodItem();
		if (foodItem == null) {
			return;
		}
		
		if (_stage == ActionStages.Running) {
			if (animal.IsInPositionToGraze(foodItem.gameObject) || grazingStarted) {
				// Bites count only between 15% and 85% of the animation, unless a head-target goal
				// skips that window.
				if ((normalizedTime > 0.15 && normalizedTime < 0.85f) || animal.currentGoal is HeadTargetActionGoal) {
					grazingStarted = true;
					
					// Bite = deltaTime × biteQuantity × 8, capped at what is left: 0.02 s with
					// biteQuantity 0.5 takes 0.08. The cap keeps quantity from going negative.
					float grazeAmount = Mathf.Min(Time.deltaTime * foodItem.biteQuantity * 8f, foodItem.quantity);
					
					foodItem.quantity -= grazeAmount;
					animal.eatenFoodQuantity += grazeAmount;
				}
			}
			
			// Checked on every Running frame.
			if (foodItem.quantity <= 0f) {
				foodItem.gameObject.GetComponent<Renderer>().enabled = false;
				
				FoodEaten = true;
				Cancel();
			}
		}
	}
}
