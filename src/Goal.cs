/*
 * Base class for animal goals: subclasses supply the priority, criticality, duration and action
 * limits, while the base tracks start time, actions run and the collision and save counters.
 */
using UnityEngine;
using System;

public abstract class Goal : ICloneable {
    public const int MAX_TIMES_SAVED = 6;

    public Goal parentGoal;
    public int timesSaved = 0;
	protected DateTime _timeSet;
	public int NumberOfActionsRun = 0; // Number of actions animal ran for this goal.
    public bool IsPlayerGoal;
    public bool IsCorrectionGoal;

    public int NumCollisionsSinceGoalStart;

	public Goal() {
		_timeSet = DateTime.Now;
	}

	public DateTime TimeSet {
		get { return _timeSet; }
	}

	/// <summary>
	/// Uses wall-clock DateTime.Now, so elapsed time and Timeout keep advancing regardless of game
	/// time.
	/// </summary>
	public double SecondsElapsed {
		get { return DateTime.Now.Subtract(_timeSet).TotalSeconds; }
	}

	public bool Timeout {
		get { return SecondsElapsed > MaximumDurationSeconds; }
	}

    public abstract int Priority { get; }

    public abstract bool IsCritical { get; }

    public abstract float MaximumDurationSeconds { get; }

    public abstract int MaximumNumberOfActionsAllowed { get; }

    public object Clone()
    {
        // Shallow copy, so reference fields such as parentGoal are shared; the start time is
        // reset, so the clone's Timeout counts from now.
        var cloned = (Goal) this.MemberwiseClone();
        cloned._timeSet = DateTime.Now;
        return cloned;
    }
} //public class	
