/*
 * Base class for the per-goal processors: each processor holds the animal it drives and answers
 * PerformGoalActions with a GoalStatus. StartAction binds a new action to a goal and makes it the
 * animal's current action. The IsRunning helpers match the current action against the goal or
 * against the goal's parent, so an action started for a child goal also counts as running for its
 * parent.
 */
using System;

public abstract class GoalProcessor
{
	protected Animal animal;

	public abstract GoalStatus PerformGoalActions( Goal currentGoal );

	public GoalProcessor( Animal animal )
	{
		this.animal = animal;
	}

	protected void StartAction( AnimalAction action, Goal currentGoal )
	{
		var simpleActionGoal = currentGoal as SimpleActionGoal;
		if( simpleActionGoal != null ) {
			// For a SimpleActionGoal, the new action is moved forward to ActionStageToStartFrom
			// before it becomes the animal's current action, so its earlier stages are skipped.
			while( action.Stage < simpleActionGoal.ActionStageToStartFrom ) {
				action.NextStage();
			}
		}

		action.goal = currentGoal;
		animal.currentAction = action;
	}

	protected bool IsRunningGoalActionOfType( Goal goal, System.Type actionType )
	{
		if( animal.currentAction == null ) {
			return false;
		}
		if( Object.ReferenceEquals( animal.currentAction.GetType(), actionType ) ) {
			if( animal.currentAction.goal == goal ||
			   animal.currentAction.goal.parentGoal == goal ) {
				return true;
			}
		}
		return false;
	}
	protected bool IsRunningGoalAction( Goal goal )
	{
		if( animal.currentAction == null ) {
			return false;
		}
		if( animal.currentAction.goal == goal ||
		   animal.currentAction.goal.parentGoal == goal ) {
			return true;
		}
		return false;
	}
	protected bool IsCompletedGoalAction( Goal goal )
	{
		if( animal.currentAction == null ) {
			// Having no action at all counts as completed.
			return true;
		}
		return animal.currentAction.IsCompleted;
	}

}
