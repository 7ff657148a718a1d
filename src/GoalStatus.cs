/// <summary>
/// Four goal states; InProgress is zero and so the default.
/// </summary>
public enum GoalStatus {
	InProgress,
	Success,
	Failed,
	Skipped
}
