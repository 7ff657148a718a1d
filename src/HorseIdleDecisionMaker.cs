/*
 * Picks a random idle goal for a horse on each CreateGoal call. With wildlife behavior on, a roll
 * selects a short walk, a move to a free grazing spot, or one of many animations. Some animations
 * also depend on the horse's tilt, speed, sex or growth, an obstacle ahead, or the previous
 * action. Any roll that yields no goal grazes instead. With wildlife behavior off, only neigh,
 * show teeth, smile or look are chosen. The inherited lastActionType records each choice, which
 * lets Shake follow a Roll.
 */
using UnityEngine;

public class HorseIdleDecisionMaker : IdleDecisionMaker
{
	public HorseIdleDecisionMaker(Animal animal) : base(animal) {
	}

	public override Goal CreateGoal ()
	{
		Goal goal = null;

		if (animal.wildlifeBehaviorEnabled) {
			// Cases 0–22 cover 23 values. In barn mode the roll spans 0..59, so most rolls match
			// no case and end in the grazing fallback.
			int randomValue = (int)(UnityEngine.Random.value * (animal.barnBehaviourEnabled ? 60 : 30));
			switch (randomValue) {
			case 0:
			case 1:
				{
					float maxSpeed = CalculateGoToPointGoalMaxSpeed ();
					float distance = animal.barnBehaviourEnabled ? 2 : 24;
					// The target lies 6–30 units straight ahead, or 6–8 in barn mode. The speed is
					// a random share of MAX_SPEED, clamped between 1.2 × IDLE_SPEED_THRESHOLD and
					// the obstacle-limited cap.
					goal = new GoToPointGoal (animal.gameObject.transform.position + animal.Forward * (6 + UnityEngine.Random.value * distance), UnityEngine.Mathf.Clamp (UnityEngine.Random.value * animal.MAX_SPEED, animal.IDLE_SPEED_THRESHOLD * 1.2f, maxSpeed), true);
					lastActionType = ActionTypes.GoToPoint;
					break;
				}
			case 2:
				{
					float distance = animal.barnBehaviourEnabled ? 2 : 25;
					Vector3 p = Vector3.zero;
					// Tries up to 12 random points in a square of half-width distance around the
					// graze position. It keeps the first point that no grazing horse occupies and
					// that lies beyond 80% of distance; if none qualifies, the last point tried is
					// used.
					for (int i = 0; i < 12; i++) {
						p = animal.GetGrazePosition () + new Vector3 (distance - UnityEngine.Random.value * 2 * distance, 0, distance - UnityEngine.Random.value * 2 * distance);
						if (!animal.sensoryInput.IsHorseGrazingAtPosition (p) && Vector3.Distance (animal.GetGrazePosition (), p) > 0.8f * distance) {
							break;
						}
					}
					float maxSpeed = CalculateGoToPointGoalMaxSpeed ();
					goal = new GoToPointGoal (p, UnityEngine.Mathf.Clamp (UnityEngine.Random.value * animal.MAX_SPEED, animal.IDLE_SPEED_THRESHOLD * 1.2f, maxSpeed), true);
					lastActionType = ActionTypes.GoToPoint;
					break;
				}
			case 3:
			case 4:
			case 5:
				goal = new SimpleActionGoal (ActionTypes.Look, ActionParams.RandomActionParams);
				lastActionType = ActionTypes.Look;
				break;
			case 6:
			case 7:
				goal = new SimpleActionGoal (ActionTypes.Graze, ActionParams.RandomActionParams);
				lastActionType = ActionTypes.Graze;
				break;
			case 8:
				// Rolling needs the front-back tilt under 12 degrees; otherwise no goal is set
				// here.
				if (UnityEngine.Mathf.Abs (animal.currentFrontBackRotationAngleDeg) < 12) {
					goal = new SimpleActionGoal (ActionTypes.Roll, ActionParams.RandomActionParams);
					lastActionType = ActionTypes.Roll;
				}
				break;
			case 9:
				goal = new SimpleActionGoal (ActionTypes.ShowsTeeth, ActionParams.RandomActionParams);
				lastActionType = ActionTypes.ShowsTeeth;
				break;
			case 10:
			case 11:
				goal = new SimpleActionGoal (ActionTypes.Scratching, ActionParams.RandomActionParams);
				lastActionType = ActionTypes.Scratching;
				break;
			case 12:
				if (!animal.barnBehaviourEnabled) {
					// A jump needs more than trot speed and no Border or Door obstacle ahead;
					// otherwise the horse rears instead.
					if (animal.smoothedSpeed > animal.MAX_TROT_SPEED && !IsInFrontOfBorder ()) {
						goal = new SimpleActionGoal (ActionTypes.Jumping, ActionParams.RandomActionParams);
						lastActionType = ActionTypes.Jumping;
					} else {
						goal = new SimpleActionGoal (ActionTypes.Rear, ActionParams.RandomActionParams);
						lastActionType = ActionTypes.Rear;
					}
				}
				break;
			case 13:
			case 14:
				if (!IsInFrontOfBorder ()) {
					goal = new SimpleActionGoal (ActionTypes.Kick, ActionParams.RandomActionParams);
					lastActionType = ActionTypes.Kick;
				}
				break;
			case 15:
				goal = new SimpleActionGoal (ActionTypes.Dig, ActionParams.RandomActionParams);
				lastActionType = ActionTypes.Dig;
				break;
			case 16:
				// Shake only fires when the previous recorded choice was Roll.
				if (lastActionType == ActionTypes.Roll) {
					goal = new SimpleActionGoal (ActionTypes.Shake, ActionParams.RandomActionParams);
					lastActionType = ActionTypes.Shake;
				}
				break;
			case 17:
				goal = new SimpleActionGoal (ActionTypes.Neigh, ActionParams.RandomActionParams);
				lastActionType = ActionTypes.Neigh;
				break;
			case 18:
			case 19:
				// Only males past 0.25 growth rear here, and only outside barn mode.
				if (!animal.barnBehaviourEnabled && animal.GetPedigree ().gender == Gender.Male && animal.GetPedigree ().growth > 0.25) {
					goal = new SimpleActionGoal (ActionTypes.Rear, ActionParams.RandomActionParams);
					lastActionType = ActionTypes.Rear;
				}
				break;
			case 20:
				if (animal.GetPedigree ().gender == Gender.Female) {
					goal = new SimpleActionGoal (ActionTypes.Kick, ActionParams.RandomActionParams);
					lastActionType = ActionTypes.Kick;
				}
				break;
			case 21:
                if (animal.IsBreedingMature)
                {
					// This is the only branch that leaves lastActionType unchanged, and it sets no
					// goal if no partner is found.
					Animal seeker = animal.sensoryInput.findMatingPartner(HerdFactory.herd);
                    if (seeker != null)
                    {
                        goal = new MatingGoal(seeker);
                    }
				}
				break;
			case 22:
				goal = new SimpleActionGoal (ActionTypes.Smile, ActionParams.RandomActionParams);
				lastActionType = ActionTypes.Smile;
				break;
			}
			// Every roll that produced nothing, whether out of range or blocked by a gate, becomes
			// Graze.
			if (goal == null) {
				goal = new SimpleActionGoal (ActionTypes.Graze, ActionParams.RandomActionParams);
				lastActionType = ActionTypes.Graze;
			}
		} else {
			// The roll spans 0..6; 1, 2 and 3 each pick an action, and the rest fall back to Look.
			int randomValue = (int)(UnityEngine.Random.value * 7);
			switch (randomValue) {
			case 1:
				goal = new SimpleActionGoal (ActionTypes.Neigh, ActionParams.RandomActionParams);
				lastActionType = ActionTypes.Neigh;
				break;
			case 2:
				goal = new SimpleActionGoal (ActionTypes.ShowsTeeth, ActionParams.RandomActionParams);
				lastActionType = ActionTypes.ShowsTeeth;
				break;
			case 3:
				goal = new SimpleActionGoal (ActionTypes.Smile, ActionParams.RandomActionParams);
				lastActionType = ActionTypes.Smile;
				break;
			}
			if (goal == null) {
				goal = new SimpleActionGoal (ActionTypes.Look, ActionParams.RandomActionParams);
				lastActionType = ActionTypes.Look;
			}
		}

		return goal;
	}

