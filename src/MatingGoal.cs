using UnityEngine;

// This goal implements close-up mating, when a male got in good position to the female and does the mating play right around the stand
public class MatingGoal : Goal
{
	/// <summary>
	/// The partner is fixed at construction; the goal keeps no other reference for choosing whom to
	/// approach.
	/// </summary>
	public Animal matingPartner;

	public int numberOfFarActionsDone = 0;
	public int numberOfNearActionsDone = 0;
	public bool speedUp;	// by default, mating goal walks towards partner, no hurry necessary (except when approaching)
	public System.DateTime lastTurnDateTime = System.DateTime.MinValue;
	
	public MatingGoal (Animal partner) : base()
	{
		this.matingPartner = partner;
	}

	public override bool IsCritical {
		get {
			// Critical, so it is treated as a goal that must not be dropped like the non-critical
			// route or flee goals.
			return true;
		}
	}
	
	// there is just one goal of this type - max duration is not important, no need for timeout
	public override float MaximumDurationSeconds {
		get {
			return float.MaxValue;
		}
	}
	
	// such a goal is never finished, makes sense to have a high number of max actions allowed
	public override int MaximumNumberOfActionsAllowed {
		get {
			return int.MaxValue;
		}
	}

	public override int Priority {
		get {
			// Priority 10 is the lowest number among these goals, below obstacle (40) and stuck
			// recovery (20).
			return 10;
		}
	}
}
