/// <summary>
/// A stuck animal tries the last value in declared order that it has not tried recently.
/// </summary>
public enum ObstacleOvercomeType {
	Undetermined,
	Ignore,
	Fall,
	DuckUnder,
	Jump,
	Round,
	SlowDown,
	Wait,
	GoForward,
	GoBack,
	TurnBack
}
