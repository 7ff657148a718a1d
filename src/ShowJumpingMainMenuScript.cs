/*
 * Runs the main menu scene: it shows a startup progress bar, seeds saved game data on the first
 * load in a process, and then shows a horse and rider preview with the menu buttons. Start sets
 * the quality level, aims the camera and lights at the Terrain/PaintCenter object, sizes the
 * progress bar and launches StartupCoroutine. The coroutine spreads its work over frames, raising
 * `progress` at each step. Only while the static runOnceAtGameStartup flag is set, it copies
 * built-in course designs, creates scene animals and default ammunition, and clears caches. After
 * that it copies saved settings into NavigationController.GameParams and spawns the horse and
 * rider. OnGUI draws the bar while `progress` is below fullProgress, and shows buttons only once
 * the coroutine has finished.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ShowJumpingMainMenuScript : MenuScriptBase {
	
	public override TextAnchor TitleAlignment {
		get { return TextAnchor.MiddleCenter; }
	}

	/// <summary>
	/// Step counter that StartupCoroutine raises and OnGUI compares with progressBar.fullProgress;
	/// Start sets it to 1, so the bar condition `progress &gt; 0` holds from the first frame.
	/// </summary>
	protected int progress;
	/// <summary>
	/// Set by every menu button before LoadMenu, so later OnGUI calls draw no buttons and a second
	/// menu cannot be loaded.
	/// </summary>
	private bool hideButtons = false;
	/// <summary>
	/// Becomes true only after ShowHorseAndRider has been yielded, so the buttons stay hidden
	/// during the whole startup sequence.
	/// </summary>
	private bool startupCoroutineCompleted = false;

	/// <summary>
	/// Position of Terrain/PaintCenter; the camera, the lights and the horse's final position are
	/// all placed relative to it.
	/// </summary>
	private Vector3 center;
	
	/// <summary>
	/// Subscribed in Start and unsubscribed in OnDestroy; the handler only writes log messages.
	/// </summary>
	private PickGameObject pickGameObjectScript;
	
	// checks to make sure that some code only runs once after Unity game has been completely
	// loaded
	private static bool runOnceAtGameStartup = true;
	
	/// <summary>
	/// Start sets fullProgress to 110 on the first load and to 0 otherwise; with 0, OnGUI's check
	/// `progress &lt; fullProgress` never passes, so no bar is drawn.
	/// </summary>
	protected ProgressBar progressBar = new ProgressBar();
	
	void Start ()
	{
		base.Start ();
		
		HideZoomAndSnapshotScripts ();
		
		// Reuses a PickGameObject already on this GameObject, or adds one, so there is always an
		// instance to subscribe to.
		pickGameObjectScript = gameObject.GetComponent<PickGameObject>();
		if(pickGameObjectScript == null) {
			pickGameObjectScript = gameObject.AddComponent<PickGameObject>();
		}
		pickGameObjectScript.GameObjectSelectedEventHandler += PickGameObjectScript_GameObjectSelectedEventHandler;
		
		// The seed is the product of the current millisecond, second and hour; for example, at
		// 14:05:30.250 it is 250 * 30 * 14 = 105000.
		UnityEngine.Random.seed = DateTime.Now.Millisecond * DateTime.Now.Second * DateTime.Now.Hour;
		
		// These resets come before any GameParams are written below and in StartupCoroutine, so
		// those writes are not undone by a later reset.
		MenuNavigationPath.NavigationPath.Reset ();
		NavigationController.Reset ();
		
		try {
			// On handheld devices the saved level is applied only if it is a valid index into
			// QualitySettings.names and differs from the current one; a saved -1, or a value of at
			// least names.Length, leaves the level unchanged.
			if (SystemInfo.deviceType == DeviceType.Handheld) {
				int curQualityLevel = QualitySettings.GetQualityLevel ();
				int iOSQualityLevel = Settings.AppSettings.UserQualityLeveliOS;
				
				if (iOSQualityLevel >= 0 && iOSQualityLevel < QualitySettings.names.Length) {
					if (iOSQualityLevel != curQualityLevel) {
						QualityUtils.ApplyQualityLevel (iOSQualityLevel);
						Debug.Log ("Changed quality level to " + iOSQualityLevel);
					}
				}
			} else {
				// when run on Win or Mac the game looks better when
				// run at the highest quality setting
				int curQualityLevel = QualitySettings.GetQualityLevel ();
				// Looks for the quality level named "Fantastic" and switches to it if it is not
				// already current; if no level has that name, the level stays as it is.
				for (int i = 0; i < QualitySettings.names.Length; i++) {
					if (String.Equals (QualitySettings.names [i], "Fantastic")) {
						if (curQualityLevel != i) {
							QualitySettings.SetQualityLevel (i);
						}
						break;
					}
				}
			}
		} catch (Exception ex) {
			// Any failure while choosing the quality level is only logged, so Start goes on to the
			// camera setup and the coroutine.
			Debug.Log (ex);
		}
		
		// position camera to show horse preview
		
		GameObject paintCenter = GameObject.Find ("Terrain/PaintCenter");
		// The scene must contain Terrain/PaintCenter, because GameObject.Find returns null when
		// the object is missing and this line dereferences the result.
		center = paintCenter.transform.position;
		
		if (Camera.main != null) {
			// Horse is selected only for the preview setup; StartupCoroutine later sets
			// SelectedAnimalTypeForGame back to Any.
			NavigationController.GameParams.SelectedAnimalTypeForGame = AnimalTypes.Horse;
			
			PreviewGameObjectSceneConfigurator.SetupCameraForAnimalPreview (center);
			
			// Keeps the yaw and roll left by SetupCameraForAnimalPreview and replaces only the
			// pitch with 1.5 degrees.
			Vector3 eulerAngles = Camera.main.transform.rotation.eulerAngles;
			eulerAngles.x = 1.5f;
			Camera.main.transform.rotation = Quaternion.Euler (eulerAngles);
			
			PreviewGameObjectSceneConfigurator.SetupLightsForAnimalPreview (center);									
		}
		
		// size of progress bar varies if initialization only done once at game start
		// or multiple times due to startup from webpage OS/webplayer
		if (runOnceAtGameStartup) {
			// startup progressBar is larger as there can be several creatures for the school
			// and need many steps to initialize from a resource after each web page load
			progressBar.fullProgress = 110;
		} else {
			progressBar.fullProgress = 0;
		}
		// Starting at 1 rather than 0 lets OnGUI draw the bar before the coroutine's first step
		// runs.
		progress = 1;
		
		StartCoroutine(StartupCoroutine ());
	}
	
	/// <summary>
	/// Each `yield return null` hands control back for one frame so OnGUI can redraw the bar. The
	/// steps run in this order: load the language, do the one-time data seeding, fill GameParams,
	/// then spawn the horse and rider.
	/// </summary>
	private IEnumerator StartupCoroutine ()
	{
		// The first yield lets one frame render the bar before any loading work starts.
		yield return null;
				
		TextManager.LoadLanguage (TextManager.SupportedLanguage);
		progress++;
		yield return null;
				
		if (runOnceAtGameStartup) {
			// The static flag is cleared before the seeding steps begin, so they do not run again
			// on later scene loads in the same process, even if this coroutine stops partway
			// through.
			runOnceAtGameStartup = false;

			progress++;
			yield return null;
			
			yield return null;

			// A built-in design is copied from Resources only if its storage directory does not
			// exist yet, so designs already saved are not overwritten; `progress` rises once per
			// design either way.
			foreach (string builtInCourseDesignName in BuiltInSpritePackages.CourseDesignsList) {
				if (!SpritePackages.DirectoryExists (Paths.PathToCourseDesign (builtInCourseDesignName))) {
					
					string srcPath = Paths.BuiltInCourseDesignsPath + "/" + builtInCourseDesignName + "/CourseDesign";
					TextAsset xmlTextAsset = (TextAsset)Resources.Load (srcPath);
					
					CourseDesign designToCopy = SpritePackages.LoadCourseDesign (xmlTextAsset);
					SpritePackages.SaveCourseDesign (designToCopy, builtInCourseDesignName);
					
					Resources.UnloadAsset (xmlTextAsset);

					yield return null;
				}
				
				progress++;
			}

			progress++;
			yield return null;

			try {
				// Previews are copied once, guarded by a saved flag. The whole loop is inside the
				// try, so an exception on one preview skips the rest and leaves the flag false;
				// the next first startup then copies all previews again.
				if (!Settings.ShowJumpingSettings.CourseDesignPreviewsCopied) {
					foreach (string builtInCourseDesignName in BuiltInSpritePackages.CourseDesignsList) {
						string srcPath = Paths.BuiltInCourseDesignsPath + "/" + builtInCourseDesignName + "/preview.jpeg";
						TextAsset preview = (TextAsset)Resources.Load (srcPath);

						SpritePackages.SaveCourseDesignPreview(builtInCourseDesignName, preview.bytes);
					}
					Settings.ShowJumpingSettings.CourseDesignPreviewsCopied = true;
					Settings.ShowJumpingSettings.Save();
				}
			}
			catch(Exception ex) {
				Debug.Log(ex);
			}
			if (Settings.AppSettings.AnimalsCreated) {
				// When the animals already exist, `progress` jumps by 40 instead of making the
				// per-animal and per-scene increments of the other branch.
				progress += 40;
			} else {
				List<string> sceneNames = new List<string>();
				
				// RidersPaddock is processed first, followed by every show-jumping paddock scene.
				sceneNames.Add("RidersPaddock");
				sceneNames.AddRange(BuiltInSpritePackages.ShowJumpingPaddockSceneNames);
				
				yield return null;
				
				foreach (string sceneName in sceneNames) {
					SceneConfig sceneConfig = CreateSceneAnimalsMenuScript.LoadSceneConfig(sceneName);
					// Each scene keeps its own animalsCreated flag in its SceneConfig, so scenes
					// already filled on an earlier run are skipped while the others are still
					// filled.
					if (!sceneConfig.animalsCreated) {
						// Create the animals for the scene eg) RidersPaddock and ShowJumpSchoolN scenes on first startup
						List<Pedigree> animalsToCreateList = BuiltInSpritePackages.BuiltInAnimalsTypesForScene(sceneName);

						List<string> animalNames = new List<string>();

						for (int animalIndex = 0; animalIndex < animalsToCreateList.Count; animalIndex++ ) {
							Pedigree pedigreeToCreate = animalsToCreateList[animalIndex];
							try {
								// Builds a unique name from the breed name plus a counter starting
								// at 1; for example, if "B 1" and "B 2" are taken for breed B, the
								// loop stops at "B 3".
								int counter = 1;
								string animalNameBase = pedigreeToCreate.animalBreed.ToString();
								string animalName = animalNameBase;
								List<string> animalNamesInUse = SpritePackages.AnimalNames;
								do {
									animalName = animalNameBase + " " + (counter++);
								}
								while (animalNamesInUse.Contains(animalName));

								AnimalFactory.CreateAnimal(pedigreeToCreate.animalType, pedigreeToCreate.animalBreed, pedigreeToCreate.gender, new byte[]{}, pedigreeToCreate.textureNumber , animalName, pedigreeToCreate.growth);
								animalNames.Add (animalName);


							} catch (Exception ex) {
								// A failed creation is only logged: its name is not recorded, but
								// `progress` still advances and the loop moves on to the next
								// animal.
								Debug.Log (ex);
							}
							
							progress++;
							yield return null;
						}

						// Only names of animals created successfully are stored, and the scene is
						// marked as created even if some creations failed, so those failures are
						// not retried.
						sceneConfig.sceneAnimalNames = animalNames.ToArray();
												
						sceneConfig.animalsCreated = true;
						SpritePackages.SaveSceneConfig(sceneConfig, sceneName);
					}
					progress += 1;
					yield return null;
				}
				// The global flag is set only after all scenes are processed, which sends later
				// startups into the +40 branch above. The saved rider becomes the first
				// ShowJumpingRider name.
				Settings.AppSettings.AnimalsCreated = true;
				Settings.AppSettings.Save ();
				Settings.ShowJumpingSettings.SelectedRiderName = SpritePackages.GetAnimalNamesOfType (AnimalTypes.Human, AnimalBreeds.ShowJumpingRider)[0];
			}
			
			progress += 2;
			yield return null;
			
			try
			{
				// Default ammunition is created once, guarded by a saved flag, and each saved
				// selection takes the first name of its type after creation.
				if (!Settings.ShowJumpingSettings.AmmunitionDefaultsAssigned15) {
					CreateAmmunitionMenuScript.CreateDefaultAmmunition();

					Settings.ShowJumpingSettings.SelectedBridleName = SpritePackages.GetAmmunitionNamesOfType (AmmunitionTypes.English, AmmunitionItemTypes.Bridle)[0];
					Settings.ShowJumpingSettings.SelectedHelmetName = SpritePackages.GetAmmunitionNamesOfType (AmmunitionTypes.English, AmmunitionItemTypes.Helmet)[0];
					Settings.ShowJumpingSettings.SelectedHatName = SpritePackages.GetAmmunitionNamesOfType (AmmunitionTypes.Western, AmmunitionItemTypes.Hat)[0];
					Settings.ShowJumpingSettings.SelectedSaddleName = SpritePackages.GetAmmunitionNamesOfType (AmmunitionTypes.English, AmmunitionItemTypes.Saddle)[0];
					Settings.ShowJumpingSettings.SelectedBootsName = SpritePackages.GetAmmunitionNamesOfType (AmmunitionTypes.English, AmmunitionItemTypes.Boots)[0];

					Settings.ShowJumpingSettings.AmmunitionDefaultsAssigned15 = true;
					Settings.ShowJumpingSettings.Save();
				}
				
				// Each check below runs on every first startup in a process and refills only a
				// category that has no items at all, then selects that category's first item and
				// saves the settings.
				if (SpritePackages.GetAmmunitionNamesOfType (AmmunitionTypes.English, AmmunitionItemTypes.Boots).Count == 0) {
					CreateAmmunitionMenuScript.CreateDefaultBoots();
					Settings.ShowJumpingSettings.SelectedBootsName = SpritePackages.GetAmmunitionNamesOfType (AmmunitionTypes.English, AmmunitionItemTypes.Boots)[0];
					Settings.ShowJumpingSettings.Save();
				}
				
				if (SpritePackages.GetAmmunitionNamesOfType (AmmunitionTypes.Western, AmmunitionItemTypes.Hat).Count == 0) {
					CreateAmmunitionMenuScript.CreateDefaultHat ();
					Settings.ShowJumpingSettings.SelectedHatName = SpritePackages.GetAmmunitionNamesOfType (AmmunitionTypes.Western, AmmunitionItemTypes.Hat)[0];
					Settings.ShowJumpingSettings.Save ();
				}
				
				if (SpritePackages.GetAmmunitionNamesOfType (AmmunitionTypes.English, AmmunitionItemTypes.Halter).Count == 0) {
					CreateAmmunitionMenuScript.CreateDefaultHalters();
					Settings.ShowJumpingSettings.SelectedHalterName = SpritePackages.GetAmmunitionNamesOfType (AmmunitionTypes.English, AmmunitionItemTypes.Halter)[0];
					Settings.ShowJumpingSettings.Save ();
				}

			} catch (Exception ex) {
				Debug.Log (ex);
			}
			
			progress++;
			yield return null;
			
			progress++;
			// `progress` is raised before the delete, so the bar advances even if the delete
			// throws.
			try {
				SpritePackages.DeleteAllCachedScreenshots();
			} catch (Exception ex) {
				Debug.Log (ex);
			}
			yield return null;
			
			// delete cached images after 3 days
			try {
				// The new timestamp is saved before the directory is deleted, so a failed delete
				// still pushes the next attempt 3 days later; for example, a timestamp from day 1
				// at noon triggers a delete on the first startup after day 4 at noon.
				if (Settings.AppSettings.ClearCacheDateTime.AddDays(3) < DateTime.Now) {
					Settings.AppSettings.ClearCacheDateTime =  DateTime.Now;
					Settings.AppSettings.Save();
					SpritePackages.DeleteDirectoryRecursive(Paths.ListItemImagesCachePath);
				}
			} catch (Exception ex) {
				Debug.Log (ex);
			}
			progress += 1;
			yield return null;
		}
		
		// The rest of the coroutine runs on every load of this scene, not just the first.
		progress++;
		yield return null;
		
		NavigationController.GameParams.SelectedGameType = GameTypes.None;
		NavigationController.GameParams.SelectedAnimalTypeForGame = AnimalTypes.Any;
		NavigationController.GameParams.SelectedGameControlsType = Settings.ShowJumpingSettings.SelectedGameControlsType;
		
		List<string> riderNames = SpritePackages.GetAnimalNamesOfType (AnimalTypes.Human);
		// Rider choice, in order: keep a rider already in GameParams; otherwise use the saved
		// rider if it still exists among the Human animals; otherwise take the first Human animal
		// and save it. With no riders at all, the name stays empty.
		if (String.IsNullOrEmpty (NavigationController.GameParams.SelectedRiderName) &&
		    !String.IsNullOrEmpty (Settings.ShowJumpingSettings.SelectedRiderName) &&
		    riderNames.Contains (Settings.ShowJumpingSettings.SelectedRiderName)) {
			NavigationController.GameParams.SelectedRiderName = Settings.ShowJumpingSettings.SelectedRiderName;
		}
		if (String.IsNullOrEmpty (NavigationController.GameParams.SelectedRiderName) &&
			riderNames.Count > 0) {
			NavigationController.GameParams.SelectedRiderName = riderNames [0];

			Settings.ShowJumpingSettings.SelectedRiderName = NavigationController.GameParams.SelectedRiderName;
			Settings.ShowJumpingSettings.Save ();
		}
		
		progress++;
		yield return null;
		
		// Copies the saved equipment selections into GameParams and clears any competition left
		// from an earlier game.
		NavigationController.GameParams.SelectedBridleName = Settings.ShowJumpingSettings.SelectedBridleName;
		NavigationController.GameParams.SelectedHalterName = Settings.ShowJumpingSettings.SelectedHalterName;
		NavigationController.GameParams.SelectedHelmetName = Settings.ShowJumpingSettings.SelectedHelmetName;
		NavigationController.GameParams.SelectedHatName = Settings.ShowJumpingSettings.SelectedHatName;
		NavigationController.GameParams.SelectedSaddleName = Settings.ShowJumpingSettings.SelectedSaddleName;
		NavigationController.GameParams.SelectedBootsName = Settings.ShowJumpingSettings.SelectedBootsName;
		NavigationController.GameParams.SaveCopyOfScreenshotsToCaches = false;
		NavigationController.GameParams.SelectedCompetition = null;
		NavigationController.GameParams.SelectedCompetitionResult = null;

		// These three steps do no work; each just moves the bar forward by one step per frame.
		progress++;
		yield return null;
		
		progress++;
		yield return null;
		
		progress++;
		yield return null;
		
		// Setting `progress` to fullProgress makes OnGUI's check `progress < fullProgress` fail,
		// which removes the bar before the horse is spawned.
		progress = progressBar.fullProgress;
		yield return null;
		
		yield return ShowHorseAndRider();
		
		// Set only after ShowHorseAndRider has been yielded; OnGUI waits for this flag before
		// drawing any button.
		startupCoroutineCompleted = true;
		yield return null;
	}
	
	/// <summary>
	/// Unsubscribes the picker and destroys the herd that holds the preview horse. All three calls
	/// share one try, so an exception in DestroyHerd skips base.OnDestroy.
	/// </summary>
	void OnDestroy ()
	{
		try {
			if (pickGameObjectScript != null) {
				pickGameObjectScript.GameObjectSelectedEventHandler -= PickGameObjectScript_GameObjectSelectedEventHandler;
			
			}
			HerdFactory.DestroyHerd ();
			base.OnDestroy ();
		} catch (Exception ex) {
			Debug.Log (ex);
		}
	}
	
	void Update ()
	{
	
	}
	
	/// <summary>
	/// Draws the progress bar first, then returns early while hideButtons is set or startup has not
	/// finished. On a click, each button sets hideButtons and the GameParams fields, calls LoadMenu
	/// and returns, so at most one menu action runs per call.
	/// </summary>
	void OnGUI ()
	{ 
		if (destroying) {
			return;
		}
		try {
			// In Unity, a higher GUI.depth is drawn behind scripts with lower values, so this menu
			// sits behind those scripts' GUI.
			GUI.depth = 20;

			if (progress > 0 &&	progress < progressBar.fullProgress) {
				// The bar is centred horizontally, and its top is the larger of four bar heights
				// and 12% of the screen height above the bottom edge; for example, with GUIScale 1
				// and a height of 1000, that is 128 × 2.5 at y = 1000 − max(10, 120) = 880.
				float progressBarWidth = 128 * UIUtils.GUIScale;
				float progressBarHeight = 2.5f * UIUtils.GUIScale;
				Rect progressBarRect = new Rect ((Screen.width - progressBarWidth) / 2f, Screen.height - Mathf.Max (progressBarHeight * 4f, Screen.height * 0.12f), progressBarWidth, progressBarHeight);
				if (progressBar.fullProgress > 0) {
					progressBar.Draw (progressBarRect, progress);
				}
			}
						
			if (hideButtons) {
				return;
			}
			
			if (!startupCoroutineCompleted) {
				return;
			}
			ShowTitleLabel (MenuNavigationPath.NavigationPath.currentNode.Value.label);
		
			// When the current node has fewer than six child nodes, only the title is drawn.
			if (MenuNavigationPath.NavigationPath.currentNode.ChildNodes.Count < 6) {
				return;
			}
			
			float iconHScale = 1.5f;

			// The three game-type buttons all open ChildNodes[0] and differ only in
			// SelectedGameType; on each path, LoadCourseDesignForSelectedGameType runs after the
			// type has been assigned.
			Node<MenuNavigationItem> menuNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes [0]; // Jumping Menu
			if (ShowMenuButton (
				0.025f, 0.12f, 0.37f, 2f,
				"Show Jumping",
				UIUtils.MainMenuButtonStyle,
				null,
				0, -0.095f)) {
				hideButtons = true;
				NavigationController.GameParams.SelectedGameType = GameTypes.Jumping;
                NavigationController.GameParams.LoadCourseDesignForSelectedGameType();
                NavigationController.GameParams.SelectedAnimalTypeForGame = AnimalTypes.Horse;
				NavigationController.MenuEditMode = MenuEditModes.NoEdit;
				LoadMenu (menuNode);
				return;
			}

			if (ShowMenuButton (
				0.025f, 0.27f, 0.37f, 2f,
				"Cross Country",
				UIUtils.MainMenuButtonStyle,
				null,
				0, -0.095f)) {
				hideButtons = true;
				NavigationController.GameParams.SelectedGameType = GameTypes.CrossCountry;
                NavigationController.GameParams.LoadCourseDesignForSelectedGameType();
                NavigationController.GameParams.SelectedAnimalTypeForGame = AnimalTypes.Horse;
				NavigationController.MenuEditMode = MenuEditModes.NoEdit;
				LoadMenu (menuNode);
				return;
			}

			if (ShowMenuButton (
				0.025f, 0.42f, 0.37f, 2f,
				"Free Jumping",
				UIUtils.MainMenuButtonStyle,
				null,
				0, -0.095f)) {
				hideButtons = true;
				NavigationController.GameParams.SelectedGameType = GameTypes.FreeJumping;
                NavigationController.GameParams.LoadCourseDesignForSelectedGameType();
                NavigationController.GameParams.SelectedAnimalTypeForGame = AnimalTypes.Horse;
				NavigationController.MenuEditMode = MenuEditModes.NoEdit;
				LoadMenu (menuNode);
				return;
			}
			
			// CourseDesign
			menuNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes [1];
			// The style is a copy of UIUtils.ButtonStyle, so scaling the font by 1.5 (for example,
			// 20 becomes 30) does not change the shared style.
			GUIStyle style = new GUIStyle (UIUtils.ButtonStyle);
			style.fontSize = Mathf.RoundToInt (style.fontSize * 1.5f);
			// The button is half the screen width and starts at 0.245 of the width, which places
			// it almost centred horizontally.
			if (GUI.Button (new Rect (0.245f * Screen.width, 0.87f * Screen.height, 0.5f * Screen.width, UIUtils.dialogButtonHeight), "Course Design ", style)) {
				hideButtons = true;
				NavigationController.GameParams.SelectedGameType = GameTypes.CourseDesign;
				NavigationController.MenuEditMode = MenuEditModes.EditButtonVisible;
				LoadMenu (menuNode);
				return;
			}

			// Paint
			menuNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes [2];
			// Each icon button passes the index of its child node as the last argument.
			if (ShowIconButton (
				0.59f * Screen.width, 0.6f * Screen.height,
				iconHScale,
				2)) {
				hideButtons = true;
				NavigationController.GameParams.SelectedGameType = GameTypes.Paint;
				NavigationController.GameParams.SelectedAnimalTypeForGame = AnimalTypes.Any;
				NavigationController.MenuEditMode = MenuEditModes.EditOnly;
				LoadMenu (menuNode);
				return;
			}
			
			// Ammunition
			menuNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes [3];
			if (ShowIconButton (
				0.76f * Screen.width, 0.6f * Screen.height,
				iconHScale,
				3)) {
				// Ammunition and Habitats open their menus without changing GameParams or
				// MenuEditMode.
				hideButtons = true;
				LoadMenu (menuNode);
				return;
			}
			
			// Habitats
			menuNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes [4];
			if (ShowIconButton (
				0.25f * Screen.width, 0.6f * Screen.height,
				iconHScale,
				4)) {
				hideButtons = true;
				LoadMenu (menuNode);
				return;
			}

			// Riders
			menuNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes [5];
			if (ShowIconButton (
				vStep * Screen.width, 0.6f * Screen.height,
				iconHScale,
				5)) {
				hideButtons = true;
				NavigationController.GameParams.SelectedGameType = GameTypes.ChooseRider;
				NavigationController.GameParams.SelectedAnimalTypeForGame = AnimalTypes.Human;
				NavigationController.MenuEditMode = MenuEditModes.EditOnly;
				LoadMenu (menuNode);
				return;
			}

			// Create Horse
			menuNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes [6];
			if (ShowIconButton (
				0.42f * Screen.width, 0.6f * Screen.height,
				iconHScale,
				6)) {
				hideButtons = true;
				NavigationController.GameParams.SelectedAnimalTypeForGame = AnimalTypes.Horse;
				NavigationController.MenuEditMode = MenuEditModes.EditOnly;
				LoadMenu (menuNode);
				return;
			}

			// Settings
			menuNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes [7];
			if (ShowIconButton (
				0.80f * Screen.width, 0.25f * Screen.height,
				iconHScale,
				7)) {
				hideButtons = true;
				NavigationController.MenuEditMode = MenuEditModes.EditButtonVisible;
				LoadMenu (menuNode);
				return;
			}
		} catch (Exception ex) {
			// An exception is logged and the rest of this frame's GUI is skipped; the next OnGUI
			// call starts again from the top.
			Debug.Log (ex);
			return;
		}
	}

	/// <summary>
	/// Picks the horse and rider names, falling back from GameParams to the saved settings, and
	/// then to the first stored animal when the chosen name no longer exists. It spawns the horse,
	/// waits for the equipment and mounting coroutine, then places the horse next to `center`.
	/// </summary>
	private IEnumerator ShowHorseAndRider ()
	{
		GameParameters gameParams = NavigationController.GameParams;
		bool useHelmet = true;
		
		if (String.IsNullOrEmpty (gameParams.SelectedAnimalName)) {
			gameParams.SelectedAnimalName = Settings.ShowJumpingSettings.SelectedHorseName;
		}
		
		List<string> horseNames = SpritePackages.GetAnimalNamesOfType (AnimalTypes.Horse);
		if (!horseNames.Contains (gameParams.SelectedAnimalName) && horseNames.Count > 0) {
			gameParams.SelectedAnimalName = horseNames[0];
		}
		
		List<string> riderNames = SpritePackages.GetAnimalNamesOfType (AnimalTypes.Human);
		if (String.IsNullOrEmpty (gameParams.SelectedRiderName)) {
			gameParams.SelectedRiderName = Settings.ShowJumpingSettings.SelectedRiderName;
		}
		
		if (!riderNames.Contains (gameParams.SelectedRiderName) && riderNames.Count > 0) {
			gameParams.SelectedRiderName = riderNames[0];
		} 
		
		GameObject horse = HerdFactory.AddAnimal (NavigationController.GameParams.SelectedAnimalName);
		// The horse is placed 1000 units below the origin while the equipment and mounting
		// coroutine runs, and moved to its final position afterwards.
		horse.transform.position = new Vector3(0, - 1000, 0);
		horse.transform.rotation = Quaternion.Euler (0, 250, 0);
		Animal animal = horse.GetComponent<AnimalBehavior>().animal;
		animal.barnBehaviourEnabled = true;
		animal.wildlifeBehaviorEnabled = false;
				
		if (!String.IsNullOrEmpty (gameParams.SelectedRiderName)) {
			Pedigree riderPedigree = SpritePackages.LoadAnimalPedigree (gameParams.SelectedRiderName);
			// A hat replaces the helmet when the rider's breed is Cowboy and a hat is selected, or
			// when no helmet is selected but a hat is.
			if (riderPedigree.animalBreed == AnimalBreeds.Cowboy && 
			    !String.IsNullOrEmpty (gameParams.SelectedHatName)) {
				useHelmet = false;
			}
			if (String.IsNullOrEmpty (gameParams.SelectedHelmetName) && 
			    !String.IsNullOrEmpty (gameParams.SelectedHatName)) {
				useHelmet = false;
			}
		}
		
		// Yielding StartCoroutine makes this method wait until mounting finishes; an empty bridle
		// name falls back to the halter name.
		yield return StartCoroutine (HerdFactory.AmmunitionAndMountHerdAnimal (
			gameParams.SelectedAnimalName,
			gameParams.SelectedRiderName,
			(!useHelmet ? gameParams.SelectedHatName : gameParams.SelectedHelmetName),
			String.IsNullOrEmpty (gameParams.SelectedBridleName) ? gameParams.SelectedHalterName : gameParams.SelectedBridleName,
			gameParams.SelectedSaddleName,
			gameParams.SelectedBootsName));

		Vector3 horsePos = center + new Vector3(-0.5f, 0f, 1.5f);
		// Puts the horse 0.01 above the sampled terrain height at center + (-0.5, 0, 1.5), and
		// stores the same point as animal.barnMandatoryPosition.
		horsePos.y = TerrainSensoryData.SampleHeight(horsePos) + 0.01f;
		horse.transform.position = horsePos;
		animal.barnMandatoryPosition = horsePos;
	}

	
	/// <summary>
	/// Only logs the picked object, its root and its animal, then logs "Riders" for objects tagged
	/// Human and "Horses" for everything else.
	/// </summary>
	private void PickGameObjectScript_GameObjectSelectedEventHandler (Vector2 screenPoint, Vector3 worldPoint, GameObject obj, GameObject root, Animal animal)
	{
		Debug.Log (String.Format ("{0}, root = {1}, animal = {2}", obj, root, animal));
		if (obj.tag == "Human") {
			Debug.Log ("Riders");
		} else {
			Debug.Log ("Horses");
		}
	}
}
