/// <summary>
/// Response decision maker for humans that ignores every other animal's action by returning null.
/// </summary>
public class HumanOtherAnimalActionsResponseDecisionMaker : OtherAnimalActionsResponseDecisionMaker {
	public HumanOtherAnimalActionsResponseDecisionMaker (Animal animal) : base (animal) {
	}
	public override Goal CreateResponseGoal (AnimalActionEventArgs otherAnimalActionEventArgs) {
		return null;
	}
}
