/*
 * Drives one animal's GameObject from its Animal model. Each fixed step it uses a counter to
 * decide how much work to do: it samples terrain, applies collision bounces, clamps and smooths
 * speed and turn rate, and writes the results into the Animator. Each late update it blends
 * Animator layers, rate-limits head and look values and triggers tail moves. Physics callbacks
 * push horizontal bounce directions onto a stack that the next update step pops, and they stamp
 * the collision time that the speed rules measure against. Most commands only store a goal in
 * pendingUserGoal, which nothing in this class reads. Start must run first because it builds
 * animatorStatus and the bounce stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Needs an Animal assigned before Start, and Animator, AnimalInfoComponent and EatIKScript
/// components on the same GameObject; the enable and disable methods also fetch an AnimalBrain.
/// </summary>
public class AnimalBehavior : MonoBehaviour {
	public delegate void AnimalActionFinishedHandler(AnimalActionEventArgs args);
	/// <summary>
	/// Raised only from OnAnimalActionFinished, and only for actions whose SendsEventWhenCompleted
	/// is set.
	/// </summary>
	public event AnimalActionFinishedHandler AnimalActionFinished;
	
	public delegate void OnCollisionEnterEventHandler(Collision collision);
	/// <summary>
	/// Raised at the end of OnCollisionEnter, after bounces have been queued and any fall has been
	/// started.
	/// </summary>
	public event OnCollisionEnterEventHandler OnCollisionEnterEvent;

	public Animal animal = null;
	public Pedigree pedigree = null;
	
	/// <summary>
	/// Each command method overwrites this, so a second command replaces a first one that has not
	/// been picked up.
	/// </summary>
	public Goal pendingUserGoal = null;
	public AnimalActionEventArgs pendingOtherAnimalActionEventArgs = null;

	/// <summary>
	/// These caps are applied in UpdateHeadPosition, which LateUpdate calls, so they limit the
	/// change per late update that does not return early.
	/// </summary>
	private const float maxHeadPositionChangePerFixedUpdate = 0.16f;
	private const float maxLookAngleDegreesChangePerFixedUpdate = 8;
	
	protected GameObject attachedGameObject = null;
	
	protected UnityEngine.Vector3 previousPosition, lastJumpWithHitDirection = Vector3.zero;
	
	private float lastHeadPosition, lastLookAngleDegrees;
	
	/// <summary>
	/// Zero means no collision-recovery turn is in progress. The first non-jump, non-fall hit of an
	/// episode sets it, and its sign picks the 60 deg/s turn direction. It is reset to zero once
	/// the collision window closes.
	/// </summary>
	private float collisionRecoveryDirectionAngle = 0;

	/// <summary>
	/// Last turn rate that passed the rate limit; the next update step measures the change against
	/// it.
	/// </summary>
	private float lastDirectionChangeDegreesPerSecond;
	
	public bool UnlimitedDirectionChangeEnabled = false;

	/// <summary>
	/// MinValue makes secondsSinceLastCollision huge before any hit, so every collision window
	/// starts closed.
	/// </summary>
	private DateTime lastCollisionDateTime = DateTime.MinValue;
	
	/// <summary>
	/// Set to plus or minus 1.2 times the idle threshold when an idle animal is hit. The sign tells
	/// whether the animal should creep forward or back away.
	/// </summary>
	private float lastCollisionAnimalReactionSpeedToKeep;
	
	/// <summary>
	/// smoothedSpeed captured at the first hit of a collision episode. The post-collision speed
	/// rules in FixedUpdate apply only when this was below the idle threshold.
	/// </summary>
	private float smoothSpeedAtLastCollisionStart;
	
	/// <summary>
	/// Filled by AddHitBounce from the physics callbacks and emptied completely on each update
	/// step.
	/// </summary>
	protected Stack<UnityEngine.Vector3> colliderHitBounceDirections = null;

	public Animator animator = null;
	public AnimatorStatus animatorStatus = null;
	/// <summary>
	/// Last non-None command sent to the Animator. ClearAnimatorCommandWhenDone resets the Command
	/// parameter once the Animator reports this command in progress.
	/// </summary>
	protected AnimatorCommand lastCommand;
	
	protected bool animatorLayersEnabled = false;

	/// <summary>
	/// Edge flag, so that DistanceBetweenObstacles is reset once, on the first update step after
	/// JumpingAfterJumping stops being in progress.
	/// </summary>
	private bool lastCommandWasJumpingAfterJumping = false;

	/// <summary>
	/// float.MaxValue means no delay drawn yet. UpdateTailMovement then draws 0 to 20 seconds, and
	/// Tail() sets 0 to trigger at the next chance.
	/// </summary>
	private float nextTailMoveSeconds = float.MaxValue;
	
	/// <summary>
	/// A time a day ahead keeps the two-second save check in FixedUpdate from firing.
	/// OnAnimalActionFinished sets it to now, so collected motion data is saved about two seconds
	/// after an action finishes.
	/// </summary>
	private DateTime saveMotionDataTime = DateTime.Now.AddDays(1);

	private EatIKScript eatIkScript;

	/// <summary>
	/// Incremented by every FixedUpdate and also read by LateUpdate for its own skipping.
	/// </summary>
	private long counter;

	/// <summary>
	/// Applied once per update step, which is every 2nd or 6th fixed step. Example: in barn mode at
	/// smoothedSpeed 8, a request that jumps from 0 to 45 deg/s is clamped to 10. Outside barn mode
	/// the cap is 30, or 1000 when UnlimitedDirectionChangeEnabled is set.
	/// </summary>
	private float MaxDirectionChangePerFixedUpdate {
		get {
			if (animal != null && animal.barnBehaviourEnabled) {
				if (animal.smoothedSpeed < 7) {
					return 7;
				} else if (animal.smoothedSpeed < 10) {
					return 10;
				} else {
					return 14;
				}
			} else {
				if (!UnlimitedDirectionChangeEnabled)
					return 30;
				else
					return 1000;
			}
		}
	}
	
	/// <summary>
	/// All three measures must be under half the idle threshold. Example: with a threshold of 1 the
	/// limit is 0.5; a velocity of (0.1, 0, 0.05) gives 0.15 * 3.6 = 0.54, so the animal counts as
	/// moving.
	/// </summary>
	public bool IsStandingInOnePlace {
		get {
			float v = animal.IDLE_SPEED_THRESHOLD / 2;
			return (
				Mathf.Abs(animal.currentSpeed) < v &&
				Mathf.Abs(animal.smoothedSpeed) < v &&
				(Mathf.Abs(animal.velocity.x) + Mathf.Abs(animal.velocity.z)) * 3.6f < v
			);
		}
	}

	/// <summary>
	/// Fills the Animal's back references and caches the components that the update loops
	/// dereference every step.
	/// </summary>
	void Start() {
		animal.gameObject = gameObject;
		animal.timing.lastMoveDateTime = DateTime.Now;
		animator = gameObject.GetComponent<Animator>();
		if (animator == null) {
			Debug.LogWarning(gameObject.name + " warning: Animator is null");
		}
		animatorStatus = new AnimatorStatus(animator);
		lastCommand = AnimatorCommand.None;
		
		// Seeds the last values from the model so the first rate-limit step compares against the
		// starting values rather than against zero.
		lastDirectionChangeDegreesPerSecond = animal.directionChangeDegreesPerSecond;
		lastHeadPosition = animal.headPosition;
		lastLookAngleDegrees = animal.lookAngleDegrees;
		
		pedigree = gameObject.GetComponent<AnimalInfoComponent>().pedigree;
		eatIkScript = animal.gameObject.GetComponent<EatIKScript>();
		// Seeded so the first velocity and collision-movement samples are not measured from the
		// world origin.
		previousPosition = transform.position;
		colliderHitBounceDirections = new Stack<Vector3>();

		// Takes an initial terrain sample so UpdateHeadPosition has data before FixedUpdate first
		// collects it.
		animal.terrainSensoryData = animal.sensoryInput.CollectSensoryData();
	}
	
	void FixedUpdate() {
		// Any exception is logged and skips only the rest of this step; the next fixed step runs
		// normally.
		try {
			counter++;

			double secondsSinceLastCollision = (DateTime.Now - lastCollisionDateTime).TotalSeconds;
			
			// An idle animal in barn or wildlife mode that has not been hit for more than 5
			// seconds is throttled. It updates every 6th fixed step and samples terrain every
			// 12th, instead of every 2nd and 4th.
			bool standingInOnePlace = ((animal.barnBehaviourEnabled || animal.wildlifeBehaviorEnabled) && IsStandingInOnePlace && secondsSinceLastCollision > 5);
			
			int updateInterval = !standingInOnePlace ? 2 : 6;
			int collectTerrainDataInterval = !standingInOnePlace ? 4 : 12;
			
			// Example while moving: counter 6 is an update step without terrain sampling, and
			// counter 8 does both. Each terrain interval is a multiple of its update interval, so
			// terrain is sampled only on update steps.
			bool updateThisCycle = (counter % updateInterval == 0);
			bool collectTerrainDataThisCycle = (counter % collectTerrainDataInterval == 0);
			
			// do these things anyway because they are fast (or should be):
			if (!standingInOnePlace || updateThisCycle) {
				AnimatorStateInfo s = animator.GetCurrentAnimatorStateInfo(0);
				// Gives timing the layer-0 state hash and normalized time.
				// OneAnimationCycleDistance, which it maintains, is read by the collision bounce
				// code.
				animal.timing.CalculateOneAnimationCycleDistance(animal.GetPosition(), s.fullPathHash, s.normalizedTime);
				
				// A nonzero barnMandatoryPosition pins X and Z but keeps the terrain-driven Y. The
				// zero vector means no pin.
				if (animal.barnMandatoryPosition != UnityEngine.Vector3.zero) {
					animal.gameObject.transform.position = new Vector3(animal.barnMandatoryPosition.x, animal.gameObject.transform.position.y, animal.barnMandatoryPosition.z);
				}
			}

			if (updateThisCycle) {
				if (collectTerrainDataThisCycle) {
					// The terrain must be sampled before the Y placement, which reads GZero and
					// the feet heights from this sample.
					animal.terrainSensoryData = animal.sensoryInput.CollectSensoryData();
					
					UpdateAnimalYPositionOnTerrain();
				}

				// Must run before the collision speed rules below, because it sets
				// lastCollisionAnimalReactionSpeedToKeep and smoothSpeedAtLastCollisionStart,
				// which those rules read.
				UpdateAnimalXZPositionOnColliderHit();

				// Refreshes commandsInProgress, which the animator speed, command clearing and
				// lastMoveDateTime steps below all read.
				animatorStatus.Update();
				
				if (!(animal.currentGoal is ObstacleGoal) && !(animal.currentAction is JumpAnimalAction)) {
					float rotationoLimit = 12;
					float angle = Mathf.Abs(animal.currentFrontBackRotationAngleDeg);
					// Slope speed cap. Example: at 19 degrees the factor is 1 - 7/14 = 0.5, so
					// speed is capped at half MAX_SPEED. At 30 degrees the factor is negative and
					// is clamped to 0.3. The cap does not apply during obstacle goals or jumps.
					if (angle > rotationoLimit) {
						float mult = Mathf.Clamp(1 - (angle - rotationoLimit) / 14, 0.3f, 1);
						float limit = animal.MAX_SPEED * mult;
						if (animal.currentSpeed > limit) {
							animal.currentSpeed = limit;
						}
					}
				}
				
				if (animal.barnBehaviourEnabled && animal.currentSpeed > animal.MAX_TROT_SPEED) {
					animal.currentSpeed = animal.MAX_TROT_SPEED;
				}
				
				// Stops and straightens an animal when the player has been silent for over a
				// second, it has no goal or action, and it has not been hit for half a second.
				if (animal.timing.SecondsSinceLastPlayerAction > 1  && animal.currentAction == null && animal.currentGoal == null && secondsSinceLastCollision > 0.5) {
					animal.currentSpeed = 0;
					animal.directionChangeDegreesPerSecond = 0;
				}
				
				if (secondsSinceLastCollision < 2 && animal.currentSpeed > animal.MAX_TROT_SPEED) {
					animal.currentSpeed = animal.MAX_TROT_SPEED;
				}
				
				// Runs on every update step inside the 0.2 second window, so the halving and
				// doubling compound across steps.
				if (animal.barnBehaviourEnabled && secondsSinceLastCollision < 0.2) {
					animal.currentSpeed /= 2;
					animal.directionChangeDegreesPerSecond *= 2;
				}
				
				// The whole post-collision block is skipped while a cross-country fall is in
				// progress.
				if (!animal.crossCountryJumps || !(animal.currentAction is FallAnimalAction)) {
					if (secondsSinceLastCollision < 0.35) {
						// Within 0.35 seconds of a hit, the current action is dropped unless the
						// goal targets the head or the action's command is None or one of the jump
						// commands.
						if (animal.currentAction != null && !(animal.currentGoal is HeadTargetActionGoal) &&
							animal.currentAction.AnimatorCommandForAction != AnimatorCommand.None &&
							animal.currentAction.AnimatorCommandForAction != AnimatorCommand.Jump &&
							animal.currentAction.AnimatorCommandForAction != AnimatorCommand.JumpingAfterJumping &&
							animal.currentAction.AnimatorCommandForAction != AnimatorCommand.JumpRefuse
						) {
							animal.currentAction = null;
						}
						
						// Only applies when the animal was near idle at the first hit. Example
						// with an idle threshold of 1: the keep speed is 1.2, so a currentSpeed of
						// 0.5 is raised to 1.2 and anything above walk speed is cut to walk speed.
						// A negative keep speed forces backing away at -1.2.
						if (Mathf.Abs(smoothSpeedAtLastCollisionStart) < animal.IDLE_SPEED_THRESHOLD) {
							if (lastCollisionAnimalReactionSpeedToKeep > 0) {
								if (animal.currentSpeed > animal.MAX_WALK_SPEED) {
									animal.currentSpeed = animal.MAX_WALK_SPEED;
								}
								if (animal.currentSpeed < lastCollisionAnimalReactionSpeedToKeep) {
									animal.currentSpeed = lastCollisionAnimalReactionSpeedToKeep;
									animal.smoothedSpeed = lastCollisionAnimalReactionSpeedToKeep;
								}
							} else if (lastCollisionAnimalReactionSpeedToKeep < 0) {
								animal.currentSpeed = lastCollisionAnimalReactionSpeedToKeep;
								animal.smoothedSpeed = lastCollisionAnimalReactionSpeedToKeep;
							}
						}
					} else if (secondsSinceLastCollision < 0.5 && Mathf.Abs(smoothSpeedAtLastCollisionStart) < animal.IDLE_SPEED_THRESHOLD) {
						animal.currentSpeed = 0;
						animal.smoothedSpeed = 0;
					}
				}
				
				
				// The clamped value is written back into the model. Example outside barn mode:
				// last 0, requested 45, so 30 is stored.
				float dirDifference = animal.directionChangeDegreesPerSecond - lastDirectionChangeDegreesPerSecond;
				if (Mathf.Abs(dirDifference) > MaxDirectionChangePerFixedUpdate) {
					animal.directionChangeDegreesPerSecond = lastDirectionChangeDegreesPerSecond + MaxDirectionChangePerFixedUpdate * Mathf.Sign(dirDifference);
				}
				lastDirectionChangeDegreesPerSecond = animal.directionChangeDegreesPerSecond;

				float smoothing = (animal.acceleration > 0) ? animal.SPEED_SMOOTHING_ACCELERATE : animal.SPEED_SMOOTHING_DECELERATE;
	            // A target above idle while the smoothed value is below idle jumps the smoothed
	            // value to the threshold first, so the animation does not linger in the idle
	            // range. Example lerp: smoothed 2, target 10, fixedDeltaTime 0.02 and smoothing 5
	            // give t = 0.1 and a result of 2.8.
	            if (animal.currentSpeed > animal.IDLE_SPEED_THRESHOLD && animal.smoothedSpeed < animal.IDLE_SPEED_THRESHOLD) {
	              animal.smoothedSpeed = animal.IDLE_SPEED_THRESHOLD;
	            }
	            animal.smoothedSpeed = Mathf.Lerp(animal.smoothedSpeed, animal.currentSpeed, Time.fixedDeltaTime * smoothing);
	            
	            // Smooth acceleration
	            if (Time.fixedDeltaTime > 0)
	              animal.acceleration = (0.5f * animal.acceleration + 0.5f * ((animal.smoothedSpeed - animal.prevSpeed) / Time.fixedDeltaTime));

	            animal.prevSpeed = animal.smoothedSpeed;
				
				// The pin zeroes speeds after smoothing, so the Animator receives zero regardless
				// of the rules above.
				if (animal.barnMandatoryPosition != Vector3.zero) {
					animal.currentSpeed = 0;
					animal.smoothedSpeed = 0;
					animal.directionChangeDegreesPerSecond = 0;
				}

				animator.SetFloat("Speed", animal.smoothedSpeed);
				// The Animator's Direction parameter has the opposite sign to
				// directionChangeDegreesPerSecond.
				animator.SetFloat("Direction", -animal.directionChangeDegreesPerSecond);

                // The action's own speed scales the animation only while its command is in
                // progress; otherwise breed agility alone sets the playback rate. A cancelled
                // action also gets CancelSpeedUpCoeff.
                if (animal.currentAction != null) {
					if (animatorStatus.commandsInProgress.Contains(animal.currentAction.AnimatorCommandForAction)) {
						animator.speed = pedigree.agility * animal.currentAction.Speed;
						if (animal.currentAction.IsCancelled) {
							animator.speed = animator.speed * animal.currentAction.CancelSpeedUpCoeff;
						}
					} else {
						animator.speed = pedigree.agility;
					}
				} else {
					animator.speed = pedigree.agility;
				}

				ClearAnimatorCommandWhenDone();

				// Any in-progress command other than Look alone counts as movement for
				// lastMoveDateTime.
				if (animatorStatus.commandsInProgress.Count > 0) {
					if (animatorStatus.commandsInProgress.Count != 1 || animatorStatus.commandsInProgress[0] != AnimatorCommand.Look) {
						animal.timing.lastMoveDateTime = DateTime.Now;
					}
				}
				
				if (animal.Type == AnimalTypes.Horse || animal.Type == AnimalTypes.Wolf) {
					if (animatorStatus.commandsInProgress.Contains(AnimatorCommand.JumpingAfterJumping)) {
						lastCommandWasJumpingAfterJumping = true;
					}
					else if (lastCommandWasJumpingAfterJumping) {
						lastCommandWasJumpingAfterJumping = false;
						animator.SetFloat("DistanceBetweenObstacles", 1000);
					}
				}
				
				// Reset to a day ahead before saving, so one finished action leads to one save
				// attempt.
				if (animal.collectMotionData && saveMotionDataTime.AddSeconds(2) < DateTime.Now) {
					saveMotionDataTime = DateTime.Now.AddDays(1);

					if (animal.motionDataCollection.data.Count > 0) {
						SpritePackages.SaveMotionData(animal.Name, animal.motionDataCollection);
						animal.motionDataCollection = new MotionDataCollection();
					}
				}

				// This velocity is measured from the transform's actual movement over the fixed
				// steps since the last update step, then smoothed.
				UnityEngine.Vector3 newV = (transform.position - previousPosition) / (Time.fixedDeltaTime * updateInterval);
				// Example: with updateInterval 2 and fixedDeltaTime 0.02, a 0.2 unit move gives
				// newV of 5 units/s. The lerp then moves velocity 20 percent of the way toward it.
				animal.velocity = UnityEngine.Vector3.Lerp(animal.velocity, newV, 10 * Time.fixedDeltaTime);
				
				// Updated only on update steps, which is why the divisor above multiplies by
				// updateInterval.
				previousPosition = transform.position;
			}
		} catch (Exception ex) {
			Debug.Log(ex);
		}
	}

	// Update is called once per frame
	void LateUpdate() {
		// The idle test here differs from FixedUpdate's: no action and no goal. Idle animals skip
		// late updates while counter is even; counter changes only in FixedUpdate, so several
		// frames can share one parity.
		try {
			bool standingInOnePlace =
				(animal.barnBehaviourEnabled || animal.wildlifeBehaviorEnabled) &&
				animal.currentAction == null && animal.currentGoal == null;
			
			if (standingInOnePlace && counter % 2 == 0) {
				return;
			}
			
			// Layers 1 and 3 are switched on once, half a second after the level loads, and never
			// turned off here.
			if (!animatorLayersEnabled && Time.timeSinceLevelLoad > 0.5f) {
				animator.SetLayerWeight(1, 1);
				animator.SetLayerWeight(3, 1);
				animatorLayersEnabled = true;
			}
			
			// The && binds tighter than ||. Layer 2 eases toward 1 for a head-target goal, or for
			// an action that uses layer 2, and otherwise eases toward 0 at 2 per second.
			if (animal.currentGoal is HeadTargetActionGoal || animal.currentAction != null && animal.currentAction.AnimationLayerIndex == 2) {
				animator.SetLayerWeight(2, Mathf.Lerp(animator.GetLayerWeight(2), 1, Time.deltaTime * 2));
			}
			else {
				animator.SetLayerWeight(2, Mathf.Lerp(animator.GetLayerWeight(2), 0, Time.deltaTime * 2));
			}

			if (animal.Type == AnimalTypes.Horse || animal.Type == AnimalTypes.Wolf) {
				// Once the Animator reports the tail moving, the time is recorded and the Tail
				// bool is cleared, so each request plays once.
				if (animatorStatus.movesTail) {
					animal.timing.lastTailMoveDateTime = System.DateTime.Now;
					animator.SetBool("Tail", false);
				}
			}

			UpdateHeadPosition();

			if (animal.Type == AnimalTypes.Horse || animal.Type == AnimalTypes.Wolf) {
				UpdateTailMovement();
			}

			// Decays drunk water by 0.05 per second after 300 seconds without drinking. It stops
			// once the quantity is no more than deltaTime, so it stays positive.
			if (animal.timing.SecondsSinceLastDrinkAction > 300 && animal.drunkWaterQuantity > Time.deltaTime) {
				animal.drunkWaterQuantity -= 0.05f * Time.deltaTime;
			}
		} catch (Exception ex) {
			Debug.Log(ex);
		}
	}

	/// <summary>
	/// Draws a random 0 to 20 second delay on first use. A tail move is triggered only below trot
	/// speed, when the action allows it, when the delay since the last tail move has passed and
	/// when no request is pending; each trigger draws a new delay.
	/// </summary>
	void UpdateTailMovement() {
		if (nextTailMoveSeconds == float.MaxValue) {
			nextTailMoveSeconds = UnityEngine.Random.value * 20;
		}
		if (animal.smoothedSpeed < animal.MAX_TROT_SPEED) {
			if (animal.currentAction == null || (animal.currentAction != null && animal.currentAction.MoveTailAllowed)) {
				if (animal.timing.SecondsSinceLastTailMove > nextTailMoveSeconds && !animator.GetBool("Tail")) {
					animator.SetBool("Tail", true);
					nextTailMoveSeconds = UnityEngine.Random.value * 20;
				}
			}
		}
	}

	/// <summary>
	/// Rate-limits head height and look angle per call. Example: a jump from 0 to 1 in head height
	/// moves by 0.16, and 0 to 30 degrees of look moves by 8. The results go to the Animator, and
	/// the eat IK then reaches toward water.
	/// </summary>
	void UpdateHeadPosition() {
		float headDiff = animal.headPosition - lastHeadPosition;
		if (Mathf.Abs(headDiff) > maxHeadPositionChangePerFixedUpdate) {
			animal.headPosition = lastHeadPosition + Mathf.Sign(headDiff) * maxHeadPositionChangePerFixedUpdate;
		}
			
		lastHeadPosition = animal.headPosition;
		
		float lookDiff = animal.lookAngleDegrees - lastLookAngleDegrees;
		if (Mathf.Abs(lookDiff) > maxLookAngleDegreesChangePerFixedUpdate) {
			animal.lookAngleDegrees = lastLookAngleDegrees + Mathf.Sign(lookDiff) * maxLookAngleDegreesChangePerFixedUpdate;
		}
			
		lastLookAngleDegrees = animal.lookAngleDegrees;
		
		animator.SetFloat("HeadVerticalPosition", animal.headPosition);
		animator.SetFloat("LookAngleDegrees", animal.lookAngleDegrees);
		
		UnityEngine.Vector3 waterDrinkPos = animal.terrainSensoryData.WaterRaycastHitPoint;
		// A zero hit point means no water. The target is shifted 0.44 down and 0.2 forward, then
		// further forward by half its height above the graze position. The IK runs only when the
		// head bone is already below the target plus 0.5.
		if (waterDrinkPos != Vector3.zero) {
			waterDrinkPos += new Vector3(0, -0.44f, 0) + animal.Forward * 0.2f;
			float mult = (waterDrinkPos.y - animal.GetGrazePosition().y) * 0.5f;
			waterDrinkPos += animal.Forward * mult;
			if (eatIkScript.LastHeadBonePosition.y < waterDrinkPos.y + 0.5f) {
				eatIkScript.EatAppleUpdate(waterDrinkPos);
			}
		}
	}

	/// <summary>
	/// Translates an action into Animator parameters before it starts. standingSpeed -100 means
	/// leave Speed alone; FixedUpdate writes Speed from smoothedSpeed again on its next update
	/// step.
	/// </summary>
	public void OnAnimalActionPending(AnimalAction action) {
		AnimatorCommand command = action.AnimatorCommandForAction;
		
		float standingSpeed = -100;
		// Example: RequiredMinimumSpeed 3 while smoothedSpeed is 1 sends Speed 3 and zeroes the
		// model speeds. A minimum of -2 while the animal is at 0 sends -2. Actions that may not
		// move send 0.
		if (action.MovingAllowed) {
			if (action.RequiredMinimumSpeed != 0) {
				if (action.RequiredMinimumSpeed > 0 && animal.smoothedSpeed < action.RequiredMinimumSpeed) {
					standingSpeed = action.RequiredMinimumSpeed;
				}
				if (action.RequiredMinimumSpeed < 0 && animal.smoothedSpeed > action.RequiredMinimumSpeed) {
					standingSpeed = action.RequiredMinimumSpeed;
				}
			}
		}
		else {
			standingSpeed = 0;
		}
				
		if (standingSpeed != -100) {
			animal.currentSpeed = 0;
			animal.smoothedSpeed = 0;
			animator.SetFloat("Speed", standingSpeed);
		}
			
		animator.SetFloat("BlendParameter", (float)action.AnimationIndex);
		
		if (action is JumpAnimalAction) {
			JumpAnimalAction jumpAction = (JumpAnimalAction)action;
			animator.SetFloat("JumpHeight", jumpAction.jumpHeight);
			animator.SetFloat("JumpObstacleLength", jumpAction.jumpObstacleLength);
		}
		else if (action.Type == ActionTypes.Jumping) {
			animator.SetFloat("JumpHeight", action.Magnitude * 2);
			animator.SetFloat("JumpObstacleLength", action.Magnitude * 1.5f);
		}
		else if (action is FallAnimalAction) {
			FallAnimalAction fallAction = (FallAnimalAction) action;
			animator.SetFloat("FallLength", fallAction.FallLength);
			animator.SetFloat("FallDirection", fallAction.FallDirection);
		}
	
		// Only real commands are sent and remembered, so ClearAnimatorCommandWhenDone watches the
		// last command actually issued.
		if (command != AnimatorCommand.None) {
			animator.SetInteger("Command", (int)command);
			lastCommand = command;
		}
	}

	/// <summary>
	/// Skips the current layer-0 state forward to CancelNormalizedLength when playback is behind
	/// it, and never rewinds. Actions with MaxAnimatonIndex of -1 are left alone.
	/// </summary>
	public void OnAnimalActionCancelled(AnimalAction action) {
		if (action.MaxAnimatonIndex > -1) {
			AnimatorStateInfo animatorState = animator.GetCurrentAnimatorStateInfo(0);
			if (animatorState.normalizedTime < action.CancelNormalizedLength) {
				animator.Play(animatorState.fullPathHash, 0, action.CancelNormalizedLength);
			}
		}
	}
	
	/// <summary>
	/// Resets Command and picks BlendParameter 0 or 1 at random. The event is built and raised only
	/// when the action wants it and there are subscribers.
	/// </summary>
	public void OnAnimalActionFinished(AnimalAction action) {
		animator.SetInteger("Command", 0);
		int index = Mathf.RoundToInt(1 * UnityEngine.Random.value);
		animator.SetFloat("BlendParameter", index);
		
		if (action.SendsEventWhenCompleted && AnimalActionFinished != null) {
			AnimalActionEventArgs eventArgs;
			
			// Jump and refuse events carry the obstacle object and its number string. Both stay
			// null and empty when the goal is not an ObstacleGoal or has no obstacle ahead.
			if (action is JumpAnimalAction || action is JumpRefuseAnimalAction) {
				ObstacleGoal obsGoal = null;
				JumpAnimalAction jumpAnimalAction = action as JumpAnimalAction;
				if (jumpAnimalAction != null) {
					obsGoal = jumpAnimalAction.goal as ObstacleGoal;
				}
				JumpRefuseAnimalAction jumpRefuseAnimalAction = action as JumpRefuseAnimalAction;
				if (jumpRefuseAnimalAction != null) {
					obsGoal = jumpRefuseAnimalAction.goal as ObstacleGoal;
				}
				GameObject obj = null;
				string obsNumStr = string.Empty;
				if (obsGoal != null) {
					obj = obsGoal.obstacleAhead;
					// This uses Unity's object-to-bool test, which is also false for a destroyed
					// object.
					if (obsGoal.obstacleAhead) {
						obsNumStr = GameObjectUtils.ObstacleNumberFromGameObject(obsGoal.obstacleAhead);
					}
				}
				
				eventArgs = new JumpAnimalActionEventArgs(animal, action.Type, obj, obsNumStr);
			}
			else {
				eventArgs = new AnimalActionEventArgs(animal, action.Type);
			}
			
			// Schedules the motion-data save in FixedUpdate about two seconds from now.
			saveMotionDataTime = DateTime.Now;
			
			AnimalActionFinished(eventArgs);
		}
	}
	
	/// <summary>
	/// Once the Animator shows lastCommand in progress, Command is reset to None so the transition
	/// does not fire again. It is held while the current action is still Pending.
	/// </summary>
	private void ClearAnimatorCommandWhenDone() {
		if (animatorStatus.commandsInProgress.Contains(lastCommand)) {
			if (animal.currentAction != null && animal.currentAction.Stage == ActionStages.Pending) {
				return;
			}
			animator.SetInteger("Command", (int)AnimatorCommand.None);
		}
	}

	/// <summary>
	/// Moves Y halfway toward ground height plus terrainOffset on each sample. Example: y 10 with a
	/// target of 12 becomes 11, then 11.5. X and Z come from the current position.
	/// </summary>
	private void UpdateAnimalYPositionOnTerrain() {
		animal.gameObject.transform.position = (animal.gameObject.transform.position + new UnityEngine.Vector3(animal.GetPosition().x, animal.terrainSensoryData.GZero + animal.terrainOffset, animal.GetPosition().z)) / 2;
		
		float frontBackRotationAngleDeg = 0;
		if (animal.terrainSensoryData.IsSwimming) {
			// While swimming, the animal is lifted by its Y scale times the depth beyond the
			// minimum swimming depth, and the pitch stays at zero.
			animal.gameObject.transform.position += UnityEngine.Vector3.up * animal.gameObject.transform.localScale.y * (animal.terrainSensoryData.WaterDepth - animal.terrainSensoryData.MinWaterDepthToSwim);
		}
		else {
			// Pitch from the feet heights. Example: back feet 0.5 above front feet on a body
			// length of 2 gives atan2(0.5, 2), about 14 degrees. The rotation keeps yaw and clears
			// roll.
			frontBackRotationAngleDeg = Mathf.Atan2(animal.terrainSensoryData.GZeroBackFeet - animal.terrainSensoryData.GZeroFrontFeet, animal.BodyLength) * Mathf.Rad2Deg;
		}
		
		animal.gameObject.transform.rotation = UnityEngine.Quaternion.Euler(frontBackRotationAngleDeg, animal.gameObject.transform.rotation.eulerAngles.y, 0);

		// The stored angle is the average of the old and new pitch; the slope speed cap in
		// FixedUpdate reads it.
		animal.currentFrontBackRotationAngleDeg = (animal.currentFrontBackRotationAngleDeg + frontBackRotationAngleDeg) / 2;
			
		float absAngle = Mathf.Abs(animal.currentFrontBackRotationAngleDeg);
		// Above 35 degrees the animal is pushed along Forward when its back feet are higher, and
		// backward otherwise. Example: 40 degrees gives 4 units per second.
		if (absAngle > 35) {
			// pull back from steep slant
			int mult = (animal.terrainSensoryData.GZeroBackFeet > animal.terrainSensoryData.GZeroFrontFeet) ? 1 : -1;
			float pull = 0.1f * absAngle * mult;
			animal.gameObject.transform.position += animal.Forward * pull * Time.deltaTime;
		}
	}
	
	/// <summary>
	/// Consumes queued bounces. Each queued direction moves the transform one step. The step is the
	/// movement since the last update step, clamped to 2 to 6 times Physics.defaultContactOffset
	/// and doubled when the animal is fast with a long animation cycle.
	/// </summary>
	private void UpdateAnimalXZPositionOnColliderHit() {
		bool collisionHappened = false;
		int colliderHitBouncesCount = colliderHitBounceDirections.Count;
		// Any queued bounce cancels a cancellable action that is not a fall.
		if (colliderHitBouncesCount > 0) {
			collisionHappened = true;
			if (animal.currentAction != null && animal.currentAction.Type != ActionTypes.Fall && animal.currentAction.IsCancellable) {
				animal.currentAction.Cancel();
			}
		}
		
		UnityEngine.Vector3 colliderHitBounceDirection = Vector3.zero;
		UnityEngine.Vector3 movementOnCollision = animal.GetPosition() - previousPosition;
		float absSpeedMovement = Mathf.Clamp(movementOnCollision.magnitude, Physics.defaultContactOffset * 2, Physics.defaultContactOffset * 6);
		if (animal.smoothedSpeed > 16 && animal.timing.OneAnimationCycleDistance > 2) {
			absSpeedMovement *= 2;
        }
		
		// Each contact adds its own step, so many contacts in one step push the animal further.
		// The directions are summed for the recovery angle.
		while (colliderHitBounceDirections.Count > 0) {
			UnityEngine.Vector3 bounceDir = colliderHitBounceDirections.Pop();
			colliderHitBounceDirection += bounceDir;
			animal.gameObject.transform.position = new UnityEngine.Vector3(
				animal.gameObject.transform.position.x + absSpeedMovement * bounceDir.x, 
				animal.gameObject.transform.position.y + absSpeedMovement * bounceDir.y, 
				animal.gameObject.transform.position.z + absSpeedMovement * bounceDir.z);
		}

		if (collisionHappened) {
			// An idle animal hit from a direction within 90 degrees of ahead gets a forward keep
			// speed; otherwise it gets a backward one.
			if (Mathf.Abs(animal.smoothedSpeed) < animal.IDLE_SPEED_THRESHOLD) {
				if (animal.currentAction != null && animal.currentAction.Type != ActionTypes.Fall && animal.currentAction.IsCancellable) {
					animal.currentAction.Cancel();
				}
				
				if (Mathf.Abs(animal.sensoryInput.angleToPointAhead(animal.gameObject.transform.position + colliderHitBounceDirection, false)) < 90) {
					lastCollisionAnimalReactionSpeedToKeep = animal.IDLE_SPEED_THRESHOLD * 1.2f;
				} else {
					lastCollisionAnimalReactionSpeedToKeep = -animal.IDLE_SPEED_THRESHOLD * 1.2f;
				}
			}
			
			bool jumping = animal.currentAction != null && animal.currentAction.Type == ActionTypes.Jumping;
			// A fall action counts as fallen only until the Animator reaches FallState.
			bool fallen = animal.currentAction != null && animal.currentAction.Type == ActionTypes.Fall && animatorStatus.currentBodyAndFeetLayerState.fullPathHash != AnimatorStates.FallState;
			
			if (jumping) {
				lastJumpWithHitDirection = animal.Forward;
			} else if (!fallen) {
				Vector3 animalForward = animal.gameObject.transform.TransformDirection(Vector3.forward);
				animalForward.y = 0;

				float currentCollisionDirectionAngle = DirectionUtils.AngleBetweenDirections(animalForward, colliderHitBounceDirection);
				
				// Only the first hit of an episode records the angle and start speed. An exact
				// zero angle leaves the episode looking unset.
				if (collisionRecoveryDirectionAngle == 0) {
					collisionRecoveryDirectionAngle = currentCollisionDirectionAngle;
					smoothSpeedAtLastCollisionStart = animal.smoothedSpeed;
				}
			}
        }

		// The recovery window lasts 0.2 seconds after the last hit above walk speed, or 0.3
		// seconds otherwise. Inside it the animal turns at 60 deg/s by the angle's sign;
		// Mathf.Sign(0) is 1. Stuck-recovery and obstacle goals get this only in barn mode, and
		// only to raise a slower turn.
		if (collisionHappened || (DateTime.Now - lastCollisionDateTime).TotalSeconds < (animal.smoothedSpeed > animal.MAX_WALK_SPEED ? 0.2f : 0.3f)) {
			if (animal.currentGoal is StuckConditionRecoveryGoal || animal.currentGoal is ObstacleGoal) {
				if (animal.barnBehaviourEnabled && Mathf.Abs(animal.directionChangeDegreesPerSecond) < 60) {
					animal.directionChangeDegreesPerSecond = Mathf.Sign(collisionRecoveryDirectionAngle) * 60;
				}
			} else {
				animal.directionChangeDegreesPerSecond = Mathf.Sign(collisionRecoveryDirectionAngle) * 60;
			}
		} else {
			collisionRecoveryDirectionAngle = 0;
		}
	}

	/// <summary>
	/// Maps the Animator state to an action stage. The layers are scanned in order and the first
	/// layer whose current or next state belongs to the action decides. With no match, a Pending
	/// action stays Pending and any other is Completed.
	/// </summary>
	public ActionStages GetAnimalActionStageFromAnimator(AnimalAction action) {
		if (action == null) {
			return ActionStages.Pending;
		}
		
		// Actions with no Animator states advance to Running from any stage up to Start, and
		// otherwise keep their stage.
		if (action.AnimatorStatesForAction.Count == 0) {
			if (action.Stage <= ActionStages.Start) {
				return ActionStages.Running;
			}
			return action.Stage;
		}
		
		for (int layerIndex = 0; layerIndex < animator.layerCount; layerIndex++) {
			AnimatorStateInfo currentState = animator.GetCurrentAnimatorStateInfo(layerIndex);
			
			if (action.AnimatorStatesForAction.Contains(currentState.fullPathHash)) {
				if (animator.IsInTransition(layerIndex)) {
					return ActionStages.Ending;
				}
				return ActionStages.Running;
			}

			AnimatorStateInfo nextState = animator.GetNextAnimatorStateInfo(layerIndex);
			if (action.AnimatorStatesForAction.Contains(nextState.fullPathHash)) {
				if (animator.IsInTransition(layerIndex)) {
					return ActionStages.Begining;
				}
				return ActionStages.Pending;
			}
		}
		
		if (action.Stage == ActionStages.Pending) {
			return ActionStages.Pending;
		}
		
		return ActionStages.Completed;
	}

	/// <summary>
	/// The raw speed is recorded before clamping. Positive speeds below idle become 0, while
	/// negative speeds pass through.
	/// </summary>
	public void SetSpeedAndRotation(SpeedAndRotation spdRot) {
		animal.lastSpeedSetByPlayer = spdRot.Speed;
		
		animal.timing.lastSpeedAndDirectionCommandTime = System.DateTime.Now;
		
		// Grazing, drinking and simple action goals are cancelled by any manual speed command.
		if (animal.currentGoal is GrazeGoal || animal.currentGoal is DrinkGoal || animal.currentGoal is SimpleActionGoal) {
			CancelCurrentGoal();
		}
		
		if (spdRot.Speed > animal.MAX_SPEED) {
			spdRot.Speed = animal.MAX_SPEED;
		}
		
		// do not set speed to under idle threshold - suppose that user meant to stop
		if (spdRot.Speed > 0 && spdRot.Speed < animal.IDLE_SPEED_THRESHOLD) {
			spdRot.Speed = 0;
		}
		
		bool isMandatoryRouteGoal = false;
		if (animal.routeGoal != null && animal.routeGoal.routeToFollow.type == RouteTypes.Mandatory) {
			isMandatoryRouteGoal = true;
		}
		
		// On a mandatory route only speed is taken, rotation is ignored, and lastPlayerActionTime
		// is not refreshed.
		if (isMandatoryRouteGoal) {
			if (!(animal.currentGoal is ObstacleGoal)) {
				animal.currentSpeed = spdRot.Speed;
			}
		} else {
			if (animal.currentGoal is GoToPointGoal) {
				animal.currentAction = null;
				animal.currentGoal = null;
			}
			
			bool updateSpeedAndDirection = true;
			
			// Obstacle goals block manual control until a jump is past half of its animation.
			if (animal.currentGoal is ObstacleGoal) {
				updateSpeedAndDirection = false;
				
				if (animal.currentAction is JumpAnimalAction && animal.currentAction.normalizedTime > 0.5f) {
					updateSpeedAndDirection = true;
				}
			}
			
			if (updateSpeedAndDirection) {
				animal.currentSpeed = spdRot.Speed;
				animal.directionChangeDegreesPerSecond = spdRot.Rotation;
			}
			animal.timing.lastPlayerActionTime = System.DateTime.Now;
		}
	}
	
	/// <summary>
	/// The jump command time is recorded even when an obstacle goal prevents queuing the jump.
	/// </summary>
	public void Jump(ActionParams actionParams) {
		if (!(animal.currentGoal is ObstacleGoal)) {
			pendingUserGoal = new SimpleActionGoal(ActionTypes.Jumping, actionParams);
		}
		animal.timing.lastJumpCommandDateTime = DateTime.Now;
	}
	
	public void Rear(ActionParams actionParams) {
		pendingUserGoal = new SimpleActionGoal(ActionTypes.Rear, actionParams);
	}
	
	public void Kick(ActionParams actionParams) {
		pendingUserGoal = new SimpleActionGoal(ActionTypes.Kick, actionParams);
	}
	
	public void Roll(ActionParams actionParams) {
		pendingUserGoal = new SimpleActionGoal(ActionTypes.Roll, actionParams);
	}
	
	public void Neigh(ActionParams actionParams) {
		pendingUserGoal = new SimpleActionGoal(ActionTypes.Neigh, actionParams);
	}

	/// <summary>
	/// Food within 12 units of a point half a unit ahead of the graze position wins. Otherwise
	/// water within 15 units does, and otherwise a plain graze action is queued.
	/// </summary>
	public void Graze(ActionParams actionParams) {
		GameObject foodObj = animal.sensoryInput.FindNearestFoodGameObject(animal.GetGrazePosition() + animal.Forward * 0.5f, 12);
		if (foodObj != null) {
			GrazeGoal goal = new GrazeGoal(foodObj);
			pendingUserGoal = goal;
		}
		else {
			GameObject drinkObj = animal.sensoryInput.FindNearestDrinkGameObject(animal.GetGrazePosition(), 15);
			if (drinkObj != null) {
				pendingUserGoal = new DrinkGoal(drinkObj, false);
			}
			else {
				pendingUserGoal = new SimpleActionGoal(ActionTypes.Graze, actionParams);
			}
		}
	}

	public void Look(ActionParams actionParams) {
		pendingUserGoal = new SimpleActionGoal(ActionTypes.Look, actionParams);
	}
	
	public void TurnBack(ActionParams actionParams) {
		pendingUserGoal = new SimpleActionGoal(ActionTypes.TurnBack, actionParams);
	}

	public void Dig(ActionParams actionParams) {
		pendingUserGoal = new SimpleActionGoal(ActionTypes.Dig, actionParams);
	}

	public void ShowTeeth(ActionParams actionParams) {
		pendingUserGoal = new SimpleActionGoal(ActionTypes.ShowsTeeth, actionParams);
	}

	public void Smile(ActionParams actionParams) {
		pendingUserGoal = new SimpleActionGoal(ActionTypes.Smile, actionParams);
	}

	/// <summary>
	/// Zero makes the next eligible LateUpdate start a tail move.
	/// </summary>
	public void Tail(ActionParams actionParams) {
		nextTailMoveSeconds = 0;
	}

	public void Drink(ActionParams actionParams) {
		pendingUserGoal = new SimpleActionGoal(ActionTypes.Drink, actionParams);
	}

	public void Scratching(ActionParams actionParams) {
		pendingUserGoal = new SimpleActionGoal(ActionTypes.Scratching, actionParams);
	}

	public void Shake(ActionParams actionParams) {
		pendingUserGoal = new SimpleActionGoal(ActionTypes.Shake, actionParams);
	}
	
	/// <summary>
	/// Only in wildlife mode. The speed band depends on distance, with a floor of 0.75 times walk
	/// speed. Example: range 4, idle 1, walk 5 and a random 0.2 give 1.8, which is raised to 3.75.
	/// </summary>
	public void GoToPoint(UnityEngine.Vector3 point) {
		if (!animal.wildlifeBehaviorEnabled) {
			return;
		}

		float range = UnityEngine.Vector3.Distance(this.transform.position, point);
		float speed = 0;
		if (range > 10) {
			speed = animal.MAX_TROT_SPEED + UnityEngine.Random.value * (animal.MAX_SPEED - animal.MAX_TROT_SPEED);
		} else if (range > 6) {
			speed = animal.MAX_WALK_SPEED + UnityEngine.Random.value * (animal.MAX_TROT_SPEED - animal.MAX_WALK_SPEED);
		} else {
			speed = animal.IDLE_SPEED_THRESHOLD + UnityEngine.Random.value * (animal.MAX_WALK_SPEED - animal.IDLE_SPEED_THRESHOLD);
		}
		if (speed < animal.MAX_WALK_SPEED * 0.75f) {
			speed = animal.MAX_WALK_SPEED * 0.75f;	
		}
		if (speed > animal.MAX_SPEED) {
			speed = animal.MAX_SPEED;
		}
		
		this.GoToPoint(point, speed);
	}
	
	/// <summary>
	/// Returns false when the owner is unknown, or inside a stall when no greeting flag is set.
	/// Inside a stall, approaching does nothing but return true. Outside, the flags are checked in
	/// order: approach, jump, neigh, rear.
	/// </summary>
	public bool GreetOwner(Vector3 ownerPosition, bool insideStall) {
		if (animal.GetPedigree().knowsOwner) {
			if (insideStall) {
				if (animal.GetPedigree().greetsOwnerByApproaching) {
					return true;
				}
				if (animal.GetPedigree().greetsOwnerByJumping) {
					Jump(ActionParams.RandomActionParams);
					return true;
				}
				if (animal.GetPedigree().greetsOwnerByNeighing) {
					Neigh(ActionParams.RandomActionParams);
					return true;
				}
				if (animal.GetPedigree().greetsOwnerByRear) {
					Rear(ActionParams.RandomActionParams);
					return true;
				}
			}
			else {
				// Builds a temporary mandatory two-waypoint route 2 and 5 units toward the owner
				// at speed 10. The second waypoint carries the greeting action.
				Vector3 dir = (ownerPosition - transform.position).normalized;
				
				GameObject routeGameObject = new GameObject();
				routeGameObject.name = animal.Name + " route";
				routeGameObject.tag = "Route";
				Route routeScript = routeGameObject.AddComponent<Route>();
				routeScript.type = RouteTypes.Mandatory;
				routeScript.temporary = true;
				
				GameObject waypoint1 = new GameObject();
				waypoint1.transform.parent = routeGameObject.transform;
				waypoint1.name = "Waypoint1";
				waypoint1.transform.position = transform.position + 2 * dir;

				WaypointScript waypoint1Script = waypoint1.AddComponent<WaypointScript>();
				waypoint1Script.Speed = 10;
				waypoint1Script.waypointRole = WaypointRoles.Start;
				
				routeScript.Waypoints.Add(waypoint1Script);
				
				GameObject waypoint2 = new GameObject();
				waypoint2.name = "Waypoint2";
				waypoint2.transform.parent = routeGameObject.transform;
				waypoint2.transform.position = transform.position + 5 * dir;
				
				WaypointScript waypoint2Script = waypoint2.AddComponent<WaypointScript>();
				waypoint2Script.Speed = 10;
				waypoint2Script.waypointRole = WaypointRoles.Finish;

				routeScript.Waypoints.Add(waypoint2Script);
				
				if (animal.GetPedigree().greetsOwnerByApproaching) {
					animal.routeGoal = new RouteGoal(routeScript);
					animal.currentGoal = animal.routeGoal;
					return true;
				}
				if (animal.GetPedigree().greetsOwnerByJumping) {
					// In barn mode a jumping greeting builds the route but assigns no goal.
					if (!animal.barnBehaviourEnabled) {
						waypoint2Script.ActionType = ActionTypes.Jumping;
						animal.routeGoal = new RouteGoal(routeScript);
						animal.currentGoal = animal.routeGoal;
					}
					return true;
				}
				if (animal.GetPedigree().greetsOwnerByNeighing) {
					waypoint2Script.ActionType = ActionTypes.Neigh;
					animal.routeGoal = new RouteGoal(routeScript);
					animal.currentGoal = animal.routeGoal;
					return true;
				}
				if (animal.GetPedigree().greetsOwnerByRear) {
					waypoint2Script.ActionType = ActionTypes.Rear;
					animal.routeGoal = new RouteGoal(routeScript);
					animal.currentGoal = animal.routeGoal;
					return true;
				}
				
				animal.routeGoal = new RouteGoal(routeScript);
				animal.currentGoal = animal.routeGoal;
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// A head-target goal; while it is current, LateUpdate raises layer 2.
	/// </summary>
	public void Groom(Transform target) {
		HeadTargetActionGoal goal = new HeadTargetActionGoal();
		goal.headTarget = target;
		goal.actionType = ActionTypes.ShowsTeeth;
		pendingUserGoal = goal;
	}

	/// <summary>
	/// A previous temporary route's object is destroyed after 3 seconds. previousGoal is cleared so
	/// the new route is not resumed from an old goal.
	/// </summary>
	public void AssignRouteGoal(RouteGoal goal) {
		if (animal.routeGoal != null && animal.routeGoal.routeToFollow.temporary) {
			Destroy(animal.routeGoal.routeToFollow.gameObject, 3);
		}
		
		animal.routeGoal = goal;
		animal.previousGoal = null;
		animal.currentGoal = goal;
	}

	/// <summary>
	/// Uses a straight two-point route when the target is directly reachable, and pathfinding
	/// otherwise. An empty result returns false without changing any goal.
	/// </summary>
	public bool FindRouteAndGoToPoint(Vector3 targetPoint, float speed) {
		float distanceToTargetPoint = UnityEngine.Vector3.Distance(animal.GetPosition(), targetPoint);
	
		List<Vector3> waypointCoords;
		
		if (animal.sensoryInput.CanGoDirectlyToPoint(targetPoint)) {
			waypointCoords = new List<Vector3>() {animal.GetPosition(), targetPoint};
		}
		else {
			waypointCoords = animal.sensoryInput.findRouteToPoint(targetPoint);
		}
		
		if (waypointCoords.Count == 0) {
			return false;
		}
		
		GameObject routeObject = RouteFactory.CreateMandatoryTemporaryRoute(waypointCoords, speed);
		Route route = routeObject.GetComponent<Route>();
		// Start is called directly so the route is set up before the goal uses it.
		route.Start();
		
		RouteGoal rg = new RouteGoal(route);
		AssignRouteGoal(rg);
		
		return true;
	}

	/// <summary>
	/// Clears both goals, then cancels the current action if it can be cancelled.
	/// </summary>
	public void CancelCurrentGoal() {
		if (animal.previousGoal != null) {
			animal.previousGoal = null;
		}
		if (animal.currentGoal != null) {
			animal.currentGoal = null;
		}
		
		CancelCurrentAction();
	}

	/// <summary>
	/// The cancelled action stays current. OnAnimalActionCancelled skips its animation ahead.
	/// </summary>
	public void CancelCurrentAction() {
		if (animal.currentAction != null && animal.currentAction.IsCancellable) {
			animal.currentAction.Cancel();
			animal.timing.lastActionCancelledTime = System.DateTime.Now;
			OnAnimalActionCancelled(animal.currentAction);
		}
	}

	/// <summary>
	/// The food search radius grows with distance: 1.75 + 0.1 * d, so at 20 units it is 3.75. Water
	/// is searched within 20 units. Food wins over water, and speed is used only for a plain
	/// GoToPointGoal.
	/// </summary>
	public void GoToPoint(UnityEngine.Vector3 point, float speed) {
		GameObject foodObj = animal.sensoryInput.FindNearestFoodGameObject(point, 1.75f + 0.1f * UnityEngine.Vector3.Distance(animal.GetPosition(), point));
		GameObject drinkObj = animal.sensoryInput.FindNearestDrinkGameObject(point, 20);
		
		if (foodObj != null) {
			// A food goal is a true goal 30 percent of the time, and only when the food is over 9
			// units from the graze position. About 75 percent of true goals use the quick cycle.
			bool isTrueGoal = UnityEngine.Random.value > 0.7f && 
				UnityEngine.Vector3.Distance(animal.GetGrazePosition(), foodObj.transform.position) > 9;
			bool isQuickGrazeCycle = isTrueGoal && UnityEngine.Random.value > 0.25;
			GrazeGoal goal = new GrazeGoal(foodObj, isTrueGoal, isQuickGrazeCycle);
			pendingUserGoal = goal;
		}
		else if (drinkObj != null) {
			DrinkGoal goal = new DrinkGoal(drinkObj, false);
			pendingUserGoal = goal;
		}
		else {
			GoToPointGoal goal = new GoToPointGoal(
				new UnityEngine.Vector3(point.x, TerrainSensoryData.SampleHeight(point), point.z), 
				speed, 
				true);
			pendingUserGoal = goal;
		}
	}
	
	/// <summary>
	/// Sets currentGoal directly instead of queuing it in pendingUserGoal.
	/// </summary>
	public void TurnTowards(UnityEngine.Vector3 position, float speed) {
		TurnAnimalActionParams ap = new TurnAnimalActionParams(speed, new DirectionChange(animal.Forward, position - animal.GetPosition()));
		SimpleActionGoal goal = new SimpleActionGoal(ActionTypes.Turn, ap);
		animal.currentGoal = goal;
	}

	public void OtherAnimalDidAction(AnimalActionEventArgs otherAnimalActionEventArgs) {
		pendingOtherAnimalActionEventArgs = otherAnimalActionEventArgs;
	}

	/// <summary>
	/// Animal types without a controls script return null.
	/// </summary>
	public ControlsScript GetControlsScript() {
		switch (animal.Type) {
		case AnimalTypes.Horse:
			return gameObject.GetComponent<HorseControlsScript>();
		case AnimalTypes.Wolf:
			return gameObject.GetComponent<WolfControlsScript>();
		case AnimalTypes.Human:
			return gameObject.GetComponent<HumanControlsScript>();
		default:
			return null;
		}
	}
	
	/// <summary>
	/// An existing script is kept and only its minimizable flag is updated.
	/// </summary>
	public ControlsScript AddControlsScript(bool minimizable) {
		ControlsScript controlsScript = GetControlsScript();
		if (controlsScript == null) {
			switch (animal.Type) {
			case AnimalTypes.Horse:
				controlsScript = gameObject.AddComponent<HorseControlsScript>();
				break;
			case AnimalTypes.Wolf:
				controlsScript = gameObject.AddComponent<WolfControlsScript>();
				break;
			case AnimalTypes.Human:
				controlsScript = gameObject.AddComponent<HumanControlsScript>();
				break;
			}
		}
		
		if (controlsScript != null) {
			controlsScript.minimizable = minimizable;
		}
		
		return controlsScript;
	}
	
	public void RemoveControlsScript() {
		ControlsScript controlsScript = GetControlsScript();
		if (controlsScript != null) {
			DestroyImmediate(controlsScript);
			controlsScript = null;
		}
	}

	/// <summary>
	/// The previously attached object is unparented and dropped to terrain height. The new one is
	/// parented at 1.25 forward and 1.125 up in local space.
	/// </summary>
	public void AttachGameObject(GameObject obj) {
		if (attachedGameObject != null) {
			attachedGameObject.transform.parent = null;
			attachedGameObject.transform.position = new UnityEngine.Vector3(attachedGameObject.transform.position.x, TerrainSensoryData.SampleHeight(attachedGameObject.transform.position), attachedGameObject.transform.position.z);
		}
		
		attachedGameObject = obj;
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.forward * 1.25f + Vector3.up * 1.125f;
	}
	
	/// <summary>
	/// Reuses or adds an AudioSource and plays fully 3D. Master volume scales both the source and
	/// PlayOneShot, so a master of 0.5 plays at 0.25.
	/// </summary>
	public void PlaySound(AnimalSoundTypes soundType, int number) {
		UnityEngine.AudioClip sound = (UnityEngine.AudioClip)Resources.Load(Paths.BuiltInSoundPath(soundType, pedigree.animalType, pedigree.animalBreed, number));
		
		UnityEngine.AudioSource audioSource = gameObject.GetComponent<UnityEngine.AudioSource>();
		if (audioSource == null) {
			audioSource = gameObject.AddComponent<UnityEngine.AudioSource>();
		}
		audioSource.spatialBlend = 1.0f;
		audioSource.volume = 1.0f * Settings.AppSettings.MasterSoundVolume;
		audioSource.PlayOneShot(sound, Settings.AppSettings.MasterSoundVolume);
	}
	
	/// <summary>
	/// During a cross-country fall, contacts only lift the animal 0.01 and stamp no collision time.
	/// Otherwise the push is normalized before Y is zeroed; a contact at (0.6, 0.8, 0) pushes with
	/// length 0.6.
	/// </summary>
	private void AddHitBounce(ContactPoint contact) {
		if (animal.crossCountryJumps && animal.currentAction is FallAnimalAction) {
			UnityEngine.Vector3 pos = animal.gameObject.transform.position;
			pos.y += 0.01f;
			animal.gameObject.transform.position = pos;
			return;
		}
	    UnityEngine.Vector3 pushDir = (gameObject.transform.position - contact.point).normalized;
		pushDir.y = 0;
		colliderHitBounceDirections.Push(pushDir);
		lastCollisionDateTime = System.DateTime.Now;
	}
	
	/// <summary>
	/// Counts the hit on the current goal and queues a bounce for every contact. Obstacle and tree
	/// contacts may then start a fall.
	/// </summary>
	public void OnCollisionEnter(Collision collisionInfo) {
        if (animal.currentGoal != null) {
			animal.currentGoal.NumCollisionsSinceGoalStart++;
		}
	
		foreach (ContactPoint contact in collisionInfo.contacts) {
			AddHitBounce(contact);
		}
		
		if (collisionInfo.gameObject.tag == "Obstacle") {
			foreach (ContactPoint contact in collisionInfo.contacts) {
                //calf/pole
                if (contact.thisCollider.name == "PKrak5_L" || contact.thisCollider.name == "PKrak5_R") {
                    continue;
                }
                //thigh/horizontal top crossbar
                if (contact.thisCollider.name == "PKrak4_L" || contact.thisCollider.name == "PKrak4_R") {
                    continue;
                }
                //front horizontal bottom crossbar
                if (contact.thisCollider.name == "ZKrak4_L" || contact.thisCollider.name == "ZKrak4_R") {
                    continue;
                }
                //supporting post
                if (contact.thisCollider.name == "ZKrak3_L" || contact.thisCollider.name == "ZKrak3_R") {
                    continue;
                }

				// Walks up from the animal's contact collider, stopping at Opashka. Passing Grab1
				// or Grab2 starts a fall of 1.75 or 0.75. During a jump it is blended: 1.75 at
				// time 0.4 gives (3.5 + 0.6) / 3, about 1.37. Later contacts see the fall and
				// start no second one.
				Transform t = contact.thisCollider.gameObject.transform;
				while (t.parent != null) {
					t = t.parent;
					if (t.name == "Opashka") {
						break;
					}
					if (t.name == "Grab1" || t.name == "Grab2") {
						if (!(animal.currentAction is FallAnimalAction || animal.currentAction is JumpRefuseAnimalAction)) {
							float fallLength = (t.name == "Grab1") ? 1.75f : 0.75f;
							if (animal.currentAction is JumpAnimalAction) {
								fallLength = (fallLength * 2 + (1 - animal.currentAction.normalizedTime)) / 3;
							}
							float fallDirection = (UnityEngine.Random.value > 0.5f) ? -1 : 1;
							FallAnimalAction action = new FallAnimalAction(animal, fallLength, fallDirection);
							action.NextStage();
							action.goal = animal.currentGoal;
							animal.currentAction = action;
						}
					}
				}
			}
        }
		else if (collisionInfo.gameObject.tag == "Tree") {
			Debug.Log("Hit tree " + collisionInfo.gameObject.name);
			foreach (ContactPoint contact in collisionInfo.contacts) {
				Debug.Log(contact.thisCollider.name + " " + contact.otherCollider.name);
				// temp improvement:
				if (!(contact.thisCollider.name.Contains("Krak")) && !(contact.thisCollider.name.Contains("Opashka"))) {
					float fallDirection = (UnityEngine.Random.value > 0.5f) ? -1 : 1;
					animal.currentGoal = new SimpleActionGoal(ActionTypes.Fall, ActionParams.RandomActionParams);
					FallAnimalAction action = new FallAnimalAction(animal, 1.75f, fallDirection);
					action.NextStage();
					action.goal = animal.currentGoal;
					animal.currentAction = action;
					break;
				}
            }
		}
		
		if (OnCollisionEnterEvent != null) {
			OnCollisionEnterEvent(collisionInfo);
		}
	}

	/// <summary>
	/// Queues bounces on every physics step while touching, which keeps lastCollisionDateTime fresh
	/// and the collision windows open.
	/// </summary>
	public void OnCollisionStay(Collision collisionInfo) {
		foreach (ContactPoint contact in collisionInfo.contacts) {
			AddHitBounce(contact);
		}
	}

	public void OnCollisionExit(Collision collisionInfo) {
	}

	public void OnTriggerEnter(Collider other) {
	}
	
	/// <summary>
	/// Stops the animal, clears its goal and disables the brain with a 100 second idle.
	/// </summary>
	public void DisableAnimalBehaviour() {
		animal.activityCoefficient = 0.01f;
		animal.wildlifeBehaviorEnabled = false;
		animal.currentSpeed = 0;
		animal.smoothedSpeed = 0;
		animal.currentGoal = null;

		AnimalBrain animalBrain = gameObject.GetComponent<AnimalBrain>();
		animalBrain.randomSecondsIdle = 100;
		animalBrain.brainEnabled = false;
	}

	public void EnableAnimalBehaviour() {
			animal.activityCoefficient = 0.8f;
			animal.wildlifeBehaviorEnabled = true;
			AnimalBrain animalBrain = gameObject.GetComponent<AnimalBrain>();
			// Caps the idle at 3 seconds so the 100 seconds left by DisableAnimalBehaviour does
			// not carry over.
			if (animalBrain.randomSecondsIdle > 3.0f) {
				animalBrain.randomSecondsIdle = 3.0f;
			}
			animalBrain.brainEnabled = true;
	}
}
