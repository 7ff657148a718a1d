/// <summary>
/// Stages of an AnimalAction, in lifecycle order, because stages are compared by order. An
/// action without animator states counts as Running while its stage is at most Start, so Start
/// comes after Begining.
/// </summary>
public enum ActionStages {
	NotStarted,
	Pending,
	Begining,
	Start,
	Running,
	Ending,
	Completed
}
