/*
 * Drives a rider's Animator from the state of the animal it rides, and handles the rider falling
 * off. Start caches bones, tags the hierarchy, resizes stirrups for young riders, and starts a
 * coroutine that runs LateFixedUpdate after every physics step. FixedUpdate is a three-stage state
 * machine. While mounted, it maps the horse's animator state, action and goal onto rider animator
 * parameters. When the fall animation finishes or the head hits a tree, `falling` is set, and the
 * next step detaches the rider and stamps fallDateTime. From then on Fallen is true and the
 * ragdoll and get-up sequence runs. ForwardSeat stamps a time that both update paths read.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;

// Sets the rider's pose and positioning to the Horse


[RequireComponent(typeof(Animator))]

public class RiderBehavior : MonoBehaviour {

	/// <summary>
	/// Source of the stirrup and reins IK scripts and strap rigid bodies; a fallen rider faces it
	/// and is kept at least 2 units from it.
	/// </summary>
	public GameObject gameObjectBeingRidden;
	public Animal animalBeingRidden;
	public AnimalBehavior animalBeingRiddenBehaviour;
	Animator animator;

	/// <summary>
	/// Set on the first step in a horse fall or roll state, after straps are removed and the rider
	/// is nudged; the Fall command is only sent on later steps.
	/// </summary>
	bool readyToFall;
	/// <summary>
	/// Set by the fall animation or a head hit on a tree; the next FixedUpdate detaches the rider,
	/// after which Fallen is checked first and this flag is no longer read.
	/// </summary>
	bool falling;
	bool jumpInProgress;
	/// <summary>
	/// Ensures the ragdoll impulse is applied once, on the first fallen step past 0.1 s.
	/// </summary>
	bool fall05sec;

	/// <summary>
	/// Follows the hip for the first 3 s after the fall, then becomes the fixed landing spot beside
	/// the horse.
	/// </summary>
	Vector3 fallPosition;
	float lookAngleDegrees;
	float riderAngleDegrees;
	/// <summary>
	/// Starting at now blocks aboutToJumpObstacle for the first 4 s.
	/// </summary>
	DateTime lastGallopUpTime = DateTime.Now;
	/// <summary>
	/// MinValue makes the elapsed time huge, so there is no lean or Jump command until ForwardSeat
	/// is called.
	/// </summary>
	DateTime forwardSeatCommandDateTime = DateTime.MinValue;
	DateTime fallDateTime = DateTime.MinValue;
	Transform riderLeftLeg;
	Transform riderRightLeg;
	Quaternion riderLeftLegRot = Quaternion.identity;
	Quaternion riderRightLegRot = Quaternion.identity;
	Transform upperBody;

	bool youngRider = false;

	CollisionDetectScript collisionDetectionScript;

	double SecondsSinceLastGallopUp {
		get {
			return DateTime.Now.Subtract(lastGallopUpTime).TotalSeconds;
		}
	}

	double SecondsSinceForwardSeatCommand {
		get {
			return DateTime.Now.Subtract(forwardSeatCommandDateTime).TotalSeconds;
		}
	}

	/// <summary>
	/// Stays true once FixedUpdate records the fall; nothing in this class resets fallDateTime.
	/// </summary>
	public bool Fallen {
		get {
			return fallDateTime > DateTime.MinValue;
		}
	}

	void Start () {
		animator = GetComponent<Animator>();
		// The animal's own behaviour is off while ridden; OnFall switches it back on.
		animalBeingRidden.wildlifeBehaviorEnabled = false;

		GameObjectUtils.AddTagRecursively (this.transform, "Human");

		riderLeftLeg = GameObjectUtils.SearchHierarchy (this.transform, "lThigh");
		riderRightLeg = GameObjectUtils.SearchHierarchy (this.transform, "rThigh");
		upperBody = GameObjectUtils.SearchHierarchy (this.transform, "Genesis");

		collisionDetectionScript = GameObjectUtils.SearchHierarchy (this.transform, "head").gameObject.AddComponent<CollisionDetectScript> ();
		collisionDetectionScript.parent = this;

		AnimalInfoComponent animalInfoComponent = this.gameObject.GetComponent<AnimalInfoComponent> ();
		if (animalInfoComponent != null) {
			// Growth below 0.99 counts as young; without an AnimalInfoComponent the rider is
			// treated as adult.
			this.youngRider = animalInfoComponent.pedigree.growth < 0.99f;
		}

		if (youngRider) {
			// Rescale stirrups to match young riders.
			float yScale       = 0.88f;
			float yOffset      = 0.07f;
			Gender playerGender = animalInfoComponent.pedigree.gender;
			switch (animalInfoComponent.pedigree.animalBreed) {
			case AnimalBreeds.Jockey:
				if (playerGender == Gender.Male) {
					yScale       = 0.86f;
					yOffset      = 0.055f;
				}
				break;
			case AnimalBreeds.ShowJumpingRider:
				if (playerGender == Gender.Female) {
					yScale       = 1f;
					yOffset      = 0f;
				} else {
					yScale       = 0.95f;
					yOffset      = 0.01f;
				}
				break;
			case AnimalBreeds.SurfRider:
				if (playerGender == Gender.Female) {
					yScale       = 0.82f;
					yOffset      = 0.09f;
				} else {
					yScale       = 0.85f;
					yOffset      = 0.08f;
				}
				break;
			}

			// With the defaults, a stirrup with local y scale 1 becomes 0.88 and is raised 0.07; a
			// female ShowJumpingRider gets 1 and 0, which leaves stirrups unchanged.
			StirrupIKScript[] stirrupIKScripts = gameObjectBeingRidden.GetComponentsInChildren<StirrupIKScript> ();
			foreach (StirrupIKScript stirrupIKScript in stirrupIKScripts) {
				Vector3 localScale = stirrupIKScript.transform.localScale;
				localScale.y *= yScale;
				stirrupIKScript.transform.localScale = localScale;

				Vector3 localPos   = stirrupIKScript.transform.localPosition;
				localPos.y += yOffset;
				stirrupIKScript.transform.localPosition = localPos;
			}
		}

		StartCoroutine(RunLateFixedUpdate());
	}

	private void OnDestroy()
	{
		StopAllCoroutines();
	}

	System.Collections.IEnumerator RunLateFixedUpdate()
	{
		while (true) {
			// Resumes after the physics step, so the bone overrides in LateFixedUpdate come after
			// this component's FixedUpdate.
			yield return new WaitForFixedUpdate();
			LateFixedUpdate();
		}
	}

	/// <summary>
	/// Like LateUpdate but for FixedUpdate.
	/// </summary>
	void LateFixedUpdate() {
		// Exceptions are caught and logged so they cannot end the endless coroutine loop.
		try {
			this.FixYoungPlayersLegsPositionsAroundHorse();

			// The 1.3 s lean outlasts the 1.0 s Jump window in FixedUpdate.
			if (SecondsSinceForwardSeatCommand < 1.3f) {
				// Lean upper body forward in slow lean.
				Vector3 localPosition = upperBody.localPosition;
				localPosition.y = -0.25f;
				upperBody.localPosition = localPosition;

				// The hip takes upperBody's current rotation with its pitch forced to 40 degrees;
				// a missing hip child makes Find return null, and the resulting exception is
				// logged.
				Transform hip = upperBody.Find("hip");
				Vector3 euler = upperBody.localRotation.eulerAngles;
				euler.x = 40;
				hip.localRotation = Quaternion.Euler(euler);
			}
		} catch (Exception e) { Debug.Log(e); }
	}

	void LateUpdate()
	{}

	private void FixYoungPlayersLegsPositionsAroundHorse() {
		try {
			if (animalBeingRidden.IsMounted) {
				// Fix leg positions if young player.
				float age = 0f;
				if (youngRider) {
					age      += 7f;
				}
				// For example, horse scale 1.1 gives 0.1 × 45 = 4.5, and a young rider adds 7, for
				// 11.5 degrees; scale 0.7 gives -13.5, which is clamped to -10.
				age      += Mathf.Clamp((animalBeingRidden.gameObject.transform.localScale.x - 1f) * 45f, -10f, 10f);

				// Skipped for offsets of 0.25 degrees or less and when time is slowed; the thighs
				// turn in opposite directions.
				if (Mathf.Abs(age) > 0.25f && Time.timeScale >= 0.99f) {
					riderLeftLegRot  = RotateLeg(riderLeftLeg,  -age);
					riderRightLegRot = RotateLeg(riderRightLeg, age);
				}
			}
		} catch (Exception e) { Debug.Log(e); }
	}

	/// <summary>
	/// Adds the angle to the z Euler component of the leg's local rotation and returns the new
	/// rotation.
	/// </summary>
	Quaternion RotateLeg(Transform leg, float angleDegrees) {
		Quaternion localRotation = leg.localRotation;
		Vector3 eulerAngles   = localRotation.eulerAngles;
		eulerAngles.z        += angleDegrees;
		leg.localRotation     = Quaternion.Euler(eulerAngles);
		return leg.localRotation;
	}

	void FixedUpdate()
	{
		try {
			// Reset every step and set again only by the jump and fall state branches; while true,
			// the head does not turn toward the next obstacle.
			jumpInProgress   = false;

			// Turn head based on horse's direction and target.
			if (Mathf.Abs (lookAngleDegrees) > 1) {
				// Layer 2 eases toward full weight by a deltaTime fraction each step, but drops to
				// 0 at once when the angle is within 1 degree.
				animator.SetLayerWeight (2, Mathf.Lerp (animator.GetLayerWeight (2), 1, Time.deltaTime));
			} else {
				animator.SetLayerWeight (2, 0);
			}
			animator.SetFloat ("LookAngleDegrees", lookAngleDegrees);

			// Fallen is tested before falling, so once fallDateTime is set the falling branch
			// never runs again.
			if (Fallen) {
				animator.SetBool("Mounted", false);
				animator.SetInteger("Command", (int)AnimatorCommand.None);

				float secondsSinceFall = (float)DateTime.Now.Subtract(fallDateTime).TotalSeconds;

				if (fall05sec == false && secondsSinceFall > 0.1f) {
					// Add velocity to fall to make it look like horse
					// knocked into a ragdoll.
					Rigidbody[] rigidBodies = gameObject.transform.GetComponentsInChildren<Rigidbody> ();
					foreach (Rigidbody rigidBody in rigidBodies) {
						rigidBody.drag    = 0.9f;
						rigidBody.angularDrag = 0.5f;
						// The impulse comes from a point 12 units behind the horse, throwing the
						// ragdoll forward.
						rigidBody.AddExplosionForce(2500f, animalBeingRidden.gameObject.transform.position - animalBeingRidden.gameObject.transform.forward * 12f, 40f);
					}

					fall05sec = true;
				}

				// Fall for a while with ragdoll animation.
				if (secondsSinceFall > 3f) {
					// The falling branch disabled the animator; the first step after 3 s
					// re-enables it with base weight 0, and later steps do the positioning.
					if (animator.enabled == false) {
						// Start getting up.
						animator.SetLayerWeight (0, 0);
						animator.enabled = true;
					} else {
						// Move messed up character to left a little so he lands next to horse instead of on top of it.
						Vector3 sep = (gameObjectBeingRidden.transform.position - this.fallPosition);
						float clampTo = 2.0f;
						// For example, a horse 1.2 units away scales sep by 2 / 1.2 to length 2,
						// pushing the landing spot out.
						if (sep.magnitude < clampTo) {
							sep *= clampTo / sep.magnitude;
							fallPosition = gameObjectBeingRidden.transform.position - sep;
						}
						// Past 3 s, 2 × (s − 1.5) is above 1 and Mathf.Lerp clamps t, so the
						// height is always terrain + 0.06.
						gameObject.transform.position = new Vector3(
							fallPosition.x,
							Mathf.Lerp(-1,0.06f, 2f * (secondsSinceFall - 1.5f)) + TerrainSensoryData.SampleHeight(fallPosition),
							fallPosition.z);
						gameObject.transform.LookAt (gameObjectBeingRidden.transform.position);

						// For the same reason, s − 1.5 is above 1, so base weight reaches 1 on the
						// first pass.
						if (animator.GetLayerWeight (0) < 1) {
							// Start recovery animation to stand up.
							animator.SetLayerWeight (0, Mathf.Lerp (0, 1, secondsSinceFall - 1.5f));
						}
					}
				} else {
					// Fall straight down from rider's position.
					// Note: "hip" here is the hip of the rider's pose
					// positioned on the horse at the moment of impact,
					// rather than the hip of the ragdolled pose during the
					// fall.
					fallPosition = gameObject.transform.GetChild(0).Find("hip").transform.position;
				}

				// Make sure rider isn't below the ground.
				float terrainHeight = TerrainSensoryData.SampleHeight(gameObject.transform.position);
				// Runs after either fall stage, lifting the rider to the sampled terrain height.
				if (gameObject.transform.position.y < terrainHeight) {
					Vector3 groundedPos = gameObject.transform.position;
					groundedPos.y = terrainHeight;
					gameObject.transform.position = groundedPos;
				}
			}else if (falling) {
				// Runs for one step: it frees the rider from the horse, stops the animator so the
				// ragdoll takes over, and stamps the fall time.
				this.lookAngleDegrees = 0;
				this.animator.enabled = false;
				gameObject.transform.parent = null;

				Debug.Log("Position on fall = " + gameObject.transform.position);

				fallDateTime = DateTime.Now;
			} else {
				int stateHash      = animalBeingRiddenBehaviour.animatorStatus.currentBodyAndFeetLayerState.fullPathHash;
				float normalizedTime = animalBeingRiddenBehaviour.animatorStatus.currentBodyAndFeetLayerState.normalizedTime;
				// Keeps only the position within a looping cycle; 2.35 becomes 0.35.
				normalizedTime      -= Mathf.FloorToInt (normalizedTime);
				AnimatorCommand command = AnimatorCommand.None;
				if (SecondsSinceForwardSeatCommand < 1.0) {
					command = AnimatorCommand.Jump;
				}
				bool trotUp      = false;
				bool gallopUp    = false;

				// Needs near-straight travel under 5 deg/s, smoothed speed over 19, a route goal,
				// and 4 s since GallopUp was last cleared.
				bool aboutToJumpObstacle = Mathf.Abs (animalBeingRidden.directionChangeDegreesPerSecond) < 5 && animalBeingRidden.smoothedSpeed > 19f && animalBeingRidden.currentGoal is RouteGoal && SecondsSinceLastGallopUp > 4.0;
				
				float tolerance  = 0.2f;
				// With tolerance 0.2, the trot-up window is 0.6–1.0 of the cycle when turning
				// faster than 10 deg/s, and 0.1–0.5 otherwise.
				if (stateHash == AnimatorStates.TrotState) {
					if (animalBeingRidden.directionChangeDegreesPerSecond > 10) {
						// Time to jump at ~0.8 normalized time.
						trotUp   = Mathf.Abs (normalizedTime - 0.8f) < tolerance;
					} else {
						// Time to jump at 0.3 normalized time.
						trotUp   = Mathf.Abs (normalizedTime - 0.3f) < tolerance;
					}

					// Rider animation speed follows the horse's share of its maximum trot speed.
					this.animator.speed = animalBeingRidden.smoothedSpeed / animalBeingRidden.MAX_TROT_SPEED;
				} else if (stateHash == AnimatorStates.GallopLeftState) {
					gallopUp = aboutToJumpObstacle;
					this.animator.speed = animalBeingRidden.smoothedSpeed / animalBeingRidden.MAX_GALLOP_SPEED;
				} else if (stateHash == AnimatorStates.GallopRightState) {
					gallopUp = aboutToJumpObstacle;
					this.animator.speed = animalBeingRidden.smoothedSpeed / animalBeingRidden.MAX_GALLOP_SPEED;
				} else if (stateHash == AnimatorStates.JumpingAfterJumpingState) {
					jumpInProgress = true;
				} else if (stateHash == AnimatorStates.JumpingAfterLeftState) {
					jumpInProgress = true;
				} else if (stateHash == AnimatorStates.JumpingAfterRightState) {
					jumpInProgress = true;
				} else if (stateHash == AnimatorStates.JumpState) {
					jumpInProgress   = true;
					this.animator.speed = 1;
				} else if (stateHash == AnimatorStates.FallState || stateHash == AnimatorStates.FallState2 || stateHash == AnimatorStates.RollState) {
					// The first step drops the strap and saddle rigid bodies and lifts the rider
					// 0.12 up and 0.1 forward.
					if (readyToFall == false) {
						// Time to fall.
						Rigidbody[] rigidBodies = this.gameObjectBeingRidden.gameObject.transform.GetComponentsInChildren<Rigidbody> ();
						foreach (Rigidbody rigidBody in rigidBodies) {
							if (rigidBody.gameObject.name == "Grab1" || rigidBody.gameObject.name == "Vrat4" || rigidBody.gameObject.name == "Holka" || rigidBody.gameObject.name == "Saddle") {
								DestroyImmediate (rigidBody);
							}
						}
						gameObject.transform.position += gameObjectBeingRidden.transform.up*0.12f + gameObjectBeingRidden.transform.forward*0.100f; // When you fall off it lifts you up a little.
						readyToFall = true;
					} else {
						if (normalizedTime > 0.04f) {
							command = AnimatorCommand.Fall;
							jumpInProgress = true;
							// Only when the rider's base layer is past 0.1 of BeforeFallState are
							// the bodies damped, OnFall called and falling set.
							if (animator.GetCurrentAnimatorStateInfo (0).fullPathHash == AnimatorStates.BeforeFallState) {
								if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime > 0.1f) {
									Rigidbody[] rigidBodies = gameObject.transform.GetComponentsInChildren<Rigidbody> ();
									foreach (Rigidbody rigidBody in rigidBodies) {
										rigidBody.drag    = 100;
										rigidBody.angularDrag = 50;
									}
									this.OnFall ();
									falling = true;
								}
							}
						}
					}
				} else {
					this.animator.speed = 1;
				}

				// Rear is checked after Jump, so it wins if both apply.
				if (animalBeingRidden.currentAction != null) {
					if (animalBeingRidden.currentAction is JumpAnimalAction) {
						if (animalBeingRidden.currentGoal is ObstacleGoal) {
							// Prepare to jump off ground during the first part of the jump over an obstacle.
							if (animalBeingRidden.currentAction.normalizedTime < 0.6f) {
								// Toward an obstacle, the jump starts at action time 0; a player
								// jump needs time above 0.
								command = AnimatorCommand.Jump;
							}
						} else if (animalBeingRidden.currentAction.normalizedTime > 0f && animalBeingRidden.currentAction.normalizedTime < 0.6f) {
							// Jump in response to player horse jump command.
							command = AnimatorCommand.Jump;
						}
					}
					if (animalBeingRidden.currentAction is RearAnimalAction) {
						command = AnimatorCommand.Rear;
					}
				}

				// The head tracks the next route obstacle unless a jump is in progress.
				if (animalBeingRidden.currentGoal is RouteGoal && jumpInProgress == false) {
					Vector3 point = animalBeingRidden.routeGoal.NextObstaclePosition;
					lookAngleDegrees = animalBeingRidden.sensoryInput.angleToPointAhead (point, false);
				} else {
					lookAngleDegrees = 0f;
				}

				// Any command clears both ups and restores normal speed.
				if (command != AnimatorCommand.None) {
					// Prevent trot and gallop animation on commands, particularly jumps.
					trotUp   = false;
					gallopUp = false;
					this.animator.speed = 1;
				}
				// Stamps the moment GallopUp is being cleared, starting the 4 s cool-down.
				if (!gallopUp && animator.GetBool("GallopUp")) {
					lastGallopUpTime = DateTime.Now;
				}

				// Eases toward the horse's pitch; with deltaTime 0.02, each step closes 0.5% of
				// the gap.
				riderAngleDegrees = Mathf.Lerp(riderAngleDegrees, animalBeingRidden.currentFrontBackRotationAngleDeg, 0.25f * Time.deltaTime);

				animator.SetInteger("Command", (int)command);
				animator.SetBool("TrotUp", trotUp);
				animator.SetBool("GallopUp", gallopUp);
				animator.SetFloat("Speed", animalBeingRidden.currentSpeed);
				animator.SetBool ("ObstacleAhead", animalBeingRidden.currentGoal is ObstacleGoal);
				animator.SetFloat ("RiderAngleDegrees", riderAngleDegrees);
			}
		} catch (Exception e) { Debug.Log(e); }
	}

	/// <summary>
	/// Called from both fall paths. It releases the thumbs from the reins IK and the toes from the
	/// stirrups, and hands the animal back to its own behaviour.
	/// </summary>
	void OnFall() {
		ReinsIKScript reinsIK = gameObjectBeingRidden.GetComponentInChildren<ReinsIKScript> ();
		if (reinsIK != null) {
			reinsIK.leftHandThumb  = null;
			reinsIK.rightHandThumb = null;
		}
		StirrupIKScript[] stirrupIKScripts = gameObjectBeingRidden.GetComponentsInChildren<StirrupIKScript> ();
		foreach (StirrupIKScript stirrupIKScript in stirrupIKScripts) {
			stirrupIKScript.riderToe = null;
		}

		animalBeingRidden.wildlifeBehaviorEnabled = true;
	}

	/// <summary>
	/// Starts both the 1.0 s Jump command window and the 1.3 s lean.
	/// </summary>
	public void ForwardSeat() {
		this.forwardSeatCommandDateTime = DateTime.Now;
	}

	public void OnCollisionEnter(Collision collisionInfo) {
		try {
			Debug.Log ("OnCollisionEnter " + collisionInfo);
			if (collisionInfo.gameObject.tag == "Tree") {
				Debug.Log ("Hit tree " + collisionInfo.gameObject.name);

				// Only contacts on a collider named with "head" trigger the fall and level
				// failure.
				foreach (ContactPoint contact in collisionInfo.contacts) {
					Debug.Log (contact.thisCollider.name + " " + contact.otherCollider.name);
					if (contact.thisCollider.name.Contains ("head")) {
						Debug.Log ("Head hit");
						Rigidbody[] rigidBodies = gameObject.transform.GetComponentsInChildren<Rigidbody> ();
						foreach (Rigidbody rigidBody in rigidBodies) {
							rigidBody.drag    = 100;
							rigidBody.angularDrag = 50;
						}
						this.OnFall ();
						falling = true;
						// A failure reaching the game controller is logged separately; falling is
						// already set by then.
						try {
							GameController.mainGameController.LevelFailed = true;
							GameController.mainGameController.SetGameState(GameStates.EndGame);
						} catch (Exception e) { Debug.Log(e); }
					}
				}
			}
		} catch (Exception e) { Debug.Log(e); }
	}
}
