/*
 * Base for the decision makers: it keeps the animal they decide for and declares CreateGoal, which
 * each subclass implements.
 */
using UnityEngine;

public abstract class DecisionMaker
{
	protected Animal animal;

	public DecisionMaker(Animal animal)
	{
		this.animal = animal;
	}

	public abstract Goal CreateGoal();
}
