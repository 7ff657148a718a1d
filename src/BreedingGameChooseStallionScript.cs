/*
 * Runs the barn stage of a breeding game in Unity, where the player steps the camera from stall to
 * stall, picks a stallion, opens its stall door and watches it walk out and along a route to the
 * breeding paddock. The flow is a state machine on gameState. OnGUI draws hints and menus and
 * handles the pan buttons, Update turns horizontal drags into camera sliding, and FixedUpdate
 * moves the camera and door and assigns routes. The picking, door-collision and route-event
 * handlers move the game into the next state. Barn and stall numbers are shared by all of these,
 * saved to Settings, and used with animalsInCurrentBarn, which a coroutine fills in stall order.
 * When the stallion arrives, control passes either to the breeding paddock or to an added
 * BreedingGameChooseMareScript component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;


public class BreedingGameChooseStallionScript : BreedingGameBase
{
    /// <summary>
    /// Local z offset the stall door slides to, reached 2 seconds into OpenStallDoorInProgress.
    /// </summary>
    const float DOOR_OPEN_TRANSLATION = 2.3f;
	/// <summary>
	/// Camera height above the stall centre, in the stall's own frame; both camera placement
	/// methods use it.
	/// </summary>
	const float cameraY = 1.5f;

	/// <summary>
	/// One-based barn number; together with the stall number it is written back to Settings on
	/// every change.
	/// </summary>
	int currentBarnNumber = 1;
	/// <summary>
	/// One-based stall number; the animal in that stall is animalsInCurrentBarn[currentStallNumber
	/// - 1].
	/// </summary>
	int currentStallNumber = 1;
	int numStallsPerBarn = 9;
	/// <summary>
	/// With two barns, the pan handlers' decrement on barn 1 and increment on barn 2 both wrap
	/// around to the other barn.
	/// </summary>
	int numBarns = 2;

	/// <summary>
	/// Distance the camera sits behind the stall centre, along the stall's backward axis.
	/// </summary>
	float cameraDistanceFromStallCenter = 7f;

	/// <summary>
	/// Start point of the camera lerp in MoveCameraToCurrentStall; it is refreshed just before each
	/// stall change.
	/// </summary>
	Vector3 cameraPositionBeforeStallChange;

	/// <summary>
	/// Door of the current stall. It is looked up again on every ChooseStallion tick, and replaced
	/// by the touched object when the door is opened by hand.
	/// </summary>
	GameObject currentStallDoor;

	/// <summary>
	/// Filled by the loading coroutine in the order the names come back, so element i stands in
	/// stall i + 1.
	/// </summary>
	List<Animal> animalsInCurrentBarn = new List<Animal>();

    Animal currentStallion;
    AnimalBehavior currentStallionAnimalBehavior;
    /// <summary>
    /// Kept so that route events from AnimalBrain can be matched to these routes by reference.
    /// </summary>
    Route routeOutOfStall, routeToBreedingPaddock;

	/// <summary>
	/// Stays at MinValue until the first pan, so the first camera move sees a huge elapsed time and
	/// jumps straight to the stall.
	/// </summary>
	DateTime changeStallStartDateTime = DateTime.MinValue;

	/// <summary>
	/// Finds the child named "Stall" + n + "Center" under the current place, e.g. n = 3 gives
	/// "Stall3Center".
	/// </summary>
	Transform StallCenter(int stallNumber) {
		return GameObjectUtils.SearchHierarchy (CurrentPlace.transform, "Stall"+stallNumber+"Center");
	}

	float ChangeStallTransitionSeconds {
		get {
			// Stall 6 gets a 3 second transition; every other stall gets 1.2 seconds.
			return (currentStallNumber == 6 ? 3f : 1.2f);
		}
	}

	/// <summary>
	/// Holds the near clip plane while the stallion is followed closely; it is restored at waypoint
	/// 2 of the paddock route.
	/// </summary>
	float savedCameraNearClipPlane = 0.3f;

	/// <summary>
	/// Time and count of impulses applied to the door; the time limits pushes to one per 0.3 s, and
	/// the count lowers the impulse strength.
	/// </summary>
	DateTime lastTimeForceApliedToDoor = DateTime.MinValue;
	int numTimesStallDoorHit = 0;

	/// <summary>
	/// The scene and place name hint is shown for the first 3 seconds after this time.
	/// </summary>
	DateTime scriptStartedDateTime;

    /// <summary>
    /// Break force given to the door joint when the stallion starts walking out while the joint is
    /// still in place.
    /// </summary>
    float stallDoorBrakeForce = 700f;

	/// <summary>
	/// False when the mares and foals paddock is full. It then hides ChooseForBreeding, skips
	/// haltering and changes the stall hint.
	/// </summary>
	bool breedingEnabled = true;

    /// <summary>
    /// Sets up the barn view: it works out which barn and stall to show, places the camera there at
    /// once, then starts loading the barn's animals.
    /// </summary>
    void Start()
	{
        base.Start ();

		// Nothing else is set up when the base start reports a redirect to another scene.
		if (redirectedToOtherScene) {return;}

        scriptStartedDateTime = DateTime.Now;
		// Removed again in OnDestroy.
		pickGameObjectScript.GameObjectSelectedEventHandler += HandleGameObjectSelectedEventHandler;

		// Free camera: zoom-and-pan stays off until a stallion is chosen for breeding or leaves
		// its stall.
		zoomAndPanScript.setTarget(null);
        zoomAndPanScript.enabled = false;

        // load settings
        gameState = BreedingGameState.ChangeStall;
        // Saved barn by default; a selected stallion from this scene overrides it below.
        currentBarnNumber = Settings.BreedingGameSettings.SelectedBarnNumberOnBreedingPaddock;

        // if stallion exists - move camera to his stall
        try
        {
            // The barn is taken from the last character of the scene holding the selected male,
            // e.g. a scene name ending in "2" gives barn 2. If that character is not a digit,
            // int.Parse throws, the catch logs it, and the saved barn is kept.
            if (!String.IsNullOrEmpty(NavigationController.GameParams.SelectedAnimalName))
            {
                Pedigree pedigreeWithMaleAnimalWhoChosenForBreeding = SpritePackages.LoadAnimalPedigree(NavigationController.GameParams.SelectedAnimalName);
                if (pedigreeWithMaleAnimalWhoChosenForBreeding != null && pedigreeWithMaleAnimalWhoChosenForBreeding.gender == Gender.Male)
                {
                    var animalNames = BreedingSceneNames.AnimalNamesInSceneBarns(SceneManager.GetActiveScene().name);
                    // Only males whose names are among this scene's barn animals are looked up.
                    if (animalNames.Contains(pedigreeWithMaleAnimalWhoChosenForBreeding.name))
                    {
                        string sceneameWithMaleAnimalWhoChosenForBreeding = SpritePackages.FindSceneWhereAnimalIs(pedigreeWithMaleAnimalWhoChosenForBreeding.name);
                        if (!string.IsNullOrEmpty(sceneameWithMaleAnimalWhoChosenForBreeding))
                        {
                            string barnNumber = sceneameWithMaleAnimalWhoChosenForBreeding.Substring(sceneameWithMaleAnimalWhoChosenForBreeding.Length - 1, 1);
                            currentBarnNumber = int.Parse(barnNumber);
                            Settings.BreedingGameSettings.SelectedBarnNumberOnBreedingPaddock = currentBarnNumber;
                            Settings.BreedingGameSettings.Save();
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }

        currentPlaceName = StallionsBarnName(currentBarnNumber);

        // Saved stall; the loading coroutine replaces it with the selected animal's stall if that
        // animal is found in the barn.
        currentStallNumber = Settings.BreedingGameSettings.SelectedStallNumberInBarnOnBreedingPaddock;

		// The camera is snapped into place first and its position is recorded as the start of any
		// later lerp.
		GoToCurrentStallImmediately ();

		cameraPositionBeforeStallChange = Camera.main.transform.position;

		// Worked out once at start, so the paddock becoming full or free later does not change it
		// here.
		breedingEnabled = !IsMaresAndFoalsPaddockFull();

        // Animals come in over several frames; OnGUI waits for HerdFactory.herdCreated before
        // using them.
        LoadAnimalsInsideBarnAsync();
    }

	/// <summary>
	/// Calls the base cleanup and unsubscribes the picking handler, so the picker no longer calls
	/// into this destroyed component.
	/// </summary>
	new void OnDestroy() {
		base.OnDestroy ();
		if (pickGameObjectScript != null)
		{
			pickGameObjectScript.GameObjectSelectedEventHandler -= HandleGameObjectSelectedEventHandler;
		}
	}

    /// <summary>
    /// Draws hints and menus for the current state and acts on the command chosen. Any exception is
    /// logged instead of being thrown out of the GUI pass.
    /// </summary>
    void OnGUI()
    {
	    try
        {
	        base.OnGUI();

	        // The rects from the last pass are kept. The selection handler ignores taps inside
	        // either list, so a tap on a control just drawn or just removed does not select an
	        // object behind it.
	        previousControlsBoxRects = controlsBoxRects;
	        controlsBoxRects = new List<Rect>();

	        if (GameController.PlayerIsTakingSnapshot) {return;}

	        if (slidingHideGUI) {return;}

	        // For the first 3 seconds only the scene and place name hint is drawn, e.g. a scene
	        // name with spaces added, "With" lowered, and the barn name on a second line.
	        if (scriptStartedDateTime.AddSeconds(3) > DateTime.Now)
	        {
		        gui.ShowHint(UIUtils.AddSpacesToSentence(SceneManager.GetActiveScene().name + "\n" + currentPlaceName, false).Replace("With", "with"));
		        return;
	        }

		        // wait until herd created because else game will crash when execution of this method is earlier than the herd creation
		        if (!HerdFactory.herdCreated) {return;}

	        // Builds the command list. With nothing selected it offers scene-level commands; with
	        // an animal selected it offers animal commands.
	        if (gameState == BreedingGameState.ChooseStallion)
	        {
		        Animal currentAnimal = null;
		        BreedingMenuCommand command = BreedingMenuCommand.None;
		        List<BreedingMenuCommand> commands = new List<BreedingMenuCommand>();

		        if (string.IsNullOrEmpty(selectedAnimalName))
		        {
			        commands.Add(BreedingMenuCommand.Paddock);
			        commands.Add(BreedingMenuCommand.Places);
			        commands.Add(BreedingMenuCommand.Menu);
		        }
		        else
		        {
			        currentAnimal = HerdFactory.GetHerdAnimal(selectedAnimalName);
			        if (currentAnimal != null)
			        {
				        // In contest mode a competition component is added once, and the selection
				        // is cleared so it is not added again on the next pass.
				        if (EnterContestMode) {
					        var script = this.gameObject.AddComponent<PrepareHorseForCompetitionScript>();
					        script.animal = currentAnimal;
					        script.parentScript = this;

					        selectedAnimalName = null;
				        }

				        else
				        {
					        // An open pedigree dialog is drawn first, and a command it returns
					        // takes the place of the common menu. HideDialog closes it and counts
					        // as no command.
					        if (pedigreeGUI != null)
					        {
						        List<Rect> r;
						        command = pedigreeGUI.Draw(out r);
						        if (command == BreedingMenuCommand.HideDialog)
						        {
							        Destroy(pedigreeGUI);
							        pedigreeGUI = null;
							        command = BreedingMenuCommand.None;
						        }
						        controlsBoxRects.AddRange(r);
					        }

					        if (CanMoveAnimalOnSceneToOtherScene(currentAnimal))
					        {
						        commands.Add(BreedingMenuCommand.MoveToOtherPlace);
					        }
					        // The Pedigree command is offered only while the dialog is closed.
					        if (pedigreeGUI == null)
					        {
						        commands.Add(BreedingMenuCommand.Pedigree);
					        }
					        commands.Add(BreedingMenuCommand.Customize);
				        }
				        // Breeding is offered only when it is enabled and the selected animal is
				        // not related to the mare already chosen for breeding.
				        if (breedingEnabled && !AreRelatives(selectedAnimalName, NavigationController.GameParams.SelectedMareNameForBreeding))
				        {
					        commands.Add(BreedingMenuCommand.ChooseForBreeding);
				        }
				        commands.Add(BreedingMenuCommand.HideMenu);
			        }
		        }

		        // draw current animal controls
		        if (command == BreedingMenuCommand.None)
		        {
			        // The common menu is drawn only when the pedigree dialog did not already
			        // return a command.
			        TextAlignment textAlignment = TextAlignment.Center;
			        List<Rect> r;
			        command = gui.DrawSimpleCommonMenu(commands, currentAnimal, out r, textAlignment);
			        controlsBoxRects.AddRange(r);
		        }

		        switch (command)
		        {
			        // menu commands
			        case BreedingMenuCommand.Paddock:
				        MoveCameraToMaresPaddock();
				        break;
			        case BreedingMenuCommand.Places:
				        ShowGoToSceneDialog();
				        break;
			        case BreedingMenuCommand.Menu:
				        NavigationController.GoNext(1);
				        break;
			        // animal menu commands
			        case BreedingMenuCommand.MoveToOtherPlace:
				        ShowChooseSceneToMoveHorseDialog(currentAnimal);
				        break;
			        case BreedingMenuCommand.Pedigree:
				        // Any open dialog is replaced by a fresh one for the current animal.
				        if (pedigreeGUI != null) {Destroy(pedigreeGUI); pedigreeGUI = null;}
				        pedigreeGUI = this.gameObject.AddComponent<PedigreeGUI>();
				        pedigreeGUI.pedigree = currentAnimal.GetPedigree();
				        // This lets the dialog return MakeSportHorse, which is handled below.
				        pedigreeGUI.showsMakeSportHorseButton = true;
				        break;
			        case BreedingMenuCommand.MakeSportHorse:
				        if (pedigreeGUI != null)
				        {
					        Destroy(pedigreeGUI);
					        pedigreeGUI = null;
				        }
				        var makeSportHorseScript = this.gameObject.AddComponent<BreedingMakeSportHorseScript>();
				        makeSportHorseScript.pedigree = currentAnimal.GetPedigree();
				        break;
			        case BreedingMenuCommand.TakePortraitPhoto:
				        if (pedigreeGUI != null)
				        {
					        Destroy(pedigreeGUI);
					        pedigreeGUI = null;
				        }
				        var script1 = this.gameObject.AddComponent<TakeAnimalPhotoScript>();
				        script1.animalGameObject = currentAnimal.gameObject;
				        script1.takeAnimalPhotoMode = TakeAnimalPhotoScript.TakeAnimalPhotoMode.Portrait;
				        script1.parentScript = this;
				        break;
			        case BreedingMenuCommand.TakePreviewPhoto:
				        if (pedigreeGUI != null)
				        {
					        Destroy(pedigreeGUI);
					        pedigreeGUI = null;
				        }
				        var script2 = this.gameObject.AddComponent<TakeAnimalPhotoScript>();
				        script2.animalGameObject = currentAnimal.gameObject;
				        script2.takeAnimalPhotoMode = TakeAnimalPhotoScript.TakeAnimalPhotoMode.Preview;
				        script2.parentScript = this;
				        break;
			        case BreedingMenuCommand.Customize:
				        GoToCustomizeScene(selectedAnimalName);
				        break;
			        case BreedingMenuCommand.ChooseForBreeding:
				        // The camera starts orbiting the stall centre from a fixed preset, and the
				        // state moves on to waiting for the door to be touched. The stallion
				        // itself was stored when it was tapped.
				        zoomAndPanScript.target = StallCenter (currentStallNumber);
				        zoomAndPanScript.currentCameraPreset.altitude = 2.1f;
				        zoomAndPanScript.currentCameraPreset.angleVertical = 2f;
				        zoomAndPanScript.currentCameraPreset.distance = 10f;
				        zoomAndPanScript.enabled = true;
				        gameState = BreedingGameState.OpenStallDoor;
				        break;
			        case BreedingMenuCommand.Compete:
				        break;
			        case BreedingMenuCommand.HideMenu:
				        selectedAnimalName = null;
				        break;
		        }

		        // Every command closes the pedigree dialog unless it is Pedigree itself. Every
		        // command except ChooseForBreeding puts the state back to ChooseStallion.
		        if (command != BreedingMenuCommand.None)
		        {
			        if (command != BreedingMenuCommand.Pedigree)
			        {
				        if (pedigreeGUI != null)
				        {
					        Destroy(pedigreeGUI);
					        pedigreeGUI = null;
				        }
			        }

			        if (command != BreedingMenuCommand.TimeMachine)
			        {
				        GrowthManagerScript.controlsEnabled = false;
				        GrowthManagerScript.settingsEnabled = false;
			        }

			        if (command != BreedingMenuCommand.ChooseForBreeding)
			        {
				        gameState = BreedingGameState.ChooseStallion;
			        }

			        // cancel route - stop animal on pedigreeGUI collider touch event
			        if (currentAnimal != null)
			        {
				        currentAnimal.routeGoal = null;
				        if (currentAnimal.currentGoal is RouteGoal)
				        {
					        currentAnimal.currentGoal = null;
				        }
			        }
		        }
	        }
	        else if (gameState == BreedingGameState.TakeStallionToBreedingPaddock)
	        {
		        // Once the stallion is past the first waypoint of its paddock route, a TimeMachine
		        // button is offered. It puts the stallion at the start waypoint of the in-paddock
		        // route, stops it, and finishes the walk at once.
		        var currentStallion = this.currentStallion;
		        if (currentStallion != null && currentStallion.routeGoal != null && currentStallion.routeGoal.routeToFollow.Name.Contains("RouteToBreedingPaddock")
				    && currentStallion.routeGoal.currentWaypointIndex > 0)
		        {
			        var commands = new List<BreedingMenuCommand> {BreedingMenuCommand.TimeMachine};
			        List<Rect> __;
			        var command = gui.DrawSimpleCommonMenu(commands, currentStallion, out __);
			        controlsBoxRects.AddRange(__);
			        switch (command)
			        {
				        case BreedingMenuCommand.TimeMachine:
					        var route = GetRoute("Routes/BreedingRouteInBreedingPaddockStallion");
					        currentStallion.gameObject.transform.position = route.StartWaypoint.transform.position;
					        currentStallion.gameObject.transform.rotation = route.StartWaypoint.transform.rotation;
					        zoomAndPanScript.MoveCameraImmediately();
					        currentStallion.gameObject.GetComponent<AnimalBehavior>().CancelCurrentGoal();
					        currentStallion.currentSpeed = 0;
					        currentStallion.smoothedSpeed = 0;

					        HandleStallionEnteredBreedingPaddock();
					        // Returns early so the walking hint below is not drawn in the same
					        // pass.
					        return;
			        }
		        }
	        }

	        if (gameState == BreedingGameState.ChooseStallion)
	        {
		        // A stall counts as occupied when the barn has at least that many animals, e.g.
		        // with 5 animals stall 6 only shows "Stall 6".
		        if (animalsInCurrentBarn.Count >= currentStallNumber)
		        {
			        if (string.IsNullOrEmpty(selectedAnimalName))
			        {
				        if (EnterContestMode)
				        {
					        gui.ShowHint(TextManager.GetText("Choose me to enter competition\n") + NavigationController.GameParams.SelectedContest.Title);
				        }
				        else if (breedingEnabled)
				        {
					        var name = animalsInCurrentBarn[currentStallNumber - 1].GetPedigree().name;
					        // The time each name is first shown is recorded, so the greeting hint
					        // appears for 12 seconds and the shorter hint appears after that.
					        if (!sayHiAnimalNameDateTimeDictionary.ContainsKey(name))
					        {
						        sayHiAnimalNameDateTimeDictionary.Add(name, DateTime.Now);
					        }
					        if (sayHiAnimalNameDateTimeDictionary[name].AddSeconds(12) > DateTime.Now)
					        {
						        gui.ShowHint("Hi! My name is " + name + ".\nChoose me for breeding!");
					        }
					        else
					        {
						        gui.ShowHint(name + " \nChoose me for breeding!");
					        }
				        }
				        else
				        {
					        gui.ShowHint("Mares and foals barn\nis full at the moment");
				        }
			        }
		        }
		        else
		        {
			        gui.ShowHint(TextManager.GetText("Stall ") + currentStallNumber.ToString());
		        }
		        var command = gui.DrawPanControls();
		        if (command == PanDirection.Left)
		        {
			        // Stepping to a neighbouring stall records the camera's start point and the
			        // time, then lets FixedUpdate glide the camera there in the ChangeStall state.
			        if (currentStallNumber > 1)
			        {
				        currentStallNumber--;
				        cameraPositionBeforeStallChange = Camera.main.transform.position;
				        changeStallStartDateTime = DateTime.Now;
				        EnableAnimatorOnAnimalsAroundCurrentStall();
				        Settings.BreedingGameSettings.SelectedStallNumberInBarnOnBreedingPaddock = currentStallNumber;
				        Settings.BreedingGameSettings.Save();
				        gameState = BreedingGameState.ChangeStall;
			        }
			        else
			        {
				        // proceed to prev barn
				        if (currentBarnNumber > 1)
				        {
					        currentBarnNumber--;
				        }
				        else
				        {
					        // if it is first barn - go to last
					        currentBarnNumber++;
				        }

				        // get animal count
				        var animalNames = SpritePackages.AnimalNamesOnPaddockOnCurrentScene(StallionsBarnName(currentBarnNumber));
				        // select last stall
				        currentStallNumber = Mathf.Clamp(animalNames.Count, 1, numStallsPerBarn);

				        Settings.BreedingGameSettings.SelectedStallNumberInBarnOnBreedingPaddock = currentStallNumber;
				        Settings.BreedingGameSettings.Save();

				        // The new barn is shown at once; no glide is used between barns.
				        ChangeBarn();

			        }
		        }
		        else if (command == PanDirection.Right)
		        {
			        // Panning right past the last stall goes to stall 1 of the other barn.
			        if (currentStallNumber < numStallsPerBarn)
			        {
				        currentStallNumber++;
				        cameraPositionBeforeStallChange = Camera.main.transform.position;
				        changeStallStartDateTime = DateTime.Now;
				        EnableAnimatorOnAnimalsAroundCurrentStall();
				        Settings.BreedingGameSettings.SelectedStallNumberInBarnOnBreedingPaddock = currentStallNumber;
				        Settings.BreedingGameSettings.Save();
				        gameState = BreedingGameState.ChangeStall;
			        }
			        else
			        {
				        // proceed to next barn
				        if (currentBarnNumber < numBarns)
				        {
					        currentBarnNumber++;
				        }
				        else
				        {
					        // if it is last barn - go to first
					        currentBarnNumber--;
				        }
				        currentStallNumber = 1;

				        Settings.BreedingGameSettings.SelectedStallNumberInBarnOnBreedingPaddock = currentStallNumber;
				        Settings.BreedingGameSettings.Save();

				        ChangeBarn();
			        }
		        }
	        }
	        else if (gameState == BreedingGameState.OpenStallDoor)
	        {
		        if (!EnterContestMode)
		        {
			        gui.ShowHint("Touch the door to open");
		        }
	        }
	        else if (gameState == BreedingGameState.StallionGoesOutOfStall)
	        {
		        gui.ShowHint("I am going out of stall");
	        }
	        else if (gameState == BreedingGameState.TakeStallionToBreedingPaddock)
	        {
		        gui.ShowHint("I am going to the breeding paddock");
	        }
        }
        catch (Exception ex)
        {
	        Debug.Log(ex);
        }
    }

	/// <summary>
	/// In ChooseStallion, turns a horizontal drag into sliding the camera along the stalls and, on
	/// release, settles on the nearest stall.
	/// </summary>
	protected void Update()
	{
        base.Update();

		try
		{
			if (gameState == BreedingGameState.ChooseStallion)
			{
				TouchEvents touchEvent = ScreenUtils.GetCurrentTouchEvent();
				Vector2 touchLocation = ScreenUtils.GetCurrentTouchPosition();

				switch (touchEvent)
				{
					case TouchEvents.Began:
                        // A slide starts only if the chat did not take the touch and its y is
                        // above a third of the screen height.
                        if (!ChatScript.handleEventAtScreenPoint(touchLocation) && touchLocation.y > Screen.height / 3f)
						{
							slideTouchDownPosition = touchLocation;
							slideTouchDownStallNumber = currentStallNumber;
							slideTouchDownCameraPosition = Camera.main.transform.position;
							sliding = true;
						}
						break;
					case TouchEvents.Moved:
						if (sliding)
						{
							float distance = touchLocation.x - slideTouchDownPosition.x;
							// Moving more than 1% of the screen width hides the GUI. It also
							// pauses the ChangeStall camera glide in FixedUpdate.
							if (Mathf.Abs(distance) > Screen.width / 100f)
							{
								slidingHideGUI = true;
							}
							Vector3 directionVector;
							// Mathf.RoundToInt(4.5f) rounds to even and gives 4, so slides
							// starting in stalls 1 to 5 use the spacing of stalls 1 and 2. Slides
							// from stalls 6 to 9 use the spacing of stalls 8 and 9.
							if (slideTouchDownStallNumber <= Mathf.RoundToInt(numStallsPerBarn / 2f) + 1)
							{
								directionVector = StallCenter(2).position - StallCenter(1).position;
							}
							else
							{
								directionVector = StallCenter(numStallsPerBarn).position - StallCenter(numStallsPerBarn -1).position;
							}
							// A drag the full screen width moves the camera three stall spacings,
							// opposite to the drag. For example, dragging right by half the width
							// moves it 1.5 spacings toward stall 1.
							Camera.main.transform.position = slideTouchDownCameraPosition - 3f * directionVector * distance / Screen.width;
						}
						break;
					case TouchEvents.None:
					case TouchEvents.Ended:
						if (sliding)
						{
							// The stall whose centre is nearest a point 7 units in front of the
							// camera becomes the current stall.
							var viewerWatchPoint = Camera.main.transform.position + Camera.main.transform.TransformDirection(Vector3.forward) * 7;
							var index = 0;
							var minDistance = float.MaxValue;
							for (var i = 1; i <= numStallsPerBarn; i++)
							{
								var stall = StallCenter(i);
								var distance = Vector3.Distance(viewerWatchPoint, stall.position);
								if (distance < minDistance)
								{
									index = i;
									minDistance = distance;
								}
							}
							if (index > 0)
							{
								currentStallNumber = index;
							}

							// The camera is pulled toward the chosen stall only when the nearest
							// centre is more than 4 units away. Long after the last stall change,
							// the elapsed-time term makes that single step reach the stall.
							if (minDistance > 4f)
							{
								MoveCameraToCurrentStall();
							}

							pickGameObjectScript.enabled = true;
							gameState = BreedingGameState.ChooseStallion;
							sliding = false;
							slidingHideGUI = false;
						}
						break;
					default: break;
				}
			}
		}
		catch (Exception ex)
		{
			Debug.Log(ex);
		}
	}

	/// <summary>
	/// Runs the timed part of each state: camera glide, door marker and slide, and route assignment
	/// once the stallion starts moving.
	/// </summary>
	void FixedUpdate()
	{
		switch (gameState) {
		case BreedingGameState.ChangeStall:
	        // Selection is cleared and picking stays off while the camera moves between stalls.
	        selectedAnimalName = null;

            pickGameObjectScript.enabled = false;

		        if (!slidingHideGUI)
		        {
			        MoveCameraToCurrentStall();

			        // After the transition time, an animal that knows its owner greets the camera.
			        // Picking is switched back on here only for an occupied stall. For an empty
			        // stall it is switched on by the ChooseStallion branch on the next tick.
			        if (SecondsSinceGameStateChange > ChangeStallTransitionSeconds)
			        {
				        if (animalsInCurrentBarn.Count >= currentStallNumber)
				        {
					        var pedigree = animalsInCurrentBarn[currentStallNumber - 1].GetPedigree();
					        var name = pedigree.name;
					        GameObject obj = HerdFactory.GetHerdAnimalGameObject(name);
					        if (pedigree.knowsOwner)
					        {
						        AnimalBehavior animalBehavior = obj.GetComponent<AnimalBehavior>();
						        animalBehavior.GreetOwner(Camera.main.transform.position, true);
					        }
					        pickGameObjectScript.enabled = true;
				        }
				        gameState = BreedingGameState.ChooseStallion;
			        }
		        }
		
	        break;
		case BreedingGameState.ChooseStallion:
			pickGameObjectScript.enabled = true;

			// Looked up every tick, so a door tap later finds the current stall's door.
			currentStallDoor = GameObjectUtils.SearchHierarchy (CurrentPlace.transform, "Stall" + currentStallNumber + "Door").gameObject;
	        break;
		case BreedingGameState.OpenStallDoor:
			// Particles mark the door while the game waits for it to be touched.
			if (SecondsSinceLastTimeParticlesEmitted > 0.1f)
			{
				EmitParticles(currentStallDoor.transform.position + currentStallDoor.transform.forward * 0.5f + currentStallDoor.transform.up * 0.5f);
			}

			// timeout
			if (SecondsSinceGameStateChange > 5)
			{
				gameState = BreedingGameState.StallionGoesOutOfStall;
			}
	        break;
		case BreedingGameState.OpenStallDoorInProgress:
			if (SecondsSinceGameStateChange < 2)
			{
				// The door slides linearly over 2 seconds. For example, at 1 second alpha is 0.5
				// and z is 2.3 × 0.5 = 1.15. The rotation is held at zero while it slides.
				float alpha = (float)SecondsSinceGameStateChange / 2f;

				float z = DOOR_OPEN_TRANSLATION * alpha;

				currentStallDoor.transform.localPosition = new Vector3(currentStallDoor.transform.localPosition.x,
				                                                       currentStallDoor.transform.localPosition.y,
				                                                       z);

				currentStallDoor.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
			}
			else
			{
				gameState = BreedingGameState.StallionGoesOutOfStall;
			}
	        break;
		case BreedingGameState.StallionGoesOutOfStall:
			// A null routeGoal means no route is running yet. The route is assigned here once, and
			// the route event handler moves the state on when it finishes.
			if (currentStallion.routeGoal == null)
			{
                routeOutOfStall = GetRoute("StallionsBarn" + currentBarnNumber + "/RouteOutOfStall" + currentStallNumber);
                AssignRoute(routeOutOfStall, currentStallion);
				currentStallDoor = GameObjectUtils.SearchHierarchy (CurrentPlace.transform, "Stall" + currentStallNumber + "Door").gameObject;
				// When the door was not opened by hand, its joint gets a finite break force, so
				// the stallion's pushes can tear it loose.
				if (currentStallDoor.GetComponent<Joint>() != null)
				{
                    currentStallDoor.GetComponent<Joint>().breakForce = stallDoorBrakeForce;
				}
			}
	        break;
		case BreedingGameState.TakeStallionToBreedingPaddock:
			if (currentStallion.routeGoal == null)
			{
				// The route is looked up by barn, e.g. barn 2 gives
				// "Routes/StallionsBarn2RouteToBreedingPaddock".
				routeToBreedingPaddock = GetRoute("Routes/StallionsBarn" + currentBarnNumber + "RouteToBreedingPaddock");

		        AssignRoute(routeToBreedingPaddock, currentStallion);
	        }
	        break;
		default: break;
		}
	}

	/// <summary>
	/// While the stallion walks out, pushes the stall door away when the stallion touches it, at
	/// most once per 0.3 s. With exactly one contact point the door is also turned.
	/// </summary>
	void HandleOnCollisionEnterEvent(Collision collision)
	{
		if (gameState == BreedingGameState.StallionGoesOutOfStall)
		{
			if ((DateTime.Now - lastTimeForceApliedToDoor).TotalSeconds > 0.3f)
			{
				int numberOfContactPointsWithDoor = 0;
				foreach (ContactPoint contact in collision.contacts)
				{
					if (contact.otherCollider.gameObject == currentStallDoor)
					{
						numberOfContactPointsWithDoor++;
					}
				}

				if (numberOfContactPointsWithDoor == 1)
				{
					currentStallDoor.transform.localRotation = Quaternion.Euler(currentStallDoor.transform.localRotation.x, 20, -45);
				}

				if (numberOfContactPointsWithDoor > 0)
				{
					if (currentStallDoor.GetComponent<Rigidbody>() != null)
					{
						// The impulse along the stallion's forward direction drops with each hit:
						// 1300, then 1050, then 800 for every later hit.
						float forceMultiplier = 1300 - ((numTimesStallDoorHit < 2 ? numTimesStallDoorHit : 2) * 250);
						currentStallDoor.GetComponent<Rigidbody>().AddForce(currentStallion.Forward * forceMultiplier, ForceMode.Impulse);
					}

					lastTimeForceApliedToDoor = DateTime.Now;
					numTimesStallDoorHit++;
					// The door is retagged once it has been hit.
					currentStallDoor.tag = "Terrain";
				}
			}
		}
	}

	/// <summary>
	/// Handles a tap on an object. A tapped animal becomes the candidate stallion in
	/// ChooseStallion, and a tapped door is opened in OpenStallDoor.
	/// </summary>
	void HandleGameObjectSelectedEventHandler(Vector2 screenPoint, Vector3 worldPoint, GameObject obj, GameObject root, Animal animal)
	{
		// Taps during the first two frames after the script is enabled are ignored.
		if (numFramesAfterScriptEnabled < 2) return;
		// Screen y is flipped into GUI coordinates, where y grows downward, before the point is
		// tested against the control rects.
		Vector2 realScreenPoint = new Vector2(screenPoint.x, Screen.height - screenPoint.y);
		foreach (Rect currentRect in controlsBoxRects) {
			if (currentRect.Contains (realScreenPoint)) {
				return;
			}
		}

		foreach (Rect previousRect in previousControlsBoxRects) {
			if (previousRect.Contains(realScreenPoint)) {
				return;
			}
		}

		foreach (Rect panControlsRect in panControlsRects) {
			if (panControlsRect.Contains(realScreenPoint)) {
				return;
			}
		}

		// Taps taken by the growth, skybox or chat overlays are not passed on to the scene.
		if (GrowthManagerScript.handleEventAtScreenPoint(screenPoint) || SkyboxManagerScript.handleEventAtScreenPoint(screenPoint) || ChatScript.handleEventAtScreenPoint(screenPoint)) {return;}

		if (animal != null)
		{
			// The name is recorded in every state, but only ChooseStallion acts on an animal tap.
			selectedAnimalName = animal.Name;
			switch (gameState)
			{   case BreedingGameState.ChooseStallion:
                GameObject animalObj = HerdFactory.GetHerdAnimalGameObject(animal.Name);
                AnimalBehavior animalBehavior = animalObj.GetComponent<AnimalBehavior>();
                // The animal's barn position is cleared and its collisions are routed to the door
                // handler. It then stops its current goal and rears as feedback.
                animalBehavior.animal.barnMandatoryPosition = Vector3.zero;
					animalBehavior.OnCollisionEnterEvent += HandleOnCollisionEnterEvent;
                animalBehavior.CancelCurrentGoal();
                ActionParams p = new ActionParams(0.6f, 1f);
                animalBehavior.Rear(p);

                currentStallionAnimalBehavior = animalBehavior;
                currentStallion = currentStallionAnimalBehavior.animal;

                // Stored in the game params so the barn reopens at this animal's stall if the
                // scene is loaded again before breeding finishes.
                NavigationController.GameParams.SelectedAnimalName = animal.Name;

                EmitParticles(worldPoint);

                // When breeding is enabled, only the chosen animal keeps a halter.
                if (breedingEnabled)
                        {
                            UnhalterAllAnimals ();

                            HalterAnimal(animalObj);
			}
			    break;
            }
		}
		else
		{
			switch (gameState)
			{
                case BreedingGameState.ChooseStallion: break;
                // Any object whose name contains "door" in any letter case counts as the door.
                case BreedingGameState.OpenStallDoor: if (obj.name.ToLowerInvariant().Contains("door")) {
					currentStallDoor = obj;

					// remove door sticking
					UnityEngine.Object.Destroy(currentStallDoor.GetComponent<Joint>());
					UnityEngine.Object.Destroy(currentStallDoor.GetComponent<Rigidbody>());
				
					EmitParticles(worldPoint);
				
					gameState = BreedingGameState.OpenStallDoorInProgress;
				}
			    break;
			}
		}
	}

	/// <summary>
	/// Moves the stallion's walk forward on route events, matching the stored routes by reference,
	/// since every barn animal's brain reports to this handler.
	/// </summary>
	void HandlePaddockRouteEventDelegate(RouteEventArgs args)
	{
		switch (gameState)
		{
			case BreedingGameState.StallionGoesOutOfStall:
				if (args.route == routeOutOfStall)
				{
					if (args.type == RouteEventTypes.Finished)
					{
						// When the stallion leaves the stall, the camera switches to a close side
						// view that follows it. The near clip plane is raised to 1 until waypoint
						// 2.
						zoomAndPanScript.setTarget(currentStallion.gameObject.transform);
						zoomAndPanScript.currentCameraPreset = new CameraPreset (CameraPresetTypes.Side);
						zoomAndPanScript.currentCameraPreset.distance = 2.7f;
						zoomAndPanScript.currentCameraPreset.altitude = 1.5f;
						zoomAndPanScript.currentCameraPreset.angleVertical = 0f;
						zoomAndPanScript.frontPan = 0.8f;
						zoomAndPanScript.enabled = true;
						zoomAndPanScript.MoveCameraImmediately ();
                        savedCameraNearClipPlane = Camera.main.nearClipPlane;
                        Camera.main.nearClipPlane = 1f;
						gameState = BreedingGameState.TakeStallionToBreedingPaddock;
					}
				}
			break;
			case BreedingGameState.TakeStallionToBreedingPaddock:
				if (args.route == routeToBreedingPaddock)
				{
					if (args.type == RouteEventTypes.Checkpoint)
					{
						// At waypoint 2 the camera changes to the route preset, the near plane is
						// restored, and the stallion switches from barn behaviour to wildlife
						// behaviour.
						if (args.waypointIndex == 2)
						{
                            Camera.main.nearClipPlane = savedCameraNearClipPlane;
                            zoomAndPanScript.ApplyCameraPreset(new CameraPreset(CameraPresetTypes.Route), 9f);
							currentStallion.barnBehaviourEnabled = false;
							currentStallion.wildlifeBehaviorEnabled = true;
						}
						else if (args.waypointIndex == 7)
						{
							// voice
							currentStallionAnimalBehavior.Neigh(ActionParams.RandomActionParams);

							// look the direction where stallion is gone
							GameObject obj = HerdFactory.GetHerdAnimalGameObject(NavigationController.GameParams.SelectedMareNameForBreeding);
							// The chosen mare, if present in the herd, turns toward the stallion
							// for 8 seconds' worth of turning.
							if (obj != null)
							{
								AnimalBehavior animalBehavior = obj.GetComponent<AnimalBehavior>();
								animalBehavior.TurnTowards(currentStallion.GetPosition(), 8f);
							}
						}
					}

					// Reaching the end of the route, or using TimeMachine in OnGUI, ends up in the
					// same arrival step.
					if (args.type == RouteEventTypes.Finished)
					{
						HandleStallionEnteredBreedingPaddock();
					}
				}
			break;
		}
	}

	/// <summary>
	/// Records the stallion for breeding and makes it known to its owner, so later stall visits
	/// trigger the greeting. It then saves the pedigree and moves on.
	/// </summary>
	void HandleStallionEnteredBreedingPaddock()
	{
        NavigationController.GameParams.SelectedStallionNameForBreeding = currentStallion.Name;

        // Cleared so the next barn load does not jump to this stallion's stall.
        NavigationController.GameParams.SelectedAnimalName = null;
        currentStallion.GetPedigree().knowsOwner = true;
        currentStallion.GetPedigree().greetsOwnerByNeighing = true;

        SpritePackages.SaveAnimalPedigree(currentStallion.GetPedigree(), currentStallion.Name);

        gameState = BreedingGameState.StallionAndMarePlayTogether;

		// With the mare in the herd the game goes to the breeding paddock; otherwise it goes back
		// to choosing a mare.
		if (HerdFactory.MareForBreedingExistsInHerd)
        {
			GoToBreedingPaddock ();
        }
        else
        {
			MoveCameraToMaresPaddock ();
		}
	}

	/// <summary>
	/// Hands control to a newly added mare-choosing component. clearHerdOnDestroy is switched off
	/// before this component removes itself. Unity's Destroy takes effect at the end of the frame.
	/// </summary>
	void MoveCameraToMaresPaddock() {
		zoomAndPanScript.setTarget (null);
		this.gameObject.AddComponent<BreedingGameChooseMareScript>();

		clearHerdOnDestroy = false;

		Destroy (this);
	}

	/// <summary>
	/// Switches the view to the barn in currentBarnNumber: it clears the selection, snaps the
	/// camera, saves the barn and reloads the animals.
	/// </summary>
	void ChangeBarn() {
		selectedAnimalName = null;
		currentPlaceName = StallionsBarnName (currentBarnNumber);
		
		GoToCurrentStallImmediately ();
				
		Settings.BreedingGameSettings.SelectedBarnNumberOnBreedingPaddock = currentBarnNumber;
		Settings.BreedingGameSettings.Save ();

		LoadAnimalsInsideBarnAsync ();
	}

	/// <summary>
	/// Glides the camera toward the stall. x is the progress of the target along the path from the
	/// recorded start point. The Lerp clamps x at 1, so the target reaches the stall after 1/1.33
	/// of the transition time.
	/// </summary>
	void MoveCameraToCurrentStall() {
		var stallCenter = StallCenter(currentStallNumber);

		float secondsFromLastStallChange = (float)(DateTime.Now - changeStallStartDateTime).TotalSeconds;
		// For example, with a 1.2 s transition and 0.6 s elapsed, x = 1.33 × 0.6 / 1.21 ≈ 0.66.
		float x = 1.33f * secondsFromLastStallChange / (0.01f + ChangeStallTransitionSeconds);
		var stallRotation = stallCenter.transform.rotation;
		var directionMove = Vector3.Lerp (cameraPositionBeforeStallChange, 
		                              stallCenter.transform.position + stallRotation  * ((-Vector3.forward) * cameraDistanceFromStallCenter +    Vector3.up * cameraY + Vector3.right * 0.1f), 
		                              x);

		// The base speed is 5 / 1.21 ≈ 4.13 per second. Once x passes 1, 0.5·x⁶ is added. At 1.2
		// s, x ≈ 1.319, so the speed is about 4.13 + 2.63 ≈ 6.77. With a 0.02 s step, that is
		// about 0.135 of the remaining distance per tick.
		float moveCameraSpeed = 5f / (0.01f + ChangeStallTransitionSeconds);
		if (x > 1) 
		{
			var i = x;
			moveCameraSpeed += 0.5f * i * i * i * i * i*i;
		}
		Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, directionMove, moveCameraSpeed * Time.fixedDeltaTime);
		Camera.main.transform.rotation = Quaternion.Lerp(Camera.main.transform.rotation, stallRotation, moveCameraSpeed * Time.fixedDeltaTime);
	}

	/// <summary>
	/// Puts the camera at the same stall offset used by the glide, with no interpolation.
	/// </summary>
	void GoToCurrentStallImmediately() {
		var stallCenter = StallCenter(currentStallNumber);

		var stallRotation = stallCenter.transform.rotation;
		var cameraPosition = stallCenter.transform.position + stallRotation  * ((-Vector3.forward) * cameraDistanceFromStallCenter +    Vector3.up * cameraY + Vector3.right * 0.1f);

		Camera.main.transform.position = cameraPosition;
		Camera.main.transform.rotation = stallRotation;
	}

	/// <summary>
	/// The barn name is captured when the coroutine starts.
	/// </summary>
	void LoadAnimalsInsideBarnAsync () {
		StartCoroutine (LoadAnimalsInsideBarnCoroutine (currentPlaceName));
	}

	/// <summary>
	/// Replaces the herd with this barn's animals, spreading the work over frames. herdCreated is
	/// false while loading, so OnGUI skips the herd-dependent parts.
	/// </summary>
	IEnumerator LoadAnimalsInsideBarnCoroutine (string barnName) {

		yield return null;

		// clear current herd except breeding mare
		yield return StartCoroutine(ClearAllAnimalsInHerdExceptBreedingMareCouroutine());
		yield return null;
		yield return null;
		Resources.UnloadUnusedAssets();
		yield return null;
		yield return null;
		HerdFactory.herdCreated = false;

		// load new herd			
		var names = SpritePackages.AnimalNamesOnPaddockOnCurrentScene (barnName);
		// A new list is created, so animals from the previous barn are no longer indexed by stall.
		animalsInCurrentBarn = new List<Animal> ();

		yield return null;

		int stallNumber = 1;
		foreach (string name in names) {
			// Each animal is placed 0.25 units to the right of its stall centre. Names fill stalls
			// 1, 2, 3 and so on in the order they are returned.
			Vector3 herdCenter = StallCenter(stallNumber).position + StallCenter(stallNumber).TransformDirection(Vector3.right)*0.25f;
			
			GameObject obj = HerdFactory.AddAnimal (name, AnimalTypes.Horse, herdCenter, 0.5f);
			
			yield return null;

			AnimalBehavior ab = obj.GetComponent<AnimalBehavior>();
			ab.animal.wildlifeBehaviorEnabled = false;
			ab.animal.barnBehaviourEnabled = true;
            ab.animal.barnMandatoryPosition = obj.transform.position;

			animalsInCurrentBarn.Add (ab.animal);

			AnimalBrain brain = obj.GetComponent<AnimalBrain>();
			// Every barn animal reports route events to the shared handler, which filters them by
			// route.
			brain.RouteEventDelegate += HandlePaddockRouteEventDelegate;

			// If the animal selected elsewhere is in this barn, its stall becomes current and the
			// camera snaps to it.
			if (!string.IsNullOrEmpty (NavigationController.GameParams.SelectedAnimalName) && string.Equals (name, NavigationController.GameParams.SelectedAnimalName)) {
				// select animal
				currentStallNumber = stallNumber;
				
				Settings.BreedingGameSettings.SelectedStallNumberInBarnOnBreedingPaddock = currentStallNumber;
				Settings.BreedingGameSettings.Save();

				GoToCurrentStallImmediately();
			}
			
			yield return null;
			stallNumber++;
		}

        try
        {
            // A chosen mare that is missing from the herd but belongs to this scene is added,
            // haltered and set on the terrain at the BreedingPaddock object. Failures are logged
            // and loading carries on.
            if (!string.IsNullOrEmpty(NavigationController.GameParams.SelectedMareNameForBreeding)
                && HerdFactory.GetHerdAnimal(NavigationController.GameParams.SelectedMareNameForBreeding) == null)
            {
                var animalNames = BreedingSceneNames.AnimalNamesInSceneBarnsAndPaddocks(SceneManager.GetActiveScene().name);
                if (animalNames.Contains(NavigationController.GameParams.SelectedMareNameForBreeding))
                {
                    GameObject mare = HerdFactory.AddAnimal(NavigationController.GameParams.SelectedMareNameForBreeding);
                    HalterAnimal(mare);
                    Vector3 pos = GameObject.Find("BreedingPaddock").transform.position;
                    pos.y = TerrainSensoryData.SampleHeight(pos);
                    mare.transform.position = pos;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }

		HerdFactory.herdCreated = true;
		yield return null;
		// Cleared after loading, so the jump to the selected animal's stall happens only once.
		NavigationController.GameParams.SelectedAnimalName = null;
		yield return null;
		EnableAnimatorOnAnimalsAroundCurrentStall ();
		yield return null;
	}

	/// <summary>
	/// Animals within two stalls of the current one animate in the physics loop and keep animating
	/// when off screen. The rest use normal updates with transform culling. For example, stall 5
	/// gives indices 2 to 6, which are stalls 3 to 7.
	/// </summary>
	void EnableAnimatorOnAnimalsAroundCurrentStall() {
		for (int i = 0; i < animalsInCurrentBarn.Count; i++) {
			Animator animator = animalsInCurrentBarn [i].gameObject.GetComponent<Animator> ();
			bool animalIsOnCurrentStallOrWithinTwoStallsAway = Mathf.Abs (currentStallNumber - 1 - i) < 3;
			animator.updateMode = animalIsOnCurrentStallOrWithinTwoStallsAway ? AnimatorUpdateMode.AnimatePhysics : AnimatorUpdateMode.Normal;
			animator.cullingMode = animalIsOnCurrentStallOrWithinTwoStallsAway ? AnimatorCullingMode.AlwaysAnimate : AnimatorCullingMode.CullUpdateTransforms;
		}
	}
}
