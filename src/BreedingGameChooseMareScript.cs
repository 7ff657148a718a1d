/*
 * Runs the mare-choosing part of the breeding game. The camera circles a ring of breed paddocks,
 * the player picks a mare, and the mare walks along named routes out of her paddock and into the
 * breeding paddock. Start restores the last paddock, or the paddock holding the animal named in
 * GameParams. FixedUpdate then runs a state machine on gameState, OnGUI turns menu commands into
 * state changes, and the pick handler and AnimalBrain route events move the flow forward. The
 * script hands off by adding BreedingGameChooseStallionScript or
 * BreedingGameStallionAndMarePlayTogether and destroying itself with clearHerdOnDestroy false, so
 * the loaded herd is kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class BreedingGameChooseMareScript : BreedingGameBase
{
	/// <summary>
	/// Breed whose paddock the camera faces. Start overwrites this value with the saved setting
	/// before anything reads it.
	/// </summary>
	private AnimalBreeds currentChooseMarePaddock = AnimalBreeds.Appaloosa;

	/// <summary>
	/// Breeds that have a mare paddock. Panning steps through the enum and skips values missing
	/// from this list, so the list must hold at least one value for the pan loops in OnGUI to end.
	/// </summary>
	private List<AnimalBreeds> marePaddockBreeds = new List<AnimalBreeds>
	{
		AnimalBreeds.Appaloosa,
		AnimalBreeds.Arabian,
		AnimalBreeds.Hanoverian,
		AnimalBreeds.Mustang,
		AnimalBreeds.Shire,
		AnimalBreeds.Thoroughbred,
		AnimalBreeds.Zebra,
		AnimalBreeds.ShetlandPony
	};

	/// <summary>
	/// Start angle for the camera swing in GoToCurrentPaddock. At startup it equals the current
	/// breed, so the first transition has no swing.
	/// </summary>
	private AnimalBreeds previousChooseMarePaddock;

	/// <summary>
	/// OnGUI shows the scene and place name hint for the first 3 seconds after this time.
	/// </summary>
	private DateTime scriptStartedDateTime;

	/// <summary>
	/// Set by ChangeMaresPaddock. FixedUpdate waits changePaddockTransitionSeconds past this time
	/// before swapping the herd.
	/// </summary>
	private DateTime changePaddockStartDateTime = DateTime.MinValue;

	private float changePaddockTransitionSeconds = 2f;

	/// <summary>
	/// True once the herd swap for the current transition has been triggered. It keeps FixedUpdate
	/// from reloading the herd on every step.
	/// </summary>
	private bool changePaddockAnimalsStarted;

	/// <summary>
	/// Set by ChangeMaresInPaddocks. Until then the camera only moves halfway toward the new
	/// paddock.
	/// </summary>
	private bool changePaddockAnimalsFinished;

	/// <summary>
	/// Set in SelectMareForBreedingCoroutine. Until then GetSelectedMareAnimal returns null.
	/// </summary>
	private GameObject selectedMareGameObject;

	/// <summary>
	/// The route fields below are kept so HandlePaddockRouteEventDelegate can tell, by reference,
	/// which route raised an event.
	/// </summary>
	private Route selectedMareRoute;

	private Route routeToBreedingPaddock;

	private Route routeToJumpBrakeFence;

	private Route mareRouteInBreedingPaddock;

	/// <summary>
	/// Horizontal distance from SceneCenter at which cameraPositionForMarePaddock places the
	/// camera.
	/// </summary>
	private float marePaddocksRadus = 129.2f;

	private float cameraY = 4.3f;

	/// <summary>
	/// Becomes true once the mare starts toward the breeding paddock or finishes the fence route.
	/// Only then does FixedUpdate close the door during TakeMareToBreedingPaddock.
	/// </summary>
	private bool canCloseMarePaddockDoor;

	/// <summary>
	/// Worked out once in Start. When false, ChooseForBreeding is not offered, door taps are
	/// ignored and OnGUI shows the barn-full hint.
	/// </summary>
	private bool breedingEnabled = true;

	private const float openDoorAngle = 170f;

	/// <summary>
	/// Reads the animal through the AnimalBehavior component on each call. Returns null before a
	/// mare has been chosen.
	/// </summary>
	private Animal GetSelectedMareAnimal()
	{
		return (selectedMareGameObject == null) ? null : selectedMareGameObject.GetComponent<AnimalBehavior>().animal;
	}

	/// <summary>
	/// The door counts as open from 85 degrees of local yaw, well short of the 170 degree target. A
	/// half-swung door already lets GoOutOfMarePaddock take the direct route.
	/// </summary>
	private bool IsCurrentPlaceDoorOpen
	{
		get
		{
			return CurrentPlaceDoor.transform.localRotation.eulerAngles.y > 85f;
		}
	}

	/// <summary>
	/// Searches the CurrentPlace hierarchy for "Door" on every access. Returns null when there is
	/// no current place.
	/// </summary>
	private GameObject CurrentPlaceDoor
	{
		get
		{
			return (CurrentPlace == null) ? null : GameObjectUtils.SearchHierarchy(CurrentPlace, "Door");
		}
	}

	/// <summary>
	/// Called on each fixed step during OpenPaddockDoor for up to 5 seconds. On the first call that
	/// finds joints, it removes the door's joints and rigidbodies so physics no longer holds the
	/// door. Each call then moves the rotation 0.75 × fixedDeltaTime of the remaining way to 170
	/// degrees; with a 0.02 s step that is 1.5% per step, so the door slows as it nears the target.
	/// </summary>
	private void OpenCurrentPlaceDoor()
	{
		if (CurrentPlaceDoor.transform.localRotation.eulerAngles.y < openDoorAngle)
		{
			Joint[] joints = CurrentPlaceDoor.GetComponentsInChildren<Joint>();
			// Rigidbodies are only removed when joints were found. A door with rigidbodies but no
			// joints keeps them.
			if (joints.Length > 0)
			{
				foreach (Joint joint in joints)
				{
					Object.Destroy(joint);
				}
				Rigidbody[] rigidbodies = CurrentPlaceDoor.GetComponentsInChildren<Rigidbody>();
				foreach (Rigidbody rigidbody in rigidbodies)
				{
					Object.Destroy(rigidbody);
				}
			}
			CurrentPlaceDoor.transform.localRotation = Quaternion.Lerp(CurrentPlaceDoor.transform.localRotation, Quaternion.Euler(0f, openDoorAngle, 0f), 0.75f * Time.fixedDeltaTime);
		}
	}

	/// <summary>
	/// Eases the door back toward 0 degrees by fixedDeltaTime of the remaining rotation per step.
	/// Only when the yaw reads 0 does it make the child rigidbodies non-kinematic and give each a
	/// FixedJoint that breaks at 1200 force or torque. The joint count check keeps joints from
	/// being added again on later steps.
	/// </summary>
	private void CloseCurrentPlaceDoor()
	{
		if (CurrentPlaceDoor.transform.localRotation.eulerAngles.y > 0f)
		{
			CurrentPlaceDoor.transform.localRotation = Quaternion.Lerp(CurrentPlaceDoor.transform.localRotation, Quaternion.Euler(0f, 0f, 0f), Time.fixedDeltaTime);
		}
		else
		{
			Joint[] joints = CurrentPlaceDoor.GetComponentsInChildren<Joint>();
			if (joints.Length == 0)
			{
				foreach (Rigidbody rigidbody in CurrentPlaceDoor.GetComponentsInChildren<Rigidbody>())
				{
					rigidbody.isKinematic = false;
					FixedJoint fixedJoint = rigidbody.gameObject.AddComponent<FixedJoint>();
					fixedJoint.breakForce = 1200f;
					fixedJoint.breakTorque = 1200f;
				}
			}
		}
	}

	/// <summary>
	/// The eight paddocks sit 45 degrees apart around SceneCenter, in the same order as
	/// marePaddockBreeds. Any other breed falls back to Appaloosa's 0 degrees.
	/// </summary>
	private float cameraYAngleDegreesForMarePaddock(AnimalBreeds breed)
	{
		switch (breed)
		{
		case AnimalBreeds.Appaloosa:
			return 0f;
		case AnimalBreeds.Arabian:
			return 45f;
		case AnimalBreeds.Hanoverian:
			return 90f;
		case AnimalBreeds.Mustang:
			return 135f;
		case AnimalBreeds.Shire:
			return 180f;
		case AnimalBreeds.Thoroughbred:
			return 225f;
		case AnimalBreeds.Zebra:
			return 270f;
		case AnimalBreeds.ShetlandPony:
			return 315f;
		default:
			return 0f;
		}
	}

	private Quaternion cameraRotationForMarePaddock(AnimalBreeds breed)
	{
		// Pitches the camera down 4.5 degrees and yaws it toward the breed's paddock.
		return Quaternion.Euler(4.5f, cameraYAngleDegreesForMarePaddock(breed), 0f);
	}

	/// <summary>
	/// Turns a yaw into a point on the camera circle, measured from +Z toward +X like Unity yaw, so
	/// the camera looks outward from the centre. Example: 90 degrees gives offsetX 129.2 and
	/// offsetZ 0, so the camera sits 129.2 units along +X at height 4.3, facing +X.
	/// </summary>
	private Vector3 cameraPositionForMarePaddock(float rotationDegrees)
	{
		float angleRadians = Mathf.Deg2Rad * rotationDegrees;
		float offsetX = marePaddocksRadus * Mathf.Sin(angleRadians);
		float offsetZ = marePaddocksRadus * Mathf.Cos(angleRadians);
		Vector3 sceneCenter = SceneCenter;
		return new Vector3(sceneCenter.x + offsetX, cameraY, SceneCenter.z + offsetZ);
	}

	/// <summary>
	/// Picks the starting paddock. A male named in GameParams who is in this scene's barns sends
	/// control straight to the stallion script. Any other named animal in this scene's paddocks
	/// selects the breed whose paddock name appears in that animal's scene name. Exceptions are
	/// logged, and the saved breed is used instead.
	/// </summary>
	private void Start()
	{
		base.Start();
		if (redirectedToOtherScene)
		{
			return;
		}
		currentChooseMarePaddock = Settings.BreedingGameSettings.SelectedMareBreedOnBreedingPaddock;
		if (!string.IsNullOrEmpty(NavigationController.GameParams.SelectedAnimalName))
		{
			try
			{
				Pedigree pedigree = SpritePackages.LoadAnimalPedigree(NavigationController.GameParams.SelectedAnimalName);
				if (pedigree != null)
				{
					if (pedigree.gender == Gender.Male)
					{
						if (BreedingSceneNames.AnimalNamesInSceneBarns(SceneManager.GetActiveScene().name).Contains(pedigree.name))
						{
							MoveCameraToStallionsBarn();
							return;
						}
					}
					else if (BreedingSceneNames.AnimalNamesInScenePaddocks(SceneManager.GetActiveScene().name).Contains(pedigree.name))
					{
						string sceneName = SpritePackages.FindSceneWhereAnimalIs(pedigree.name);
						if (!string.IsNullOrEmpty(sceneName))
						{
							// Checks every enum value, not only marePaddockBreeds. The first breed
							// in enum order whose paddock name matches wins and is saved.
							AnimalBreeds[] breeds = (AnimalBreeds[])Enum.GetValues(typeof(AnimalBreeds));
							foreach (AnimalBreeds breed in breeds)
							{
								if (sceneName.ToLowerInvariant().Contains(MarePaddockNameForBreed(breed).ToLowerInvariant()))
								{
									currentChooseMarePaddock = breed;
									Settings.BreedingGameSettings.SelectedMareBreedOnBreedingPaddock = breed;
									Settings.BreedingGameSettings.Save();
									break;
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Debug.Log(ex);
			}
		}
		// Taken before the herd loads, so the 3-second intro hint starts from here.
		scriptStartedDateTime = DateTime.Now;
		CreateGameAnimalsAtStartup();
		pickGameObjectScript.GameObjectSelectedEventHandler += HandleGameObjectSelectedEventHandler;
		// Checked only once. A paddock that fills or empties later does not change it while this
		// script lives.
		breedingEnabled = !IsMaresAndFoalsPaddockFull();
		gameState = BreedingGameState.ChangePaddock;
		previousChooseMarePaddock = currentChooseMarePaddock;
		// Places the camera exactly at the paddock with no easing. ChangeMaresPaddock then sets
		// previous and current to the same breed, so this first transition only swaps the herd
		// after the 2-second delay.
		Camera.main.transform.rotation = cameraRotationForMarePaddock(currentChooseMarePaddock);
		Camera.main.transform.position = cameraPositionForMarePaddock(Camera.main.transform.rotation.eulerAngles.y);
		ChangeMaresPaddock(currentChooseMarePaddock);
		Debug.Log(string.Concat("Color space = ", QualitySettings.activeColorSpace, ",  Rendering path = ", Camera.main.actualRenderingPath, ", antiAliasing = ", QualitySettings.antiAliasing));
	}

	/// <summary>
	/// Unsubscribes so pick events stop reaching this script after it destroys itself during a
	/// handoff.
	/// </summary>
	private void OnDestroy()
	{
		base.OnDestroy();
		if (pickGameObjectScript != null)
		{
			pickGameObjectScript.GameObjectSelectedEventHandler -= HandleGameObjectSelectedEventHandler;
		}
	}

	/// <summary>
	/// Runs the state machine on each physics step. Exceptions are logged so one failing step does
	/// not stop the steps after it.
	/// </summary>
	private void FixedUpdate()
	{
		try
		{
			switch (gameState)
			{
			case BreedingGameState.ChooseMare:
				if (pickGameObjectScript != null)
				{
					pickGameObjectScript.enabled = true;
				}
				if (zoomAndPanScript != null)
				{
					zoomAndPanScript.enabled = true;
				}
				break;
			// Input stays off while changing paddock. After the delay the herd is swapped, and the
			// camera moves first halfway, then all the way. Once it is within 1 unit, the animals
			// greet the camera, the zoom and pan preset is reset, and picking resumes in
			// ChooseMare.
			case BreedingGameState.ChangePaddock:
				if (zoomAndPanScript != null)
				{
					zoomAndPanScript.enabled = false;
				}
				if (pickGameObjectScript != null)
				{
					pickGameObjectScript.enabled = false;
				}
				if (!changePaddockAnimalsStarted)
				{
					// Cleared on every step until the swap starts, so the camera stays on the
					// halfway target until ChangeMaresInPaddocks has run.
					changePaddockAnimalsFinished = false;
					double totalSeconds = (DateTime.Now - changePaddockStartDateTime).TotalSeconds;
					if (totalSeconds > (double)changePaddockTransitionSeconds)
					{
						ChangeMaresInPaddocks();
						changePaddockAnimalsStarted = true;
					}
				}
				if (!changePaddockAnimalsFinished)
				{
					// A factor of 0.5 aims at the yaw midway between the old and new paddock.
					// Moving from Appaloosa to Arabian, the target is 22.5 degrees.
					GoToCurrentPaddock(0.5f);
				}
				else if (GoToCurrentPaddock(1f))
				{
					foreach (GameObject gameObject in HerdFactory.herd)
					{
						AnimalBehavior animalBehavior = gameObject.GetComponent<AnimalBehavior>();
						if (animalBehavior != null)
						{
							animalBehavior.GreetOwner(Camera.main.transform.position, false);
						}
					}
					zoomAndPanScript.DestroyEmptyTarget();
					zoomAndPanScript.InterruptSmoothActions();
					// Starts from an Auto preset, then switches it to Custom with a 4.5 degree
					// pitch, 1.5 altitude and 17 units distance, and rebuilds the empty target at
					// the camera's current position.
					zoomAndPanScript.currentCameraPreset = new CameraPreset(CameraPresetTypes.Auto);
					zoomAndPanScript.currentCameraPreset.type = CameraPresetTypes.Custom;
					zoomAndPanScript.currentCameraPreset.angleVertical = 4.5f;
					zoomAndPanScript.currentCameraPreset.angleHorizontal = 0f;
					zoomAndPanScript.currentCameraPreset.altitude = 1.5f;
					zoomAndPanScript.currentCameraPreset.distance = 17f;
					zoomAndPanScript.currentCameraPreset.rotateWithTarget = true;
					zoomAndPanScript.CreateEmptyTargetAtCurrentPosition();
					gameState = BreedingGameState.ChooseMare;
				}
				break;
			// Particles mark the door every 0.1 s, 1.5 units to its right. After 5 seconds without
			// a door tap the mare tries to leave by herself. If GoOutOfMarePaddock returns without
			// assigning a route, the state stays and the call repeats on every later step.
			case BreedingGameState.MareWaiting:
				if (SecondsSinceLastTimeParticlesEmitted > 0.1f)
				{
					EmitParticles(CurrentPlaceDoor.transform.position + CurrentPlaceDoor.transform.right * 1.5f);
				}
				if (SecondsSinceGameStateChange > 5.0)
				{
					GoOutOfMarePaddock();
				}
				break;
			// Opens the door for 5 seconds of this state, then sends the mare out the same way
			// MareWaiting does.
			case BreedingGameState.OpenPaddockDoor:
				if (SecondsSinceGameStateChange < 5.0)
				{
					OpenCurrentPlaceDoor();
				}
				else
				{
					GoOutOfMarePaddock();
				}
				break;
			case BreedingGameState.TakeMareToBreedingPaddock:
				if (canCloseMarePaddockDoor)
				{
					CloseCurrentPlaceDoor();
				}
				break;
			}
		}
		catch (Exception exception)
		{
			Debug.Log(exception);
		}
	}

	/// <summary>
	/// Swaps the rect lists each GUI pass. The pick handler ignores taps on controls drawn in this
	/// pass or the previous one.
	/// </summary>
	private void OnGUI()
	{
		base.OnGUI();
		try
		{
			previousControlsBoxRects = controlsBoxRects;
			controlsBoxRects = new List<Rect>();
			// Returns after the lists are reset, so nothing is drawn and no taps are blocked while
			// a snapshot is taken.
			if (GameController.PlayerIsTakingSnapshot)
			{
				return;
			}
			if (scriptStartedDateTime.AddSeconds(3.0) > DateTime.Now)
			{
				gui.ShowHint(UIUtils.AddSpacesToSentence(SceneManager.GetActiveScene().name + "\n" + currentPlaceName, false).Replace("With", "with"));
				return;
			}
			// herdCreated is false while LoadAnimalsInPaddock runs, so menus stay hidden during a
			// herd swap. Only the "Let's see" hint can show then, and only after the swap starts
			// and the breed has really changed.
			if (HerdFactory.herdCreated)
			{
				if (gameState == BreedingGameState.ChooseMare)
				{
					Animal animal = null;
					BreedingMenuCommand breedingMenuCommand = BreedingMenuCommand.None;
					List<BreedingMenuCommand> list = new List<BreedingMenuCommand>();
					// With nothing selected, the menu offers navigation only: Barn, Places and
					// Menu.
					if (string.IsNullOrEmpty(selectedAnimalName))
					{
						list.Add(BreedingMenuCommand.Barn);
						list.Add(BreedingMenuCommand.Places);
						list.Add(BreedingMenuCommand.Menu);
					}
					else
					{
						// If the selected name is not found in the herd, list stays empty and no
						// animal is passed to the menu.
						animal = HerdFactory.GetHerdAnimal(selectedAnimalName);
						if (animal != null)
						{
							// In contest mode, picking a horse adds the preparation script and
							// clears the selection, so this branch runs once per pick.
							if (EnterContestMode)
							{
								PrepareHorseForCompetitionScript prepareHorseForCompetitionScript = base.gameObject.AddComponent<PrepareHorseForCompetitionScript>();
								prepareHorseForCompetitionScript.animal = animal;
								prepareHorseForCompetitionScript.parentScript = this;
								selectedAnimalName = null;
							}
							else
							{
								// The open pedigree dialog draws first, and any command it returns
								// takes the place of the common menu. HideDialog closes the dialog
								// and leaves the common menu to draw.
								if (pedigreeGUI != null)
								{
									List<Rect> rects;
									breedingMenuCommand = pedigreeGUI.Draw(out rects);
									if (breedingMenuCommand == BreedingMenuCommand.HideDialog)
									{
										Object.Destroy(pedigreeGUI);
										pedigreeGUI = null;
										breedingMenuCommand = BreedingMenuCommand.None;
									}
									controlsBoxRects.AddRange(rects);
								}
								if (CanMoveAnimalOnSceneToOtherScene(animal))
								{
									list.Add(BreedingMenuCommand.MoveToOtherPlace);
								}
								if (pedigreeGUI == null)
								{
									list.Add(BreedingMenuCommand.Pedigree);
								}
								list.Add(BreedingMenuCommand.Customize);
								// Breeding is offered only when it is enabled and the mare is not
								// related to the stallion already chosen for breeding.
								if (breedingEnabled && !AreRelatives(selectedAnimalName, NavigationController.GameParams.SelectedStallionNameForBreeding))
								{
									list.Add(BreedingMenuCommand.ChooseForBreeding);
								}
							}
							list.Add(BreedingMenuCommand.HideMenu);
						}
					}
					if (breedingMenuCommand == BreedingMenuCommand.None)
					{
						List<Rect> rects2;
						breedingMenuCommand = gui.DrawSimpleCommonMenu(list, animal, out rects2);
						controlsBoxRects.AddRange(rects2);
					}
					// The switch also handles commands this method never adds to list, such as
					// MakeSportHorse or the photo commands; those can only come from the drawing
					// calls.
					switch (breedingMenuCommand)
					{
					case BreedingMenuCommand.Barn:
						NavigationController.GameParams.SelectedAnimalName = null;
						MoveCameraToStallionsBarn();
						break;
					case BreedingMenuCommand.Places:
						ShowGoToSceneDialog();
						break;
					case BreedingMenuCommand.Menu:
						NavigationController.GoNext(1);
						break;
					case BreedingMenuCommand.MoveToOtherPlace:
						ShowChooseSceneToMoveHorseDialog(animal);
						break;
					// Replaces any open pedigree dialog with a new one for the selected animal.
					case BreedingMenuCommand.Pedigree:
						if (pedigreeGUI != null)
						{
							Object.Destroy(pedigreeGUI);
							pedigreeGUI = null;
						}
						pedigreeGUI = base.gameObject.AddComponent<PedigreeGUI>();
						pedigreeGUI.showsMakeSportHorseButton = true;
						pedigreeGUI.pedigree = animal.GetPedigree();
						break;
					case BreedingMenuCommand.MakeSportHorse:
						if (pedigreeGUI != null)
						{
							Object.Destroy(pedigreeGUI);
							pedigreeGUI = null;
						}
						base.gameObject.AddComponent<BreedingMakeSportHorseScript>().pedigree = animal.GetPedigree();
						break;
					// The selection work runs in a coroutine that waits a frame before changing
					// the mare.
					case BreedingMenuCommand.ChooseForBreeding:
						StartCoroutine(SelectMareForBreedingCoroutine(animal));
						break;
					case BreedingMenuCommand.TakePortraitPhoto:
						if (pedigreeGUI != null)
						{
							Object.Destroy(pedigreeGUI);
							pedigreeGUI = null;
						}
						TakeAnimalPhotoScript portraitPhotoScript = base.gameObject.AddComponent<TakeAnimalPhotoScript>();
						portraitPhotoScript.animalGameObject = animal.gameObject;
						portraitPhotoScript.takeAnimalPhotoMode = TakeAnimalPhotoScript.TakeAnimalPhotoMode.Portrait;
						portraitPhotoScript.parentScript = this;
						break;
					case BreedingMenuCommand.TakePreviewPhoto:
						if (pedigreeGUI != null)
						{
							Object.Destroy(pedigreeGUI);
							pedigreeGUI = null;
						}
						TakeAnimalPhotoScript previewPhotoScript = base.gameObject.AddComponent<TakeAnimalPhotoScript>();
						previewPhotoScript.animalGameObject = animal.gameObject;
						previewPhotoScript.takeAnimalPhotoMode = TakeAnimalPhotoScript.TakeAnimalPhotoMode.Preview;
						previewPhotoScript.parentScript = this;
						break;
					case BreedingMenuCommand.Customize:
						GoToCustomizeScene(selectedAnimalName);
						break;
					case BreedingMenuCommand.Compete:
						break;
					case BreedingMenuCommand.HideMenu:
						selectedAnimalName = null;
						break;
					}
					// After any command, the pedigree dialog closes unless Pedigree was chosen,
					// growth controls are switched off unless TimeMachine was chosen, and the
					// animal's route goal is cleared. ChooseForBreeding still moves to MareChosen
					// a frame later, when its coroutine runs.
					if (breedingMenuCommand != BreedingMenuCommand.None)
					{
						if (breedingMenuCommand != BreedingMenuCommand.Pedigree && pedigreeGUI != null)
						{
							Object.Destroy(pedigreeGUI);
							pedigreeGUI = null;
						}
						if (breedingMenuCommand != BreedingMenuCommand.TimeMachine)
						{
							GrowthManagerScript.controlsEnabled = false;
							GrowthManagerScript.settingsEnabled = false;
						}
						gameState = BreedingGameState.ChooseMare;
						if (animal != null)
						{
							animal.routeGoal = null;
							if (animal.currentGoal is RouteGoal)
							{
								animal.currentGoal = null;
							}
						}
					}
				}
				else if (gameState == BreedingGameState.TakeMareToBreedingPaddock)
				{
					Animal selectedMareAnimal = GetSelectedMareAnimal();
					// The TimeMachine button shows only while the mare follows a route named
					// MareRouteToBreedingPaddock and has passed its first waypoint.
					if (selectedMareAnimal != null && selectedMareAnimal.routeGoal != null && selectedMareAnimal.routeGoal.routeToFollow.Name.Contains("MareRouteToBreedingPaddock") && selectedMareAnimal.routeGoal.currentWaypointIndex > 0)
					{
						List<Rect> rects3;
						BreedingMenuCommand breedingMenuCommand2 = gui.DrawSimpleCommonMenu(new List<BreedingMenuCommand>
						{
							BreedingMenuCommand.TimeMachine
						}, selectedMareAnimal, out rects3);
						controlsBoxRects.AddRange(rects3);
						if (breedingMenuCommand2 == BreedingMenuCommand.TimeMachine)
						{
							// Skips the walk. The mare is moved to the start of the route inside
							// the breeding paddock, the camera snaps to her, her goal and speeds
							// are reset, and that route is assigned.
							Route route = GetRoute("Routes/MareRouteInBreedingPaddock");
							selectedMareAnimal.gameObject.transform.position = route.StartWaypoint.transform.position;
							selectedMareAnimal.gameObject.transform.rotation = route.StartWaypoint.transform.rotation;
							zoomAndPanScript.MoveCameraImmediately();
							selectedMareGameObject.GetComponent<AnimalBehavior>().CancelCurrentGoal();
							selectedMareAnimal.currentSpeed = 0f;
							selectedMareAnimal.smoothedSpeed = 0f;
							AssignMareRouteInBreedingPaddock();
						}
					}
				}
				switch (gameState)
				{
				case BreedingGameState.ChooseMare:
					// Hint priority when nothing is selected: empty herd shows the place name,
					// then contest mode, then the breeding invitation.
					if (string.IsNullOrEmpty(selectedAnimalName))
					{
						if (HerdFactory.herd.Count == 0)
						{
							gui.ShowHint(UIUtils.AddSpacesToSentence(currentPlaceName, true));
						}
						else if (EnterContestMode)
						{
							gui.ShowHint(TextManager.GetText("Choose me to enter competition\n") + NavigationController.GameParams.SelectedContest.Title + "!");
						}
						else if (breedingEnabled)
						{
							gui.ShowHint(UIUtils.AddSpacesToSentence(currentChooseMarePaddock.ToString(), false) + " mare:\nChoose me for breeding!");
						}
					}
					else if (!EnterContestMode && !breedingEnabled)
					{
						gui.ForgetLastHint();
						gui.ShowHint("Mares and foals barn\nis full at the moment");
					}
					// Panning moves through enum values with wrap-around and skips breeds that
					// have no mare paddock, then starts a paddock transition.
					PanDirection panDirection = gui.DrawPanControls(out panControlsRects);
					if (panDirection == PanDirection.Left)
					{
						AnimalBreeds previousBreed = currentChooseMarePaddock;
						do
						{
							previousBreed = previousBreed.PreviousOrLast<AnimalBreeds>();
						}
						while (!marePaddockBreeds.Contains(previousBreed));
						ChangeMaresPaddock(previousBreed);
					}
					else if (panDirection == PanDirection.Right)
					{
						AnimalBreeds nextBreed = currentChooseMarePaddock;
						do
						{
							nextBreed = nextBreed.NextOrFirst<AnimalBreeds>();
						}
						while (!marePaddockBreeds.Contains(nextBreed));
						ChangeMaresPaddock(nextBreed);
					}
					break;
				case BreedingGameState.MareWaiting:
					if (!EnterContestMode)
					{
						gui.ShowHint("Please touch the door to open!");
					}
					break;
				case BreedingGameState.TakeMareToBreedingPaddock:
					if (GetSelectedMareAnimal() != null)
					{
						// Counts the mare as arrived within 14 units of the BreedingPaddock
						// object's position.
						if (Vector3.Distance(GetPaddock("BreedingPaddock").transform.position, GetSelectedMareAnimal().GetPosition()) < 14f)
						{
							string hint = "I am in the breeding paddock!";
							if (!HerdFactory.StallionForBreedingExistsInHerd)
							{
								hint += "\nChoose stallion from the barns for me!";
							}
							gui.ShowHint(hint);
						}
						else
						{
							gui.ShowHint("I am going to the breeding paddock");
						}
					}
					break;
				}
			}
			else if (gameState == BreedingGameState.ChangePaddock && changePaddockAnimalsStarted && previousChooseMarePaddock != currentChooseMarePaddock)
			{
				gui.ShowHint("Let's see the " + UIUtils.AddSpacesToSentence(currentChooseMarePaddock.ToString(), false) + " mares");
			}
		}
		catch (Exception exception)
		{
			Debug.Log(exception);
		}
	}

	/// <summary>
	/// Keeps the breeding stallion, loads the new paddock's horses and clears the passed-in animal
	/// name. It then sets the flag that lets the camera finish its move.
	/// </summary>
	private void ChangeMaresInPaddocks()
	{
		ClearAllAnimalsInHerdExceptBreedingStallion();
		LoadAnimalsInPaddock(currentPlaceName);
		NavigationController.GameParams.SelectedAnimalName = null;
		changePaddockAnimalsFinished = true;
	}

	/// <summary>
	/// Only records the transition. FixedUpdate does the work: herd swap after the delay, camera
	/// movement, then a return to ChooseMare. Saving the breed makes the next Start open on this
	/// paddock.
	/// </summary>
	private void ChangeMaresPaddock(AnimalBreeds breed)
	{
		selectedAnimalName = null;
		previousChooseMarePaddock = currentChooseMarePaddock;
		currentChooseMarePaddock = breed;
		currentPlaceName = MarePaddockNameForBreed(currentChooseMarePaddock);
		changePaddockStartDateTime = DateTime.Now;
		changePaddockAnimalsStarted = false;
		changePaddockAnimalsFinished = false;
		Settings.BreedingGameSettings.SelectedMareBreedOnBreedingPaddock = breed;
		Settings.BreedingGameSettings.Save();
		gameState = BreedingGameState.ChangePaddock;
	}

	/// <summary>
	/// Blends the two paddock rotations by lerpCoeff to get the target yaw, then moves the camera
	/// 10 × fixedDeltaTime of the way toward it (20% per step at 0.02 s). Returns true within 1
	/// unit. Example: blending Appaloosa to Arabian at 0.5 gives yaw 22.5 degrees, or about (49.4,
	/// 4.3, 119.4) from the centre.
	/// </summary>
	private bool GoToCurrentPaddock(float lerpCoeff)
	{
		Quaternion targetRotation = Quaternion.Lerp(cameraRotationForMarePaddock(previousChooseMarePaddock), cameraRotationForMarePaddock(currentChooseMarePaddock), lerpCoeff);
		Vector3 targetPosition = cameraPositionForMarePaddock(targetRotation.eulerAngles.y);
		float easeRate = 10f;
		Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, targetPosition, easeRate * Time.fixedDeltaTime);
		Camera.main.transform.rotation = Quaternion.Lerp(Camera.main.transform.rotation, targetRotation, easeRate * Time.fixedDeltaTime);
		return Vector3.Distance(targetPosition, Camera.main.transform.position) < 1f;
	}

	/// <summary>
	/// Ignores taps in the first 2 frames after enabling, taps on any drawn control, and taps taken
	/// by the growth, skybox or chat overlays.
	/// </summary>
	private void HandleGameObjectSelectedEventHandler(Vector2 screenPoint, Vector3 worldPoint, GameObject obj, GameObject root, Animal animal)
	{
		if (numFramesAfterScriptEnabled < 2L)
		{
			return;
		}
		// GUI rects have their origin at the top left and screen points at the bottom left. On a
		// 1080-pixel screen a tap at y 100 is checked as 980.
		Vector2 guiPoint = new Vector2(screenPoint.x, (float)Screen.height - screenPoint.y);
		foreach (Rect rect in controlsBoxRects)
		{
			if (rect.Contains(guiPoint))
			{
				return;
			}
		}
		foreach (Rect rect in previousControlsBoxRects)
		{
			if (rect.Contains(guiPoint))
			{
				return;
			}
		}
		foreach (Rect rect in panControlsRects)
		{
			if (rect.Contains(guiPoint))
			{
				return;
			}
		}
		if (GrowthManagerScript.handleEventAtScreenPoint(screenPoint) || SkyboxManagerScript.handleEventAtScreenPoint(screenPoint) || ChatScript.handleEventAtScreenPoint(screenPoint))
		{
			return;
		}
		// Tapping an animal records it as selected in any state, but the herd only changes in
		// ChooseMare or MareChosen. Then every animal drops its route and wildlife behaviour, and
		// all but the tapped one go back to barn behaviour.
		if (animal != null)
		{
			selectedAnimalName = animal.Name;
			BreedingGameState breedingGameState = gameState;
			if (breedingGameState != BreedingGameState.ChooseMare && breedingGameState != BreedingGameState.MareChosen)
			{
				return;
			}
			foreach (GameObject gameObject in HerdFactory.herd)
			{
				AnimalBehavior animalBehavior = gameObject.GetComponent<AnimalBehavior>();
				animalBehavior.animal.routeGoal = null;
				animalBehavior.animal.wildlifeBehaviorEnabled = false;
				if (animalBehavior.animal != animal)
				{
					animalBehavior.animal.barnBehaviourEnabled = true;
				}
			}
			EmitParticles(worldPoint);
		}
		else
		{
			// A tap on anything other than an animal matters only when it hits an object whose
			// name contains "door", in MareChosen or MareWaiting, with breeding enabled. That tap
			// starts opening the door.
			switch (gameState)
			{
			case BreedingGameState.MareChosen:
			case BreedingGameState.MareWaiting:
				if (obj.name.ToLowerInvariant().Contains("door") && breedingEnabled)
				{
					EmitParticles(worldPoint);
					gameState = BreedingGameState.OpenPaddockDoor;
					return;
				}
				break;
			}
			return;
		}
	}

	/// <summary>
	/// Chooses the mare and sends her toward her paddock door, waiting a frame between steps. The
	/// door route's Start event later switches to MareWaiting. In contest mode she is haltered but
	/// not sent anywhere.
	/// </summary>
	private IEnumerator SelectMareForBreedingCoroutine(Animal mare)
	{
		yield return null;
		mare.barnBehaviourEnabled = false;
		selectedMareGameObject = HerdFactory.GetHerdAnimalGameObject(mare.Name);
		NavigationController.GameParams.SelectedAnimalName = GetSelectedMareAnimal().Name;
		if (breedingEnabled)
		{
			gameState = BreedingGameState.MareChosen;
			UnhalterAllAnimals();
			HalterAnimal(selectedMareGameObject);
			yield return null;
			selectedMareGameObject.GetComponent<AnimalBehavior>().CancelCurrentGoal();
			yield return null;
			GetSelectedMareAnimal().backgroundAnimal = true;
			yield return null;
			if (!EnterContestMode)
			{
				selectedMareRoute = GetNearestRoute(GetSelectedMareAnimal().GetPosition(), "MareRouteToDoor");
				AssignRouteAsync(selectedMareRoute, GetSelectedMareAnimal());
			}
		}
		yield return null;
	}

	/// <summary>
	/// Tries "Routes/" + breed + routeName for every breed, for example
	/// Routes/ArabianMareRouteToDoor, and returns the route whose first waypoint is closest to pos.
	/// Returns null if none is found; on a tie the earlier breed wins.
	/// </summary>
	private Route GetNearestRoute(Vector3 pos, string routeName)
	{
		Route result = null;
		float nearestDistance = float.MaxValue;
		AnimalBreeds[] breeds = (AnimalBreeds[])Enum.GetValues(typeof(AnimalBreeds));
		foreach (AnimalBreeds breed in breeds)
		{
			string fullRouteName = "Routes/" + breed.ToString() + routeName;
			Route route = GetRoute(fullRouteName);
			if (route != null && route.Waypoints != null && route.Waypoints.Count > 0)
			{
				float distance = Vector3.Distance(pos, route.Waypoints[0].Position);
				if (distance < nearestDistance)
				{
					nearestDistance = distance;
					result = route;
				}
			}
		}
		return result;
	}

	private void LoadAnimalsInPaddock(string paddockName)
	{
		// Lowered during loading so OnGUI hides menus until the new herd is complete.
		HerdFactory.herdCreated = false;
		List<string> animalNames = SpritePackages.AnimalNamesOnPaddockOnCurrentScene(paddockName);
		Vector3 position = PaddockGameObject(paddockName).transform.FindChild("HerdCenter").position;
		foreach (string animalName in animalNames)
		{
			GameObject gameObject = HerdFactory.AddAnimal(animalName, AnimalTypes.Horse, position, 9f);
			// An animal facing within 60 degrees of the camera's forward direction has its yaw
			// mirrored, for example 30 degrees becomes -30.
			if (Mathf.Abs(Vector3.Angle(Camera.main.gameObject.transform.forward, gameObject.transform.forward)) < 60f)
			{
				gameObject.transform.rotation = Quaternion.Euler(gameObject.transform.rotation.eulerAngles.x, -gameObject.transform.rotation.eulerAngles.y, gameObject.transform.rotation.eulerAngles.z);
			}
			AnimalBehavior animalBehavior = gameObject.GetComponent<AnimalBehavior>();
			animalBehavior.animal.barnBehaviourEnabled = true;
			// Random.value lies in [0, 1], so about 30% of the loaded horses start grazing.
			if (UnityEngine.Random.value > 0.7f)
			{
				animalBehavior.Graze(ActionParams.RandomActionParams);
			}
			AnimalBrain animalBrain = gameObject.GetComponent<AnimalBrain>();
			// Every loaded animal reports to one handler, which tells the events apart by route
			// reference.
			animalBrain.RouteEventDelegate += HandlePaddockRouteEventDelegate;
		}
		try
		{
			// Adds the chosen stallion again, at terrain height in the breeding paddock, if he is
			// named, not already in the herd and belongs to this scene's barns or paddocks.
			if (!string.IsNullOrEmpty(NavigationController.GameParams.SelectedStallionNameForBreeding) && HerdFactory.GetHerdAnimal(NavigationController.GameParams.SelectedStallionNameForBreeding) == null && BreedingSceneNames.AnimalNamesInSceneBarnsAndPaddocks(SceneManager.GetActiveScene().name).Contains(NavigationController.GameParams.SelectedStallionNameForBreeding))
			{
				GameObject stallionGameObject = HerdFactory.AddAnimal(NavigationController.GameParams.SelectedStallionNameForBreeding);
				HalterAnimal(stallionGameObject);
				Vector3 breedingPaddockPosition = GameObject.Find("BreedingPaddock").transform.position;
				breedingPaddockPosition.y = TerrainSensoryData.SampleHeight(breedingPaddockPosition);
				stallionGameObject.transform.position = breedingPaddockPosition;
			}
		}
		catch (Exception exception)
		{
			Debug.Log(exception);
		}
		HerdFactory.herdCreated = true;
	}

	/// <summary>
	/// Links the mare's routes together: door route Start leads to waiting at the door; fence route
	/// Finished leads to the breeding paddock route; that route's Finished leads to the in-paddock
	/// route; the in-paddock route's Finished hands off to the play-together script if a stallion
	/// is present, otherwise to the stallion barn.
	/// </summary>
	private void HandlePaddockRouteEventDelegate(RouteEventArgs args)
	{
		if (args.route == selectedMareRoute && args.type == RouteEventTypes.Start)
		{
			GetSelectedMareAnimal().wildlifeBehaviorEnabled = false;
			GetSelectedMareAnimal().routeGoal = null;
			GetSelectedMareAnimal().currentSpeed = 0f;
			zoomAndPanScript.enabled = true;
			zoomAndPanScript.setTarget(CurrentPlaceDoor.transform.parent);
			gameState = BreedingGameState.MareWaiting;
		}
		if (args.route == routeToJumpBrakeFence && args.type == RouteEventTypes.Finished)
		{
			AssignRouteToBreedingPaddock();
			canCloseMarePaddockDoor = true;
			zoomAndPanScript.setTarget(selectedMareGameObject.transform);
			zoomAndPanScript.frontPan = 0.5f;
			zoomAndPanScript.ApplyCameraPreset(new CameraPreset(CameraPresetTypes.Route), 9f);
			zoomAndPanScript.enabled = true;
		}
		if (args.route == routeToBreedingPaddock)
		{
			if (args.type == RouteEventTypes.Start)
			{
				canCloseMarePaddockDoor = true;
				GetSelectedMareAnimal().barnBehaviourEnabled = true;
				zoomAndPanScript.setTarget(selectedMareGameObject.transform);
				zoomAndPanScript.frontPan = 0.5f;
				zoomAndPanScript.ApplyCameraPreset(new CameraPreset(CameraPresetTypes.Route), 9f);
				zoomAndPanScript.enabled = true;
			}
			else if (args.type == RouteEventTypes.Finished)
			{
				AssignMareRouteInBreedingPaddock();
			}
		}
		if (args.route == mareRouteInBreedingPaddock)
		{
			if (args.type == RouteEventTypes.Start)
			{
				GetSelectedMareAnimal().wildlifeBehaviorEnabled = false;
				zoomAndPanScript.currentCameraPreset.rotateWithTarget = false;
			}
			else if (args.type == RouteEventTypes.Finished)
			{
				if (HerdFactory.StallionForBreedingExistsInHerd)
				{
					zoomAndPanScript.setTarget(null);
					base.gameObject.AddComponent<BreedingGameStallionAndMarePlayTogether>();
					clearHerdOnDestroy = false;
					Object.Destroy(this);
				}
				else
				{
					NavigationController.GameParams.SelectedAnimalName = null;
					MoveCameraToStallionsBarn();
				}
			}
		}
	}

	/// <summary>
	/// Called when the walk to the breeding paddock finishes or TimeMachine is used. On the mare's
	/// first visit only, it picks random greeting flags and may give her an escape ability, then
	/// saves her pedigree.
	/// </summary>
	private void AssignMareRouteInBreedingPaddock()
	{
		GetSelectedMareAnimal().barnBehaviourEnabled = false;
		GetSelectedMareAnimal().wildlifeBehaviorEnabled = true;
		GetSelectedMareAnimal().routeGoal = null;
		GetSelectedMareAnimal().currentSpeed = 0f;
		NavigationController.GameParams.SelectedMareNameForBreeding = GetSelectedMareAnimal().Name;
		if (!GetSelectedMareAnimal().GetPedigree().knowsOwner)
		{
			GetSelectedMareAnimal().GetPedigree().knowsOwner = true;
			GetSelectedMareAnimal().GetPedigree().greetsOwnerByApproaching = Convert.ToBoolean(RandomUtils.RandomNumber(0, 1));
			GetSelectedMareAnimal().GetPedigree().greetsOwnerByJumping = Convert.ToBoolean(RandomUtils.RandomNumber(0, 1));
			GetSelectedMareAnimal().GetPedigree().greetsOwnerByNeighing = Convert.ToBoolean(RandomUtils.RandomNumber(0, 1));
			if (RandomUtils.RandomNumber(0, 10) > 4)
			{
				// Each escapeAbility value sets exactly one of the five flags and clears the
				// others. When the outer test fails, the flags keep their saved values.
				int escapeAbility = RandomUtils.RandomNumber(0, 4);
				GetSelectedMareAnimal().GetPedigree().canBreakPaddockBorder = (escapeAbility == 0);
				GetSelectedMareAnimal().GetPedigree().canBreakPaddockDoor = (escapeAbility == 1);
				GetSelectedMareAnimal().GetPedigree().canJumpPaddockBorder = (escapeAbility == 2);
				GetSelectedMareAnimal().GetPedigree().canJumpPaddockDoor = (escapeAbility == 3);
				GetSelectedMareAnimal().GetPedigree().canUnlockPaddockDoor = (escapeAbility == 4);
			}
			SpritePackages.SaveAnimalPedigree(GetSelectedMareAnimal().GetPedigree(), GetSelectedMareAnimal().GetPedigree().name);
		}
		mareRouteInBreedingPaddock = GetRoute("Routes/MareRouteInBreedingPaddock");
		AssignRouteAsync(mareRouteInBreedingPaddock, GetSelectedMareAnimal());
	}

	/// <summary>
	/// Hands control to the stallion-choosing script without clearing the herd.
	/// </summary>
	private void MoveCameraToStallionsBarn()
	{
		zoomAndPanScript.setTarget(null);
		base.gameObject.AddComponent<BreedingGameChooseStallionScript>();
		clearHerdOnDestroy = false;
		Object.Destroy(this);
	}

	/// <summary>
	/// With the door open, or if she can unlock it, she walks straight out. If she can break or
	/// jump the fence, she takes the fence route, and its Finished event assigns the breeding
	/// paddock route. If she can break or jump the door, she walks straight out. If she can do none
	/// of these, the method returns with no state change. Example: door closed and
	/// canJumpPaddockBorder true gives the fence route.
	/// </summary>
	private void GoOutOfMarePaddock()
	{
		if (IsCurrentPlaceDoorOpen)
		{
			AssignRouteToBreedingPaddock();
		}
		else if (GetSelectedMareAnimal().GetPedigree().canUnlockPaddockDoor)
		{
			AssignRouteToBreedingPaddock();
		}
		else if (GetSelectedMareAnimal().GetPedigree().canBreakPaddockBorder || GetSelectedMareAnimal().GetPedigree().canJumpPaddockBorder)
		{
			routeToJumpBrakeFence = GetNearestRoute(GetSelectedMareAnimal().GetPosition(), "MareRouteToBreakFence");
			AssignRouteAsync(routeToJumpBrakeFence, GetSelectedMareAnimal());
		}
		else
		{
			if (!GetSelectedMareAnimal().GetPedigree().canBreakPaddockDoor && !GetSelectedMareAnimal().GetPedigree().canJumpPaddockDoor)
			{
				return;
			}
			AssignRouteToBreedingPaddock();
		}
		gameState = BreedingGameState.TakeMareToBreedingPaddock;
	}

	private void AssignRouteToBreedingPaddock()
	{
		// Stored so the route event handler can recognise this route's Start and Finished events.
		routeToBreedingPaddock = GetNearestRoute(GetSelectedMareAnimal().GetPosition(), "MareRouteToBreedingPaddock");
		AssignRouteAsync(routeToBreedingPaddock, GetSelectedMareAnimal());
	}
}
