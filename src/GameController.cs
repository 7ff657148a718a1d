/*
 * Runs the frame-driven lifecycle shared by every game mode. Update drives a state machine that
 * only moves forward and calls abstract hooks that subclasses fill in, while OnGUI picks the
 * messages to draw for the current state. Start sets the frame rate, wires the camera zoom/pan
 * callbacks, restores a camera preset, builds food items when enabled and captures lighting, then
 * enters Loading. From there Update moves through herd creation, preparation, play and game over,
 * but it never sets StartGame or EndGame itself; GrowUpGameController's BeforePlayUpdate, for
 * example, moves on to StartGame. GameTime records start, end and pauses for the play clock and
 * the delayed game-over menu, and score saving runs as a coroutine spread across frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvviTor;
using UnityEngine;
using UnityEngine.SceneManagement;

public abstract class GameController : MonoBehaviour
{
	/// <summary>
	/// Current lifecycle state read by Update and OnGUI; changed only through SetGameState.
	/// </summary>
	private GameStates gameState = GameStates.Loading;
	protected int FPS_Limit = 60;
	protected GameTime gameTime = new GameTime();
	/// <summary>
	/// Last state accepted by SetGameState, used as the floor so that states only move forward.
	/// </summary>
	private GameStates lastGameState;
	protected bool levelFailed;
	/// <summary>
	/// Incremented once per Update call, before the state switch runs.
	/// </summary>
	protected long currentFrameNumber;
	/// <summary>
	/// Loaded in Start and handed to the zoom/pan component, then reapplied whenever a smooth
	/// camera translation finishes.
	/// </summary>
	private CameraPreset cameraPresetForScene;
	/// <summary>
	/// Cached by the SceneConfig getter; loaded or created on first access.
	/// </summary>
	private SceneConfig sceneConfig;
	/// <summary>
	/// Set by SaveBestScore when a later score beats the stored best; OnGUI then shows "Best
	/// Score!" instead of GameOverMessage.
	/// </summary>
	protected bool isBestScore;
	public static bool PlayerIsTakingSnapshot;
	protected List<string> disqualificationReasons = new List<string>();
	public bool GameMessagesEnabled = true;
	/// <summary>
	/// Guards the one-time reveal of the menu buttons in the GameIsOver state.
	/// </summary>
	private bool gameMenuShownAfterGameOver;
	/// <summary>
	/// Filled from GameOverSummary the first time OnGUI finds it empty in GameIsOver, so the
	/// summary text is not rebuilt on every GUI pass once it has a value.
	/// </summary>
	protected string gameOverSummary;

	
	protected GameController()
	{

	}

	#region Properties

	protected abstract string GameTitle { get; }

	protected abstract string GameDescription { get; }

	protected abstract string GameLoadingMessage { get; }

	protected abstract string CreateHerdMessage { get; }
	
	protected abstract string BeforePlayMessage { get; }

	protected abstract string PlayStatusMessage { get; }

	protected abstract string GameOverMessage { get; }

	protected abstract string GameOverSummary { get; }
	
	protected abstract string ScoreText { get; }

	protected abstract float DelayBeforePrepareGameSeconds { get; }

	public abstract bool ShowPlayTime { get; }

	public abstract bool FoodFieldEnabled { get; }

	public abstract List<String> GameAnimals { get; }

	public abstract List<String> AnimalsWithAmmunition { get; }

	public abstract Dictionary<String, String> AnimalRiderDictionary { get; }

	
	public GameStates GameState
	{
		get
		{
			return gameState;
		}
	}

	/// <summary>
	/// Accepts a state only when it comes later in enum order than the last accepted one; equal or
	/// earlier states are ignored, so Update can call this every frame without repeating a
	/// transition. Each accepted change is sent as GameStateChangedMessageHandler to this object's
	/// components and to the main camera, with no receiver required. If a handler throws, the
	/// exception is logged and the state still counts as accepted.
	/// </summary>
	public void SetGameState(GameStates state)
	{
		if (state > lastGameState)
		{
			gameState = state;

			try
			{
				if(gameObject != null)
				{
					gameObject.SendMessage("GameStateChangedMessageHandler", gameState, SendMessageOptions.DontRequireReceiver);
				}

				if (Camera.main != null)
				{
					Camera.main.SendMessage("GameStateChangedMessageHandler", gameState, SendMessageOptions.DontRequireReceiver);
				}
			}
			catch (Exception e)
			{
				Debug.Log(e);
			}

			lastGameState = gameState;
		}
	}

	public bool LevelFailed{
		get
		{
			return levelFailed;
		}
		set
		{
			levelFailed = value;
		}
	}

	public bool IsPaused {get {return gameTime.IsPaused;}}


	/// <summary>
	/// Looks up the configuration for the active scene on first read and caches it. If none is
	/// stored, a default SceneConfig is created and saved under the scene name, so the getter does
	/// not return null. Later reads return the cached object.
	/// </summary>
	public SceneConfig SceneConfig
	{
		get
		{
			string sceneName = SceneManager.GetActiveScene().name;

			if(sceneConfig == null)
			{
				sceneConfig = SpritePackages.LoadSceneConfig(sceneName);
			}
			
			if(sceneConfig == null)
			{
				sceneConfig = new SceneConfig();
				SpritePackages.SaveSceneConfig(sceneConfig, sceneName);
			}
			
			return sceneConfig;
		}
	}

	protected abstract void LoadingGame();

	protected abstract void PrepareGame();

	protected abstract void BeforePlayUpdate();

	protected abstract void StartGame();

	protected abstract void PlayGameUpdate();

	protected abstract void EndGame();

	protected abstract void GameOverUpdate();

	/// <summary>
	/// When a subclass returns true, Update stays in Loading until something else calls
	/// SetGameState(GameStates.Loaded).
	/// </summary>
	protected virtual bool WaitForAsyncLoadingGame
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Searches the scene for GameController instances on every read and returns the first one
	/// found, or null when there is none.
	/// </summary>
	public static GameController mainGameController
	{
		get
		{
			UnityEngine.Object[] controllers = FindObjectsOfType(typeof(GameController));
			
			if(controllers.Length > 0)
			{
				return (GameController)controllers[0];
			}
			
			return null;
		}
	}

	/// <summary>
	/// Resolved by hierarchy path on every read, so it depends on an object at "Lights/Directional
	/// light" existing.
	/// </summary>
	protected Light MainLight
	{
		get
		{
			return GameObject.Find("Lights/Directional light").GetComponent<Light>();
		}
	}

	#endregion

	#region Commands

	public abstract void SelectAnimal(String name);

	public abstract void ProcessRouteEvent(RouteEventArgs args);

	#endregion
	
	protected abstract bool RemembersPlayerCameraPreset
	{
		get;
	}

	#region MonoBehaviour messages

	/// <summary>
	/// The camera callbacks are wired before the stored preset is loaded and handed to zoom/pan. An
	/// AudioSource is added if absent. Lighting values are captured for TurnLightsOn before the
	/// state machine enters Loading and the subclass's LoadingGame runs.
	/// </summary>
	public void Start()
	{
		Application.targetFrameRate = FPS_Limit;
		Time.timeScale = 1;
		GameMenuScript.showMenuButtons = false;

		ZoomAndPanScene zoomAndPan = Camera.main.GetComponent<ZoomAndPanScene>();
		zoomAndPan.CameraPresetChangedDelegate += HandleZoomPanCameraPresetChangedDelegate;
		zoomAndPan.SmoothTranslationFinishedDelegate += HandleZoomPanSmoothTranslationFinishedDelegate;

		LoadCameraPresetForCurrentScene();
		zoomAndPan.currentCameraPreset = cameraPresetForScene;

		if (gameObject.GetComponent<AudioSource>() == null)
		{
			gameObject.AddComponent<AudioSource>();
		}

		if (FoodFieldEnabled)
		{
			FoodField foodField = Terrain.activeTerrain.GetComponent<FoodField>();

			if (foodField != null)
			{
				foodField.CreateFoodItems();
			}
		}
		
		mainLightIntensity = MainLight.intensity;
		ambientColor = RenderSettings.ambientLight;

		SetGameState(GameStates.Loading);
		LoadingGame();
	}

	/// <summary>
	/// Entering GameControllerDestroyed notifies listeners through the same broadcast, but only if
	/// that state ranks above the last one reached.
	/// </summary>
	private void OnDestroy()
	{
		try
		{
			SetGameState(GameStates.GameControllerDestroyed);
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}

	/// <summary>
	/// Saves the player's chosen preset when the subclass opts in, under the fixed key "Jumping"
	/// that LoadCameraPresetForCurrentScene also reads.
	/// </summary>
	protected void HandleZoomPanCameraPresetChangedDelegate(CameraPresetChangedEventArgs args)
	{
		if (RemembersPlayerCameraPreset)
		{
			StartCoroutine(SpritePackages.SaveCameraPresetForScene(args.cameraPreset, "Jumping"));
		}
	}

	void HandleZoomPanSmoothTranslationFinishedDelegate(EventArgs args)
	{
		if (RemembersPlayerCameraPreset)
		{
			StartCoroutine(ApplyCameraPresetForCurrentScene());
		}
	}

	/// <summary>
	/// Falls back to an Auto preset when nothing has been saved.
	/// </summary>
	void LoadCameraPresetForCurrentScene()
	{
		cameraPresetForScene = SpritePackages.LoadCameraPresetForScene("Jumping");

		if (cameraPresetForScene == null)
		{
			cameraPresetForScene = new CameraPreset(CameraPresetTypes.Auto);
		}
	}

	IEnumerator ApplyCameraPresetForCurrentScene()
	{
		ApplyCameraPreset(cameraPresetForScene);
		yield return null;
	}

	/// <summary>
	/// Each frame runs the action for the current state; the setup states keep player controls
	/// disabled until PrepareGame turns them on. Exceptions are logged and swallowed. Because
	/// SetGameState follows the hook in each case, a hook that throws leaves the state unchanged
	/// and the step is retried on the next frame.
	/// </summary>
	public void Update()
	{
		try
		{
			currentFrameNumber ++;

			switch (gameState)
			{
			case GameStates.Loading:
				ControlsScript.controlsEnabled = false;

				if (!WaitForAsyncLoadingGame)
				{
					SetGameState(GameStates.Loaded);
				}
				break;

			case GameStates.Loaded:
				ControlsScript.controlsEnabled = false;
				HerdFactory.herdCreated = false;
				// Herd creation runs over several frames in a coroutine, and the CreateHerd state
				// below polls herdCreated to see when it is done. The flag is cleared first so
				// that a value left over from an earlier herd is not taken for completion.
				StartCoroutine(CreateHerd());
				SetGameState(GameStates.CreateHerd);
				break;

			case GameStates.CreateHerd:
				ControlsScript.controlsEnabled = false;

				if (HerdFactory.herdCreated)
				{
					SetGameState(GameStates.BeforePrepareGame);
				}
				break;

			case GameStates.BeforePrepareGame:
				ControlsScript.controlsEnabled = false;

				// Waits until the herd exists and more than DelayBeforePrepareGameSeconds have
				// passed since the level loaded, then selects the animal named in the global game
				// parameters.
				if (HerdFactory.herdCreated && Time.timeSinceLevelLoad > DelayBeforePrepareGameSeconds)
				{
					SelectAnimal(NavigationController.GameParams.SelectedAnimalName);
					SetGameState(GameStates.PrepareGame);
				}
				break;

			case GameStates.PrepareGame:
				ControlsScript.controlsEnabled = true;
				PrepareGame();
				SetGameState(GameStates.BeforePlay);
				break;

			case GameStates.BeforePlay:
				BeforePlayUpdate();
				break;

			case GameStates.StartGame:
				StartGame();
				// The start time is stamped after the subclass's StartGame, so PlaySeconds counts
				// from the end of that setup.
				gameTime.gameStartDateTime = DateTime.Now;
				SetGameState(GameStates.Play);
				break;

			case GameStates.Play:
				PlayGameUpdate();
				break;

			case GameStates.EndGame:
				ControlsScript.controlsEnabled = false;

				EndGame();

				// The end time must be set before entering GameIsOver, because that state measures
				// SecondsSinceGameOver from it; while the end is unset, that property returns 0.
				gameTime.gameEndDateTime = DateTime.Now;
				SetGameState(GameStates.GameIsOver);

				GameMenuScript gameMenuScript = GameObject.Find("Game").GetComponent<GameMenuScript>();

				if (gameMenuScript != null)
				{
					gameMenuScript.DoGameOverActions();
				}

				break;

			case GameStates.GameIsOver:
				ControlsScript.controlsEnabled = false;

				// Seven seconds after the end time, the menu buttons are revealed once, and only
				// if the menu is enabled.
				if(!gameMenuShownAfterGameOver && gameTime.SecondsSinceGameOver > 7)
				{
					gameMenuShownAfterGameOver = true;

					if (GameMenuScript.ShowMenu)
					{
						GameMenuScript.showMenuButtons = true;
					}
				}

				GameOverUpdate();
				break;
			}

		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			Pause();
		}
		else
		{
			Resume();
		}
	}

	/// <summary>
	/// Stops Unity time and opens a pause interval in gameTime, which PlaySeconds later subtracts.
	/// </summary>
	public void Pause()
	{
		Time.timeScale = (SystemInfo.deviceType == DeviceType.Handheld ? 0 : 0);
		gameTime.Pause();
	}

	/// <summary>
	/// Restores normal time and adds the finished pause interval to the paused total.
	/// </summary>
	public void Resume()
	{
		Time.timeScale = 1;
		gameTime.Resume();
	}
	
	#endregion
	
	/// <summary>
	/// Eleven frames pass in all (one, then ten more) before FindObjectOfType looks for the
	/// factory. Update only moves past CreateHerd once HerdFactory.herdCreated becomes true.
	/// </summary>
	private IEnumerator CreateHerd()
	{
		// This yield return null could be critical since the HerdFactory
		// may not have been created yet.
		yield return null;
		
		HerdFactory.herdCreated = false;
		
		// Some added padding so that all game objects, including the
		// HerdFactory, exist before the herd is created.
		for(int i=0; i<10; i++)
		{
			yield return null;
		}
		
		GameObject.FindObjectOfType<HerdFactory>().CreateHerd();
		
		yield return null;
	}

	/// <summary>
	/// Draws at the controls opacity taken from settings and restores GUI.color afterwards. The top
	/// text depends on the state, and the central text shows the description before play, the
	/// status during play and the summary afterwards. Does nothing when GameMessagesEnabled is
	/// false.
	/// </summary>
	public virtual void OnGUI()
	{
		try
		{
			if (!GameMessagesEnabled)
			{
				return;
			}

			Color originalColor = GUI.color;

			GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, Settings.ControlsSettings.Opacity);

			String gameText = null;
			String levelText = null;

			switch (gameState)
			{
			case GameStates.Loading:
			case GameStates.Loaded:

				gameText = GameLoadingMessage;

				break;

			case GameStates.CreateHerd:

				gameText = CreateHerdMessage;
				break;

			case GameStates.BeforePrepareGame:
			case GameStates.PrepareGame:
				gameText = BeforePlayMessage;
				levelText = GameDescription;
				break;

			case GameStates.BeforePlay:
				gameText = BeforePlayMessage;
				levelText = GameDescription;
				break;

			case GameStates.StartGame:
				gameText = null;
				levelText = null;
				break;

			case GameStates.Play:
				gameText = null;
				levelText = PlayStatusMessage;
				break;

			case GameStates.EndGame:
				gameText = null;
				levelText = null;
				break;

			case GameStates.GameIsOver:

				gameText = !isBestScore ? GameOverMessage : "Best Score!";

				if(string.IsNullOrEmpty(gameOverSummary))
				{
					gameOverSummary = GameOverSummary;
				}
				
				levelText = gameOverSummary;

				break;
			}

			if (!string.IsNullOrEmpty(gameText))
			{
				GameGUI.DrawTopText(gameText);
			}

			// Relies on enum order: Play and every later state show the clock, while the score is
			// limited to Play through GameIsOver.
			if (gameState >= GameStates.Play)
			{
				if (ShowPlayTime)
				{
					String timeText = gameTime.PlaySecondsText;
					GameGUI.DrawTimeText(timeText);
				}

				if (gameState <= GameStates.GameIsOver)
				{
					if (!String.IsNullOrEmpty(ScoreText))
					{
						GameGUI.DrawScoreText(ScoreText);
					}
				}
			}

			if (!string.IsNullOrEmpty(levelText))
			{
				GameGUI.DrawCentralText(levelText);
			}

			GUI.color = originalColor;
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}
	
	/// <summary>
	/// Every lookup must succeed: the route object, its Route component and the animal on its
	/// AnimalBehavior. Otherwise an error is logged and nothing changes. On success, the current
	/// goal is cleared and any running action cancelled before the RouteGoal is set.
	/// </summary>
	public static void AssignRoute(GameObject animalGameObject, string routeName)
	{
		if (animalGameObject == null)
		{
			Debug.LogError("AssignRoute: animalGameObject is null");
			return;
		}
		
		GameObject routeGameObject = GameObject.Find(routeName);
		
		if (routeGameObject == null)
		{
			Debug.LogError("AssignRoute: No such route " + routeName);
			return;
		}
		
		Route route = routeGameObject.GetComponent<Route>();
		
		if (route == null)
		{
			Debug.LogError("AssignRoute: No route component for route named " + routeName);
			return;
		}
		
		AnimalBehavior animalScript = animalGameObject.GetComponent<AnimalBehavior>();
		
		if (animalScript.animal == null)
		{
			Debug.LogError("AssignRoute: No animal component for game object " + animalGameObject.name);
			return;
		}

		animalScript.animal.currentGoal = null;

		if(animalScript.animal.currentAction != null)
		{
			animalScript.animal.currentAction.Cancel();
		}

		animalScript.animal.routeGoal = new RouteGoal(route);
	}
	
	public abstract void AnimalDidAction(AnimalActionEventArgs args);

	void LateUpdate()
	{
	}

	protected void ApplyCameraPresetType(CameraPresetTypes cameraPresetType)
	{
		CameraPreset cameraPreset = new CameraPreset(cameraPresetType);
		ApplyCameraPreset (cameraPreset);
	}

	protected void ApplyCameraPreset(CameraPreset cameraPreset)
	{
		ZoomAndPanScene zoomAndPan = Camera.main.GetComponent<ZoomAndPanScene>();

		// Passes 0.1 for rider-helmet presets and 4 for all others as the second argument.
		zoomAndPan.ApplyCameraPreset(cameraPreset, cameraPreset.IsRiderHelmetPreset ? 0.1f : 4);
	}

	/// <summary>
	/// Stores the score in the global game parameters at once, then checks and saves the best score
	/// over later frames.
	/// </summary>
	protected void SaveScoreAsync(Score score, string subType)
	{
		NavigationController.GameParams.GameScore = score;
		StartCoroutine(SaveBestScore(score, subType));
	}

	/// <summary>
	/// The first score for a subtype is always saved. Any other score is saved only when ScoreUtils
	/// reports a new best, which also sets isBestScore for OnGUI. The !isFirstScore test stops a
	/// first score from being saved twice.
	/// </summary>
	protected IEnumerator SaveBestScore(Score score, string subType)
	{
		yield return null;

		bool isFirstScore = ScoreUtils.IsFirstScore(score, subType);

		if (isFirstScore)
		{
			// Spread the work over frames to keep the CPU load down while the scene loads.
			yield return null;
			yield return null;

			ScoreUtils.SaveBestScore(score, subType);

			yield return null;
		}

		yield return null;

		if (!isFirstScore && ScoreUtils.IsBestScore(score, subType))
		{
			// Spread the work over frames to keep the CPU load down while the scene loads.
			yield return null;
			yield return null;

			ScoreUtils.SaveBestScore(score, subType);
			isBestScore = true;

			yield return null;
		}
	}

	protected Color ambientColor;
	protected float mainLightIntensity;

	/// <summary>
	/// Fades ambient light from black and the main light from zero toward the values captured in
	/// Start. f grows by 0.5 per second of frame time, so the fade takes about two seconds; at 60
	/// frames per second each frame adds about 0.0083, roughly 120 frames.
	/// </summary>
	protected IEnumerator TurnLightsOn()
	{
		float step = 0.5f;
		float f = 0;

		while (f < 1)
		{
			RenderSettings.ambientLight = Color.Lerp(Color.black, ambientColor, f);
			MainLight.intensity = Mathf.Lerp(0, mainLightIntensity, f);
			yield return null;

			f += step * Time.deltaTime;
		}
	}
}
