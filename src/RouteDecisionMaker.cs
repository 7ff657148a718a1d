public class RouteDecisionMaker : DecisionMaker {
	public RouteDecisionMaker (Animal animal) : base(animal){
	}
	public override Goal CreateGoal () {
		//If route goal exists and it is mandatory, use it.
		if(animal.routeGoal!=null && animal.routeGoal.routeToFollow.type == RouteTypes.Mandatory){ 
			return animal.routeGoal;
		}
		return null;
	}
}
