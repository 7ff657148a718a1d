/*
 * Base for decision makers that answer another animal's action event through CreateResponseGoal,
 * since CreateGoal throws; the factory picks the wolf or human subclass by type and gives every
 * other type the horse one.
 */
using System;
using UnityEngine;
public abstract class OtherAnimalActionsResponseDecisionMaker : DecisionMaker {
	public OtherAnimalActionsResponseDecisionMaker (Animal animal) : base (animal) {
	}
	public override Goal CreateGoal () {
		throw new NotImplementedException ("Use CreateResponseGoal instead");
	}

	public abstract Goal CreateResponseGoal (AnimalActionEventArgs otherAnimalActionEventArgs);

	public static OtherAnimalActionsResponseDecisionMaker CreateDecisionMaker (Animal animal) {
		switch (animal.Type) {
		case AnimalTypes.Wolf:
			return new WolfOtherAnimalActionsResponseDecisionMaker(animal);
		case AnimalTypes.Human:
			return new HumanOtherAnimalActionsResponseDecisionMaker(animal);
		default:
			return new HorseOtherAnimalActionsResponseDecisionMaker(animal);
		}
	}
}
