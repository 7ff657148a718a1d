/*
 * Picks food near the animal and turns it into a grazing goal, or returns null. It searches close
 * ahead first and only then widely. It rejects food outside the follow area or inside the run-away
 * area. Food raised above the terrain gets a head-targeting graze action; food on the ground gets
 * a GrazeGoal.
 */
using UnityEngine;

public class GrazeDecisionMaker : DecisionMaker
{
	public GrazeDecisionMaker(Animal animal) : base(animal) {
	}

	public override Goal CreateGoal() {
		float searchRadius = 2.0f;
		// The first search covers 2 units around a point 1.5 ahead of the graze position, so food
		// right in front wins over farther food.
		GameObject foodGameObject = animal.sensoryInput.FindNearestFoodGameObject(animal.GetGrazePosition() + 1.5f * animal.Forward, searchRadius);
		if (foodGameObject == null) {
			// The fallback search is centred closer, 0.5 ahead, and reaches 50 units when hungry
			// and 20 otherwise.
			searchRadius = (animal.IsHungry) ? 50 : 20;
			foodGameObject = animal.sensoryInput.FindNearestFoodGameObject(animal.GetGrazePosition() + 0.5f * animal.Forward, searchRadius);
		}

		if (foodGameObject != null) {
			// Restrictive: Don't allow to outgoing command goal to override follow logic
			if (animal.followGoal != null && !animal.followGoal.IsInsideFollowArea(foodGameObject.transform.position))
			{
				return null;
			}

			// Don't allow run away logic to override outgoing command graze
			if (animal.runAwayGoal != null && animal.runAwayGoal.IsInsideRunAwayArea(foodGameObject.transform.position))
			{
				return null;
			}

			var checkForFertilityCoeff = 0.9f;

			// Head lifting is enabled in about 10% of cases, and only when the food is more than 9
			// units away.
			bool headLiftupIntervalEnabled = (UnityEngine.Random.value > 0.9f && Vector3.Distance(animal.GetGrazePosition(), foodGameObject.transform.position) > 9);
			bool checkForFertility = UnityEngine.Random.value > checkForFertilityCoeff;

			Goal decision = null;
			// Food more than 0.25 above the sampled terrain height is treated as raised. The
			// animal walks to it at speed 7 and turns its head toward it within the set distances.
			if (foodGameObject.transform.position.y > TerrainSensoryData.SampleHeight(foodGameObject.transform.position) + 0.25f)
			{
				var graze = new HeadTargetActionGoal();
				graze.actionType = ActionTypes.Graze;
				graze.goToTarget = true;
				graze.goToTargetSpeed = 7;
				graze.headTarget = foodGameObject.transform;
				graze.targetReachedDistance = 0.9f;
				graze.startAdjustHeadVerticalPositionToTargetDistance = 1.4f;
				graze.startLookAtTargetDistance = 1.8f;
				decision = graze;
			}
			else
			{
				decision = new GrazeGoal(foodGameObject, headLiftupIntervalEnabled, checkForFertility);
			}

			return decision;
		}
		return null;
	}
}
