/// <summary>
/// Callback taking the Goal that finished; returns nothing.
/// </summary>
public delegate void GoalFinishedEventHandler(Goal goal);
