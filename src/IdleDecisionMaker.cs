/*
 * Base for idle decision makers, with a shared lastActionType starting at Idle.
 */
using UnityEngine;

public abstract class IdleDecisionMaker : DecisionMaker {

	protected ActionTypes lastActionType = ActionTypes.Idle;

	public IdleDecisionMaker(Animal animal) : base(animal) {
	}

	/// <summary>
	/// Wolf and Human get their own makers; every other type gets the horse maker.
	/// </summary>
	public static IdleDecisionMaker CreateDecisionMaker(Animal animal) {
		switch (animal.Type) {
		case AnimalTypes.Wolf:
			return new WolfIdleDecisionMaker (animal);
		case AnimalTypes.Human:
			return new HumanIdleDecisionMaker (animal);
		default:
			return new HorseIdleDecisionMaker (animal);
		}
	}
}
