/*
 * Decides whether the animal must flee now and, if so, returns a clone of its stored runAwayGoal.
 * Any listed object closer than minDistance triggers flight. Within twice minDistance, flight
 * triggers when the animal is not facing away or runs slower than 1.5 times the threat's speed.
 */
using UnityEngine;

public class RunAwayDecisionMaker:DecisionMaker {
	public RunAwayDecisionMaker (Animal animal) : base (animal)	{
	}
	public override Goal CreateGoal(){
		if (NeedsToRunAwayImmediately) {
			Goal goal = animal.runAwayGoal.Clone () as Goal;
			return goal;
		}
		return null;
	}

	private bool NeedsToRunAwayImmediately{
		get{
			if(animal.runAwayGoal == null){
				return false;
			}
		
			foreach(GameObject gameObjectToRunAwayFrom in animal.runAwayGoal.gameObjects){
				float distanceToGameObjectToRunAwayFrom = Vector3.Distance(gameObjectToRunAwayFrom.transform.position, animal.gameObject.transform.position);
				bool tooCLose = distanceToGameObjectToRunAwayFrom<animal.runAwayGoal.minDistance;
				if(tooCLose){
					return true;
				}




				bool maybeWorthMoreClosely = distanceToGameObjectToRunAwayFrom<animal.runAwayGoal.minDistance * 2;
				if(maybeWorthMoreClosely){
					var animalToRunAwayFrom = GameObjectUtils.gameObjectFromChild(gameObjectToRunAwayFrom.transform);
					var otherAnimal=animalToRunAwayFrom.GetComponent<AnimalBehavior>().animal;
					// Velocity magnitude times 3.6 converts per-second speed to km/h.
					float speedOfAnimalToRunAwayFromInKmH = otherAnimal.velocity.magnitude * 3.6f;


					bool angleIsBig = Mathf.Abs(RunAwayAngleError(animal,gameObjectToRunAwayFrom)) > 90;
					bool runningSlower = animal.currentSpeed < speedOfAnimalToRunAwayFromInKmH * 1.5f;
					if(angleIsBig || runningSlower){
						return true;
					}

				}

			}
			return false;
		}
	}

	/// <summary>
	/// Degrees from 0 to 180 between the flat facing direction and the direction from the threat to
	/// the animal; over 90 means facing toward the threat.
	/// </summary>
	private static float RunAwayAngleError(Animal animal, GameObject gameObjectToRunAwayFrom){
		Vector3 forward=animal.Forward;
		forward.y=0;
		Vector3 directionFromAnimalToHorse = animal.gameObject.transform.position - gameObjectToRunAwayFrom.transform.position;
		directionFromAnimalToHorse.y=0;
		float forwardAngle = Vector3.Angle(directionFromAnimalToHorse,forward);
		return forwardAngle;
	}
}
