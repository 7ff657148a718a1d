/*
 * Chooses a random idle goal for a wolf. Background wolves roll 0..19: a short forward walk, a
 * move to a free spot near the graze position, graze, or show teeth. They look or roll only right
 * after a move, and unmatched rolls graze. Other wolves graze three times in five and look
 * otherwise.
 */
using UnityEngine;

public class WolfIdleDecisionMaker : IdleDecisionMaker {

	public WolfIdleDecisionMaker(Animal animal) : base(animal) {
	}

	public override Goal CreateGoal() {
		Goal goal = null;

		if (animal.backgroundAnimal) {
			int randomValue = (int)(UnityEngine.Random.value * 20);
			switch (randomValue) {
			case 0:
			case 1:
				// The target lies 3–8 units ahead, at IDLE_SPEED_THRESHOLD plus up to MAX_SPEED.
				goal = new GoToPointGoal(animal.gameObject.transform.position + animal.Forward * (3 + UnityEngine.Random.value * 5), animal.IDLE_SPEED_THRESHOLD + UnityEngine.Random.value * animal.MAX_SPEED, true);
				lastActionType = ActionTypes.GoToPoint;
				break;
			case 2:
				Vector3 p = Vector3.zero;
				// Makes up to 24 tries with offsets x in [−7, 3] and z in [−10, 0]. It keeps the
				// first point more than 4 units away that no grazing horse occupies; otherwise it
				// uses the last point tried.
				for (int i = 0; i < 24; i++) {
					p = animal.GetGrazePosition () + new Vector3 (3 - UnityEngine.Random.value * 10, 0, 0 - UnityEngine.Random.value * 10);
					if (!animal.sensoryInput.IsHorseGrazingAtPosition (p) && Vector3.Distance(animal.GetGrazePosition(), p) > 4) {
						break;
					}
				}
				goal = new GoToPointGoal (p, animal.IDLE_SPEED_THRESHOLD + UnityEngine.Random.value * animal.MAX_SPEED, true);
				lastActionType = ActionTypes.GoToPoint;
				break;
			case 3:
			case 4:
			case 5:
				// Look, like Roll below, fires only when the previous recorded choice was
				// GoToPoint.
				if (lastActionType == ActionTypes.GoToPoint) {
					goal = new SimpleActionGoal (ActionTypes.Look, ActionParams.RandomActionParams);
					lastActionType = ActionTypes.Look;
				}
				break;
			case 6:
			case 7:
				goal = new SimpleActionGoal (ActionTypes.Graze, ActionParams.RandomActionParams);
				lastActionType = ActionTypes.Graze;
				break;
			case 8:
				if (lastActionType == ActionTypes.GoToPoint) {
					goal = new SimpleActionGoal (ActionTypes.Roll, ActionParams.RandomActionParams);
					lastActionType = ActionTypes.Roll;
				}
				break;
			case 9:
				goal = new SimpleActionGoal (ActionTypes.ShowsTeeth, ActionParams.RandomActionParams);
				lastActionType = ActionTypes.ShowsTeeth;
				break;
			}
			if (goal == null) {
				// The fallback leaves lastActionType unchanged, so a prior GoToPoint still enables
				// Look or Roll on the next call.
				goal = new SimpleActionGoal (ActionTypes.Graze, ActionParams.RandomActionParams);
			}
		} else {
			int randomValue = (int)(UnityEngine.Random.value * 5);
			switch (randomValue) {
			case 0:
			case 1:
			case 2:
				goal = new SimpleActionGoal (ActionTypes.Graze, ActionParams.RandomActionParams);
				lastActionType = ActionTypes.Graze;
				break;
			case 3:
			case 4:
				goal = new SimpleActionGoal (ActionTypes.Look, ActionParams.RandomActionParams);
				lastActionType = ActionTypes.Graze;
				break;
			}
		}

		return goal;
	}
}
