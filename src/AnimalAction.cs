/*
 * Base class for an animal's actions. It holds the type, repeat count, speed, magnitude, goal and
 * timing, and NextStage walks it through Pending, Begining, Running, Ending and Completed,
 * stamping each stage's start and the completion time. Subclasses supply per-action settings
 * through the abstract properties and per-frame work through Update. Every constructor ends in
 * init, which picks a random animation index and starts the clock.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class AnimalAction {

	public const float CANCEL_TIMEOUT = 3f;

	#region Protected Member Variables

	protected Animal animal;

	protected ActionTypes _type;

	protected float _speed = 1f;
	protected float _magnitude = 1f;

	public Goal goal;

	/// <summary>
	/// Stays DateTime.MinValue until NextStage reaches Completed, so SecondsSinceActionCompleted is
	/// very large for an unfinished action.
	/// </summary>
	public DateTime TimeCompleted = DateTime.MinValue;

	protected DateTime _timeStarted;
	protected ActionStages _stage;

	protected int _timesToRepeat = 1;

	public float normalizedTime;  // normalized time of a state animation

	protected bool _cancelled = false;
	#endregion

	#region Abstract Methods
	public abstract float TimeoutSeconds { get; }
	public abstract bool MovingAllowed { get; }
	public abstract float RequiredMinimumSpeed { get; }
	public abstract bool RepeatRunningStageAllowed { get; }
	public abstract bool IsCancellable { get; }
	public abstract float CancelSpeedUpCoeff { get; }
	public abstract float CancelNormalizedLength { get; }

	public abstract bool SendsEventWhenCompleted { get; }
	public abstract AnimatorCommand AnimatorCommandForAction { get; }
	public abstract List<int> AnimatorStatesForAction { get;}
	public abstract int MaxAnimatonIndex { get; }
	public abstract int AnimationLayerIndex { get; }
	public abstract bool MoveTailAllowed { get; }

	public abstract void Update();
	#endregion

	#region Constructors

	public AnimalAction (Animal animal, ActionTypes type, int timesToRepeat, float speed, float magnitude) {
		this.animal = animal;
		this._type = type;
		this._timesToRepeat = timesToRepeat;
		this._speed = speed;
		this._magnitude = magnitude;
		// A partial action also runs slower: speed 1.2 with magnitude 0.5 becomes 0.6, while a
		// magnitude of 1 or more leaves speed unchanged.
		if (magnitude < 1) {
			this._speed *= magnitude;
		}

		init ();
	}
	
	/// <summary>
	/// Magnitude keeps its default of 1, so IsPartial is false for actions built by this
	/// constructor and the shorter ones.
	/// </summary>
	public AnimalAction (Animal animal, ActionTypes type, int timesToRepeat, float speed) {
		this.animal = animal;
		this._type = type;
		this._timesToRepeat = timesToRepeat;
		this._speed = speed;

		init ();
	}
	
	public AnimalAction (Animal animal, ActionTypes type, int timesToRepeat) {
		this.animal = animal;
		this._type = type;
		this._timesToRepeat = timesToRepeat;
		// Speed is a per-animal random coefficient rather than a value from the caller.
		this._speed = animal.randomization.GetRandomActionSpeedChangeCoefficient();
		
		init ();
	}

	public AnimalAction (Animal animal, ActionTypes type) {
		this.animal = animal;
		this._type = type;
		this._speed = animal.randomization.GetRandomActionSpeedChangeCoefficient();

		init ();
	}
	#endregion
	
	protected void init() {
		// Calls the subclass's MaxAnimatonIndex override from the base constructor, before the
		// subclass constructor body runs, so that override must not rely on subclass fields. A
		// negative maximum clamps to 0; with a maximum of 2 and Random.value 0.3, 2 × 0.3 = 0.6
		// rounds to index 1.
		_animationIndex
			= Mathf.RoundToInt((this.MaxAnimatonIndex < 0 ? 0 : this.MaxAnimatonIndex) * UnityEngine.Random.value);
		_timeStarted = DateTime.Now;
		_stage = ActionStages.Pending;

		actionStageStartDateTime = DateTime.Now;
	}
	
	#region Public properties
	public ActionTypes Type {
		get {return _type;}
	}

	public float Speed {
		get {return _speed;}
	}
	
	public float Magnitude {
		get {return _magnitude;}
	}
	
	public DateTime TimeStarted {
		get {return _timeStarted;}
	}
	
	public double SecondsSinceActionStarted {
		get {
			return System.DateTime.Now.Subtract(_timeStarted).TotalSeconds;
		}
	}
	
	public double SecondsSinceActionCompleted {
		get {
			return System.DateTime.Now.Subtract(TimeCompleted).TotalSeconds;
		}
	}
	
	public ActionStages Stage {
		get {return _stage;}
	}
	
	public int TimesToRepeat {
		get {return _timesToRepeat;}
	}

	private DateTime actionStageStartDateTime = DateTime.Now;
	public double SecondsSinceActionStageStart {
		get {
			return DateTime.Now.Subtract(actionStageStartDateTime).TotalSeconds;
		}
	}

	#endregion
	
	/// <summary>
	/// Each call advances exactly one stage and resets the stage timer; Completed has no case, so
	/// further calls change nothing.
	/// </summary>
	public void NextStage() {
		switch (_stage) {
		case ActionStages.Pending: 
			_stage = ActionStages.Begining;
			actionStageStartDateTime = DateTime.Now;
			break;
		case ActionStages.Begining: 
			_stage = ActionStages.Running;
			actionStageStartDateTime = DateTime.Now;
			break;
		case ActionStages.Running: 
			_stage = ActionStages.Ending;
			actionStageStartDateTime = DateTime.Now;
			break;
		case ActionStages.Ending: 
			_stage = ActionStages.Completed;
			actionStageStartDateTime = DateTime.Now;
			this.TimeCompleted = DateTime.Now;
			break;
		}
	}
	
	public bool IsCompleted {
		get {
			return _stage == ActionStages.Completed;
		}
	}

	public bool IsPartial {
		get {
			return _magnitude < 1;
		}
	}

	public bool IsCancelled {
		get {
			return _cancelled;
		}
	}
	
	/// <summary>
	/// Only sets the flag and leaves the stage as it is; on a non-cancellable action it throws
	/// instead.
	/// </summary>
	public void Cancel () {
		if (IsCancellable) {
			_cancelled = true;
		}
		else {
			throw new System.InvalidOperationException("AnimalAction " + Type + " is not cancellable");
		}
	}

	#region Animation
	protected  int _animationIndex;
	public bool IsCompletedEventSent = false;

	public int AnimationIndex {
		get {
			return _animationIndex;
		}
	}
	#endregion

	public override string ToString ()
	{
		return string.Format ("[Action: {0} Stage: {1}, SecondsSinceActionStart={2},  IsCancelled={3}]",
		                      this.Type, this.Stage, this.SecondsSinceActionStageStart, this.IsCancelled);
	}
}
