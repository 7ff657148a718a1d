public enum RouteEventTypes {
	Start,
	Started,
	Checkpoint,
	Finished
}
