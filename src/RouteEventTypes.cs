/// <summary>
/// The route raises Started, and some listeners wait for it as Start: both name the same event.
/// </summary>
public enum RouteEventTypes {
	Start,
	Started = Start,
	Checkpoint,
	Finished
}
