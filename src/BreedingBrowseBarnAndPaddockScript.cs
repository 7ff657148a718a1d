/*
 * Runs a horse-breeding scene built around a barn of numbered stalls, an optional small paddock
 * behind each stall, and one or more big paddocks on the terrain. Start finds the place and the
 * big paddock centers, places the camera, and starts a coroutine that spawns the herd: each adult
 * pedigree gets a stall, together with the foals whose mother guid matches it. The stall
 * dictionaries built there are shared by nearly every other method. FixedUpdate runs a small state
 * machine on gameState that glides the camera between stalls, animates stall doors and sends
 * animals out. OnGUI builds and executes the menu, and the pick handler reacts to taps on animals,
 * doors, the barn and the ground.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Xml.Serialization;
using System;
using System.Linq;

public class BreedingBrowseBarnAndPaddockScript : BreedingGameBase
{
	/// <summary>
	/// Local z offset of a sliding door when fully open. IsOpen counts a sliding door as open past
	/// 1.15, which is half of this value.
	/// </summary>
	private const float DOOR_OPEN_TRANSLATION = 2.3f;

	/// <summary>
	/// Selects the branch taken by MoveCameraToCurrentLocation and many GUI and tap decisions. Set
	/// before each camera move.
	/// </summary>
	private CameraLocations cameraLocation;
	/// <summary>
	/// Door animated by the Open/CloseStallDoorInProgress states. StallDoorOpened reads its name: a
	/// name containing "Ext" sends the animal to the small paddock, any other name sends it to the
	/// big paddock.
	/// </summary>
	private GameObject selectedStallDoor = null;
	public GameObject barn = null;
	public GameObject breedingPaddock = null;
	public bool lungingEnabledOnPaddock = false;
	public bool roundPenEnabledOnPaddock = false;
	public bool hydrotherapyEnabledOnPaddock = false;
	public Transform lungingRoute = null;
	public Transform fixedViewOnlyBase = null;
	public Transform[] multiBigPaddockCameraPositions;
	public Transform[] fixedHorsePositions = null;
	/// <summary>
	/// Chooses between two geometries across the class: the door animation, the IsOpen test, the
	/// stall box sizes in IsInStall and the camera offsets.
	/// </summary>
	public BarnDoorTypes barnDoorType = BarnDoorTypes.Rotating;
	public float paddockHerdRadius = 40f;
	public float aerialViewZoomOutLimit = 150f;
	public bool aerialViewPanEnabled = true;
	public float aerialViewStartAngleVertical = 9f;
	public float lungingSpeedLimit = 35f;
	public bool showTextBalloons = true;
	public bool feedAndGroomEnabled = true;
	/// <summary>
	/// Cleared in Start when no place object is found. From then on the stall and small paddock
	/// tests return false and IsInBigPaddock returns true for every animal.
	/// </summary>
	private bool barnExists = true;
	/// <summary>
	/// 1-based stall index. Pan controls wrap it between 1 and numStallsPerBarn.
	/// </summary>
	private int currentStallNumber = 1;
	public int numStallsPerBarn = 9;
	public float barnAreaRadius = 40f;
	/// <summary>
	/// World positions of the children of Terrain/BigPaddockCenter, in child order. The loader
	/// indexes this list by paddock position, so child order must match the order of the scene's
	/// paddock names.
	/// </summary>
	private List<Vector3> bigPaddockCenters;
	public bool browseMaresOnly = false;
	/// <summary>
	/// Stall number to the animals spawned for it. The first entry is the stall's adult, or a foal
	/// without a matched mother. Null until the loader coroutine builds it.
	/// </summary>
	private Dictionary<int, List<Animal>> animalsInCurrentBarnPerStall;
	/// <summary>
	/// Stall number to the adult whose pedigree opened that stall. Stalls holding only an unmatched
	/// foal have no entry here.
	/// </summary>
	private Dictionary<int, Animal> maresInCurrentBarnPerStall;
	/// <summary>
	/// Paddock index to animals. The index is the position of the scene paddock whose name list
	/// contains the animal. It stays 0 when a barn exists.
	/// </summary>
	private Dictionary<int, List<Animal>> animalsPerPaddock;
	/// <summary>
	/// Saved positions read from the scene config in Start. ApplyStartupPositionOutsideBarn uses
	/// them while the herd spawns.
	/// </summary>
	private AnimalPosition[] startupAnimalPositions;
	/// <summary>
	/// Together with lastTimeAnimalTouched, lets a ground tap within 12 s of touching an animal
	/// steer that same animal.
	/// </summary>
	private Animal lastTouchedAnimal;
	/// <summary>
	/// Near clip value captured in Start. Route events set 1.3 while following an animal out of or
	/// into a stall, then restore this value.
	/// </summary>
	private float savedCameraNearClipPlane = 0.3f;
	private DateTime lastTimeAnimalTouched = DateTime.MinValue;

	public enum BarnDoorTypes
	{
		Sliding,
		Rotating
	};
	
	/// <summary>
	/// Exterior doors (name contains "Ext") open to -100° about local Y, and interior doors open to
	/// -170°. IsOpen uses half of these magnitudes, 50° or 85°, as its threshold.
	/// </summary>
	private float doorOpenAngle(GameObject door)
	{
		if (door.name.Contains("Ext")) {
			return -100;
		}
		return -170;
	}

	/// <summary>
	/// Looks up "Stall{n}Center" under the current place, for example "Stall3Center" for stall 3.
	/// Callers use the result without a null check.
	/// </summary>
	private Transform StallCenter(int stallNumber)
	{
		return GameObjectUtils.SearchHierarchy(CurrentPlace.transform, "Stall" + stallNumber + "Center");
	}

	/// <summary>
	/// Looks up "SmallPaddock{n}Center". Callers check for null, because a stall may have no small
	/// paddock.
	/// </summary>
	private Transform SmallPaddockCenter(int stallNumber)
	{
		return GameObjectUtils.SearchHierarchy(CurrentPlace.transform, "SmallPaddock" + stallNumber + "Center");
	}

	/// <summary>
	/// Duration of a camera glide between stalls. It is 3.0 s when the current stall is 7 (rotating
	/// doors) or 6 (sliding doors), and 1.2 s for any other stall.
	/// </summary>
	private float ChangeStallTransitionSeconds {
		get {
			int transitionBigStallToSmallPaddock = barnDoorType == BarnDoorTypes.Rotating ? 7 : 6;
			if (currentStallNumber != transitionBigStallToSmallPaddock) {
				return 1.2f;
			}
			return 3.0f;
		}
	}

	/// <summary>
	/// Interior stall door, found by the name "Stall{n}Door". GoToBigPaddock opens it.
	/// </summary>
	private GameObject CurrentStallDoor {
		get {
			return GameObjectUtils.SearchHierarchy(CurrentPlace, "Stall" + currentStallNumber + "Door");
		}
	}

	/// <summary>
	/// Exterior stall door "Stall{n}DoorExt". GoToSmallPaddock opens it.
	/// </summary>
	private GameObject CurrentStallDoorExt {
		get {
			return GameObjectUtils.SearchHierarchy(CurrentPlace, "Stall" + currentStallNumber + "DoorExt");
		}
	}

	/// <summary>
	/// Start point and start time of the camera glide in MoveCameraToCurrentStall. Both are reset
	/// whenever the stall or the view changes, so the glide starts from where the camera was.
	/// </summary>
	private Vector3 cameraPositionBeforeStallChange = UnityEngine.Vector3.zero;
	private DateTime changeStallStartDateTime = DateTime.MinValue;

	private void Start () {
		base.Start ();
		// base.Start may have sent the player to another scene. Nothing here is set up in that
		// case.
		if (redirectedToOtherScene) {
			return;
		}
		sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name;
		// If the active terrain carries a FoodField, its food items are created before any animal
		// spawns.
		FoodField foodField = Terrain.activeTerrain.GetComponent<FoodField> ();
		if (foodField != null) {
			foodField.CreateFoodItems ();
		}
		// The place is named after the assigned barn object, or "Barn" if none is assigned.
		if (barn != null) {
			currentPlaceName = barn.name;
		} else {
			currentPlaceName = "Barn";
		}
		// If no place object matches that name, the scene runs barn-less and the first paddock
		// name stands in as the current place.
		if (CurrentPlace == null) {
			barnExists = false;
			currentPlaceName = BreedingSceneNames.PaddockNamesInScene (sceneName) [0];
		}
		Debug.Log ("Barn name = " + currentPlaceName + " " + CurrentPlace);
	
		bigPaddockCenters = new List<Vector3> ();
		// Every child of this object becomes one big paddock center.
		GameObject bigPaddockCenterParent = GameObject.Find ("Terrain/BigPaddockCenter");
		foreach (Transform transform in bigPaddockCenterParent.transform) {
			bigPaddockCenters.Add (transform.position);
		}

		// A fixed view base forces the FixedView camera. Otherwise the scene opens on the aerial
		// view.
		cameraLocation = (fixedViewOnlyBase != null) ? CameraLocations.FixedView : CameraLocations.AerialView;
		cameraPositionBeforeStallChange = Camera.main.transform.position;
		savedCameraNearClipPlane = Camera.main.nearClipPlane;
		// ChangePaddock makes the tap handler ignore input until the loader coroutine finishes and
		// switches to ChooseMareOrFoal.
		gameState = BreedingGameState.ChangePaddock;
		StartCoroutine (SetupCamera ());
	
		CreateGameAnimalsAtStartup ();
		{
			// Saved door states and animal positions are read before the loader starts, because
			// ApplyStartupPositionOutsideBarn reads startupAnimalPositions while spawning.
			SceneConfig sceneConfig = SpritePackages.LoadSceneConfig (sceneName);
			if (sceneConfig != null) {
				SceneUtils.RestoreDoorStatusesInCurrentScene (sceneConfig.doorStatuses);
				startupAnimalPositions = sceneConfig.animalPositions;
			}
			// Paired with the removal in OnDestroy, so the handler is not left attached after this
			// script goes away.
			pickGameObjectScript.GameObjectSelectedEventHandler += HandleGameObjectSelectedEventHandler;
			LoadAnimalsInsideBarnAsync ();
			// Breeding choices are cleared by the loader once it has read the mare choice on a
			// later frame.
		}
	}
	
	/// <summary>
	/// Places the camera, enables zoom and pan, then places it again on the next frame, after the
	/// zoom component has run once. For FixedView the second call switches zoom off again.
	/// </summary>
	private IEnumerator SetupCamera() {
		MoveCameraToCurrentLocation ();
		zoomAndPanScript.enabled = true;
		yield return null;
		MoveCameraToCurrentLocation ();
		yield return null;
	}
	
	/// <summary>
	/// Saves door states and positions when the application quits.
	/// </summary>
	private void OnApplicationQuit() {
		SaveSceneStatus ();
	}
	
	private void OnDestroy() {
		if (pickGameObjectScript != null) {
			pickGameObjectScript.GameObjectSelectedEventHandler -= HandleGameObjectSelectedEventHandler;
		}
		base.OnDestroy ();
	}
	
	/// <summary>
	/// Turns a horizontal drag in the barn view into a camera slide along the stalls, then snaps to
	/// the nearest stall on release.
	/// </summary>
	protected void Update () {
		base.Update ();

		try {
			if (destroying) {
				return;
			}


			// Detecting slide gesture to change stall

			if (cameraLocation == CameraLocations.Barn) {
				// Sliding is only possible while browsing stalls and while the growth controls and
				// settings are closed.
				if (gameState == BreedingGameState.ChooseMareOrFoal && !GrowthManagerScript.controlsEnabled && !GrowthManagerScript.settingsEnabled) {
					TouchEvents currentTouchEvent = ScreenUtils.GetCurrentTouchEvent ();
					Vector2 currentTouchPosition = ScreenUtils.GetCurrentTouchPosition ();
					switch (currentTouchEvent) {
						
					case TouchEvents.Began :
						// A touch counts only if the chat does not take it and its y is above one
						// third of the screen height. It records the start point, stall and camera
						// position.
						if (!ChatScript.handleEventAtScreenPoint (currentTouchPosition)) {
							if (currentTouchPosition.y > Screen.height / 3.0f) {
								slideTouchDownPosition = currentTouchPosition;
								slideTouchDownStallNumber = currentStallNumber;
								slideTouchDownCameraPosition = Camera.main.transform.position;
								sliding = true;
							}
						}
						break;
			
					case TouchEvents.Moved :
						if (sliding) {
							float horizontalDelta = currentTouchPosition.x - slideTouchDownPosition.x;
							// More than 1% of the screen width of movement (10 px on a 1000 px
							// screen) hides the GUI and starts moving the camera.
							if (Mathf.Abs (horizontalDelta) > Screen.width / 100.0f) {
								slidingHideGUI = true;
							}
							if (slidingHideGUI) {
								Vector3 minMaxStallDifference;
								// Picks the stall-to-stall spacing vector near the touched stall.
								// With 12 rotating stalls, stalls up to 6 use the 1→2 spacing.
								// With 9 stalls, RoundToInt(4.5) rounds to the even 4, so stalls
								// up to 5 use 1→2 and the rest use 8→9. Otherwise stalls go in
								// groups of four: 1→2, 5→6 and 9→10.
								if (numStallsPerBarn == 12 && barnDoorType == BarnDoorTypes.Rotating) {
									if (slideTouchDownStallNumber <=Mathf.RoundToInt(numStallsPerBarn / 2.0f)) {
										minMaxStallDifference = StallCenter (2).position - StallCenter (1).position;
									} else {
										minMaxStallDifference = StallCenter (numStallsPerBarn).position - StallCenter (numStallsPerBarn - 1).position;										
									}
								} else if (numStallsPerBarn == 9) {
									if (slideTouchDownStallNumber <= Mathf.RoundToInt(numStallsPerBarn / 2.0f) + 1) {
										minMaxStallDifference = StallCenter (2).position - StallCenter (1).position;
									} else {
										minMaxStallDifference = StallCenter (numStallsPerBarn).position - StallCenter (numStallsPerBarn - 1).position;										
									}
								} else {
									if (slideTouchDownStallNumber <= 4) {
										minMaxStallDifference = StallCenter (2).position - StallCenter (1).position;
									} else {
										if (slideTouchDownStallNumber <= 8) {
											minMaxStallDifference = StallCenter (6).position - StallCenter (5).position;
										} else {
											minMaxStallDifference = StallCenter (10).position - StallCenter (9).position;
										}
									}
								}
								// The camera moves 3 stall spacings per full screen width, against
								// the drag. Dragging left by half the width (delta −0.5W) moves it
								// +1.5 spacings.
								Camera.main.transform.position = slideTouchDownCameraPosition - 3.0f * minMaxStallDifference * horizontalDelta / Screen.width;
							}
						}
						break;
			
					case TouchEvents.None :
					case TouchEvents.Ended :
						if (sliding) {
							// On release or loss of touch, the stall whose center is nearest a
							// point 7 units in front of the camera becomes current.
							Vector3 cameraForward = Camera.main.transform.position + Camera.main.transform.TransformDirection (Vector3.forward) * 7.0f;
							int nearestStallNumber = 0;
							float nearestStallDistance = float.MaxValue;
							for (int stallNumber = 1; stallNumber <= numStallsPerBarn; stallNumber ++) {
								Transform stallCenter = StallCenter (stallNumber);
								float stallDistance = Vector3.Distance(cameraForward, stallCenter.position);
								if (stallDistance < nearestStallDistance) {
									nearestStallNumber = stallNumber;
									nearestStallDistance = stallDistance;
								}
							}
							if (nearestStallNumber > 0) {
								currentStallNumber = nearestStallNumber;
							}
							// The camera only snaps back to a stall view if that stall is more
							// than 4 units away (sliding doors) or 6 units away (rotating doors).
							// Otherwise it stays where the slide left it.
							if (nearestStallDistance > (barnDoorType != BarnDoorTypes.Rotating ? 4.0f : 6.0f)) {
								MoveCameraToCurrentLocation ();
							}
							pickGameObjectScript.enabled = true;
							gameState = BreedingGameState.ChooseMareOrFoal;
							sliding = false;
						}
						slidingHideGUI = false;
						break;
					}
				}
			} else {
				slidingHideGUI = false;
			}
		} catch (System.Exception e) {Debug.Log (e);}
	}

	private long fixedUpdateCounter = 0;

	/// <summary>
	/// Runs the periodic checks every 100 steps, then the game-state machine on every step.
	/// Exceptions are logged, not rethrown.
	/// </summary>
	void FixedUpdate() {
		try {
			if (destroying) {
				return;
			}
			
			fixedUpdateCounter ++;
			
			// Every 100th fixed step, which is every 2 s at a 0.02 s step, the barn view switches
			// to InsideStall while a FeedAndGroomScript exists on the camera, and back to Barn
			// when it is gone.
			if (fixedUpdateCounter % 100 == 0) {
				if (barnExists && cameraLocation == CameraLocations.Barn && IsFeedAndGroomingEnabled) {
					cameraLocation = CameraLocations.InsideStall;
					MoveCameraToCurrentLocation ();
				}
				if (barnExists && cameraLocation == CameraLocations.InsideStall && !IsFeedAndGroomingEnabled) {
					cameraLocation = CameraLocations.Barn;
					MoveCameraToCurrentLocation ();
				}
				foreach (GameObject animalGameObject in HerdFactory.herd) {
					if (animalGameObject == null) {
						continue;
					}
					AnimalBehavior animalBehavior = animalGameObject.GetComponent<AnimalBehavior>();
					if (animalBehavior == null) {
						continue;
					}
					// Per animal: barn behaviour is on while the animal is in a stall or small
					// paddock, or within barnAreaRadius + 10 of the place (50 units at the default
					// radius). Wildlife behaviour is on only without a route goal. Activity is 0.2
					// outside the big paddock and 0.8 inside it.
					float distFromBarn = Vector3.Distance(CurrentPlace.transform.position, animalBehavior.animal.GetPosition());
					animalBehavior.animal.barnBehaviourEnabled = barnExists && (!IsInBigPaddock(animalBehavior.animal) || distFromBarn < barnAreaRadius + 10);
					animalBehavior.animal.wildlifeBehaviorEnabled = animalBehavior.animal.routeGoal == null;
					animalBehavior.animal.activityCoefficient = (!IsInBigPaddock(animalBehavior.animal)) ? 0.2f : 0.8f;
					// A following foal gets a strict short leash within barnAreaRadius of the barn
					// and the relaxed leash elsewhere.
					if (!animalBehavior.animal.IsAdult && animalBehavior.animal.followGoal != null) {
						ConfigureFollowGoalOnFoal(animalBehavior.animal, barnExists && distFromBarn < barnAreaRadius);
					}
					// When the zoom camera follows this animal near the barn, its distance is
					// capped at 3 and its altitude raised to 1.5, and the fixed stall or small
					// paddock view takes over once the animal is inside one.
					if (zoomAndPanScript.enabled && zoomAndPanScript.currentTarget == animalGameObject.transform && barnExists && distFromBarn < barnAreaRadius) {
						if (zoomAndPanScript.currentCameraPreset.distance > 3.0f) {
							zoomAndPanScript.currentCameraPreset.distance = 3.0f;
							if (zoomAndPanScript.currentCameraPreset.altitude < 1.5f) {
								zoomAndPanScript.currentCameraPreset.altitude = 1.5f;
							}
						}
						if (IsInStall(animalBehavior.animal)) {
							currentStallNumber = stallNumberForAnimal(animalBehavior.animal);
							cameraLocation = (!IsFeedAndGroomingEnabled) ? CameraLocations.Barn : CameraLocations.InsideStall;
							gameState = BreedingGameState.ChangeStall;
							MoveCameraToCurrentLocation ();
						} else if (IsInSmallPaddock(animalBehavior.animal)) {
							currentStallNumber = stallNumberForAnimal(animalBehavior.animal);
							cameraLocation = CameraLocations.SmallPaddock;
							MoveCameraToCurrentLocation ();
						}
					}
					// An animal without a route that stands inside another stall's box is moved to
					// its own stall center at terrain height. The loop tests stalls 1 to
					// numStallsPerBarn − 1.
					if (!IsInStall(animalBehavior.animal) && animalBehavior.animal.routeGoal == null) {
						int animalStallNumber = stallNumberForAnimal (animalBehavior.animal);
						for (int stallNumber = 1; stallNumber < numStallsPerBarn; stallNumber ++) {
							if (IsInStall (animalBehavior.animal.GetPosition (), stallNumber) && stallNumber != animalStallNumber) {
								Vector3 stallCenter =StallCenter (animalStallNumber).position;
								stallCenter.y = TerrainSensoryData.SampleHeight(stallCenter);
								animalBehavior.animal.gameObject.transform.position = stallCenter;
							}
						}
					}
				}

				// The aerial view may zoom out to aerialViewZoomOutLimit. Every other zoom view is
				// capped at 50.
				if (zoomAndPanScript.enabled) {
					if (cameraLocation == CameraLocations.AerialView) {
						zoomAndPanScript.distanceMaxLimit = aerialViewZoomOutLimit;
					} else {
						zoomAndPanScript.distanceMaxLimit = 50.0f;
					}
				} else if (cameraLocation == CameraLocations.Barn || cameraLocation == CameraLocations.SmallPaddock) {
					if (animalsInCurrentBarnPerStall.ContainsKey(currentStallNumber)) {
						Animal mare = null;
						Animal horse = null;
						foreach (Animal animal in animalsInCurrentBarnPerStall[currentStallNumber]) {
							if (!IsInStall(animal) && !IsInSmallPaddock(animal)) {
								if (animal.IsAdultFemale) {
									mare = animal;
								}
								horse = animal;
							}
						}
						if (horse != null) {
							Animal animalToFollow = (mare == null) ? horse : mare;
							if (animalToFollow.currentGoal is RouteGoal) {
								StartCoroutine (AttachCameraToAnimal (animalToFollow));
							}
						}
					}
				}
			}
			
			switch (gameState) {
				
			// The camera glides toward the stall each step. After the transition time, animals in
			// the stall that know their owner greet the camera (not in lunging, round pen or
			// hydrotherapy scenes), and browsing resumes.
			case BreedingGameState.ChangeStall :
				if (barnExists) {
					MoveCameraToCurrentStall (cameraLocation == CameraLocations.SmallPaddock);
				}
				if (SecondsSinceGameStateChange > ChangeStallTransitionSeconds) {
					if (animalsInCurrentBarnPerStall != null) {
						List<Animal> animalsInStall = null;
						if (animalsInCurrentBarnPerStall.ContainsKey (currentStallNumber)) {
							animalsInStall = animalsInCurrentBarnPerStall [currentStallNumber];
						}
						if (animalsInStall != null) {
							foreach (Animal animal in animalsInStall) {
								GameObject animalGameObject = animal.gameObject;
								if (animal.GetPedigree ().knowsOwner && !lungingEnabledOnPaddock && !roundPenEnabledOnPaddock && !hydrotherapyEnabledOnPaddock) {
									AnimalBehavior animalBehavior = animalGameObject.GetComponent<AnimalBehavior> ();
									animalBehavior.GreetOwner (Camera.main.transform.position, true);
								}
							}
						}
					}
					gameState = BreedingGameState.ChooseMareOrFoal;
				}
				break;
				
			case BreedingGameState.TakeHorseToSmallPaddock :
				break;
				
			case BreedingGameState.ChooseMareOrFoal :
				break;
				
			// A rotating door lerps toward its open angle with t = fixedDeltaTime, covering 2% of
			// the remaining angle per 0.02 s step. It snaps once within 1.5°. Euler y is folded so
			// that the -100° target, read back as 260°, compares as 100°.
			case BreedingGameState.OpenStallDoorInProgress :
				if (selectedStallDoor != null) {
					if (barnDoorType == BarnDoorTypes.Rotating) {
						selectedStallDoor.transform.localRotation = Quaternion.Lerp (selectedStallDoor.transform.localRotation, Quaternion.Euler (0.0f, doorOpenAngle (selectedStallDoor), 0.0f), 1.0f * Time.fixedDeltaTime);
						float doorAngle = selectedStallDoor.transform.localRotation.eulerAngles.y;
						if (doorAngle > 180.0f) {
							doorAngle = 360-doorAngle;
						}
						if (Mathf.Abs(Mathf.Abs (doorAngle) - Mathf.Abs(doorOpenAngle (selectedStallDoor))) <1.5f ) {
							selectedStallDoor.transform.localRotation = Quaternion.Euler (0.0f, doorOpenAngle (selectedStallDoor), 0.0f);
							gameState = BreedingGameState.StallDoorOpened;
						}
					} else {
						// Physics parts are removed so the door can be moved by its transform. z
						// grows as 2.3 × t / 1.2 s, about 0.038 per 0.02 s step, which fits in the
						// 0.1-wide snap window around 2.3.
						if (selectedStallDoor.GetComponent<Rigidbody> () != null) {
							Destroy (selectedStallDoor.GetComponent<FixedJoint> ());
							Destroy (selectedStallDoor.GetComponent<Rigidbody> ());
						}
						float doorOpenFactor = (float)(SecondsSinceGameStateChange / 1.2f);
						float doorLocalZ = DOOR_OPEN_TRANSLATION * doorOpenFactor;
						selectedStallDoor.transform.localPosition =  new Vector3 (selectedStallDoor.transform.localPosition.x, selectedStallDoor.transform.localPosition.y, doorLocalZ);
						if (Mathf.Abs(DOOR_OPEN_TRANSLATION - selectedStallDoor.transform.localPosition.z) < 0.05f) {
							selectedStallDoor.transform.localPosition = new Vector3 (selectedStallDoor.transform.localPosition.x, selectedStallDoor.transform.localPosition.y, DOOR_OPEN_TRANSLATION);
							gameState = BreedingGameState.StallDoorOpened;
						}
					}
				}
				break;
				
			// Same exponential approach toward 0°, snapping under 2°.
			case BreedingGameState.CloseStallDoorInProgress :
				if (selectedStallDoor != null) {
					if (barnDoorType == BarnDoorTypes.Rotating) {
						selectedStallDoor.transform.localRotation = Quaternion.Lerp (selectedStallDoor.transform.localRotation, Quaternion.Euler (0.0f, 0.0f, 0.0f), 1.0f * Time.fixedDeltaTime);
						float doorAngle = selectedStallDoor.transform.localRotation.eulerAngles.y;
						if (doorAngle > 180.0f) {
							doorAngle = 360-doorAngle;
						}
						if (Mathf.Abs(doorAngle) <2.0f) {
							selectedStallDoor.transform.localRotation = Quaternion.Euler (0.0f, 0.0f, 0.0f);
							gameState = BreedingGameState.StallDoorClosed;
						}
					} else {
						// A sliding door closes over 2.0 s with z = 2.3 × (1 − t/2), starting from
						// fully open whatever its current offset.
						float doorOpenFactor = (float)(SecondsSinceGameStateChange / 2.0f);
						float doorCloseFactor = 1.0f - doorOpenFactor;
						float doorLocalZ = DOOR_OPEN_TRANSLATION * doorCloseFactor;
						selectedStallDoor.transform.localPosition =  new Vector3 (selectedStallDoor.transform.localPosition.x, selectedStallDoor.transform.localPosition.y, doorLocalZ);
						if (Mathf.Abs(selectedStallDoor.transform.localPosition.z) < 0.05f) {
							selectedStallDoor.transform.localPosition = new Vector3 (selectedStallDoor.transform.localPosition.x, selectedStallDoor.transform.localPosition.y, 0.0f);
							gameState = BreedingGameState.StallDoorClosed;
						}
					}
				}
				break;
				
			// The stall's adult, or else its first animal, walks out through the opened door if it
			// is still inside. If it is already out, the camera re-glides to the stall instead.
			case BreedingGameState.StallDoorOpened:
				if (maresInCurrentBarnPerStall.ContainsKey (currentStallNumber)) {
					Animal mare = maresInCurrentBarnPerStall [currentStallNumber];
					if (IsInStall(mare)) {
						bool isToSmallPaddock = selectedStallDoor.name.Contains("Ext");
						bool canGo = false;
						if (isToSmallPaddock) {
							canGo = GoToSmallPaddock (mare);
						} else {
							canGo = GoToBigPaddock (mare);
						}
						gameState = BreedingGameState.ChooseMareOrFoal;
					} else {
						gameState = BreedingGameState.ChangeStall;
					}
				} else {
					if (animalsInCurrentBarnPerStall.ContainsKey (currentStallNumber)) {
						Animal animal = animalsInCurrentBarnPerStall[currentStallNumber][0];
						if (IsInStall(animal)) {
							bool isToSmallPaddock = selectedStallDoor.name.Contains("Ext");
							bool canGo = false;
							if (isToSmallPaddock) {
								canGo = GoToSmallPaddock (animal);
							} else {
								canGo = GoToBigPaddock (animal);
							}
							gameState = BreedingGameState.ChooseMareOrFoal;
						} else {
							gameState = BreedingGameState.ChangeStall;
						}
					} else {
						gameState = BreedingGameState.ChangeStall;
					}
				}
				break;
				
			// A closed door only re-runs the stall glide.
			case BreedingGameState.StallDoorClosed:
				gameState = BreedingGameState.ChangeStall;
				break;
				
			case BreedingGameState.FeedMareAndFoal:
				break;
			}
		}
		catch (System.Exception e) {Debug.LogError (e);}
	}
	
	/// <summary>
	/// Uses the small paddock of the animal's own stall, not the current stall. Returns false when
	/// that stall has none, otherwise the route search result at speed 7.
	/// </summary>
	private bool GoToSmallPaddock(Animal animal) {
		int animalNumber = stallNumberForAnimal (animal);
		Transform stallCenter = SmallPaddockCenter(animalNumber);
		if (stallCenter == null) {
			return false;
		}
		return animal.gameObject.GetComponent<AnimalBehavior> ().FindRouteAndGoToPoint (stallCenter.position, 7);
	}
	
	/// <summary>
	/// Walks the animal at walk speed to the nearest big paddock center. Vector3.zero is the "none
	/// found" marker, which is also the result for an empty list.
	/// </summary>
	private bool GoToBigPaddock(Animal animal) {
		float minDist = float.MaxValue;
		Vector3 nearestCenter = Vector3.zero;
		foreach (Vector3 bigPaddockCenterPosition in bigPaddockCenters) {
			float dist = Vector3.Distance(animal.GetPosition(), bigPaddockCenterPosition);
			if (dist < minDist) {
				minDist = dist;
				nearestCenter = bigPaddockCenterPosition;
			}
		}
		Debug.Log ("GoToBigPaddock Big paddock center = " + nearestCenter);
		if (nearestCenter == Vector3.zero) {
			return false;
		}
		bool canGo =  animal.gameObject.GetComponent<AnimalBehavior> ().FindRouteAndGoToPoint (nearestCenter, animal.MAX_WALK_SPEED);
		Debug.Log ("Can go to big paddock = " + canGo);

		return canGo;
	}

	/// <summary>
	/// Re-applies a side preset turned 15° horizontally, at distance 3 with front pan 0.85, on each
	/// of five consecutive frames.
	/// </summary>
	private IEnumerator AttachCameraToAnimal(Animal animal) {
		cameraLocation = CameraLocations.BigPaddock;
		zoomAndPanScript.enabled = true;
		for (int frameIndex = 0; frameIndex < 5; frameIndex ++) {
			zoomAndPanScript.setTargetImmediately (animal.gameObject.transform);
			zoomAndPanScript.currentCameraPreset = new CameraPreset (CameraPresetTypes.Side);
			zoomAndPanScript.currentCameraPreset.angleHorizontal = zoomAndPanScript.currentCameraPreset.angleHorizontal + 15;
			zoomAndPanScript.currentCameraPreset.distance = 3.0f;
			zoomAndPanScript.frontPan = 0.85f;
			zoomAndPanScript.currentCameraPreset.rotateWithTarget = false;
			zoomAndPanScript.MoveCameraImmediately ();
			yield return null;
		}
		yield return null;
		
	}

	/// <summary>
	/// Strict mode keeps a foal within 6 units with no delay and no food search padding. Relaxed
	/// mode uses the FollowGoal constants and a random 0–5 s delay.
	/// </summary>
	private void ConfigureFollowGoalOnFoal(Animal foal, bool strictNearFollow) {
		if (foal.followGoal != null) {
			if (strictNearFollow) {
				foal.followGoal.minDistance = FollowGoal.FOAL_MARE_MIN_DISTANCE;
				foal.followGoal.maxDistance = 6.0f;
				foal.followGoal.delay = 0.0f;
				foal.followGoal.foodAndDrinkSearchPadding = 0.0f;
			} else {
				foal.followGoal.minDistance = FollowGoal.FOAL_MARE_MIN_DISTANCE;
				foal.followGoal.maxDistance = FollowGoal.FOAL_MARE_MAX_DISTANCE;
				foal.followGoal.delay = 5.0f * UnityEngine.Random.value;
				foal.followGoal.foodAndDrinkSearchPadding = FollowGoal.FOAL_FOOD_AND_DRINK_SEARCH_PADDING;
			}
		}							
	}
	
	/// <summary>
	/// Draws hints, pan controls and the command menu, then executes the chosen command.
	/// </summary>
	private void OnGUI() {
		try {
			base.OnGUI();

			// OnGUI runs several times per frame and rebuilds the list each pass, so the previous
			// pass's rects are kept for the tap handler to test as well.
			previousControlsBoxRects = controlsBoxRects;
			controlsBoxRects = new List<Rect>();

			if (destroying) {
				return;
			}

			if (gui == null) {
				return;
			}

			if (GameController.PlayerIsTakingSnapshot) {
				return;			
			}
		
			if (slidingHideGUI) {
				return;
			}

			// For the first 3 s after load only the place and scene name are shown.
			if (Time.timeSinceLevelLoad < 3.0f) {
				gui.ShowHint ((currentPlaceName + "\n " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + " ").AddSpacesToSentence().Replace("With", "with"));
				return;
			}

			// Nothing is drawn until the loader has built the stall dictionaries.
			if (maresInCurrentBarnPerStall == null) {
				return;
			}
			if (gameState == BreedingGameState.ChangeStall) {
				return;
			} 

			List<BreedingMenuCommand> breedingMenuCommands = new List<BreedingMenuCommand>();
			GrowthManagerScript growthManagerScript= gameObject.GetComponent<GrowthManagerScript>();
			// While a birth is in progress the selection is dropped and no menu is drawn.
			if (growthManagerScript != null && growthManagerScript.BirthInProgress) {
				selectedAnimalName = null;
				return;	//  Prevent injection of mare's newborn foal in pedigree
			}

			// The initial control position is only used for the one-icon rect added below in feed
			// and lunge modes, which blocks taps at the lower left.
			float xControlsInitial = UIUtils.dialogMargin +  UIUtils.IconButtonWidthHeight * 1.2f;
			float yControlsInitial = Screen.height - 1.3f * UIUtils.IconButtonWidthHeight;
			float xControls = xControlsInitial;
			float yControls = yControlsInitial;

			// Feed and groom mode shows only a close button. Closing destroys the component, and
			// FixedUpdate's next 100-step check returns the camera to Barn.
			if (IsFeedAndGroomingEnabled) {
				Rect rectCloseButton;
				if (UIUtils.CloseButton (Screen.width * 0.85f, Screen.height * 0.62f, out rectCloseButton)) {
					DisableFeedAndGrooming ();
					selectedAnimalName = null;
				}
				controlsBoxRects.Add(new Rect(xControls, yControls, UIUtils.IconButtonWidthHeight, UIUtils.IconButtonWidthHeight));
				return;
			}
			// Closing lunging sets the MultiBigPaddockCenter location without moving the camera
			// here.
			if (IsLungingEnabled) {
				Rect rectCloseButton;
				if (UIUtils.CloseButton (Screen.width * 0.6f, Screen.height * 0.62f, out rectCloseButton)) {
					DisableLunging ();
					selectedAnimalName = null;
					cameraLocation = CameraLocations.MultiBigPaddockCenter;
				}
				controlsBoxRects.Add(new Rect(xControls, yControls, UIUtils.IconButtonWidthHeight, UIUtils.IconButtonWidthHeight));
				return;
			}

			// The animal for hints and menus is the zoom target in the big paddock. Otherwise it
			// is the selected name, else the stall's adult, else the stall's first animal.
			Animal animal = null;
			if (cameraLocation == CameraLocations.BigPaddock) {
				Transform target = zoomAndPanScript.currentTarget;
				if (target != null) {
					AnimalBehavior targetAnimalBehavior = target.GetComponent<AnimalBehavior>();
					if (targetAnimalBehavior != null) {
						animal = targetAnimalBehavior.animal;
					}
				}
			} else {
				if (!String.IsNullOrEmpty(selectedAnimalName)) {
					animal = HerdFactory.GetHerdAnimal(selectedAnimalName);
				} else if (maresInCurrentBarnPerStall.ContainsKey(currentStallNumber)) {
					animal = maresInCurrentBarnPerStall [currentStallNumber];
				} else if (animalsInCurrentBarnPerStall.ContainsKey(currentStallNumber)) {
					animal = animalsInCurrentBarnPerStall [currentStallNumber][0];
				}
			}

			// Navigation entries appear only while nothing is selected. A fixed view base leaves
			// just Places and Menu.
			if (String.IsNullOrEmpty(selectedAnimalName)) {
				if (fixedViewOnlyBase == null) {
					if (barnExists) {
						if (cameraLocation != CameraLocations.Barn) {
							breedingMenuCommands.Add(BreedingMenuCommand.Barn);
						}
						if (cameraLocation != CameraLocations.SmallPaddock && animal != null && IsInSmallPaddock(animal)) {
							breedingMenuCommands.Add(BreedingMenuCommand.SmallPaddock);
						}
					}
					if (cameraLocation != CameraLocations.BigPaddock && AnimalsInBigPaddock.Count > 0) {
						breedingMenuCommands.Add(BreedingMenuCommand.BigPaddock);
					}
					if (cameraLocation != CameraLocations.AerialView) {
						breedingMenuCommands.Add(BreedingMenuCommand.AerialView);
					}
				}
				
				breedingMenuCommands.Add(BreedingMenuCommand.Places);
				breedingMenuCommands.Add(BreedingMenuCommand.Menu);
			}

			if (gameState == BreedingGameState.ChooseMareOrFoal && String.IsNullOrEmpty(selectedAnimalName)) {
				// Draw animal name
				if (cameraLocation != CameraLocations.AerialView) {
					if (animal != null) {
						if (animal.routeGoal == null) {
							string drawnTexts = string.Empty;
							bool breedableMateAndNearOtherMate = false;
							// In contest mode the hint invites choosing the animal for the
							// selected contest.
							if (EnterContestMode) {
								drawnTexts = TextManager.GetText ("Choose me to enter competition\n") + NavigationController.GameParams.SelectedContest.Title + "!";
							} else {
								if (cameraLocation == CameraLocations.Barn) {
									if (IsInBigPaddock(animal)) {
										drawnTexts += TextManager.GetText (breedingPaddock != null ? "\n(in Breeding Paddock)" : "\n(in Big Paddock)");
									} else if (IsInSmallPaddock (animal)) {
										drawnTexts += TextManager.GetText ("\n(in Small Paddock)");
									}
								} else if (cameraLocation == CameraLocations.SmallPaddock) {
									if (IsInBigPaddock (animal)) {
										drawnTexts += TextManager.GetText (breedingPaddock != null ? "\n(in Breeding Paddock)" : "\n(in Big Paddock)");
									} else if (IsInStall (animal)) {
										drawnTexts += TextManager.GetText ("\n(in Barn)");
									}
								}
								// In scenes whose name contains "Foal", an adult that is neither
								// pregnant nor has a small foal asks to be moved, and the greeting
								// is skipped.
								if (SceneManager.GetActiveScene().name.Contains("Foal") && !animal.IsPregnant && animal.IsAdult  && !HasSmallFoal(animal)) {
									drawnTexts += TextManager.GetText ("\nI have grown up,\nplease let me go other place!");
									breedableMateAndNearOtherMate = true;
								}
							}
							if (!breedableMateAndNearOtherMate) {
								// The first time a name is shown its time is stored. For 12 s
								// after that, the hint opens with a greeting.
								if (!sayHiAnimalNameDateTimeDictionary.ContainsKey (animal.Name)) {
									sayHiAnimalNameDateTimeDictionary.Add (animal.Name, DateTime.Now);
								}
								if (sayHiAnimalNameDateTimeDictionary [animal.Name].AddSeconds (12) > DateTime.Now) {
									drawnTexts = "Hi! My name is " + animal.Name + drawnTexts;
								} else {
									drawnTexts = animal.Name + " " + drawnTexts;					
								}
								if (animal.IsPregnant) {
									drawnTexts += "\nI'm pregnant";					
								}
							}
							if (showTextBalloons) {
								gui.ShowHint (drawnTexts);
							}
						}
					} else if (cameraLocation == CameraLocations.Barn) {
						gui.ShowHint (TextManager.GetText ("Stall ") + currentStallNumber);
					}
				}

				// In the big paddock the pan arrows cycle the camera through all animals, or only
				// the stall adults when browseMaresOnly is set.
				if (cameraLocation == CameraLocations.BigPaddock) {
					List<Animal> animalPickCandidates = !browseMaresOnly ? AnimalsInBigPaddock : MaresInBigPaddock;
					if (animalPickCandidates.Count > 1) {
						if (animal == null) {
							animal  = animalPickCandidates[0];
						}
						PanDirection panDirection = gui.DrawPanControls(out panControlsRects);
						if (panDirection == PanDirection.Left) {
							// The index is that of the current animal's stall adult. If it is not
							// found (−1), Left goes to the last candidate and Right to the first.
							Animal mare = GetMare(animal);
							int mareNumberInPaddock = -1;
							for (int animalInPaddockIndex = 0; animalInPaddockIndex < animalPickCandidates.Count; animalInPaddockIndex ++) {
								if (animalPickCandidates[animalInPaddockIndex] == mare) {
									mareNumberInPaddock = animalInPaddockIndex;
									break;
								}
							}
							if (mareNumberInPaddock > 0) {
								mareNumberInPaddock --;
							} else {
								mareNumberInPaddock = animalPickCandidates.Count - 1;
							}
							zoomAndPanScript.setTargetImmediately (animalPickCandidates[mareNumberInPaddock].gameObject.transform);
						} else if (panDirection == PanDirection.Right) {
							Animal mare = GetMare(animal);
							int mareNumberInPaddock = -1;
							for (int animalInPaddockIndex = 0; animalInPaddockIndex < animalPickCandidates.Count; animalInPaddockIndex ++) {
								if (animalPickCandidates[animalInPaddockIndex] == mare) {
									mareNumberInPaddock = animalInPaddockIndex;
									break;
								}
							}
							if (mareNumberInPaddock < animalPickCandidates.Count - 1) {
								mareNumberInPaddock ++;
							} else {
								mareNumberInPaddock = 0;
							}
							zoomAndPanScript.setTargetImmediately (animalPickCandidates[mareNumberInPaddock].gameObject.transform);
						}
					}
				} else if (cameraLocation != CameraLocations.AerialView && cameraLocation != CameraLocations.FixedView) {
					PanDirection panDirection = gui.DrawPanControls(out panControlsRects);
					// The small paddock camera is turned 180° for rotating barns (see
					// CameraRotationForCurrentStall), so left and right are swapped there to keep
					// stall order on screen.
					if (cameraLocation == CameraLocations.SmallPaddock) {
						if (panDirection == PanDirection.Left) {
							panDirection = PanDirection.Right;
						} else if (panDirection == PanDirection.Right) {
							panDirection = PanDirection.Left;
						}
					}
					// Stall numbers wrap: Left from 1 goes to numStallsPerBarn, and Right from the
					// last stall goes to 1. The glide start is recorded for
					// MoveCameraToCurrentStall.
					if (panDirection == PanDirection.Left) {
						if (currentStallNumber > 1) {
							currentStallNumber --;
						} else {
							currentStallNumber = numStallsPerBarn;
						}
						cameraPositionBeforeStallChange = Camera.main.transform.position;
						changeStallStartDateTime = DateTime.Now;
						gameState = BreedingGameState.ChangeStall;
					} else if (panDirection == PanDirection.Right) {
						if (currentStallNumber < numStallsPerBarn) {
							currentStallNumber ++;
						} else {
							currentStallNumber = 1;
						}
						cameraPositionBeforeStallChange = Camera.main.transform.position;
						changeStallStartDateTime = DateTime.Now;
						gameState = BreedingGameState.ChangeStall;
					}
				}
			}

			//Create menu

			BreedingMenuCommand  breedingMenuCommand = BreedingMenuCommand.None;

			// Commands for a selected animal. In contest mode the scene is saved and the
			// competition script takes over immediately.
			if (!String.IsNullOrEmpty(selectedAnimalName) && animal != null) {
				if (EnterContestMode) {
					SaveSceneStatus ();
					PrepareHorseForCompetitionScript prepareHorseForCompetitionScript = (PrepareHorseForCompetitionScript)this.gameObject.AddComponent<PrepareHorseForCompetitionScript>();
					prepareHorseForCompetitionScript.animal = animal;
					prepareHorseForCompetitionScript.parentScript = this;
					selectedAnimalName = null;
				} else {
					// The open pedigree dialog draws first and its result wins over the menu.
					// HideDialog destroys it.
					if (pedigreeGUI != null) {
						List<Rect> rects;
						breedingMenuCommand = pedigreeGUI.Draw(out rects);
						controlsBoxRects.AddRange(rects);
						if (breedingMenuCommand == BreedingMenuCommand.HideDialog) {
							Destroy (pedigreeGUI);
							pedigreeGUI = null;
							breedingMenuCommand = BreedingMenuCommand.None;
						} 
					}
					// Breeding needs a female at the adult growth level. Feed and groom needs
					// growth of at least 0.67.
					bool canBreed = animal.GetPedigree().gender == Gender.Female && GrowthManager.GrowthLevel(animal.GetPedigree().growth) == GrowthManager.GROWTH_LEVEL_ADULT;

					bool animalOldEnoughForFeedAndGroom = animal.GetPedigree().growth >= 0.67f;
					bool animalIsInStall = IsInStall (animal);

					if (animalOldEnoughForFeedAndGroom && feedAndGroomEnabled) {
						breedingMenuCommands.Add(BreedingMenuCommand.FeedAndGroom);
					}

					if (lungingEnabledOnPaddock) {
						breedingMenuCommands.Add(BreedingMenuCommand.Lungering);
					}
					if (roundPenEnabledOnPaddock) {
						breedingMenuCommands.Add (BreedingMenuCommand.RoundPen);
					}
					if (hydrotherapyEnabledOnPaddock) {
						breedingMenuCommands.Add (BreedingMenuCommand.Hydrotherapy);
					}

					// Stall moves are offered when the barn exists and the animal is breedable or
					// the scene is not limited to mares.
					if (canBreed || !browseMaresOnly) {
						if (barnExists) {
							if (animalIsInStall) {
								// Inside a stall: small paddock if the current stall has one. In a
								// breeding-paddock scene, ChooseForBreeding is offered if the
								// animal is breeding-mature and not related to the partner already
								// chosen. Otherwise GoToBigPaddock is offered.
								if (SmallPaddockCenter(currentStallNumber) != null) {
									breedingMenuCommands.Add(BreedingMenuCommand.GoToSmallPaddock);
								}
								if (breedingPaddock != null) {
									if (animal.IsBreedingMature) {
										if ((animal.IsAdultFemale && !AreRelatives(animal.Name, NavigationController.GameParams.SelectedStallionNameForBreeding) ||
											(animal.IsAdultMale && !AreRelatives(animal.Name, NavigationController.GameParams.SelectedMareNameForBreeding)))) {
											breedingMenuCommands.Add(BreedingMenuCommand.ChooseForBreeding);
										}
									}
								} else {
									breedingMenuCommands.Add(BreedingMenuCommand.GoToBigPaddock);
								}
							} else {
								breedingMenuCommands.Add(BreedingMenuCommand.ReturnToStall);
							}
						}
					}
					if (animal.IsAdult && !animal.IsPregnant && !HasSmallFoal(animal)) {
						breedingMenuCommands.Add (BreedingMenuCommand.MoveToOtherPlace);
					}
					if (pedigreeGUI == null) {
						breedingMenuCommands.Add(BreedingMenuCommand.Pedigree);
					}
					if (cameraLocation != CameraLocations.BigPaddock && !GrowthManagerScript.controlsEnabled) {
						breedingMenuCommands.Add(BreedingMenuCommand.TimeMachine);
					}
					breedingMenuCommands.Add(BreedingMenuCommand.Customize);
				}
				breedingMenuCommands.Add(BreedingMenuCommand.HideMenu);
			}

			// The main menu is drawn only when the pedigree dialog gave no command. It is
			// left-aligned while an animal is selected.
			if (breedingMenuCommand == BreedingMenuCommand.None) {
				List<Rect> menuCommandRects;
				breedingMenuCommand = gui.DrawSimpleCommonMenu(breedingMenuCommands, animal, out menuCommandRects, !String.IsNullOrEmpty(selectedAnimalName) ? TextAlignment.Left : TextAlignment.Center);
				controlsBoxRects.AddRange(menuCommandRects);
			}

			switch (breedingMenuCommand)
			{

			case BreedingMenuCommand.Places:
				{
					ShowGoToSceneDialog ();
					SaveSceneStatus ();
				}
				break;

			// destroying stops Update, FixedUpdate and OnGUI work before navigating away.
			case BreedingMenuCommand.Menu:
				{
					SaveSceneStatus ();
					destroying = true;
					NavigationController.GoNext (1);
				}
				break;

			case BreedingMenuCommand.Barn:
				{
					zoomAndPanScript.enabled = false;
					cameraLocation = CameraLocations.Barn;
					MoveCameraToCurrentLocation ();
					selectedAnimalName = null;
					gameState = BreedingGameState.ChangeStall;
				}
				break;

			case BreedingMenuCommand.SmallPaddock:
				{
					zoomAndPanScript.enabled = false;
					cameraLocation = CameraLocations.SmallPaddock;
					MoveCameraToCurrentLocation ();
					selectedAnimalName = null;
					gameState = BreedingGameState.ChangeStall;
				}
				break;

			case BreedingMenuCommand.BigPaddock:
				{
					selectedAnimalName = null;
					cameraLocation = CameraLocations.BigPaddock;
					MoveCameraToCurrentLocation ();
					gameState = BreedingGameState.ChooseMareOrFoal;
				}
				break;
						
			// Only offered when breedingPaddock is set. A previously chosen partner of the same
			// gender is put back at its stall center, unhaltered, with barn behaviour restored.
			case BreedingMenuCommand.ChooseForBreeding:
				{
					if (animal.GetPedigree().gender == Gender.Male) {
						if (!String.IsNullOrEmpty(NavigationController.GameParams.SelectedStallionNameForBreeding)) {
							Animal formerStallion = HerdFactory.GetHerdAnimal(NavigationController.GameParams.SelectedStallionNameForBreeding);
							if (formerStallion != null) {
								int formerStallionStallNumber = this.stallNumberForAnimal(formerStallion);
								if (formerStallionStallNumber > 0) {
									formerStallion.barnBehaviourEnabled = true;
									formerStallion.wildlifeBehaviorEnabled = false;
									formerStallion.gameObject.transform.position = StallCenter(formerStallionStallNumber).position;
									AmmunitionFactory.UnHalterAnimal(formerStallion.gameObject);
								}
							}
						}
						NavigationController.GameParams.SelectedStallionNameForBreeding = animal.Name;
						NavigationController.GameParams.SelectedAnimalName = null;
						HalterAnimal(animal.gameObject);
						// The stallion is placed 14 units behind the breeding paddock's forward
						// axis, and the mare 1 unit ahead of it, both 0.1 above it.
						animal.gameObject.transform.position = breedingPaddock.transform.position - breedingPaddock.transform.TransformDirection(Vector3.forward) * 14 + 0.1f * Vector3.up;
					} else {
						if (!String.IsNullOrEmpty(NavigationController.GameParams.SelectedMareNameForBreeding)) {
							Animal formerMare = HerdFactory.GetHerdAnimal(NavigationController.GameParams.SelectedMareNameForBreeding);
							if (formerMare != null) {
								int formerMareStallNumber = stallNumberForAnimal(formerMare);
								if (formerMareStallNumber > 0) {
									formerMare.barnBehaviourEnabled = true;
									formerMare.wildlifeBehaviorEnabled = false;
									formerMare.gameObject.transform.position = StallCenter(formerMareStallNumber).position;
									AmmunitionFactory.UnHalterAnimal(formerMare.gameObject);
								}
							}
						}
						NavigationController.GameParams.SelectedMareNameForBreeding = animal.Name;
						NavigationController.GameParams.SelectedAnimalName = null;
						HalterAnimal(animal.gameObject);
						animal.gameObject.transform.position = breedingPaddock.transform.position + breedingPaddock.transform.TransformDirection(Vector3.forward) * 1 + 0.1f * Vector3.up;					
					}
					// The chosen animal roams under wildlife behaviour and its owner-recognition
					// flags are saved with its pedigree.
					animal.barnBehaviourEnabled = false;
					animal.wildlifeBehaviorEnabled = true;
					animal.GetPedigree().knowsOwner = true;
					animal.GetPedigree().greetsOwnerByNeighing = true;
					SpritePackages.SaveAnimalPedigree(animal.GetPedigree(), animal.Name);
					selectedAnimalName = null;
					// Once both partners are chosen the breeding paddock opens. Otherwise the view
					// goes to the big paddock to pick the other one.
					if (!String.IsNullOrEmpty(NavigationController.GameParams.SelectedStallionNameForBreeding) && !String.IsNullOrEmpty(NavigationController.GameParams.SelectedMareNameForBreeding)) {
						GoToBreedingPaddock ();
					} else {
						cameraLocation = CameraLocations.BigPaddock;
						MoveCameraToCurrentLocation ();
					}
				}
				break;
					
			case BreedingMenuCommand.AerialView:
				{
					selectedAnimalName = null;
					cameraLocation = CameraLocations.AerialView;
					MoveCameraToCurrentLocation ();
					gameState = BreedingGameState.ChooseMareOrFoal;
				}
				break;
					
			case BreedingMenuCommand.FeedAndGroom: 
				{
					EnableFeedAndGrooming ();
					selectedAnimalName = null;
				}
				break;
					
			// Lunging, round pen and hydrotherapy all use the same longe-line setup, viewed from
			// the paddock camera marker.
			case BreedingMenuCommand.Lungering:
			case BreedingMenuCommand.RoundPen:
			case BreedingMenuCommand.Hydrotherapy:
				{
					cameraLocation = CameraLocations.MultiBigPaddockCenter;
					MoveCameraToCurrentLocation();
					EnableLunging (animal);
					selectedAnimalName = null;
				}
				break;
						
			// Only the door animation is started here. FixedUpdate sends the animal out when the
			// door reaches StallDoorOpened.
			case BreedingMenuCommand.GoToSmallPaddock:
				{
					selectedStallDoor = CurrentStallDoorExt;
					gameState = BreedingGameState.OpenStallDoorInProgress;
					selectedAnimalName = null;
				}
				break;
					
			case BreedingMenuCommand.GoToBigPaddock:
				{
					selectedStallDoor = CurrentStallDoor;
					gameState = BreedingGameState.OpenStallDoorInProgress;
					selectedAnimalName = null;
				}
				break;
						
			// An animal within 20 units of the current stall center counts as coming from the
			// small paddock. Both paths walk it to its own stall center.
			case BreedingMenuCommand.ReturnToStall:
				{
					if (Vector3.Distance(StallCenter(currentStallNumber).position, animal.GetPosition()) < 20) {
						ReturnFromSmallPaddockToStall(animal);
					} else {
						ReturnFromBigPaddockToStall(animal);
					}
					selectedAnimalName = null;
				}
				break;
			
			case BreedingMenuCommand.MoveToOtherPlace:
				{
					SaveSceneStatus ();
					ShowChooseSceneToMoveHorseDialog(animal);				
				}
				break;
				
			case BreedingMenuCommand.Pedigree:
				{
					if (pedigreeGUI != null) {
						Destroy (pedigreeGUI);
						pedigreeGUI = null;
					}
					pedigreeGUI = this.gameObject.AddComponent<PedigreeGUI>();
					pedigreeGUI.showsMakeSportHorseButton = true;
					pedigreeGUI.pedigree = animal.GetPedigree();
				}
				break;
				
			// Photo and sport-horse commands come from the pedigree dialog. Each closes the dialog
			// before adding its own component.
			case BreedingMenuCommand.TakePortraitPhoto:
				{
					if (pedigreeGUI != null) {
						Destroy (pedigreeGUI);
						pedigreeGUI = null;
					}
					TakeAnimalPhotoScript takeAnimalPhotoScript = (TakeAnimalPhotoScript)this.gameObject.AddComponent<TakeAnimalPhotoScript>();
					takeAnimalPhotoScript.animalGameObject = animal.gameObject;
					takeAnimalPhotoScript.takeAnimalPhotoMode = TakeAnimalPhotoScript.TakeAnimalPhotoMode.Portrait;
					takeAnimalPhotoScript.parentScript = this;
				}
				break;
				
			case BreedingMenuCommand.TakePreviewPhoto:
				{
					if (pedigreeGUI != null) {
						Destroy (pedigreeGUI);
						pedigreeGUI = null;
					}
					TakeAnimalPhotoScript takeAnimalPhotoScript = (TakeAnimalPhotoScript)this.gameObject.AddComponent<TakeAnimalPhotoScript>();
					takeAnimalPhotoScript.animalGameObject = animal.gameObject;
					takeAnimalPhotoScript.takeAnimalPhotoMode = TakeAnimalPhotoScript.TakeAnimalPhotoMode.Preview;
					takeAnimalPhotoScript.parentScript = this;
				}
				break;
				
			case BreedingMenuCommand.MakeSportHorse:
				{
					if (pedigreeGUI != null) {
						Destroy (pedigreeGUI);
						pedigreeGUI = null;
					}
					BreedingMakeSportHorseScript breedingMakeSportHorseScript = (BreedingMakeSportHorseScript)this.gameObject.AddComponent<BreedingMakeSportHorseScript>();
					breedingMakeSportHorseScript.pedigree = animal.GetPedigree();
				}
				break;
				
			case BreedingMenuCommand.Customize:
				SaveSceneStatus();
				GoToCustomizeScene(selectedAnimalName);
				break;
				
			// Opens the growth controls. Any other command closes them, as handled below.
			case BreedingMenuCommand.TimeMachine:
				{
					GrowthManagerScript.controlsEnabled = true;
					GrowthManagerScript.settingsEnabled = true;
				}
				break;

			case BreedingMenuCommand.Compete:
				break;
				
			case BreedingMenuCommand.HideMenu:
				selectedAnimalName = null;
				break;
			}

			// After any command, the pedigree dialog closes unless Pedigree was chosen, and the
			// state returns to browsing unless a door animation was just started.
			if (BreedingMenuCommand.None != breedingMenuCommand) {
				if (BreedingMenuCommand.Pedigree != breedingMenuCommand) {
					if (pedigreeGUI != null) {
						Destroy (pedigreeGUI);
						pedigreeGUI = null;
					}
				}
				if (breedingMenuCommand != BreedingMenuCommand.TimeMachine) {
					GrowthManagerScript.controlsEnabled = false;
					GrowthManagerScript.settingsEnabled = false;
				}
				if (gameState != BreedingGameState.OpenStallDoorInProgress && gameState != BreedingGameState.CloseStallDoorInProgress) {
					gameState = BreedingGameState.ChooseMareOrFoal;
				}
			}

		} catch (Exception e) {
			Debug.Log (e);
		}
	}



	/// <summary>
	/// Handles a pick event from the pick script, with the tapped object, its root and any animal
	/// hit.
	/// </summary>
	private void HandleGameObjectSelectedEventHandler (Vector2 screenPoint, Vector3 worldPoint, GameObject obj, GameObject root, Animal animal) {
	
		try {

			Debug.Log (String.Format ("HandleGameObjectSelectedEventHandler worldPoint={0}, obj={1}, root={2}", worldPoint, obj, root));
			// Picks in the first two frames after the script is enabled are ignored.
			if (numFramesAfterScriptEnabled < 2) {
				return;
			}
			// GUI rects use a top-left origin, so y is flipped before testing whether the tap hit
			// a control drawn in this or the previous GUI pass.
			Vector2 normalizedPoint = new Vector2(screenPoint.x, Screen.height - screenPoint.y);
			foreach (Rect rect in controlsBoxRects) {
				if (rect.Contains(normalizedPoint)) {
					return;
				}
			}
			foreach (Rect rect in previousControlsBoxRects) {
				if (rect.Contains(normalizedPoint)) {
					return;
				}
			}
			foreach (Rect rect in panControlsRects) {
				if (rect.Contains(normalizedPoint)) {
					return;
				}
			}

			if (IsLungingEnabled) {
				return;
			}

			// Taps taken by the growth, skybox or chat overlays are not handled here.
			if (GrowthManagerScript.handleEventAtScreenPoint(screenPoint) || 
				SkyboxManagerScript.handleEventAtScreenPoint(screenPoint) ||
				ChatScript.handleEventAtScreenPoint(screenPoint)) {
				return;
			}

			if (gameState == BreedingGameState.ChangeStall || gameState == BreedingGameState.ChangePaddock) {
				return;
			}
			
			//  Magnify on a animal
			if (animal != null) {
				lastTouchedAnimal = animal;
				lastTimeAnimalTouched = DateTime.Now;
				selectedAnimalName = animal.Name;
		    	NavigationController.GameParams.SelectedAnimalName = selectedAnimalName;
				currentStallNumber = stallNumberForAnimal(animal);

				// Animal response
				AnimalBehavior animalBehavior = animal.gameObject.GetComponent<AnimalBehavior>();
				if (!lungingEnabledOnPaddock && !roundPenEnabledOnPaddock && !hydrotherapyEnabledOnPaddock) {
					// RoundToInt(value × 10) gives 0–10 with half-width ends. That gives turning
					// toward the camera 35%, looking 10%, a head-target action 50% and a tail
					// action 5%.
					int randomActionType = Mathf.RoundToInt(UnityEngine.Random.value * 10.0f);
					switch (randomActionType) {
					case 0:
					case 1:
					case 2:
					case 3:			
						animalBehavior.TurnTowards(Camera.main.transform.position, 12.0f);
						break;
						
					case 4:
						animalBehavior.Look (ActionParams.RandomActionParams);
						break;
						
					case 5:
					case 6:
					case 7:
					case 8:
					case 9:
						HeadTargetActionGoal headTargetActionGoal = new HeadTargetActionGoal();
						headTargetActionGoal.headTarget = Camera.main.transform;
						headTargetActionGoal.startLookAtTargetDistance = float.MaxValue;
						headTargetActionGoal.goToTarget = false;
						headTargetActionGoal.startActionSecondsAfterGoalStart = 1;
						// RoundToInt(value × 12): indices 0–1 Dig, 2 Neigh, 3 Rear, 4 Scratching,
						// 5 ShowsTeeth, 6–7 Smile, 8–12 Neigh. So Neigh is chosen for values from
						// 0.625 upward, and also between 0.125 and 0.208.
						int smallActionIndex = Mathf.RoundToInt(UnityEngine.Random.value * 12.0f);
						if (smallActionIndex < 2) {
							headTargetActionGoal.actionType = ActionTypes.Dig;
						} else if (smallActionIndex < 3) {
							headTargetActionGoal.actionType = ActionTypes.Neigh;
						} else if (smallActionIndex < 4) {
							headTargetActionGoal.actionType = ActionTypes.Rear;					
						} else if (smallActionIndex < 5) {
							headTargetActionGoal.actionType = ActionTypes.Scratching;					
						} else if (smallActionIndex < 6) {
							headTargetActionGoal.actionType = ActionTypes.ShowsTeeth;					
						} else if (smallActionIndex < 8) {
							headTargetActionGoal.actionType = ActionTypes.Smile;					
						} else {
							headTargetActionGoal.actionType = ActionTypes.Neigh;					
						}
						// The action is handed over as a pending user goal lasting 3–5 s, and it
						// starts 1 s after the goal begins.
						headTargetActionGoal.maximumDurationSeconds = 3.0f + UnityEngine.Random.value * 2.0f;
						animalBehavior.pendingUserGoal = headTargetActionGoal;
						break;
						
					case 10:
					default:
						animalBehavior.Tail(ActionParams.RandomActionParams);
						break;
					}
				}
				// The camera moves to wherever the tapped animal stands, unless the scene has a
				// fixed view.
				if (fixedViewOnlyBase == null) {
					if (IsInStall(animal)) {
						cameraLocation = CameraLocations.Barn;
						MoveCameraToCurrentLocation ();
					} else if (IsInSmallPaddock(animal)) {
						cameraLocation = CameraLocations.SmallPaddock;		
						MoveCameraToCurrentLocation ();
					} else {
						cameraLocation = CameraLocations.BigPaddock;		
						MoveCameraToCurrentLocation ();
					}
				}
			}
			
			// In feed, groom or training modes, taps on doors, the barn and the ground do nothing.
			if (IsFeedAndGroomingEnabled || lungingEnabledOnPaddock || roundPenEnabledOnPaddock || hydrotherapyEnabledOnPaddock) {
				return;
			}

			//  Touch the stall door

			if (obj.name.ToLowerInvariant().Contains("door")) {
				selectedStallDoor = obj;
				if (IsOpen(selectedStallDoor.transform)) {
					gameState = BreedingGameState.CloseStallDoorInProgress;
				} else {
					if (maresInCurrentBarnPerStall.ContainsKey (currentStallNumber)) {
						NavigationController.GameParams.SelectedAnimalName = maresInCurrentBarnPerStall [currentStallNumber].Name;
					} else if (animalsInCurrentBarnPerStall.ContainsKey (currentStallNumber)) {
						NavigationController.GameParams.SelectedAnimalName = animalsInCurrentBarnPerStall [currentStallNumber] [0].Name;
					}
					gameState = BreedingGameState.OpenStallDoorInProgress;
				}
				ParticleSystem particleSystem = gameObject.GetComponent<ParticleSystem> ();
				if (particleSystem != null) {
					particleSystem.transform.position = worldPoint + Vector3.up * 0.4f;
					particleSystem.Emit (10);
				}				
				return;
			} 

			///  Touch the stall

			if (String.Equals(root.tag, "Barn")) {
				// Tapping the barn from the aerial or big paddock view returns to the stall view.
				if (cameraLocation == CameraLocations.AerialView || cameraLocation == CameraLocations.BigPaddock) {
					selectedAnimalName = null;
					gameState = BreedingGameState.ChangeStall;
					cameraLocation = CameraLocations.Barn;
					MoveCameraToCurrentLocation (); 
					return;
				}
			}
			
			//  Touch the ground to move an animal

			if (String.Equals(obj.tag, "Terrain") || String.Equals(obj.tag, "Floor")  || String.Equals(obj.tag, "Water")) {
				Vector3 destinationGoal = worldPoint;
				Debug.Log ("Touched terrain at " + destinationGoal);
				Animal foundAnimal = null;
				// The animal to steer is the one touched in the last 12 s, else the current
				// stall's animal in the barn views, else the zoom target in the big paddock.
				if (lastTouchedAnimal != null && lastTimeAnimalTouched.AddSeconds(12) > DateTime.Now) {
					foundAnimal = lastTouchedAnimal;
				} else if (cameraLocation == CameraLocations.Barn || cameraLocation == CameraLocations.SmallPaddock) {
					if (maresInCurrentBarnPerStall.ContainsKey(currentStallNumber)) {
						foundAnimal = maresInCurrentBarnPerStall[currentStallNumber];
					} else if (animalsInCurrentBarnPerStall.ContainsKey(currentStallNumber)) {
						foundAnimal = HerdFactory.GetHerdAnimal((animalsInCurrentBarnPerStall[currentStallNumber][0]).Name);
					}
				} else if (cameraLocation == CameraLocations.BigPaddock && zoomAndPanScript.enabled && zoomAndPanScript.currentTarget != null) {
					AnimalBehavior targetAnimalBehavior = (zoomAndPanScript.currentTarget).gameObject.GetComponent<AnimalBehavior>();
					if (targetAnimalBehavior != null) {
						foundAnimal = targetAnimalBehavior.animal;
					}
				}
				if (foundAnimal != null) {
					float pointDistanceFromAnimal = Vector3.Distance(foundAnimal.GetPosition(), destinationGoal);
					List<Vector3> routeToDestinationSafe = null;
					// A clear straight line gives a two-point route. Otherwise the sensory path
					// search is used, and an empty result cancels the move.
					if (foundAnimal.sensoryInput.CanGoDirectlyToPoint(destinationGoal)) {
						routeToDestinationSafe = new List<Vector3>();
						routeToDestinationSafe.Add(foundAnimal.GetPosition());
						routeToDestinationSafe.Add(destinationGoal);
					} else {
						routeToDestinationSafe = foundAnimal.sensoryInput.findRouteToPoint(destinationGoal);
					}
					bool canBuildRoute = routeToDestinationSafe.Count > 0;
					if (canBuildRoute) {
						ParticleSystem particleSystem = gameObject.GetComponent<ParticleSystem> ();
						if (particleSystem != null) {
							particleSystem.transform.position = worldPoint + Vector3.up * 0.4f;
							particleSystem.Emit (10);
						}

						// Speed equals distance, clamped between the idle threshold and 9 under
						// barn behaviour, or the trot limit otherwise. A foal outside barn
						// behaviour uses twice the distance up to its top speed, so 5 units away
						// gives 10.
						float animalSpeedToPoint = Mathf.Clamp (pointDistanceFromAnimal, foundAnimal.IDLE_SPEED_THRESHOLD, foundAnimal.barnBehaviourEnabled ? 9 : foundAnimal.MAX_TROT_SPEED);
						if (!foundAnimal.IsAdult && !foundAnimal.barnBehaviourEnabled) {
							animalSpeedToPoint = Mathf.Clamp (pointDistanceFromAnimal * 2, foundAnimal.IDLE_SPEED_THRESHOLD, foundAnimal.MAX_SPEED);
						}
						GameObject routeObject = RouteFactory.CreateMandatoryTemporaryRoute (routeToDestinationSafe, animalSpeedToPoint);
						routeObject.GetComponent<Route>().Start ();
						// A foal on a route of more than two waypoints in the big paddock gets a
						// random action at waypoint 1. Above 0.8 it jumps (only outside barn
						// behaviour), above 0.6 it kicks, above 0.4 it rears, and otherwise it
						// does nothing.
						if (IsInBigPaddock (foundAnimal) && !foundAnimal.IsAdult) {
							float actionRandomValue = UnityEngine.Random.value;
							if (routeObject.GetComponent<Route> ().NumWaypoints > 2) {
								if (actionRandomValue > 0.8f) {
									if (!foundAnimal.barnBehaviourEnabled) {
										routeObject.GetComponent<Route> ().Waypoints [1].ActionType = ActionTypes.Jumping;
									}
								} else if (actionRandomValue > 0.6f) {
									routeObject.GetComponent<Route> ().Waypoints [1].ActionType = ActionTypes.Kick;					
								} else if (actionRandomValue > 0.4f) {
									routeObject.GetComponent<Route> ().Waypoints [1].ActionType = ActionTypes.Rear;
								}
							}
						}

						RouteGoal routeGoal = new RouteGoal(routeObject.GetComponent<Route>());
						foundAnimal.gameObject.GetComponent<AnimalBehavior>().AssignRouteGoal(routeGoal);
					}
				} else if (cameraLocation == CameraLocations.AerialView && aerialViewPanEnabled && zoomAndPanScript != null && zoomAndPanScript.currentTarget != null && zoomAndPanScript.currentTarget.gameObject.GetComponent<AnimalBehavior>()  == null) {
					Vector3 touchBasedAerialViewTarget = worldPoint;
					Terrain terrain = Terrain.activeTerrain;
					float terrainPadding = Mathf.Max (50.0f, aerialViewZoomOutLimit*0.85f);
					touchBasedAerialViewTarget .x = Mathf.Clamp(touchBasedAerialViewTarget.x, terrain.transform.position.x + terrainPadding, terrain.transform.position.x+terrain.terrainData.size.x - terrainPadding);
					touchBasedAerialViewTarget.z = Mathf.Clamp(touchBasedAerialViewTarget.z, terrain.transform.position.z + terrainPadding, terrain.transform.position.z+terrain.terrainData.size.z - terrainPadding);
					zoomAndPanScript.currentTarget.transform.position = touchBasedAerialViewTarget;
					float maxDistance = 28.0f;
					if (zoomAndPanScript.currentCameraPreset.distance > maxDistance) {
						zoomAndPanScript.currentCameraPreset.distance = maxDistance;
					}
				}
				
			}
		} catch (Exception e) {
			Debug.Log (e);
		}
	}

	/// <summary>
	/// Chains and camera changes driven by route names.
	/// </summary>
	private void HandlePaddockRouteEventDelegate(RouteEventArgs args) {
		try {
			// Leaving through an interior door leads on to RouteToMaresPaddock, with a close
			// follow camera.
			if (args.route.name.Contains("RouteOutOfStall") && !args.route.name.Contains("Ext")) {
				if (args.type == RouteEventTypes.Finished) {
					Route route = GetRoute ("Routes/RouteToMaresPaddock");
					AssignRouteAsync (route, args.animal);
					cameraLocation = CameraLocations.BigPaddock;
					Camera.main.nearClipPlane = 1.3f;
					zoomAndPanScript.setTarget (args.animal.gameObject.transform);
					zoomAndPanScript.currentCameraPreset.distance = 2.7f;
					zoomAndPanScript.frontPan = 0.7f;
					zoomAndPanScript.enabled = true;
				}
			}
			// Finishing an exterior exit re-glides the small paddock view.
			if (args.route.name.Contains("RouteOutOfStallExt")) {
				if (args.type == RouteEventTypes.Finished) {
					if (cameraLocation == CameraLocations.SmallPaddock) {
						gameState = BreedingGameState.ChangeStall;
					}
				}
			}
			if (args.route.name.Contains("RouteToMaresPaddock")) {
				if (args.type == RouteEventTypes.Started) {
				} else if (args.type == RouteEventTypes.Checkpoint) {
					// At waypoint 2 of the paddock route, the near clip is restored and the route
					// preset takes over if the camera still follows this animal.
					if (args.waypointIndex == 2) {
						if (zoomAndPanScript.currentTarget == args.animal.gameObject.transform) {
							Camera.main.nearClipPlane = savedCameraNearClipPlane;
							zoomAndPanScript.ApplyCameraPreset (new CameraPreset (CameraPresetTypes.Route), 9.0f);
							cameraLocation = CameraLocations.BigPaddock;
						}
					}
				} else if (args.type == RouteEventTypes.Finished) {
					gameState = BreedingGameState.ChooseMareOrFoal;
				}

			}
			// From waypoint 2 of RouteToBarn the follow camera closes in. This check runs for any
			// event type.
			if (args.route.name.Contains("RouteToBarn")) {
				if (args.waypointIndex >= 2) {
					if (zoomAndPanScript.currentTarget == args.animal.gameObject.transform) {
						Camera.main.nearClipPlane = 1.3f;
						zoomAndPanScript.currentCameraPreset.distance = 2.7f;
						zoomAndPanScript.frontPan = 0.7f;
					}
				}
				// Arriving at the barn starts the route "<place>/Routes/RouteToStall<n>" for the
				// animal's own stall.
				if (args.type == RouteEventTypes.Finished) {
					currentStallNumber = stallNumberForAnimal(args.animal);
					Route route = GetRoute (currentPlaceName + "/Routes/RouteToStall" + currentStallNumber);
					AssignRouteAsync(route, args.animal);
					if (zoomAndPanScript.currentTarget == args.animal.gameObject.transform) {
						if (zoomAndPanScript.currentCameraPreset.distance > 2.7f) {
							zoomAndPanScript.currentCameraPreset.distance = 2.7f;
						}
					}
				}
			}
			// At waypoint 2 into the stall, zoom is turned off and the camera snaps to the barn
			// view of that stall.
			if (args.route.name.Contains("RouteToStall")) {
				if (args.waypointIndex == 2) {
					Camera.main.nearClipPlane = savedCameraNearClipPlane;
					zoomAndPanScript.enabled = false;
					currentStallNumber = stallNumberForAnimal(args.animal);
					changeStallStartDateTime = DateTime.Now;
					Quaternion rotation = CameraRotationForCurrentStall(false);
					cameraPositionBeforeStallChange = CameraPositionForCurrentStall(rotation, false, false);
					Camera.main.transform.position = cameraPositionBeforeStallChange;
					Camera.main.transform.rotation = rotation;
					cameraLocation = CameraLocations.Barn;
					gameState = BreedingGameState.ChangeStall;
				}
				if (args.type == RouteEventTypes.Finished) {
					gameState = BreedingGameState.ChangeStall;
				}
			}
		} catch (System.Exception e) {Debug.Log (e.ToString());}
	}
	
	private void LoadAnimalsInsideBarnAsync() {
		StartCoroutine (LoadAnimalsInsideBarnCoroutine (currentPlaceName));
	}

	/// <summary>
	/// Clears the herd, then spawns every animal listed for the scene's barns and paddocks,
	/// yielding often so loading spreads over many frames.
	/// </summary>
	private IEnumerator LoadAnimalsInsideBarnCoroutine (string barnName) {
		yield return null;
		yield return StartCoroutine (ClearAllAnimalsInHerdCouroutine ());
		yield return null;

		HerdFactory.herdCreated = false;
		int addedAnimalIndex = 0;
		List<string> names = new List<string> ();
		foreach (string sceneBarnName in BreedingSceneNames.BarnNamesInScene(sceneName)) {
			names.AddRange(SpritePackages.AnimalNamesOnPaddockOnCurrentScene(sceneBarnName));
		}
		foreach (string paddockName in BreedingSceneNames.PaddockNamesInScene(sceneName)) {
			names.AddRange(SpritePackages.AnimalNamesOnPaddockOnCurrentScene(paddockName));
		}
		List<Pedigree> marePedigrees = new List<Pedigree> ();
		List<Pedigree> foalPedigrees = new List<Pedigree> ();
		foreach (string name in names) {
			Pedigree pedigree = SpritePackages.LoadAnimalPedigree (name);
			if (pedigree != null) {
				// Pedigrees at the adult growth level take stalls. All others are foals.
				if (GrowthManager.GrowthLevel(pedigree.growth) == GrowthManager.GROWTH_LEVEL_ADULT) {
					marePedigrees.Add (pedigree);
				} else {
					foalPedigrees.Add (pedigree);				
				}
			}
			yield return null;
		}
		List<Pedigree> foalPedigreesNotDistributed = new List<Pedigree> ();
		foalPedigreesNotDistributed.AddRange (foalPedigrees);

		Dictionary<int, List<Pedigree>> pedigreesInCurrentBarnPerStall = new Dictionary<int, List<Pedigree>> ();
		animalsInCurrentBarnPerStall = new Dictionary<int, List<Animal>> ();
		maresInCurrentBarnPerStall = new Dictionary<int, Animal>();
		animalsPerPaddock = new Dictionary<int, List<Animal>> ();
		yield return null;
		int stallNumber = 1;
		// Adults take stalls 1, 2, … in list order, each together with the foals whose mother guid
		// matches. Adults beyond numStallsPerBarn are not spawned.
		foreach (Pedigree marePedigree in marePedigrees) {

			List<Pedigree> pedigreesInStall = new List<Pedigree> ();
			pedigreesInStall.Add (marePedigree);
			foreach (Pedigree foalPedigree in foalPedigrees) {
				if (foalPedigree.motherPedigree != null && object.Equals(foalPedigree.motherPedigree.guid, marePedigree.guid)) {
					pedigreesInStall.Add(foalPedigree);
					foalPedigreesNotDistributed.Remove(foalPedigree);
				}
			}				
			pedigreesInCurrentBarnPerStall.Add (stallNumber, pedigreesInStall);
			GameObject mareGameObject = null; 
			foreach (Pedigree pedigreeInStall in pedigreesInStall) {
			
				int paddockIndex = 0;
				Vector3 herdCenter ;
				// With a barn, animals spawn 0.25 units to the right of the stall center within
				// radius 0.5.
				if (barnExists) {
					Transform stallCenter = StallCenter(stallNumber);
					herdCenter = stallCenter.position + stallCenter.TransformDirection(Vector3.right) * 0.25f;
				} else {
					// Without a barn, the default paddock is the added-animal count divided by the
					// places per paddock, so with 4 places the sixth animal (index 5) goes to
					// paddock 1. The paddock whose name list contains the animal overrides this.
					int herdCenterIndex = 0;
					if (BreedingSceneNames.NumPlacesPerPaddockInScene(sceneName) > 0) {
					herdCenterIndex = Mathf.Clamp (addedAnimalIndex / BreedingSceneNames.NumPlacesPerPaddockInScene(sceneName), 0, bigPaddockCenters.Count - 1);
						foreach (string paddockName in BreedingSceneNames.PaddockNamesInScene(sceneName)) {
							if (SpritePackages.AnimalNamesOnPaddockOnCurrentScene(paddockName).Contains (pedigreeInStall.name)) {
								herdCenterIndex = paddockIndex;
								break;
							}
							paddockIndex ++;
						}
					}
					herdCenter = bigPaddockCenters [herdCenterIndex];
				}
				float herdRadius = !barnExists ? paddockHerdRadius : 0.5f;
				GameObject gameObject = HerdFactory.AddAnimal (pedigreeInStall.name, AnimalTypes.Horse, herdCenter, herdRadius);
				// Animals with fixed barn positions are parked 1000 units below ground until
				// placed further down.
				if (fixedHorsePositions != null && fixedHorsePositions.Length > 0) {
					gameObject.transform.position = new Vector3(0, -1000.0f, 0);
				}
				if (!animalsInCurrentBarnPerStall.ContainsKey(stallNumber)) {
					animalsInCurrentBarnPerStall.Add (stallNumber, new List<Animal>());
				}
				animalsInCurrentBarnPerStall[stallNumber].Add(gameObject.GetComponent<AnimalBehavior>().animal);
				if (!animalsPerPaddock.ContainsKey(paddockIndex)) {
					animalsPerPaddock.Add (paddockIndex, new List<Animal>());
				}
				animalsPerPaddock[paddockIndex].Add(gameObject.GetComponent<AnimalBehavior>().animal);
				// Saved positions are applied only in ordinary scenes with at most one paddock.
				if (fixedViewOnlyBase == null && !lungingEnabledOnPaddock && !roundPenEnabledOnPaddock && !hydrotherapyEnabledOnPaddock && BreedingSceneNames.PaddockNamesInScene(sceneName).Count <= 1) {
					ApplyStartupPositionOutsideBarn(gameObject);
				}
				// A frame passes before the new animal's brain and behaviour components are used.
				yield return null;
				// The stall's adult receives route events and becomes the stall's entry in
				// maresInCurrentBarnPerStall. Its foals follow it loosely and are linked as its
				// child.
				if (pedigreeInStall == marePedigree) {
					AnimalBrain animalBrain = gameObject.GetComponent<AnimalBrain>();
					animalBrain.RouteEventDelegate += HandlePaddockRouteEventDelegate;
					mareGameObject = gameObject;
					maresInCurrentBarnPerStall.Add(stallNumber, mareGameObject.GetComponent<AnimalBehavior>().animal);
				} else if (mareGameObject != null) {
					AnimalBehavior animalBehavior = gameObject.GetComponent<AnimalBehavior>();
					animalBehavior.animal.followGoal = new FollowGoal(mareGameObject);
					ConfigureFollowGoalOnFoal(animalBehavior.animal, false);
					mareGameObject.GetComponent<AnimalBehavior>().animal.ChildFoal = gameObject;
				}
				addedAnimalIndex ++;					
			}
			yield return null;
			if (stallNumber < numStallsPerBarn) {
				stallNumber ++;
			} else {
				break;
			}
		}
		//  Foals that do not have mares
		foreach (Pedigree foalPedigree in foalPedigreesNotDistributed) {
			if (pedigreesInCurrentBarnPerStall.ContainsKey (stallNumber)) {
				break;
			}
			List<Pedigree> pedigreesInStall = new List<Pedigree> ();
			pedigreesInStall.Add (foalPedigree);
			pedigreesInCurrentBarnPerStall.Add (stallNumber, pedigreesInStall);
			int paddockIndex = 0;
			Vector3 herdCenter ;
			if (barnExists) {
				herdCenter  = StallCenter(stallNumber).position;
			} else {
				int herdCenterIndex = BreedingSceneNames.NumPlacesPerPaddockInScene(sceneName) > 0 ? Mathf.Clamp (addedAnimalIndex / BreedingSceneNames.NumPlacesPerPaddockInScene(sceneName), 0, bigPaddockCenters.Count - 1) : 0;
				foreach (string paddockName in BreedingSceneNames.PaddockNamesInScene(sceneName)) {
					if (SpritePackages.AnimalNamesOnPaddockOnCurrentScene(paddockName).Contains (foalPedigree.name)) {
						herdCenterIndex = paddockIndex;
						break;
					}
					paddockIndex ++;
				}
				herdCenter = bigPaddockCenters [herdCenterIndex]; 
			}
			float herdRadius = !barnExists ? paddockHerdRadius : 0.5f;
			GameObject gameObject = HerdFactory.AddAnimal(foalPedigree.name, AnimalTypes.Horse, herdCenter, herdRadius);
			if (fixedHorsePositions != null && fixedHorsePositions.Length > 0) {
				gameObject.transform.position = new Vector3(0, -1000.0f, 0);
			}
			if (!animalsInCurrentBarnPerStall.ContainsKey(stallNumber)) {
				animalsInCurrentBarnPerStall.Add (stallNumber, new List<Animal>());
			}
			animalsInCurrentBarnPerStall[stallNumber].Add(gameObject.GetComponent<AnimalBehavior>().animal);
			if (!animalsPerPaddock.ContainsKey(paddockIndex)) {
				animalsPerPaddock.Add (paddockIndex, new List<Animal>());
			}
			animalsPerPaddock[paddockIndex].Add(gameObject.GetComponent<AnimalBehavior>().animal);
			if (fixedViewOnlyBase == null && !lungingEnabledOnPaddock && !roundPenEnabledOnPaddock && !hydrotherapyEnabledOnPaddock && BreedingSceneNames.PaddockNamesInScene(sceneName).Count <= 1) {
				//  Single paddock, so the startup positions can be globally applied outside the barn
				ApplyStartupPositionOutsideBarn(gameObject);
			}
			yield return null;
			AnimalBrain animalBrain = gameObject.GetComponent<AnimalBrain>();
			animalBrain.RouteEventDelegate += HandlePaddockRouteEventDelegate;
			addedAnimalIndex ++;					
			if (stallNumber < numStallsPerBarn) {
				stallNumber ++;
			} else {
				break;
			}
		}
		//  Mare enters in contest
		if (EnterContestMode && maresInCurrentBarnPerStall.ContainsKey (1)) {
			Animal anyMare = maresInCurrentBarnPerStall [1];
			NavigationController.GameParams.SelectedAnimalName = anyMare.Name;
		}
		//  Inheriting mares for breeding
		if (!String.IsNullOrEmpty(NavigationController.GameParams.SelectedMareNameForBreeding)) {
			foreach (int mareStallNumber in maresInCurrentBarnPerStall.Keys) {
				Animal mare = maresInCurrentBarnPerStall[mareStallNumber];
				if (mare != null && String.Equals(mare.Name, NavigationController.GameParams.SelectedMareNameForBreeding)) {
					currentStallNumber = mareStallNumber;
					cameraLocation = CameraLocations.Barn;
					MoveCameraToCurrentLocation ();
					gameState = BreedingGameState.ChooseMareOrFoal;
					NavigationController.GameParams.SelectedMareNameForBreeding = null;
					NavigationController.GameParams.SelectedStallionNameForBreeding = null;
					break;
				}
			}
		} else if (!String.IsNullOrEmpty(NavigationController.GameParams.SelectedAnimalName)) {
			foreach (int stallWithAnimalsNumber in animalsInCurrentBarnPerStall.Keys) {
				List<Animal> animalsInStall = animalsInCurrentBarnPerStall[stallWithAnimalsNumber];
				foreach (Animal animalInStall in animalsInStall) {
					if (String.Equals(animalInStall.Name, NavigationController.GameParams.SelectedAnimalName)) {
						currentStallNumber = stallWithAnimalsNumber;
						if (IsInStall(animalInStall)) {
							cameraLocation = CameraLocations.Barn;
							MoveCameraToCurrentLocation ();
						} else if (IsInSmallPaddock(animalInStall)) {
							cameraLocation = CameraLocations.SmallPaddock;
							MoveCameraToCurrentLocation ();
						} else {
							// selectedAnimalName is set only for the camera move, so the big
							// paddock view targets this animal.
							cameraLocation = CameraLocations.BigPaddock;
							selectedAnimalName = animalInStall.Name;
							MoveCameraToCurrentLocation ();
							selectedAnimalName = null;
						}
						NavigationController.GameParams.SelectedAnimalName = null;
						break;
					}
				}
			}
		}
		NavigationController.GameParams.SelectedStallionNameForBreeding = null;
		NavigationController.GameParams.SelectedMareNameForBreeding = null;
		//  Lunging or RoundPen or Hydrotherapy
		if (lungingEnabledOnPaddock || roundPenEnabledOnPaddock || hydrotherapyEnabledOnPaddock) {
			foreach (GameObject animalGameObject in HerdFactory.herd) {
				AnimalBehavior animalBehavior = animalGameObject.GetComponent<AnimalBehavior>();
				animalBehavior.DisableAnimalBehaviour();
				if (lungingEnabledOnPaddock) {
					AnimalBrain animalBrain = animalGameObject.GetComponent<AnimalBrain>();
					animalBrain.brainEnabled = true;
				}
			}
		}
		//  Barn fixed horse positions
		if (fixedHorsePositions != null && fixedHorsePositions.Length > 0) {
			// Herd entry i goes to marker i, 1.9 × its z scale behind the marker's forward. Scales
			// below 0.75 use 1.1, so scale 1.0 stands 1.9 back and scale 0.6 stands 2.09 back.
			for (int animalIndex = 0; animalIndex < Mathf.Min(fixedHorsePositions.Length, HerdFactory.herd.Count); animalIndex ++) {
				GameObject animalGameObject = HerdFactory.herd[animalIndex];
				Transform fixedPosition = fixedHorsePositions[animalIndex].transform;
				bool ponyOrFoal = animalGameObject.transform.localScale.z < 0.75f;
				float offsetScale = (ponyOrFoal) ? 1.1f : animalGameObject.transform.localScale.z;
				Vector3 horseCenter = fixedPosition.position - fixedPosition.TransformDirection(Vector3.forward) * 1.9f * offsetScale;
				animalGameObject.transform.position = horseCenter;
				animalGameObject.transform.rotation = fixedPosition.rotation;
				animalGameObject.GetComponent<AnimalBehavior>().animal.barnMandatoryPosition = horseCenter;
			}
		}
		HerdFactory.herdCreated = false;
		yield return null;
		if (barnExists) {
			// An interior door named "Stall3Door" yields stall 3. If any of that stall's animals
			// is out in the big paddock, the door is shown open with its physics parts removed.
			GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("Door");
			foreach (GameObject doorObj in gameObjects) {
				string doorNumberString = doorObj.name.Replace("Stall","").Replace("Door","");
				int doorStallNumber;
				if (!doorNumberString.Contains("Ext") && Int32.TryParse(doorNumberString, out doorStallNumber) && animalsInCurrentBarnPerStall.ContainsKey(doorStallNumber)) {
					bool animalFromStallIsInBigPaddock = false;
					List<Animal> animals = animalsInCurrentBarnPerStall[doorStallNumber];
					foreach (Animal animal in animals) {
						if (IsInBigPaddock(animal)) {
							animalFromStallIsInBigPaddock = true;
							break;
						}
					}
					if (animalFromStallIsInBigPaddock) {
						FixedJoint joint = doorObj.GetComponent<FixedJoint>();
						if (joint != null) {
							Destroy (joint);
						}
						Rigidbody rb = doorObj.GetComponent<Rigidbody>();
						if (rb != null) {
							Destroy (rb);
						}
						if (barnDoorType == BarnDoorTypes.Rotating) {
							doorObj.transform.localRotation = Quaternion.Euler (0.0f, doorOpenAngle (doorObj), 0.0f);
							doorObj.transform.localPosition =  new Vector3 (0.0f, 0.0f, 0.0f);
						} else {
							doorObj.transform.localRotation = Quaternion.Euler (0.0f, 0.0f, 0.0f);
							doorObj.transform.localPosition =  new Vector3 (0.0f, 0.0f, DOOR_OPEN_TRANSLATION);					
						}
					}
				}
			}
		}

		// Loading is complete, so taps are accepted from here on.
		if (gameState == BreedingGameState.ChangePaddock) {
			gameState = BreedingGameState.ChooseMareOrFoal;
		}
		yield return null;
	}
	
	/// <summary>
	/// Applies a saved position matched by game object name only when it lies in the animal's small
	/// paddock, no barn is assigned, or it is farther than barnAreaRadius from the barn. Returns
	/// whether a position was applied.
	/// </summary>
	private bool ApplyStartupPositionOutsideBarn(GameObject animalGameObject) {
		if (startupAnimalPositions != null) {
			foreach (AnimalPosition animalPosition in startupAnimalPositions) {
				if (String.Equals(animalPosition.animalName, animalGameObject.name)) {
					Animal animal = animalGameObject.GetComponent<AnimalBehavior>().animal;
					Vector3 position = new Vector3(animalPosition.x, animalPosition.y, animalPosition.z);
					if (IsInSmallPaddock(position, stallNumberForAnimal(animal)) || barn == null || (barn != null && Vector3.Distance(position, barn.transform.position) > barnAreaRadius)) {
						animalGameObject.transform.position = position;
						return true;
					}
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Spawns a newborn 0.4 units to the right of its mother (matched by guid) with her rotation,
	/// makes it follow her, and adds it to her stall's list.
	/// </summary>
	public void OnFoalBorn(Pedigree foalPedigree) {
		try {
			Debug.Log ("OnFoalBorn foalPedigree = " + foalPedigree + " mother pedigree guid = " + foalPedigree.motherPedigree.guid);

			Animal mother = null;
			GameObject motherGameObject = null;
			foreach (GameObject animalGameObject in HerdFactory.herd) {
				if (animalGameObject == null) {
					continue;
				}
				Animal animal = animalGameObject.GetComponent<AnimalBehavior>().animal;
				if (object.Equals (foalPedigree.motherPedigree.guid, animal.GetPedigree().guid)) {
					mother = animal;
					motherGameObject = animalGameObject;
					break;
				}
			}
			Debug.Log ("Foal mother = " + mother + " | " + motherGameObject);
			if (mother != null && motherGameObject != null) {
				GameObject gameObject = HerdFactory.AddAnimal(foalPedigree.name);
				Animal animal = gameObject.GetComponent<AnimalBehavior>().animal;
				gameObject.transform.position = mother.gameObject.transform.position + mother.gameObject.transform.right * 0.4f;
				gameObject.transform.rotation = mother.gameObject.transform.rotation;
				animal.followGoal = new FollowGoal(motherGameObject);
				ConfigureFollowGoalOnFoal(animal, false);
				motherGameObject.GetComponent<AnimalBehavior>().animal.ChildFoal = gameObject;
				int motherStallNumber = stallNumberForAnimal(mother);
				List<Animal> animalsInStall = animalsInCurrentBarnPerStall[motherStallNumber];
				animalsInStall.Add (animal);
				animalsInCurrentBarnPerStall[motherStallNumber] = animalsInStall;
			}
		} catch (System.Exception e) {
			Debug.Log (e);
			ErrorReporter.ReportErrorAsync ("Breeding", "BreedingBrowseBarnAndPaddockScript", "OnFoalBorn", e.ToString(), String.Empty);
		}
	}

	/// <summary>
	/// Removes every trace of a deleted animal: selection, dialogs showing it, stall entries,
	/// follow goals pointing at it, herd membership and its game object.
	/// </summary>
	public void OnAnimalDeleted (string name) {
		Debug.Log ("OnAnimalDeleted " + name);
		try {
			if (String.Equals(selectedAnimalName, name)) {
				selectedAnimalName = null;
			}
			Animal herdAnimal = HerdFactory.GetHerdAnimal(name);
			if (herdAnimal != null) {
				if (pedigreeGUI != null && pedigreeGUI.pedigree.guid == herdAnimal.GetPedigree().guid) {
					Destroy (pedigreeGUI);
					pedigreeGUI = null;
				}
				TakeAnimalPhotoScript takeAnimalPhotoScript = gameObject.GetComponent<TakeAnimalPhotoScript>();
				if (takeAnimalPhotoScript != null && takeAnimalPhotoScript.animalGameObject == herdAnimal.gameObject) {
					Destroy(takeAnimalPhotoScript);
					takeAnimalPhotoScript = null;
				}
				List<int> stallNumbers = new List<int>();
				// Key lists are copied first, because a Dictionary cannot be modified while its
				// own Keys are being enumerated.
				stallNumbers.AddRange(maresInCurrentBarnPerStall.Keys);
				foreach (int stallNumber in stallNumbers) {
					Animal animal = maresInCurrentBarnPerStall[stallNumber];
					if (animal.GetPedigree().guid == herdAnimal.GetPedigree().guid) {
						maresInCurrentBarnPerStall.Remove (stallNumber);
					}				
				}
				List<int> coveredStallNumbers = new List<int>();
				coveredStallNumbers.AddRange(animalsInCurrentBarnPerStall.Keys);
				foreach (int stallNumber in coveredStallNumbers) {
					bool hasChanges = false;
					List<Animal> animals = new List<Animal> ();
					animals.AddRange (animalsInCurrentBarnPerStall [stallNumber]);
					foreach (Animal animal in animalsInCurrentBarnPerStall[stallNumber]) {
						if (animal.GetPedigree().guid == herdAnimal.GetPedigree().guid) {
							animals.Remove(animal);
							hasChanges = true;
						}				
					}
					if (hasChanges) {
						animalsInCurrentBarnPerStall[stallNumber] = animals;
					}
				}
				// Animals that followed the deleted one lose both their follow goal and their
				// current goal.
				foreach (GameObject go in HerdFactory.herd) {
					if (go == null) {
						continue;
					}
					AnimalBehavior ab = go.GetComponent<AnimalBehavior>();
					if (ab.animal.followGoal != null && ab.animal.followGoal.gameObject == herdAnimal.gameObject) {
						ab.animal.followGoal = null;
						ab.animal.currentGoal = null;
					}
				}
				if (HerdFactory.herd.Contains(herdAnimal.gameObject)) {
					HerdFactory.herd.Remove(herdAnimal.gameObject);
				}

				if (lastTouchedAnimal == herdAnimal) {
					lastTouchedAnimal = null;
				}
				if (herdAnimal.gameObject != null) {
					AnimalFactory.DestroyAnimal(herdAnimal.gameObject);
				}
				herdAnimal = null;
			}
		
		} catch (System.Exception e) {
			Debug.Log (e);
			ErrorReporter.ReportErrorAsync ("Breeding", "BreedingBrowseBarnAndPaddockScript", "OnAnimalDeleted", e.ToString(), String.Empty);
		}
	}

	/// <summary>
	/// Builds a new list on each call. Without a barn every herd animal counts.
	/// </summary>
	private List<Animal> AnimalsInBigPaddock {
		get {
			List<Animal> animalsInBigPaddock = new List<Animal> ();
			foreach (GameObject gameObject in HerdFactory.herd) {
				if (gameObject == null) {
					continue;
				}
				Animal animal = gameObject.GetComponent<AnimalBehavior> ().animal;
				if (IsInBigPaddock (animal)) {
					animalsInBigPaddock.Add (animal);
				}
			}
			return animalsInBigPaddock;
		}
	}

	/// <summary>
	/// Only the stall adults that stand in the big paddock.
	/// </summary>
	private List<Animal> MaresInBigPaddock {
		get {
			List<Animal> maresInBigPaddock = new List<Animal> ();
			foreach (Animal animal in maresInCurrentBarnPerStall.Values) {
				if (IsInBigPaddock (animal)) {
					maresInBigPaddock.Add (animal);
				}
			}
			return maresInBigPaddock;
		}
	}

	/// <summary>
	/// A rotating door is open past half its open angle (50° exterior, 85° interior). A sliding
	/// door is open past an offset of 1.15.
	/// </summary>
	private bool IsOpen(Transform door) {
		if (barnDoorType == BarnDoorTypes.Rotating) {
			float doorAngle = door.localRotation.eulerAngles.y;
			if (doorAngle > 180.0f) {
				doorAngle = 360-doorAngle;
			}
			return Mathf.Abs(doorAngle) > Mathf.Abs(doorOpenAngle(door.gameObject)/2);
		} else {
			return door.localPosition.magnitude > 1.15f;
		}
	}

	/// <summary>
	/// Finds the stall whose list holds an animal with the same pedigree guid, or returns −1.
	/// </summary>
	private int stallNumberForAnimal(Animal animal) {
		foreach (int stallNumber in animalsInCurrentBarnPerStall.Keys) {
			List<Animal> stallAnimals = animalsInCurrentBarnPerStall[stallNumber];
			foreach (Animal stallAnimal in stallAnimals) {
				Horse horse = (Horse) stallAnimal;
				if (horse != null) {
					Pedigree pedigree = horse.GetPedigree();
					if (animal.GetPedigree().guid == pedigree.guid) {
						return stallNumber;
					}				
				}				
			}
		}
		return -1;
	}

	private bool IsInStall(Animal animal) {
		if (animal == null) {
			return false;
		}
		if (!barnExists) {
			return false;
		}
		int stallNumber = stallNumberForAnimal (animal);
		return IsInStall (animal.GetPosition(), stallNumber);
	}

	/// <summary>
	/// Axis-aligned world box around the stall center, ±5.2 in x and z for rotating barns, or ±3.1
	/// in x and ±3.6 in z for sliding barns.
	/// </summary>
	private bool IsInStall(Vector3 pos, int stallNumber) {
		if (!barnExists) {
			return false;
		}
		Vector3 stallCenter = StallCenter(stallNumber).position;
		if (barnDoorType == BarnDoorTypes.Rotating) {
			return (Mathf.Abs(stallCenter.x - pos.x) < 5.2f && Mathf.Abs(stallCenter.z - pos.z) < 5.2f);
		} else {
			return (Mathf.Abs(stallCenter.x - pos.x) < 3.1f && Mathf.Abs(stallCenter.z - pos.z) < 3.6f);
		}
	}

	private bool IsInSmallPaddock(Animal animal) {
		if (animal == null) {
			return false;
		}
		if (!barnExists) {
			return false;
		}
		int stallNumber = stallNumberForAnimal (animal);
		return IsInSmallPaddock (animal.GetPosition(), stallNumber);
	}
	
	/// <summary>
	/// World box of ±7 in x and ±5 in z around the stall's small paddock center. False when there
	/// is none.
	/// </summary>
	private bool IsInSmallPaddock(Vector3 pos, int stallNumber) {
		if (!barnExists) {
			return false;
		}
		Transform smallPaddockTransform = SmallPaddockCenter(stallNumber); 
		if (smallPaddockTransform == null) {
			return false;
		}
		Vector3 smallPaddockCenter = smallPaddockTransform.position;
		return (Mathf.Abs(smallPaddockCenter.x - pos.x) < 7 && Mathf.Abs(smallPaddockCenter.z - pos.z) < 5);
	}

	/// <summary>
	/// Anything outside its own stall and small paddock counts as in the big paddock. Without a
	/// barn everything does.
	/// </summary>
	private bool IsInBigPaddock(Animal animal) {
		if (!barnExists) {
			return true;
		}
		return !IsInStall(animal) && !IsInSmallPaddock(animal);
	}

	/// <summary>
	/// Puts the camera straight at the current location and resets the glide start, so later glides
	/// begin from here.
	/// </summary>
	private void MoveCameraToCurrentLocation () {
		try {
			switch (cameraLocation) {
			case CameraLocations.AerialView :
				zoomAndPanScript.enabled = true;
				Transform center = GameObject.Find ("Terrain/AerialViewCenter").transform;
				zoomAndPanScript.setTargetImmediately (center);
				zoomAndPanScript.currentCameraPreset = new CameraPreset (CameraPresetTypes.Custom);
				// The aerial view starts at 97% of the zoom-out limit, 145.5 units for the default
				// 150.
				zoomAndPanScript.currentCameraPreset.distance = aerialViewZoomOutLimit * 0.97f;
				zoomAndPanScript.currentCameraPreset.angleVertical = aerialViewStartAngleVertical;
				zoomAndPanScript.currentCameraPreset.angleHorizontal = 0;
				zoomAndPanScript.frontPan = 0;
				zoomAndPanScript.currentCameraPreset.rotateWithTarget = true;
				zoomAndPanScript.MoveCameraImmediately ();
				break;
				
			case CameraLocations.Barn :
				zoomAndPanScript.enabled = false;
				Quaternion rotation = CameraRotationForCurrentStall (false);
				Vector3 cameraPositionFromCurrentStallCenter = CameraPositionForCurrentStall (rotation, false, false);				
				cameraPositionBeforeStallChange = cameraPositionFromCurrentStallCenter;
				Camera.main.transform.position = cameraPositionFromCurrentStallCenter;
				Camera.main.transform.rotation = rotation;
				changeStallStartDateTime = DateTime.Now;
				break;

			case CameraLocations.InsideStall :
				zoomAndPanScript.enabled = false;
				Quaternion insideRotation  = CameraRotationForCurrentStall (false);
				Vector3 insideCameraPositionFromCurrentStallCenter = CameraPositionForCurrentStall (insideRotation, false, true);				
				cameraPositionBeforeStallChange = insideCameraPositionFromCurrentStallCenter;
				Camera.main.transform.position = insideCameraPositionFromCurrentStallCenter;
				Camera.main.transform.rotation = insideRotation;
				changeStallStartDateTime = DateTime.Now;
				break;

			// Targets the selected animal if it is in the big paddock, else the first one, capped
			// at distance 12. Nothing changes when no animal is out.
			case CameraLocations.BigPaddock :
				if (AnimalsInBigPaddock.Count > 0) {
					bool animalFoundInPaddock = false;
					zoomAndPanScript.frontPan = 0.8f;
					if (!String.IsNullOrEmpty(selectedAnimalName)) {
						foreach (Animal animal in AnimalsInBigPaddock) {
							if (String.Equals(animal.Name, selectedAnimalName)) {
								zoomAndPanScript.currentCameraPreset = new CameraPreset (CameraPresetTypes.Custom);
								if (lungingEnabledOnPaddock || roundPenEnabledOnPaddock || hydrotherapyEnabledOnPaddock) {
									zoomAndPanScript.frontPan = 0.0f;
									zoomAndPanScript.setTargetImmediately (animal.gameObject.transform);
								} else {
									zoomAndPanScript.setTargetImmediately (animal.gameObject.transform);
								}
								animalFoundInPaddock = true;
								break;
							}
						}
					}
					if (!animalFoundInPaddock) {
						zoomAndPanScript.currentCameraPreset = new CameraPreset (CameraPresetTypes.Custom);
						zoomAndPanScript.setTargetImmediately (AnimalsInBigPaddock[0].gameObject.transform);						
					}
					if (zoomAndPanScript.currentCameraPreset.distance > 12.0f) {
						zoomAndPanScript.currentCameraPreset.distance = 12.0f;
					}
					zoomAndPanScript.currentCameraPreset.rotateWithTarget = false;
					zoomAndPanScript.enabled = true;
				}					
				break;

			case CameraLocations.SmallPaddock :
				zoomAndPanScript.enabled = false;
				Quaternion outsideRotation = CameraRotationForCurrentStall (true);
				Vector3 outsideCameraPositionFromCurrentStallCenter = CameraPositionForCurrentStall (outsideRotation, true, false);				
				cameraPositionBeforeStallChange = outsideCameraPositionFromCurrentStallCenter;
				Camera.main.transform.position = outsideCameraPositionFromCurrentStallCenter;
				Camera.main.transform.rotation = outsideRotation;
				changeStallStartDateTime = DateTime.Now;
				break;

			case CameraLocations.FixedView :
				zoomAndPanScript.enabled = false;
				Camera.main.transform.position = fixedViewOnlyBase.position;
				Camera.main.transform.rotation = fixedViewOnlyBase.rotation;
				changeStallStartDateTime = DateTime.Now;
				break;

			case CameraLocations.MultiBigPaddockCenter :
				{
					zoomAndPanScript.enabled = false;
					// The camera marker is chosen by the paddock index of the current stall's
					// animals, with the last match winning.
					List<Animal> stallAnimals = animalsInCurrentBarnPerStall [currentStallNumber];
					if (stallAnimals.Count > 0) {
						int fieldNumber = 0;
						foreach (int paddockNumber in animalsPerPaddock.Keys) {
							foreach (Animal animal in stallAnimals) {
								if (animalsPerPaddock [paddockNumber].Contains (animal)) {
									fieldNumber = paddockNumber;
								}
							}
						}
						Camera.main.transform.position = multiBigPaddockCameraPositions [fieldNumber].position;
						Camera.main.transform.rotation = multiBigPaddockCameraPositions [fieldNumber].rotation;
						changeStallStartDateTime = DateTime.Now;
					}
					}
				break;
			}
		} catch (System.Exception e) {
			Debug.Log (e);
		}
	}
	
	/// <summary>
	/// Glides the camera toward the stall view. fraction = 1.33 × elapsed / (T + 0.01), reaching 1
	/// at about 0.75 T, which is 0.91 s for T = 1.2.
	/// </summary>
	private void MoveCameraToCurrentStall(bool moveToSmallPaddock) {
		
		float changeStallElapsedSeconds = (float)(DateTime.Now - changeStallStartDateTime).TotalSeconds;
		float fraction = 1.33f * changeStallElapsedSeconds/(0.01f+ChangeStallTransitionSeconds);
		Quaternion rotation = CameraRotationForCurrentStall (moveToSmallPaddock);
		Vector3 cameraPositionFromCurrentStallCenter = CameraPositionForCurrentStall (rotation, moveToSmallPaddock, false);
		Vector3 cameraPosition = Vector3.Lerp(cameraPositionBeforeStallChange, cameraPositionFromCurrentStallCenter, fraction);
		// The chase rate is 5 / 1.21 ≈ 4.13 for a 1.2 s glide. For the small paddock the rate is
		// 100, and Lerp clamps t to 1, so the camera jumps there. Past fraction 1 the rate grows
		// by 0.5 × fraction⁶, +5.7 at 1.5.
		float speedFactor = !moveToSmallPaddock ? 5.0f/(0.01f+ChangeStallTransitionSeconds) : 100.0f;
		if (fraction > 1.0f) {
			float transitionElapsedSeconds = fraction;
			speedFactor += 0.5f * transitionElapsedSeconds * transitionElapsedSeconds * transitionElapsedSeconds * transitionElapsedSeconds * transitionElapsedSeconds * transitionElapsedSeconds;
		}
		Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, cameraPosition, speedFactor*Time.fixedDeltaTime);
		Camera.main.transform.rotation = Quaternion.Lerp(Camera.main.transform.rotation, rotation, speedFactor*Time.fixedDeltaTime);
	}
	
	/// <summary>
	/// Rotating barns: 10 units back along the view (18 for the small paddock, 2 fewer inside) and
	/// 1.42 up (2.6). Sliding barns: 7 back (4 inside), offset 1.6 up and 0.1 right in the view
	/// frame.
	/// </summary>
	private Vector3 CameraPositionForCurrentStall(Quaternion rotation, bool moveToSmallPaddock, bool inside) {
		Transform stallCenter = !moveToSmallPaddock ? StallCenter(currentStallNumber) : SmallPaddockCenter(currentStallNumber);
		if (barnDoorType == BarnDoorTypes.Rotating) {
			float cameraBarnDistance = (!moveToSmallPaddock) ? 10 : 18;
			if (inside) {
				cameraBarnDistance -= 2;
			}
			Vector3 cameraPositionFromCurrentStallCenter =
				stallCenter.transform.position + 
					rotation * -Vector3.forward * cameraBarnDistance + 
					Vector3.up * (!moveToSmallPaddock ? 1.42f : 2.6f);
			return cameraPositionFromCurrentStallCenter;
		} else {
			float cameraBarnDistance = 7;
			if (inside) {
				cameraBarnDistance -= 3;
			}
			Vector3 cameraPositionFromCurrentStallCenter = 
				stallCenter.transform.position + 
					rotation * ( - Vector3.forward * cameraBarnDistance + Vector3.up * 1.6f + Vector3.right * 0.1f);
			return cameraPositionFromCurrentStallCenter;
		}

	}
	
	/// <summary>
	/// Rotating barns pitch down 15° at stalls and 10° at small paddocks, and turn the small
	/// paddock view 180°. Sliding barns use the stall center's rotation unchanged.
	/// </summary>
	private Quaternion CameraRotationForCurrentStall(bool moveToSmallPaddock) {
		Transform stallCenter = !moveToSmallPaddock ? StallCenter(currentStallNumber) : SmallPaddockCenter(currentStallNumber);
		Quaternion rotation = stallCenter.transform.rotation;
		if (barnDoorType == BarnDoorTypes.Rotating) {
			Vector3 euler = rotation.eulerAngles;
			euler.x = !moveToSmallPaddock ? 15 : 10;
			if (moveToSmallPaddock) {
				euler.y = euler.y + 180;
			}
			rotation.eulerAngles = euler;
			return rotation;
		} else {
			return rotation;
		}
	}
	
	/// <summary>
	/// Walks the animal at walk speed to its own stall center.
	/// </summary>
	private void ReturnFromSmallPaddockToStall(Animal animal) {
		int stallNumber = stallNumberForAnimal(animal);
		Vector3 position = StallCenter(stallNumber).position;
		animal.gameObject.GetComponent<AnimalBehavior>().FindRouteAndGoToPoint(position, animal.MAX_WALK_SPEED);
	}
	
	/// <summary>
	/// Same walk to the animal's own stall center as the small paddock return.
	/// </summary>
	private void ReturnFromBigPaddockToStall(Animal animal) {
		int stallNumber = stallNumberForAnimal(animal);
		Vector3 position = StallCenter(stallNumber).position;
		animal.gameObject.GetComponent<AnimalBehavior>().FindRouteAndGoToPoint(position, animal.MAX_WALK_SPEED);
	}
	
	/// <summary>
	/// Returns the route whose first waypoint is closest to the position, or null for an empty
	/// list.
	/// </summary>
	private Route findNearestRouteStart(List<Route> routes, Vector3 position) {
		float distance = float.MaxValue;
		Route nearestRoute = null;
		foreach (Route route in routes) {
			WaypointScript waypoint = route.Waypoints[0];
			float nextDistance = Vector3.Distance (waypoint.Position, position);
			if (nextDistance < distance) {
				distance = nextDistance;
				nearestRoute = route;
			}
		}
		return nearestRoute;
	}
	
	
	/// <summary>
	/// The adult of the animal's stall, or null.
	/// </summary>
	private Animal GetMare(Animal mareOrFoal) {
		Animal mare = null;
		int stallNumber = stallNumberForAnimal (mareOrFoal);
		if (maresInCurrentBarnPerStall.ContainsKey(stallNumber)) {
			mare = maresInCurrentBarnPerStall [stallNumber];
		}
		return mare;
	}
	
	/// <summary>
	/// Modes are defined by components on the main camera. FixedUpdate polls this one.
	/// </summary>
	private bool IsFeedAndGroomingEnabled {
		get {
			return Camera.main.gameObject.GetComponent<FeedAndGroomScript> () != null;
		}
	}

	/// <summary>
	/// Adds the component only if absent.
	/// </summary>
	private void EnableFeedAndGrooming() {
		try {
			if (Camera.main.gameObject.GetComponent<FeedAndGroomScript> () == null) {
				Camera.main.gameObject.AddComponent<FeedAndGroomScript> ();
			}	
		} catch (System.Exception e) {
			Debug.Log (e);
		}
	}
		
	/// <summary>
	/// DestroyImmediate removes the component within this call, so IsFeedAndGroomingEnabled reads
	/// false at once.
	/// </summary>
	private void DisableFeedAndGrooming() {
		try {
			FeedAndGroomScript feedAndGroomScript = Camera.main.gameObject.GetComponent<FeedAndGroomScript> ();
			if (feedAndGroomScript != null) {
				DestroyImmediate (feedAndGroomScript);
			}	
		} catch (System.Exception e) {
			Debug.Log (e);
		}
	}

	private bool IsLungingEnabled {
		get {
			return Camera.main.gameObject.GetComponent<LongeLineTrainingScript> () != null;
		}
	}
	
	/// <summary>
	/// Reconfigures the animal, route and speed limit even if the component already existed.
	/// </summary>
	private void EnableLunging(Animal animal) {
		try {
			LongeLineTrainingScript longeLineTrainingScript = Camera.main.gameObject.GetComponent<LongeLineTrainingScript> ();
			if (longeLineTrainingScript == null) {
				longeLineTrainingScript = Camera.main.gameObject.AddComponent<LongeLineTrainingScript> ();
			}
			longeLineTrainingScript.animal = animal;
			if (lungingRoute != null) {
				longeLineTrainingScript.lungingRoute = lungingRoute.GetComponent<Route>();
			}
			longeLineTrainingScript.speedLimit = lungingSpeedLimit;
		} catch (System.Exception e) {
			Debug.Log (e);
		}
	}
	
	/// <summary>
	/// Immediate removal makes IsLungingEnabled false within the same GUI pass.
	/// </summary>
	private void DisableLunging() {
		try {
			LongeLineTrainingScript longeLineTrainingScript = Camera.main.gameObject.GetComponent<LongeLineTrainingScript> ();
			if (longeLineTrainingScript != null) {
				DestroyImmediate(longeLineTrainingScript);
			}
		} catch (System.Exception e) {
			Debug.Log (e);
		}
	}	
	
	/// <summary>
	/// InsideStall is the closer barn camera used while feeding and grooming. MultiBigPaddockCenter
	/// uses the paddock camera markers.
	/// </summary>
	private enum CameraLocations
	{
		AerialView,
		Barn,
		InsideStall,
		SmallPaddock,
		BigPaddock,
		FixedView,
		MultiBigPaddockCenter
	}
}
