/*
 * Steers an animal toward a target point every frame by setting its turn rate and speed, and when
 * stopAtTargetPoint is set it slows the animal down, stops it and marks the action Completed.
 * Update gets the heading error and distance from the animal's sensory input, then hands them to
 * one of three state handlers. GoToPoint switches to GoRound or GoBackwards when the distance
 * starts growing near the target. Those two states switch back after enough travel or time.
 * SetGotoPointState and lastDistance carry state between frames.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Has the animal go forward and turn towards the target point. When the animal is at the target point Completed stage is reached.
/// </summary>
public class GoToPointAnimalAction : AnimalAction
{
	
	protected float totalDistance = float.MaxValue;
	/// <summary>
	/// Starts at float.MaxValue so the first frame can never count as the distance growing.
	/// </summary>
	protected float lastDistance = float.MaxValue;

	
	/// <summary>
	/// Start position and forward vector are copied in the constructor and read only by
	/// DirectionChangeAngle and InitialDistance.
	/// </summary>
	protected Vector3 sourcePoint;
	protected Vector3 sourceDirection;
	public Vector3 targetPoint;
	public float targetSpeed;
	public bool stopAtTargetPoint;
	/// <summary>
	/// When stopAtTargetPoint is set, a distance below this stops the animal and completes the
	/// action.
	/// </summary>
	public float maxDistanceToTargetAtStop = 0.6f;
	public float giveupTimeSeconds = float.MaxValue;
	/// <summary>
	/// Height offset added to the graze position when positions are recorded for state changes.
	/// </summary>
	public float grazePositionHeight;

	/// <summary>
	/// True halves the turn cap in GoToPoint: at distance 10 the cap is 36 degrees per second
	/// instead of 72.
	/// </summary>
	public bool smoothDirectionChange = true;

	
	public enum GotoPointState {
		GoToPoint,
		GoBackwards,
		GoRound,
	};
	protected GotoPointState gotoPointState;

	/// <summary>
	/// Extra distance that GoRound travels before it returns to GoToPoint; 0 to 2 when that state
	/// is entered.
	/// </summary>
	protected float random;
	
	/// <summary>
	/// Vector3.zero means backing up has not started yet; it is never reset here, so the animal
	/// backs up at most once per action.
	/// </summary>
	private Vector3 goBackwardsStartPoint = Vector3.zero;
	private DateTime goBackwardsStartDateTime = DateTime.Now;
	
	protected Vector3 gotoPointStateStartPoint = Vector3.zero;
	
	
	/// <summary>
	/// gotoPointState starts at its default value, GoToPoint, and targetSpeed is clamped to the
	/// animal's MAX_SPEED.
	/// </summary>
	public GoToPointAnimalAction (Animal animal, Vector3 targetPoint, float targetSpeed, bool stopAtTargetPoint) : base(animal, ActionTypes.GoToPoint)
	{
		this.targetPoint = targetPoint;
		this.targetSpeed = targetSpeed;
		sourcePoint = new Vector3(animal.GetPosition().x, animal.GetPosition().y, animal.GetPosition().z);
		sourceDirection = new Vector3(animal.Forward.x, animal.Forward.y, animal.Forward.z);
		totalDistance = Vector3.Distance(animal.GetPosition(), targetPoint) + 0.01f;
		this.stopAtTargetPoint = stopAtTargetPoint;
		if (this.targetSpeed > animal.MAX_SPEED) {
			this.targetSpeed = animal.MAX_SPEED;
		}
		gotoPointStateStartPoint = GrazePosition;
	}

	
	/// <summary>
	/// Unsigned angle from the starting heading to the start-to-target direction, negated when the
	/// cross product's y is zero or positive; a target dead ahead gives 0.
	/// </summary>
	public float DirectionChangeAngle {
		get {
			Vector3 normVector = (targetPoint - sourcePoint).normalized;
			float angleChange = Vector3.Angle(normVector, sourceDirection);
			float cross = Vector3.Cross(normVector, sourceDirection).y;
			if (cross >= 0){
				angleChange = -angleChange;
			}
			return angleChange;	
		}
	}
	
	public float InitialDistance {
		get {
			return Vector3.Distance(targetPoint, sourcePoint);
		}
	}

	/// <summary>
	/// Capped at 25 seconds even when giveupTimeSeconds is larger.
	/// </summary>
	public override float TimeoutSeconds {
		get {
			return Mathf.Min(giveupTimeSeconds, 25f);
		}
	}

	public override bool MovingAllowed {
		get {
			return true;
		}
	}

	public override float RequiredMinimumSpeed {
		get {
			return 2f;
		}
	}

	public override bool RepeatRunningStageAllowed {
		get {
			return true;
		}
	}

	public override bool IsCancellable {
		get {
			return true;
		}
	}

	public override float CancelSpeedUpCoeff {
		get {
			return 1f;
		}
	}

	public override float CancelNormalizedLength {
		get {
			return 1f;
		}
	}

	public override bool SendsEventWhenCompleted {
		get {
			return false;
		}
	}

	public override AnimatorCommand AnimatorCommandForAction {
		get {
			return AnimatorCommand.None;
		}
	}

	public override List<int> AnimatorStatesForAction {
		get {
			return new List<int>();
		}
	}

	public override int MaxAnimatonIndex {
		get {
			return -1;
		}
	}

	public override int AnimationLayerIndex {
		get {
			return 0;
		}
	}
	
	public override bool MoveTailAllowed{
		get{
			return true;
		}
	}
	
	Vector3 GrazePosition{
		get{
			return animal.GrazePositionAtY(grazePositionHeight);
		}
	}

	public override void Update ()
	{
		Vector3 point = new Vector3(targetPoint.x, animal.GetGrazePosition().y + grazePositionHeight, targetPoint.z);
		float distance = Vector3.Distance(animal.GetGrazePosition()+Vector3.up*(grazePositionHeight), point);
		
		// Cosine of the front-back tilt scales the turn: 0° keeps it whole, 60° halves it.
		float reverseCoeff = Mathf.Cos(animal.currentFrontBackRotationAngleDeg * Mathf.Deg2Rad);
		
		// angleToPointAhead writes its own distance through out, replacing the value computed
		// above; the handlers receive that distance.
		float deltaAngleX = animal.sensoryInput.angleToPointAhead(targetPoint, out distance, stopAtTargetPoint) * reverseCoeff;
		switch (gotoPointState) {
		case GotoPointState.GoBackwards:
			GoBackwards(distance, deltaAngleX);
			break;
		case GotoPointState.GoRound:
			GoRound(distance, deltaAngleX);
			break;
		case GotoPointState.GoToPoint:
			GoToPoint(distance, deltaAngleX);
			break;
		}
		
		lastDistance = distance;
	}
	
	/// <summary>
	/// The start point is reset only on a real change, so setting the same state again does not
	/// restart GoRound's travel count.
	/// </summary>
	private void SetGotoPointState(GotoPointState state) {
		if (state != gotoPointState) {
			gotoPointStateStartPoint = GrazePosition;
		}
		gotoPointState = state;
	}
	
	
	private float GotoPointStateDistance {
		get {
			return Vector3.Distance(gotoPointStateStartPoint, GrazePosition);
		}
	}
	
	
	private void GoBackwards(float distance, float angle) {

		// Reverses at twice the idle threshold and eases the turn toward -angle/8 by 0.5*deltaTime
		// per frame.
		animal.currentSpeed = -animal.IDLE_SPEED_THRESHOLD*2f;
		animal.directionChangeDegreesPerSecond = Mathf.Lerp(animal.directionChangeDegreesPerSecond, -angle/8f, 0.5f*Time.deltaTime);

		// Ends after more than 1 unit of travel or 2 seconds of wall-clock time; DateTime.Now does
		// not follow Unity's time scale.
		if (Vector3.Distance(animal.GetGrazePosition(), goBackwardsStartPoint) > 1f
		    || (DateTime.Now-goBackwardsStartDateTime).TotalSeconds > 2f) {
			SetGotoPointState(GotoPointState.GoToPoint);
		}
	}
	
	private void GoRound(float distance, float angle) {
		animal.currentSpeed = animal.MAX_WALK_SPEED * 0.9f;
		// The clamp turns the animal only one way: angle -100 gives a target of 50, capped at 30;
		// angle 100 gives 0.
		animal.directionChangeDegreesPerSecond = Mathf.Lerp(animal.directionChangeDegreesPerSecond, Mathf.Clamp(-angle/2f, 0f, 30f), 0.25f * Time.deltaTime);
		// Returns after 8 to 10 units of travel since GoRound began.
		if (GotoPointStateDistance > 8f + random) {
			SetGotoPointState(GotoPointState.GoToPoint);
		}
	}
	
	private void GoToPoint(float distance, float angle) {
		
		// A growth of more than 0.25 since the last frame, within 2 units, means the animal has
		// passed or missed the target.
		if (stopAtTargetPoint && lastDistance + 0.25f < distance) {
			
			
			if (distance < 2f && Mathf.Abs(angle) > 90f && Mathf.Abs(angle) <= 130f) {
				random = 2f * UnityEngine.Random.value;
				SetGotoPointState(GotoPointState.GoRound);
				return;
			}
			
			if (distance < 2f && Mathf.Abs(angle) > 130f) {
				if (goBackwardsStartPoint == Vector3.zero) {
					random = UnityEngine.Random.value;
					goBackwardsStartPoint = animal.GetGrazePosition();
					goBackwardsStartDateTime = DateTime.Now;
					SetGotoPointState(GotoPointState.GoBackwards);
				}
				// Once backing up has happened, this branch still returns, so the frame skips
				// steering and speed.
				return;
			}
		}

		// Distance is clamped to 1..25, so with smoothing on the cap runs from 360 down to 14.4
		// degrees per second.
		float cappedAngle = 90f / ((smoothDirectionChange? 0.25f: 0.125f) * Mathf.Clamp(distance, 1f, 25f));
		angle = Mathf.Clamp(angle, -cappedAngle, cappedAngle);

		animal.directionChangeDegreesPerSecond = angle;

		if (!animal.currentSpeedSetByPlayerOnly) {
			animal.currentSpeed = targetSpeed;
		}

		// Each band can only lower the speed, so the nearest band that applies decides the final
		// value.
		if (stopAtTargetPoint) {
			// Decrease speed when getting closer to the target point
			if (distance < 20f && animal.currentSpeed > 19f) {
				animal.currentSpeed = 19f;
			}

			if (distance < 15f && animal.currentSpeed > animal.MAX_TROT_SPEED*0.7f) {
				animal.currentSpeed = animal.MAX_TROT_SPEED*0.7f;
			}

			if (distance < 10f && animal.currentSpeed > animal.MAX_WALK_SPEED*0.7f) {
				animal.currentSpeed = animal.MAX_WALK_SPEED*0.7f;
			}

			if (distance < 5f && animal.currentSpeed > animal.MAX_WALK_SPEED*0.6f) {
				animal.currentSpeed = animal.MAX_WALK_SPEED*0.6f;
			}
			
			// Zeroing targetSpeed and smoothedSpeed as well keeps the animal from creeping on
			// after completion.
			if (distance < maxDistanceToTargetAtStop) {
				targetSpeed = 0f;
				animal.currentSpeed = 0f;
				animal.smoothedSpeed = 0f;
				animal.directionChangeDegreesPerSecond = 0f;

				_stage = ActionStages.Completed;
			}
		}
	}
	
}