	/// <summary>
	/// Caps speed at MAX_WALK_SPEED in barn mode, or MAX_SPEED otherwise. With an obstacle it
	/// scales the cap by distance/20; e.g. a cap of 10 with an obstacle at 6 gives 3, then raised
	/// to at least 1.2 × IDLE_SPEED_THRESHOLD.
	/// </summary>
	private float CalculateGoToPointGoalMaxSpeed() {
		ObstacleCheckInfo obstacle = animal.sensoryInput.CheckForObstacleAhead (0f, 12f);
		if (obstacle == null) {
			return animal.barnBehaviourEnabled ? animal.MAX_WALK_SPEED : animal.MAX_SPEED;
		} else {
			return UnityEngine.Mathf.Clamp ((animal.barnBehaviourEnabled ? animal.MAX_WALK_SPEED : animal.MAX_SPEED) * obstacle.distance / 20, animal.IDLE_SPEED_THRESHOLD * 1.2f, animal.barnBehaviourEnabled ? animal.MAX_WALK_SPEED : animal.MAX_SPEED);
		}
	}

	/// <summary>
	/// Returns true only when an obstacle is reported and it is tagged Border or Door.
	/// </summary>
	private bool IsInFrontOfBorder() {
		ObstacleCheckInfo obstacle = animal.sensoryInput.CheckForObstacleAhead (0, 12);
		if (obstacle == null) {
			return false;
		} else {
			return string.Equals (obstacle.gameObject.tag, "Border") || string.Equals (obstacle.gameObject.tag, "Door");
		}
	}
}
