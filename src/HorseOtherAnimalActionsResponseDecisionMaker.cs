/*
 * Chooses a horse's reaction to another animal's action event, returning a goal or null for none.
 * Wolf events go to one handler, human events get no reaction, and every other type is handled as
 * a horse. The horse handler drops events while the horse is busy with an event-sending action,
 * events from foals when the horse is adult, and events during mating. It then uses distance and
 * one random draw to look, move forward, rear, kick, jump or flee.
 */
using System;
using UnityEngine;
public class HorseOtherAnimalActionsResponseDecisionMaker:OtherAnimalActionsResponseDecisionMaker {
	/// <summary>
	/// Drawn once per instance, giving each horse its own cooldown of 15 to 30 seconds between
	/// showy reactions.
	/// </summary>
	protected float minSecondsBetweenEventActions = 15+UnityEngine.Random.value*15;
	public HorseOtherAnimalActionsResponseDecisionMaker (Animal animal) : base (animal) {
	}
	public override Goal CreateResponseGoal (AnimalActionEventArgs otherAnimalActionEventArgs) {
		if (otherAnimalActionEventArgs == null) {
			return null;
		}
		if (otherAnimalActionEventArgs.animal.Type== AnimalTypes.Wolf) {
			return HorseRespondToWolfAction(otherAnimalActionEventArgs);
		}
		if (otherAnimalActionEventArgs.animal.Type == AnimalTypes.Human) {
			return HorseRespondToHumanAction(otherAnimalActionEventArgs);
		}
		return HorseRespondToHorseAction(otherAnimalActionEventArgs);
	}

	private Goal HorseRespondToHorseAction (AnimalActionEventArgs otherHorseActionEventArgs) {
		if(animal.currentAction!=null && animal.currentAction.SendsEventWhenCompleted){
			return null;
		}
		//Adults won't react on events of foals
		if (animal.IsAdult && !otherHorseActionEventArgs.animal.IsAdult) {
			return null;
		}
		//Ignore events during mating
		if(animal.matingGoal!=null){
			// While mating, only a neigh from the mating partner is answered, and only if this
			// horse's own last neigh completed over 10 seconds ago.
			if(otherHorseActionEventArgs.actionType==ActionTypes.Neigh && animal.history.SecondsSinceLastActionOfTypeCompleted(ActionTypes.Neigh) > 10 && String.Equals(animal.matingGoal.matingPartner.Name,otherHorseActionEventArgs.animal.Name)){
				return new SimpleActionGoal(ActionTypes.Neigh, ActionParams.RandomActionParams);
			}
			return null;
		}
		float distanceToOtherHorse = Vector3.Distance(animal.gameObject.transform.position,otherHorseActionEventArgs.animal.GetPosition());
		// One draw serves every branch; beyond 40 units and below walk speed, above 0.6 looks, 0.2
		// to 0.6 walks forward 5 to 15 units, and the rest returns null.
		float rand = UnityEngine.Random.value;

		// This reads the other animal's breed, so a donkey's event never takes the far-away branch.
		bool otherAnimalIsDonkey = otherHorseActionEventArgs.animal.GetPedigree().animalBreed == AnimalBreeds.Donkey;
		if(distanceToOtherHorse>40 && !otherAnimalIsDonkey){
			if(animal.smoothedSpeed<animal.MAX_WALK_SPEED){
				if(rand > 0.6){
					return new SimpleActionGoal(ActionTypes.Look, ActionParams.RandomActionParams);
				}
				if(rand > 0.2){
					return GoToPointGoal.CreateForwardGoal(animal,5+UnityEngine.Random.value*10, animal.MAX_WALK_SPEED + UnityEngine.Random.value*(animal.MAX_WALK_SPEED-animal.IDLE_SPEED_THRESHOLD));
				}
			}
		}else{
			if(distanceToOtherHorse>20){
				// Past the cooldown, above 0.99 rears, above 0.9 kicks and above 0.7 jumps, with
				// kick and jump only outside barn mode; anything else runs forward 5 to 15 units
				// at a speed between trot and max speed.
				if(animal.history.SecondsSinceLastActionThatSendsEventCompleted> minSecondsBetweenEventActions){
					if(rand > 0.99){
						return new SimpleActionGoal(ActionTypes.Rear, ActionParams.RandomActionParams);
					}else if(rand > 0.9 && !animal.barnBehaviourEnabled){
						return new SimpleActionGoal(ActionTypes.Kick, ActionParams.RandomActionParams);
					}if(rand > 0.7 && !animal.barnBehaviourEnabled){
						return new SimpleActionGoal(ActionTypes.Jumping, ActionParams.RandomActionParams);
					}
				}
				return GoToPointGoal.CreateForwardGoal(animal,5+UnityEngine.Random.value*10, animal.MAX_TROT_SPEED + UnityEngine.Random.value*(animal.MAX_SPEED-animal.MAX_TROT_SPEED));
			}
			// Within 20 units, once the cooldown has passed, above 0.7 jumps and 0.3 to 0.7 kicks;
			// otherwise it flees 8 to 18 units straight away from the other animal on the
			// horizontal plane.
			if(animal.history.SecondsSinceLastActionThatSendsEventCompleted> minSecondsBetweenEventActions){
				if(rand > 0.7){
					return new SimpleActionGoal(ActionTypes.Jumping, ActionParams.RandomActionParams);
				}else if(rand > 0.3){
					return new SimpleActionGoal(ActionTypes.Kick, ActionParams.RandomActionParams);
				}
			}

			Vector3 directionToCommoveThat = animal.GetPosition() - otherHorseActionEventArgs.animal.GetPosition();
			directionToCommoveThat.y=0;
			directionToCommoveThat=directionToCommoveThat.normalized;
			return new GoToPointGoal(animal.GetPosition() + directionToCommoveThat*(8+UnityEngine.Random.value*10), animal.MAX_SPEED,false);
		}
		return null;
	}

	private Goal HorseRespondToWolfAction (AnimalActionEventArgs wolfActionEventArgs) {
		float distanceToWolf = Vector3.Distance(animal.gameObject.transform.position,wolfActionEventArgs.animal.GetPosition());
		if(distanceToWolf>20){
			float rand = UnityEngine.Random.value;
			if(rand > 0.7){
				return new SimpleActionGoal(ActionTypes.Look, ActionParams.RandomActionParams);
			}if(rand > 0.4){
				// The speed simplifies to a random value times MAX_SPEED, so it ranges from 0 to
				// MAX_SPEED.
				return GoToPointGoal.CreateForwardGoal(animal,5+UnityEngine.Random.value*10, animal.IDLE_SPEED_THRESHOLD + ((UnityEngine.Random.value*animal.MAX_SPEED)-animal.IDLE_SPEED_THRESHOLD));
			}
			return null;
		}
		return null;
	}

	private Goal HorseRespondToHumanAction (AnimalActionEventArgs humanActionEventArgs) {
		return null;
	}
}
