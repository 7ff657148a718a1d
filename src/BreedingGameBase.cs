/*
 * Base MonoBehaviour for the horse breeding scenes: it sets up quality, lighting, camera, API
 * client and background music on Start, then gives subclasses shared helpers for the breeding
 * flow. Subclasses drive the flow through the gameState property, whose setter records when the
 * state changed so timed steps can read SecondsSinceGameStateChange. Animals live in the static
 * HerdFactory.herd list and in place configs saved through SpritePackages; the helpers here create
 * the starting animals, clear the herd, assign routes, halter animals and move an animal to
 * another scene or place. Moving a horse takes three steps: pick a scene, pick a place in it
 * (skipped when only one selectable place exists), then move the animal and load that scene.
 * OnDestroy clears the herd unless clearHerdOnDestroy was turned off, which GoToBreedingPaddock
 * does before it hands control to its successor component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BreedingGameBase : MonoBehaviour {
	protected const float SLIDE_SPEED = 3.0f;
	protected string sceneName;
	protected string selectedAnimalName;
	protected string selectedAnimalNameToMove;
	
	/// <summary>
	/// States of the breeding flow, from choosing a mare and stallion through pregnancy to the mare
	/// and foal. Set them only through the gameState property so the change time is recorded.
	/// </summary>
	protected enum BreedingGameState {
		ChangePaddock,
		ChooseMare,
		MareChosen,
		MareWaiting,
		MareApproachingDoor,
		OpenPaddockDoor,
		TakeMareToBreedingPaddock,
		GoToStallionsBarn,
		ChangeStall,
		ChooseStallion,
		StallionApproachingDoor,
		OpenStallDoor,
		OpenStallDoorInProgress,
		CloseStallDoorInProgress,
		StallDoorOpened,
		StallDoorClosed,
		StallionGoesOutOfStall,
		TakeStallionToBreedingPaddock,
		StallionPlaysToImpressMare,
		MareLikesStallion,
		StallionAndMarePlayTogether,
		MarePregnant,
		TakeStallionBackToStallionBarn,
		TakeMareToPregnantMaresBarn,
		FeedMareInPregnantMaresBarn,
		FeedMareInPregnantMaresPaddock,
		FoalAppears,
		ChooseMareOrFoal,
		FeedMareAndFoal,
		TakeHorseToSmallPaddock,
		TakeMareAndFoalToMaresPaddockToPlay
	}
	
	/// <summary>
	/// Reset to 0 in OnEnable and OnDisable and raised once per OnGUI call. Unity may call OnGUI
	/// several times per frame, so this counts GUI passes rather than strict frames.
	/// </summary>
	protected long numFramesAfterScriptEnabled;
	/// <summary>
	/// Static, so the GUI skin loads once per process, not once per scene.
	/// </summary>
	private static bool guiSkinLoaded;
	protected BreedingGameGUI gui;
	protected PedigreeGUI pedigreeGUI;
	protected PickGameObject pickGameObjectScript;
	protected ZoomAndPanScene zoomAndPanScript;
	private BreedingGameState _gameState;
	protected string currentPlaceName;
	protected Vector3 slideTouchDownCameraPosition;
	protected bool sliding;
	protected bool slidingHideGUI;
	/// <summary>
	/// Screen rectangles of on-screen controls for subclasses, likely used to tell taps on controls
	/// apart from taps on the scene.
	/// </summary>
	protected List<Rect> controlsBoxRects = new List<Rect>();
	protected List<Rect> previousControlsBoxRects = new List<Rect>();
	protected List<Rect> panControlsRects = new List<Rect>();
	private DateTime lastTimeParticlesEmitted = DateTime.MinValue;
	/// <summary>
	/// Starts from DateTime.MinValue, so this is very large until EmitParticles is first called,
	/// and any "enough time has passed" check passes at once.
	/// </summary>
	protected double SecondsSinceLastTimeParticlesEmitted {
		get {
			return (DateTime.Now - lastTimeParticlesEmitted).TotalSeconds;
		}
	}
	private DateTime gameStateChangeDateTime = DateTime.MinValue;
	protected BreedingGameState gameState {
		get {
			return _gameState;
		}
		// Every assignment stamps the current time, even when the same state is set again, and
		// that restarts SecondsSinceGameStateChange.
		set {
			_gameState = value;
			gameStateChangeDateTime = DateTime.Now;
		}
	}
	protected double SecondsSinceGameStateChange {
		get {
			return (DateTime.Now - gameStateChangeDateTime).TotalSeconds;
		}
	}
	/// <summary>
	/// Looks up the current place by name on every access. It returns null when currentPlaceName
	/// matches no object in the scene.
	/// </summary>
	protected GameObject CurrentPlace {
		get {
			return PaddockGameObject (currentPlaceName);
		}
	}
	protected GameObject PaddockGameObject (string paddockName) {
		GameObject paddockObj = GameObject.Find (paddockName);
		return paddockObj;
	}
	/// <summary>
	/// Maps a breed to its mares paddock object name by adding "s", for example Arabian gives
	/// "Arabians". ShetlandPony is special-cased to "ShetlandPonies".
	/// </summary>
	protected string MarePaddockNameForBreed (AnimalBreeds breed) {
		if (breed == AnimalBreeds.ShetlandPony) {
			return "ShetlandPonies";
		}
		return breed.ToString () + "s";
	}
	protected string StallionsBarnName (int number) {
		return "StallionsBarn" + number;
	}

	protected GameObject GetPaddock (string paddockName) {
		GameObject paddock = GameObject.Find (paddockName);
		return paddock;
	}
	protected Vector3 SceneCenter {
		get {
			return new Vector3 (500, 0, 500);
		}
	}
	protected UnityEngine.Vector2 slideTouchDownPosition = new Vector2 ();
	protected int slideTouchDownStallNumber = 1;
	/// <summary>
	/// Finds the light object by hierarchy path on every access. It returns null when that object
	/// is absent, and callers check for this.
	/// </summary>
	protected Light DirectionalLight {
		get {
			GameObject directionalLightParent = GameObject.Find ("Lights/Directional light");
			if (directionalLightParent != null) {
				return directionalLightParent.GetComponent<Light> ();
			}
			return null;
		}
	}
	protected ApiClient apiClient;
	private Color sceneDefaultAmbientLightColor;
	protected AudioSource audioSource;
	protected List<string> audioClipNames;
	protected bool redirectedToOtherScene;
	protected bool destroying;
	/// <summary>
	/// True only while the selected game type is EnterHorseShow and a contest is selected. The
	/// Cancel button in OnGUI clears both values.
	/// </summary>
	public bool EnterContestMode {
		get {
			return (NavigationController.GameParams.SelectedGameType == GameTypes.EnterHorseShow &&
				NavigationController.GameParams.SelectedContest != null);
		}
	}
	private DateTime lastPlayDateTime = DateTime.MinValue;
	private bool musicPlayed;
	/// <summary>
	/// Maps an animal name to a time, for subclasses that want to limit how often an animal greets
	/// the player.
	/// </summary>
	protected Dictionary<string, DateTime> sayHiAnimalNameDateTimeDictionary = new Dictionary<string, DateTime>();
	
	/// <summary>
	/// Unity entry point. The whole body is wrapped so a failure is logged instead of leaving the
	/// component half set up with an unhandled exception.
	/// </summary>
	protected void Start () {
		try {
			useGUILayout = false;
			// When the saved scene choice differs from the loaded scene, load the saved scene and
			// stop here. In that case gui, apiClient, audioSource and the other fields stay unset,
			// and redirectedToOtherScene tells subclasses to skip their own setup.
			if (!String.IsNullOrEmpty (Settings.BreedingGameSettings.SelectedSceneName)) {
				if (!String.Equals (
					UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, 
					Settings.BreedingGameSettings.SelectedSceneName)) {
					NavigationController.ApplicationLoadLevel (Settings.BreedingGameSettings.SelectedSceneName);
					redirectedToOtherScene = true;
					return;
				}
			}
			sceneDefaultAmbientLightColor = RenderSettings.ambientLight;
			// The dark-scenes fix turns the directional light off here, and the
			// TurnOnDirectionalLight coroutine started at the end of Start turns it back on a
			// frame later.
			if (Settings.AppSettings.DarkScenesFixRequired) {
				if (DirectionalLight != null) {
					DirectionalLight.enabled = false;
				}
			}
			gui = new BreedingGameGUI ();
			try {
				// On handheld devices a saved quality level is applied only when it is a valid
				// index (0 up to names.Length - 1) and differs from the current one. A negative
				// saved value, for example -1, leaves the default in place.
				if (SystemInfo.deviceType == DeviceType.Handheld) {
					int defaultQualityLevel = QualitySettings.GetQualityLevel ();
					int savedQualityLevel = Settings.AppSettings.UserQualityLeveliOS;
					if (savedQualityLevel >= 0 &&
						savedQualityLevel != defaultQualityLevel &&
						savedQualityLevel < QualitySettings.names.Length) {
						QualityUtils.ApplyQualityLevel (savedQualityLevel);
						Debug.Log ("Changed quality level to " + savedQualityLevel);
					}
				}
				else {
					// computer.
					int defaultQualityLevel = QualitySettings.GetQualityLevel ();
					// On other devices the quality level named "Fantastic" is chosen by searching
					// the names. If no level has that name, nothing changes.
					for (int i = 0; i < QualitySettings.names.Length; i ++) {
						if (String.Equals (QualitySettings.names [i], "Fantastic")) {
							if (defaultQualityLevel != i) {
								QualitySettings.SetQualityLevel (i);
							}
							break;
						}
					}
				}
			}
			catch (Exception ex) {
				Debug.Log (ex);
			}
			App.breeding = true;
			MenuNavigationPath.NavigationPath = MenuNavigationPath.CreateBreedingNavigationPath ();
			NavigationController.Reset ();
			// Reuses PickGameObject and ApiClient components already on this object, or adds new
			// ones, so a scene that replaces one subclass with another does not stack duplicates.
			pickGameObjectScript = gameObject.GetComponent <PickGameObject> ();
			if (pickGameObjectScript == null) {
				pickGameObjectScript = gameObject.AddComponent <PickGameObject> ();
			}
			// Zoom and pan starts disabled with a limited vertical range. Subclasses enable it
			// when their state calls for it.
			zoomAndPanScript = Camera.main.GetComponent <ZoomAndPanScene> ();
			zoomAndPanScript.simpleMode = true;
			zoomAndPanScript.yMinLimit = -10.0f;
			zoomAndPanScript.yMaxLimit = 50.0f;
			zoomAndPanScript.enabled = false;
			apiClient = gameObject.GetComponent<ApiClient> ();
			if (apiClient == null) {
				apiClient = gameObject.AddComponent<ApiClient> ();
			}
			// Authenticates only when no static token exists yet, so later scenes reuse the token.
			if (String.IsNullOrEmpty (ApiClient.Token)) {
				apiClient.AuthenticateLocalUser (GetType ().ToString ());
			}
			audioSource = Camera.main.gameObject.GetComponent<AudioSource> ();
			if (audioSource == null) {
				audioSource = Camera.main.gameObject.AddComponent<AudioSource> ();
			}
			if (audioSource == null) {
				Debug.Log ("Audio source for background sound is null");
			}
			else {
				// Background music skips effects, listener effects and reverb zones, so it plays
				// dry.
				audioSource.bypassEffects = true;
				audioSource.bypassListenerEffects = true;
				audioSource.bypassReverbZones = true;
			}
			// Music clip names are read from a list under the music path for the active scene. If
			// reading fails, an empty list is used, and Update then never plays music.
			string atPath = Paths.BuiltInTerrainSoundsPath + "/Music/" +
				UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
			try {
				audioClipNames = BuiltInSpritePackages.ReadListAtPath (atPath);

			}
			catch (Exception ex) {
				Debug.Log (ex);
				audioClipNames = new List<string> ();
			}
			if (Settings.AppSettings.DarkScenesFixRequired) {
				StartCoroutine (TurnOnDirectionalLight ());
			}
		}
		catch (Exception ex) {
			Debug.Log (ex);
		}
	}
	/// <summary>
	/// Subclasses or GoToBreedingPaddock set this to false when the herd must survive this
	/// component being destroyed.
	/// </summary>
	protected bool clearHerdOnDestroy = true;
	protected void OnDestroy () {
		try {
			// Setting destroying first makes Update and OnGUI return early during teardown.
			// Coroutines are stopped before the herd is destroyed so none of them touches
			// destroyed animals.
			destroying = true;
			StopAllCoroutines ();
			if (clearHerdOnDestroy) {
				HerdFactory.DestroyHerd ();
			}
		}
		catch (Exception ex) {
			Debug.Log (ex);
		}
	}
	protected void OnDisable () {
		numFramesAfterScriptEnabled = 0;
	}
	/// <summary>
	/// On the first enable this runs before Start, so zoomAndPanScript is still null and only the
	/// snapshot script is re-enabled. Later enables also turn user interaction back on.
	/// </summary>
	protected void OnEnable () {
		numFramesAfterScriptEnabled = 0;
		TakeSnapshotScript takeSnapshotScript = Camera.main.GetComponent <TakeSnapshotScript> ();
		if (takeSnapshotScript != null) {
			takeSnapshotScript.enabled = true;
		}
		if (zoomAndPanScript != null) {
			zoomAndPanScript.UserInteractionEnabled = true;
		}
	}
	/// <summary>
	/// Waits one frame before turning the light back on, which completes the off/on toggle begun in
	/// Start for the dark-scenes fix.
	/// </summary>
	private IEnumerator TurnOnDirectionalLight () {
		yield return null;
		if (DirectionalLight != null) {
			DirectionalLight.enabled = true;
		}
		yield return null;
	}
	protected Dictionary<string, bool> relativesDictionary = new Dictionary<string, bool>();
	/// <summary>
	/// Music starts only after 7 seconds since the level loaded, when clip names exist and the
	/// component is not being destroyed. The first clip in the list is then played once, at a
	/// quarter of the user's music volume.
	/// </summary>
	protected void Update () {
		if (Time.timeSinceLevelLoad < 7.0f) {
			return;
		}
		if (audioClipNames == null) {
			return;
		}
		if (audioClipNames.Count == 0) {
			return;
		}
		if (destroying) {
			return;
		}
		if (audioSource != null) {
			if (audioSource.isPlaying) {
				lastPlayDateTime = DateTime.Now;
			}
			// musicPlayed is set before the load is tried, so a failed load is not retried each
			// frame, and a finished clip does not restart.
			if (!audioSource.isPlaying &&
				!musicPlayed) {
				musicPlayed = true;
				try {
					AudioClip clip = (AudioClip)Resources.Load (Paths.BuiltInTerrainSoundsPath + "/Music/" + 
						audioClipNames [0]);
					audioSource.clip = clip;
					audioSource.volume = 0.25f * 
						Settings.AppSettings.MusicSoundVolume;
					audioSource.Play ();
				}
				catch (Exception ex) {
					Debug.Log (ex);
				}
			}
		}
	}
	/// <summary>
	/// Loads the shared GUI skin once, counts GUI passes, and in contest mode draws a Cancel button
	/// at the top right that leaves contest mode by clearing the game type and the selected
	/// contest.
	/// </summary>
	protected void OnGUI () {
		try {
			if (destroying) {
				return;
			}
			if (!guiSkinLoaded) {
				guiSkinLoaded = true;
				UIUtils.LoadGUISkins ("GUI/BreedingGUISkin/BreedingSkin");
			}
			numFramesAfterScriptEnabled++;
			if (EnterContestMode && GUI.Button (new Rect (Screen.width - UIUtils.dialogButtonWidth - UIUtils.dialogMargin, UIUtils.dialogMargin, UIUtils.dialogButtonWidth * 0.75f, UIUtils.dialogButtonHeight), TextManager.GetText ("Cancel"), UIUtils.BreedingButtonStyle)) {
				NavigationController.GameParams.SelectedGameType = GameTypes.None;
				NavigationController.GameParams.SelectedContest = null;
			}
		}
		catch (Exception ex) {
			Debug.Log (ex);
		}
	}
	/// <summary>
	/// Overwrites the animal list of a place in the current scene with the given names and saves
	/// the config. Names not in the list are dropped from that place.
	/// </summary>
	public void SetAnimalNamesOnPaddockOnCurrentScene (string paddockName, List<string> animalNames) {
		SceneConfig paddockSceneConfig = SpritePackages.LoadPlaceConfigOnCurrentScene (paddockName);
		paddockSceneConfig.sceneAnimalNames = animalNames.ToArray ();
		SpritePackages.SaveSceneConfig (paddockSceneConfig, paddockName);
	}
	/// <summary>
	/// Marks the herd as not created, then destroys each animal, one per frame, from a copy of the
	/// herd list, so the loop walks a fixed list even if the herd changes between yields. The herd
	/// is then replaced with an empty list.
	/// </summary>
	protected IEnumerator ClearAllAnimalsInHerdCouroutine () {
		HerdFactory.herdCreated = false;
		List<GameObject> allHerdAnimals = new List<GameObject> ();
		allHerdAnimals.AddRange (HerdFactory.herd);
		foreach (GameObject herdAnimalObj in allHerdAnimals) {
			AnimalFactory.DestroyAnimal (herdAnimalObj);
			yield return null;
		}
		HerdFactory.herd = new List<GameObject> ();
		yield return null;
	}
	/// <summary>
	/// Keeps only the herd animal whose name equals the selected breeding mare. When no mare is
	/// selected (null or empty), every animal is removed. Candidates are gathered first because
	/// removing from the herd while enumerating it would throw.
	/// </summary>
	protected IEnumerator ClearAllAnimalsInHerdExceptBreedingMareCouroutine () {
		HerdFactory.herdCreated = false;
		List<GameObject> herdAnimalsToClear = new List<GameObject> ();
		foreach (GameObject herdAnimalObj in HerdFactory.herd) {
			if (!String.Equals (NavigationController.GameParams.SelectedMareNameForBreeding, herdAnimalObj.name) ||
				String.IsNullOrEmpty(NavigationController.GameParams.SelectedMareNameForBreeding)) {
				herdAnimalsToClear.Add (herdAnimalObj);
			}
		}
		foreach (GameObject herdAnimalObj in herdAnimalsToClear) {
			HerdFactory.herd.Remove (herdAnimalObj);
			AnimalFactory.DestroyAnimal (herdAnimalObj);
			yield return null;
		}
		yield return null;
	}
	/// <summary>
	/// Same as the mare version but for the selected stallion, and synchronous: all other animals
	/// are removed and destroyed in one call.
	/// </summary>
	protected void ClearAllAnimalsInHerdExceptBreedingStallion () {
		HerdFactory.herdCreated = false;
		List<GameObject> herdAnimalsToClear = new List<GameObject> ();
		foreach (GameObject herdAnimalObj in HerdFactory.herd) {
			if (!String.Equals (NavigationController.GameParams.SelectedStallionNameForBreeding, herdAnimalObj.name) ||
				String.IsNullOrEmpty(NavigationController.GameParams.SelectedStallionNameForBreeding)) {
				herdAnimalsToClear.Add (herdAnimalObj);
			}
		}
		foreach (GameObject herdAnimalObj in herdAnimalsToClear) {
			HerdFactory.herd.Remove (herdAnimalObj);
			AnimalFactory.DestroyAnimal (herdAnimalObj);
		}
	}
	/// <summary>
	/// Hands control to the stallion-and-mare play component on the same GameObject. Herd clearing
	/// is turned off first so that this component's OnDestroy keeps the animals for the successor.
	/// Destroy(this) removes only this component.
	/// </summary>
	protected void GoToBreedingPaddock () {
		gameObject.AddComponent<BreedingGameStallionAndMarePlayTogether> ();
		clearHerdOnDestroy = false;
		Destroy (this);
	}
	protected void AssignRouteAsync (Route route, Animal animal) {
		StartCoroutine (AssignRouteCoroutine (route, animal));
	}
	/// <summary>
	/// Waits at least one frame, then up to 500 more frames, for the animal's current route goal to
	/// clear. After that the new route is assigned whether or not the old goal has cleared.
	/// </summary>
	private IEnumerator AssignRouteCoroutine (Route route, Animal animal) {
		yield return null;
		for (int i = 0; i < 500; i ++) {
			if (animal.routeGoal == null) {
				break;
			}
			yield return null;
		}
		animal.routeGoal = new RouteGoal (route);
		animal.currentGoal = animal.routeGoal;
	}
	/// <summary>
	/// Replaces the route goal at once and makes it the current goal, dropping whatever the animal
	/// was doing.
	/// </summary>
	protected void AssignRoute (Route route, Animal animal) {
		animal.routeGoal = new RouteGoal (route);
		animal.currentGoal = animal.routeGoal;
	}
	/// <summary>
	/// Returns null and logs when no object with that name exists or it has no Route component, so
	/// callers must check for null before assigning.
	/// </summary>
	protected Route GetRoute (string routeName) {
		GameObject routeObj = GameObject.Find (routeName);
		if (routeObj == null) {
			Debug.Log ("AssignRoute: No such route " + routeName);
			return null;
		}
		Route route = routeObj.GetComponent <Route> ();
		if (route == null) {
			Debug.Log ("AssignRoute: No route component for route named " + routeName);
			return null;
		}
		return route;
	}
	/// <summary>
	/// Seeds the first breeding scene and the showjumping scene with starting horses, once each.
	/// The animalsCreated flags in the saved place configs stop repeat runs.
	/// </summary>
	protected void CreateGameAnimalsAtStartup () {
		string breedingSceneName0 = BreedingSceneNames.SceneNames [0];
		string defaultBarnName = BreedingSceneNames.BarnNamesInScene (breedingSceneName0) [0];
		SceneConfig defaultBarnConfig = SpritePackages.LoadPlaceConfig (breedingSceneName0,
			defaultBarnName);
		int maleFoalCount = 0;
		// The first scene's first barn acts as the done flag for the whole mares-and-stallions
		// seeding. Each breed's paddock also has its own flag, so a run cut short resumes with the
		// breeds whose paddock is still unseeded.
		if (!defaultBarnConfig.animalsCreated) {
			AnimalBreeds[] breeds = new AnimalBreeds[] {
				AnimalBreeds.Appaloosa,
				AnimalBreeds.Arabian,
				AnimalBreeds.Hanoverian,
				AnimalBreeds.Mustang,
				AnimalBreeds.ShetlandPony,
				AnimalBreeds.Shire,
				AnimalBreeds.Thoroughbred,
				AnimalBreeds.Zebra
			};
			foreach (AnimalBreeds breed in breeds) {
				Debug.Log ("breed = " + breed);
				string marePaddockName = MarePaddockNameForBreed (breed);
				SceneConfig marePaddockConfig = SpritePackages.LoadPlaceConfig (breedingSceneName0,
					marePaddockName);
				if (!marePaddockConfig.animalsCreated) {
					// Two random positions out of the five horses per breed become stallions. For
					// example 2 and 4 make "Arabian 2" and "Arabian 4" male. When both numbers are
					// the same, only one stallion is made and the paddock gets four mares.
					int firstStallionNumber = RandomUtils.RandomNumber (1, 5);
					int secondStallionNumber = RandomUtils.RandomNumber (1, 5);
					Debug.Log ("firstStallionNumber = " + firstStallionNumber +
						", secondStallionNumber = " + secondStallionNumber);
					for (int i = 1; i <= 5; i ++) {
						Gender gender = (i == firstStallionNumber || i == secondStallionNumber) ? 
							Gender.Male : 
								Gender.Female;
						// Size runs from 0.9 up. For example a random 7 gives 0.9 + 0.07 = 0.97.
						float size = 0.9f + (RandomUtils.RandomNumber (0, 10) / 100f);
						string animalName = breed.ToString () + " " + i;
						int textureRandom = i;
						// Zebras use texture numbers no higher than 2, so horses 3 to 5 reuse
						// texture 2.
						if (breed == AnimalBreeds.Zebra &&
							textureRandom > 2) {
							textureRandom = 2;
						}
						if (AnimalFactory.CreateAnimal (AnimalTypes.Horse, 
							breed, gender, new byte[] {},
							textureRandom,
							animalName,
							size)) {

							// Stallions go to the default barn. When the ninth stallion has been
							// added, that barn is marked created and saved, and later stallions go
							// to the second barn in the scene.
							if (gender == Gender.Male) {
								List<string> defaultBarnAnimalNames = new List<string> ();
								defaultBarnAnimalNames.AddRange (defaultBarnConfig.sceneAnimalNames);
								defaultBarnAnimalNames.Add (animalName);
								defaultBarnConfig.sceneAnimalNames = defaultBarnAnimalNames.ToArray ();
								maleFoalCount ++;
								if (maleFoalCount == 9) {
									defaultBarnConfig.animalsCreated = true;
									SpritePackages.SavePlaceConfig (defaultBarnConfig, breedingSceneName0,
										defaultBarnName);
									defaultBarnName = BreedingSceneNames.BarnNamesInScene (breedingSceneName0) [1];
									defaultBarnConfig = SpritePackages.LoadPlaceConfig (breedingSceneName0,
										defaultBarnName);
								}
							}
							else {
								List<string> paddockAnimalNames = new List<string> ();
								paddockAnimalNames.AddRange (marePaddockConfig.sceneAnimalNames);
								paddockAnimalNames.Add (animalName);
								marePaddockConfig.sceneAnimalNames = paddockAnimalNames.ToArray ();
							}
						}
					}
					// Each paddock is flagged and saved after its five horses, whether or not
					// every CreateAnimal call succeeded.
					marePaddockConfig.animalsCreated = true;
					SpritePackages.SavePlaceConfig (marePaddockConfig, breedingSceneName0,
						marePaddockName);
				}
			}
			// Saves whichever barn is current at the end, the first or the second, with its flag
			// set.
			defaultBarnConfig.animalsCreated = true;
			SpritePackages.SavePlaceConfig (defaultBarnConfig, breedingSceneName0,
				defaultBarnName);
		}
		// The showjumping scene is at index 13 in the scene list. Its first barn gets one horse
		// per listed breed, named after the breed.
		string showjumpingSceneName = BreedingSceneNames.SceneNames [13];
		string showjumpingBarnName = BreedingSceneNames.BarnNamesInScene (showjumpingSceneName) [0];
		SceneConfig showjumpingBarnConfig = SpritePackages.LoadPlaceConfig (showjumpingSceneName,
			showjumpingBarnName);
		if (!showjumpingBarnConfig.animalsCreated) {
			AnimalBreeds[] showjumpingBreeds = new AnimalBreeds[] {
				AnimalBreeds.BelgianDraft,
				AnimalBreeds.Connemara,
				AnimalBreeds.Donkey,
				AnimalBreeds.Fjord,
				AnimalBreeds.Friesian,
				AnimalBreeds.Unicorn
			};
			List<string> showjumpingInBarn = new List<string> ();
			foreach (AnimalBreeds breed in showjumpingBreeds) {
				Debug.Log ("breed = " + breed);
				// Unicorns pick from 5 textures and the other breeds from 3. A genderRandom of 1
				// makes a male, any other value a female.
				int textureCount = breed == AnimalBreeds.Unicorn ? 5 : 3;
				int textureRandom = RandomUtils.RandomNumber (1, textureCount);
				Debug.Log ("textureNumber = " + textureRandom);
				int genderRandom = RandomUtils.RandomNumber (1, 2);
				Debug.Log ("genderRandom = " + genderRandom);
				Gender gender = (genderRandom == 1) ? 
					Gender.Male : 
					Gender.Female;
				float size = 0.9f + (RandomUtils.RandomNumber (0, 10) / 100f);
				string breedName = breed.ToString ();
				if (AnimalFactory.CreateAnimal (AnimalTypes.Horse, 
					breed, gender, new byte[] {},
					textureRandom,
					breedName,
					size)) {
					showjumpingInBarn.Add (breedName);
					Debug.Log ("Created animal " + breedName);
				}
			}
			// Only animals that CreateAnimal reported as created are listed in the barn.
			showjumpingBarnConfig.sceneAnimalNames = showjumpingInBarn.ToArray ();
			showjumpingBarnConfig.animalsCreated = true;
			SpritePackages.SavePlaceConfig (showjumpingBarnConfig, showjumpingSceneName,
				showjumpingBarnName);
		}
	}
	/// <summary>
	/// Loads a halter prefab, choosing the Christmas set when the current month is 12. For that set
	/// a variant number from UnityEngine.Random.Range(1, 3) is appended, which is 1 or 2 because
	/// the upper bound is exclusive for ints.
	/// </summary>
	protected void HalterAnimal (GameObject animalGameObject) {
		AmmunitionTypes ammunitionType = (DateTime.Now.Month == 12) ? AmmunitionTypes.Christmas : AmmunitionTypes.Default;
		string basePath = Paths.BuiltInAmmunitionItemPath (ammunitionType, AmmunitionItemTypes.Halter, 0);
		if (ammunitionType == AmmunitionTypes.Christmas) {
			basePath = basePath + UnityEngine.Random.Range (1, 3);
		}
		GameObject halterObject = (GameObject)GameObject.Instantiate (Resources.Load (basePath));
		halterObject.name = "Halter";
		// For mares, each halter material whose name starts with "HalterMaterial" is replaced by a
		// recolored copy. The instance it replaces is destroyed, and the array is assigned back
		// because renderer.materials returns a copy.
		if (animalGameObject.GetComponent<AnimalInfoComponent> ().pedigree.gender == Gender.Female) {
			MeshRenderer renderer = halterObject.GetComponentInChildren<MeshRenderer>();
			Material[] materials = renderer.materials;
			for (int i = 0; i < materials.Length; i++) {
				Material halterMaterial = materials[i];
				if (halterMaterial.name.StartsWith("HalterMaterial")) {
					Material newMaterial = Instantiate(halterMaterial);
					newMaterial.color = new Color(1.0f, 0.37f, 0.74f);
					materials[i] = newMaterial;
					Destroy(halterMaterial);
				}
			}
			renderer.materials = materials;
		}
		// Calls UnHalterAnimal on the animal before attaching the new halter object.
		AmmunitionFactory.UnHalterAnimal (animalGameObject);
		AmmunitionFactory.HalterAnimal (animalGameObject, halterObject);
	}
	protected void UnhalterAllAnimals () {
		foreach (GameObject herdAnimalObj in HerdFactory.herd) {
			AmmunitionFactory.UnHalterAnimal (herdAnimalObj);
		}
	}
	/// <summary>
	/// An animal can move to another scene only when it exists, is adult, is not pregnant and has
	/// no non-adult foal in the current herd.
	/// </summary>
	protected bool CanMoveAnimalOnSceneToOtherScene (Animal animal) {
		if ((animal != null) &&
		    animal.IsAdult &&
		    !animal.IsPregnant &&
		    !HasSmallFoal(animal)) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// Stores the animal name for the next screen and goes to navigation target 0.
	/// </summary>
	protected void GoToCustomizeScene (string animalName) {
		NavigationController.GameParams.SelectedAnimalName = animalName;
		NavigationController.GoNext (0);
	}
	/// <summary>
	/// Scans the current herd for any non-adult animal whose mother pedigree guid equals this
	/// mare's guid. Foals not loaded in the herd are not seen.
	/// </summary>
	protected bool HasSmallFoal (Animal mare) {
		bool hasSmallFoal = false;
		foreach (GameObject herdObj in HerdFactory.herd) {
			Animal animal = herdObj.GetComponent <AnimalBehavior> ().animal;
			if (animal != mare) {
				if (!animal.IsAdult) {
					if (animal.GetPedigree ().motherPedigree != null) {
						if (Equals (animal.GetPedigree ().motherPedigree.guid, mare.GetPedigree ().guid)) {
							hasSmallFoal = true;
						}
					}
				}
			}
		}
		return hasSmallFoal;
	}
	/// <summary>
	/// Opens a scene list with locked scenes marked. Picking one saves it as the selected scene and
	/// loads it, and Start then keeps that scene.
	/// </summary>
	protected void ShowGoToSceneDialog () {
		ListBreedingScenesMenuScript menu = gameObject.AddComponent<ListBreedingScenesMenuScript>();
		menu.parentScript = this;
		List<string> sceneNamesToShow = BreedingSceneNames.SceneNames;
		List<string> lockedSceneNames = new List<string> ();
		foreach (string sceneName in sceneNamesToShow) {
			if (BreedingSceneNames.IsSceneLocked (sceneName)) {
				lockedSceneNames.Add (sceneName);
			}
		}
		menu.lockedSceneNames = lockedSceneNames;
		menu.ListItemSelectedEvent += HandleGoToSceneSelectedEvent;
	}
	protected void HandleGoToSceneSelectedEvent (ListItem item, ListItemsMenuScript menu) {
		Settings.BreedingGameSettings.SelectedSceneName = item.name;
		Settings.BreedingGameSettings.Save ();
		NavigationController.ApplicationLoadLevel (item.name);
	}
	/// <summary>
	/// Step one of moving a horse. Scenes with no place available for the horse's gender and
	/// maturity get a reason: "Paddock is full" when the scene is full, otherwise "Not allowed".
	/// The name is kept in selectedAnimalNameToMove for the next steps.
	/// </summary>
	protected void ShowChooseSceneToMoveHorseDialog (Animal animal) {
		try {
			selectedAnimalName = animal.Name;
			selectedAnimalNameToMove = animal.Name;
			ListBreedingScenesMenuScript menu = gameObject.AddComponent<ListBreedingScenesMenuScript>();
			List<string> sceneNamesToShow = BreedingSceneNames.SceneNames;
			List<string> enabledSceneNames = new List<string> ();
			enabledSceneNames.AddRange (BreedingSceneNames.ScenesAndPlacesAvailableToMoveHorse(
				animal.GetPedigree().gender,
				animal.IsBreedingMature).Keys);
			Dictionary<string,string> notSelectableSceneNamesAndReasons = new Dictionary<string, string> ();
			List<string> lockedSceneNames = new List<string> ();
			foreach (string sceneName in sceneNamesToShow) {
				if (!enabledSceneNames.Contains (sceneName)) {
					notSelectableSceneNamesAndReasons.Add (sceneName,
					                                      !BreedingSceneNames.IsSceneFull (sceneName) ? 
					                                      TextManager.GetText ("Not allowed") :
					                                      TextManager.GetText ("Paddock is full"));
				}
				if (BreedingSceneNames.IsSceneLocked(sceneName)) {
					lockedSceneNames.Add (sceneName);
				}
			}
			menu.sceneNamesToShow = sceneNamesToShow;
			menu.notSelectableSceneNamesAndReasons = notSelectableSceneNamesAndReasons;
			menu.lockedSceneNames = lockedSceneNames;
			menu.parentScript = this;
			menu.ListItemSelectedEvent += HandleSceneToMoveHorseSelectedEvent;
		}
		catch (Exception ex) {
			Debug.Log (ex);
		}
	}
	/// <summary>
	/// Closes the scene menu, then opens the place menu for the chosen scene. Nothing happens if no
	/// animal name was stored or the animal is no longer in the herd.
	/// </summary>
	protected void HandleSceneToMoveHorseSelectedEvent (ListItem item, ListItemsMenuScript menu) {
		string sceneName = item.name;
		if (menu != null) {
			UnityEngine.Object.Destroy (menu);
		}
		if (String.IsNullOrEmpty (selectedAnimalNameToMove)) {
			return;
		}
		Animal animal = HerdFactory.GetHerdAnimal (selectedAnimalNameToMove);
		if (animal != null) {
			StartCoroutine (ShowChoosePlaceToMoveHorseMenuCoroutine (
				animal.GetPedigree ().gender,
				animal.IsBreedingMature,
				sceneName));
		}
	}
	/// <summary>
	/// Lists every barn and paddock of the scene as "Scene.Place" and marks places not available to
	/// this horse. When exactly one place exists and it is selectable, it is chosen at once with a
	/// null menu and no list is shown.
	/// </summary>
	protected IEnumerator ShowChoosePlaceToMoveHorseMenuCoroutine (
		Gender gender,
		bool isBreedingMature,
		string sceneName) {
		yield return null;
		List<string> allPlaceNames = new List<string> ();
		allPlaceNames.AddRange (BreedingSceneNames.BarnNamesInScene (sceneName));
		allPlaceNames.AddRange (BreedingSceneNames.PaddockNamesInScene (sceneName));
		List<string> availablePlaceNames = BreedingSceneNames.PlacesAvailableToMoveHorse (
			sceneName,
			gender,
			isBreedingMature);
		Dictionary<string,string> notSelectablePlaceNamesAndReasons = new Dictionary<string, string> ();
		foreach (string placeName in allPlaceNames) {
			if (!availablePlaceNames.Contains (placeName)) {
				notSelectablePlaceNamesAndReasons.Add (placeName,
				                                  TextManager.GetText ("Paddock/Barn is full or not allowed"));
			}
		}
		List<string> fullAllPlaceNames = new List<string> ();
		foreach (string placeName in allPlaceNames) {
			fullAllPlaceNames.Add (sceneName + "." + placeName);
		}
		Dictionary<string, string> fullNotSelectablePlaceNames = new Dictionary<string, string> ();
		foreach (string placeName in notSelectablePlaceNamesAndReasons.Keys) {
			fullNotSelectablePlaceNames.Add (
				sceneName + "." + placeName,
				notSelectablePlaceNamesAndReasons[placeName]);
		}
		if (fullAllPlaceNames.Count == 1 &&
		    fullNotSelectablePlaceNames.Keys.Count == 0) {
			ListItem item = new ListItem ();
			item.name = fullAllPlaceNames [0];
			HandleSceneAndPlaceToMoveHorseSelectedEvent (item, null);
		}
		else {
			// Waits a frame before adding the new menu component, after the previous menu was
			// destroyed in the handler.
			yield return null;
			try {
				ListBreedingScenesMenuScript listScenesMenuScript = 
					gameObject.AddComponent<ListBreedingScenesMenuScript>();
				listScenesMenuScript.sceneNamesToShow = fullAllPlaceNames;
				listScenesMenuScript.notSelectableSceneNamesAndReasons = 
					fullNotSelectablePlaceNames;
				listScenesMenuScript.parentScript = this;
				listScenesMenuScript.ListItemSelectedEvent +=
					HandleSceneAndPlaceToMoveHorseSelectedEvent;
				
			}
			catch (Exception ex) {
				Debug.Log (ex);
			}
		}
		yield return null;
	}
	/// <summary>
	/// Final step: moves the stored animal from the scene it is found in to the chosen place, saves
	/// the target scene as selected and loads it. The scene is the text before the first "." in the
	/// item name, so "Farm.Barn" gives "Farm". A name without a dot makes Substring throw, and the
	/// catch logs it.
	/// </summary>
	protected void HandleSceneAndPlaceToMoveHorseSelectedEvent (ListItem item, ListItemsMenuScript menu) {
		try {
			string selectedPlaceName = item.name;
			if (menu != null) {
				UnityEngine.Object.Destroy (menu);
			}
			if (!String.IsNullOrEmpty (selectedAnimalNameToMove)) {
				string foundScene = SpritePackages.FindSceneWhereAnimalIs (selectedAnimalNameToMove);
				SpritePackages.MoveAnimal (
					selectedAnimalNameToMove,
					foundScene,
					selectedPlaceName);
				string sceneName = item.name.Substring (0, item.name.IndexOf ("."));
				Settings.BreedingGameSettings.SelectedSceneName = sceneName;
				Settings.BreedingGameSettings.Save ();
				NavigationController.GameParams.SelectedAnimalName = selectedAnimalNameToMove;
				NavigationController.ApplicationLoadLevel (sceneName);
			}
		}
		catch (Exception ex) {
			Debug.Log (ex);
		}
	}
	/// <summary>
	/// Records the emit time, then bursts 10 particles from this object's ParticleSystem, 0.4 units
	/// above the given point. Without a ParticleSystem only the time is recorded.
	/// </summary>
	protected void EmitParticles (Vector3 worldPoint) {
		lastTimeParticlesEmitted = DateTime.Now;
		ParticleSystem particleSystem = gameObject.GetComponent <ParticleSystem> ();
		if (particleSystem != null) {
			particleSystem.transform.position = worldPoint + Vector3.up * 0.4f;
			particleSystem.Emit (10);
		}
	}
	/// <summary>
	/// Counts every horse in the barns and paddocks of the mares-with-foals scene, and separately
	/// the adult females. It is full at 12 horses or 6 adult mares, for example 10 horses of which
	/// 6 are mares. A pedigree that fails to load still counts as a horse but not as a mare.
	/// </summary>
	protected bool IsMaresAndFoalsPaddockFull () {
		int maresInPaddock = 0;
		int horsesInPaddock = 0;
		List<string> horseNames = BreedingSceneNames.AnimalNamesInSceneBarnsAndPaddocks (BreedingSceneNames.MaresWithFoalsSceneName);
		foreach (string horseName in horseNames) {
			horsesInPaddock ++;
			try {
				Pedigree pedigree = SpritePackages.LoadAnimalPedigree (horseName);
				if (pedigree.gender == Gender.Female && 
				    (GrowthManager.GrowthLevel (pedigree.growth) == GrowthManager.GROWTH_LEVEL_ADULT)) {
					maresInPaddock ++;
				}
			}
			catch (Exception ex) {
				Debug.Log (ex);
				ErrorReporter.ReportErrorAsync ("Breeding", "BreedingGameBase", "IsMaresAndFoalsPaddockFull", ex.ToString (), string.Empty);
			}
		}
		return (horsesInPaddock >= 12 || maresInPaddock >= 6);
	}
	/// <summary>
	/// Results are cached under the two names joined together, so (A, B) and (B, A) are computed
	/// and stored separately. Empty names give false and are not cached.
	/// </summary>
	protected bool AreRelatives (string animal1, string animal2) {
		if (String.IsNullOrEmpty (animal1) || String.IsNullOrEmpty (animal2)) {
			return false;
		}
		var key = animal1 + animal2;
		if (!relativesDictionary.ContainsKey (key)) {
			relativesDictionary.Add (key, CheckRelatives (animal1, animal2));
		}
		return relativesDictionary[key];
	}
	/// <summary>
	/// Treats two animals as relatives when they share a mother or father, or when one is the
	/// other's parent. Both animals must have a mother pedigree, or the answer is false without
	/// further checks.
	/// </summary>
	private bool CheckRelatives (string animal1, string animal2) {
		if ((String.IsNullOrEmpty (animal1) || String.IsNullOrEmpty (animal2))) {
			return false;
		}
		Pedigree pedigree1 = SpritePackages.LoadAnimalPedigree (animal1);
		if (pedigree1 == null) {
			return false;
		}
		Pedigree pedigree2 = SpritePackages.LoadAnimalPedigree (animal2);
		if (pedigree2 == null) {
			return false;
		}
		if (pedigree1.motherPedigree == null ||
		    pedigree2.motherPedigree == null) {
			return false;
		}
		if (Equals (pedigree1.motherPedigree.guid, pedigree2.motherPedigree.guid)) {
			return true;
		}
		if (Equals (pedigree1.fatherPedigree.guid, pedigree2.fatherPedigree.guid)) {
			return true;
		}
		if (Equals (pedigree1.guid, pedigree2.motherPedigree.guid)) {
			return true;
		}	
		if (Equals (pedigree1.guid, pedigree2.fatherPedigree.guid)) {
			return true;
		}
		if (Equals (pedigree2.guid, pedigree1.motherPedigree.guid)) {
			return true;
		}
		if (Equals (pedigree2.guid, pedigree1.fatherPedigree.guid)) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// Subclasses clear this to keep saved animal positions unchanged when the scene status is
	/// saved.
	/// </summary>
	public bool savesAnimalPositions = true;
	/// <summary>
	/// Loads the config of sceneName, or starts a new one, and stores current door states and horse
	/// positions. An empty result keeps the previously saved values instead of wiping them, then
	/// the config is saved.
	/// </summary>
	protected void SaveSceneStatus () {
		SceneConfig config = SpritePackages.LoadSceneConfig (sceneName);
		if (config == null) {
			config = new SceneConfig ();
		}
		DoorStatus[] statuses = SceneUtils.FindAllDoorStatusesInCurrentScene ().ToArray ();
		if (statuses.Length > 0) {
			config.doorStatuses = statuses;
		}
		if (savesAnimalPositions) {
			AnimalPosition[] positions = SceneUtils.FindAllAnimalPositionsInCurrentScene ("Horse").ToArray ();
			if (positions.Length > 0) {
				config.animalPositions = positions;
			}
		}
		Debug.Log ("SaveSceneStatus " + sceneName + " doorStatuses = " + statuses.Length + ", animalPositions = " + 
			config.animalPositions.Length);
		SpritePackages.SaveSceneConfig (config, sceneName);
	}
}
