public enum RouteTypes {
	Mandatory,
	// An Auto route is ridden as a mandatory one: the brain follows it and the player sets only the speed
	// (RouteDecisionMaker, RouteGoalProcessor, AnimalBehavior.SetSpeedAndRotation check Mandatory alone).
	Auto = Mandatory,
	Free,
	FreeForward
}
