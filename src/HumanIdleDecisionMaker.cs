/*
 * Gives humans no idle behavior: CreateGoal always returns null.
 */
using UnityEngine;

public class HumanIdleDecisionMaker : IdleDecisionMaker {

	public HumanIdleDecisionMaker(Animal animal) : base(animal) {
	}

	public override Goal CreateGoal() {
		return null;
	}
}
