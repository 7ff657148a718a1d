using UnityEngine;

public class DrinkDecisionMaker : DecisionMaker
{
	public DrinkDecisionMaker(Animal animal) : base(animal) {
	}

	/// <summary>
	/// Looks for water 4 units ahead, using a radius of 100 when hungry and 20 otherwise. It
	/// declines water outside the follow area or inside the run-away area.
	/// </summary>
	public override Goal CreateGoal() {
		// Search for area
		float searchRadius = animal.IsHungry ? 100 : 20;
		GameObject drinkArea = animal.sensoryInput.FindNearestDrinkGameObject(animal.GetGrazePosition() + animal.Forward*4, searchRadius);
		if (drinkArea != null) {
			// Restrictive: Don't allow to outgoing command goal to override follow logic
			if (animal.followGoal != null && !animal.followGoal.IsInsideFollowArea(drinkArea.transform.position))
			{
				return null;
			}

			// Don't allow run away logic to override outgoing command graze
			if (animal.runAwayGoal != null && animal.runAwayGoal.IsInsideRunAwayArea(drinkArea.transform.position))
			{
				return null;
			}

			var drinkGoal = new DrinkGoal(drinkArea, true);
			return drinkGoal;
		}
		return null;
	}
}
