/*
 * Runs the recovery chosen in a StuckConditionRecoveryGoal's obstacleAheadOvercome: jump, go
 * round, slow down, back up, step forward, wait or turn back. Each call first checks whether the
 * animal has moved away from the obstacle. It then lets the matching Do method start its action if
 * one of that type is not already running for the goal. Finally it reports success once this
 * goal's action completes.
 */
using UnityEngine;


public class StuckConditionsRecoveryGoalProcessor : GoalProcessor
{

    public StuckConditionsRecoveryGoalProcessor(Animal animal)
        : base(animal)
    {
    }

    public override GoalStatus PerformGoalActions(Goal currentGoal)
    {
        StuckConditionRecoveryGoal goal = currentGoal as StuckConditionRecoveryGoal;
        if (goal != null)
        {
            // Being more than 1 from the obstacle counts as recovered for every kind except Fall;
            // Fall has no case in the switch, so it reaches default and fails.
            if (goal.obstacleAheadOvercome != ObstacleOvercomeType.Fall &&
                Vector3.Distance(animal.GetPosition(), goal.obstacleAhead.transform.position) > 1)
            {
                return GoalStatus.Success;
            }

            switch (goal.obstacleAheadOvercome)
            {
                case ObstacleOvercomeType.Jump:
                    DoJump(goal);
                    break;
                case ObstacleOvercomeType.Round:
                    DoRound(goal);
                    break;
                case ObstacleOvercomeType.SlowDown:
                    DoSlowDown(goal);
                    break;
                case ObstacleOvercomeType.GoBack:
                    DoGoBack(goal);
                    break;
                case ObstacleOvercomeType.GoForward:
                    DoGoForward(goal);
                    break;
                case ObstacleOvercomeType.Wait:
                    DoWait(goal);
                    break;
                case ObstacleOvercomeType.TurnBack:
                    DoTurnBack(goal);
                    break;
                default:
                    Debug.Log("ObstacleOvercomeType is Undetermined");
                    return GoalStatus.Failed;
            }

            // Success needs the animal's current action to belong to this goal and be completed;
            // otherwise the goal stays in progress.
            if (animal.currentAction != null && animal.currentAction.goal == currentGoal && animal.currentAction.IsCompleted)
            {
                return GoalStatus.Success;
            } else
            {
                return GoalStatus.InProgress;
            }
        }
        return GoalStatus.Skipped;
    }

    void DoJump(StuckConditionRecoveryGoal goal)
    {
        // The type check stops each call from restarting an action already under way.
        if (IsRunningGoalActionOfType(goal, typeof(JumpAnimalAction)) == false)
        {
            // If history reports a Jumping action for the argument 3, the animal is first pushed
            // one Forward vector ahead before jumping again.
            if (animal.history.NumberOfActionsOfType(ActionTypes.Jumping, 3) > 0)
            {
                animal.gameObject.transform.position += animal.Forward;
            }

            // Height is the obstacle height plus 0.1, and the obstacle length is passed along.
            JumpAnimalAction obstacleJumpAction = new JumpAnimalAction(animal
                                                                      , goal.obstacleHeight + 0.1f
                                                                      , goal.obstacleLength);
            StartAction(obstacleJumpAction, goal);
        }
    }

    void DoRound(StuckConditionRecoveryGoal goal)
    {
        if (IsRunningGoalActionOfType(goal, typeof(TurnAnimalAction)) == false)
        {
            DirectionChange dirChange = animal.sensoryInput.determineRoundObstacleAngle(1);
            // When no way round is found, the error is logged and a random turn between -60 and 60
            // degrees is used; e.g. Random.value 0.25 gives 30.
            if (dirChange == null)
            {
                Debug.LogError("StuckConditionRecovery: Cannot get away from stuck situation");

                float randomRoundAngle = 60 - 120 * Random.value;
                dirChange = new DirectionChange(animal.Forward, Quaternion.Euler(0, randomRoundAngle, 0) * animal.Forward, randomRoundAngle);
            }

            TurnAnimalAction roundAction = new TurnAnimalAction(animal, dirChange);
            StartAction(roundAction, goal);
        }
    }

    void DoSlowDown(StuckConditionRecoveryGoal goal)
    {
        if (IsRunningGoalActionOfType(goal, typeof(SlowDownAnimalAction)) == false)
        {
            SlowDownAnimalAction slowDownAction = new SlowDownAnimalAction(animal);
            StartAction(slowDownAction, goal);
        }
    }

    void DoGoBack(StuckConditionRecoveryGoal goal)
    {
        if (IsRunningGoalActionOfType(goal, typeof(GoBackAnimalAction)) == false)
        {
            GoBackAnimalAction action = new GoBackAnimalAction(animal);
            StartAction(action, goal);
        }
    }

    void DoGoForward(StuckConditionRecoveryGoal goal)
    {
        if (IsRunningGoalActionOfType(goal, typeof(GoToPointAnimalAction)) == false)
        {
            GoToPointAnimalAction action = new GoToPointAnimalAction(animal
                                                                     , animal.GetGrazePosition() + animal.Forward
                                                                     , animal.MAX_WALK_SPEED, true);
            // The target is one Forward vector beyond the graze position, reached at walk speed,
            // and the action gives up after 3 seconds.
            action.giveupTimeSeconds = 3;
            StartAction(action, goal);
        }
    }

    void DoWait(StuckConditionRecoveryGoal goal)
    {
        if (IsRunningGoalActionOfType(goal, typeof(IdleAnimalAction)) == false)
        {
            IdleAnimalAction action = new IdleAnimalAction(animal);
            StartAction(action, goal);
        }
    }

    void DoTurnBack(StuckConditionRecoveryGoal goal)
    {
        if (IsRunningGoalActionOfType(goal, typeof(TurnBackAnimalAction)) == false)
        {
            // Passes 1.5 here, where DoRound passes 1.
            DirectionChange dirChange = animal.sensoryInput.determineRoundObstacleAngle(1.5f);

            // With no way round found, turning back faces straight opposite the current forward.
            if (dirChange == null)
            {
                dirChange = new DirectionChange(animal.Forward, -animal.Forward);
            }

            TurnBackAnimalAction action = new TurnBackAnimalAction(animal, dirChange);
            StartAction(action, goal);
        }
    }
}
