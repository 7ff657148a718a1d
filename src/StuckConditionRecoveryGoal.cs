using UnityEngine;

/// <summary>
/// A recovery goal class:
/// An obstacle is detected in front of the horse when it is sinuating,
/// along one detected slope, all the way some sort of effort for recovery is made.
/// </summary>
public class StuckConditionRecoveryGoal : Goal
{
    public GameObject obstacleAhead;
    public float obstacleHeight;
    public float obstacleLength;

    public ObstacleOvercomeType obstacleAheadOvercome;

    /// <summary>
    /// Only the size is given; obstacleAhead stays null until assigned, and ToString prints it as
    /// empty.
    /// </summary>
    public StuckConditionRecoveryGoal (float obstacleHeight, float obstacleLength)
    {
        this.obstacleHeight = obstacleHeight;
        this.obstacleLength = obstacleLength;
    }

    public override int Priority {
        get {
            // 20 sits between mating (10) and obstacle (40).
            return 20;
        }
    }

    public override bool IsCritical {
        get {
            return true;
        }
    }

    public override float MaximumDurationSeconds {
        get {
            // Recovery gets only five seconds and one action, so a failed attempt expires quickly
            // instead of holding the goal stack.
            return 5f;
        }
    }

    public override int MaximumNumberOfActionsAllowed {
        get {
            return 1;
        }
    }

    public override string ToString ()
    {
        return string.Format ("[StuckConditionRecoveryGoal obstacleAhead={0} obstacleAheadOvercome={1}]",
            obstacleAhead, obstacleAheadOvercome);
    }
}
