/*
 * Runs the wild horse ride mode on top of the shared GameController state machine. Start seeds the
 * default animals and loads the control textures. PrepareGame places the horse and wires up its
 * brain, rider and camera. PlayGameUpdate then turns keys and touches into steering, jumps and
 * forward seat, and holds the horse at a set speed. A fall or roll ends the level as failed; a
 * game-over button then starts a three-stage reload that runs over successive OnGUI calls. OnGUI
 * computes the touch button rects that PlayGameUpdate hit-tests, so touches only register after
 * the buttons have been laid out during Play.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class AddHorseAndRiderScript : GameController {
	
	private AnimalBehavior ab;
	private AnimalBrain brain;
	private RiderBehavior rb;
	
	/// <summary>
	/// The ridden horse, set in PrepareGame and read by the play, game-over and end-game methods.
	/// </summary>
	private Animal horse;
	
	/// <summary>
	/// Read from the settings in Start. It keeps the played level after EndGame advances the saved
	/// one, so the summary names the level just finished.
	/// </summary>
	private int levelBeingPlayed = 1;
	
	private Texture2D leftArrowTexture, rightArrowTexture, bendTexture, jumpTexture;
	
	private Rect leftRect, rightRect, bendForwardRect, jumpRect;
	
	private const float maxSpeed = 37.0f, maxRotation = 17.0f;
	
	/// <summary>
	/// 0 means no reload is pending. 1 to 3 step through the reload in OnGUI, and 4 stops any
	/// further stage.
	/// </summary>
	private int loadNextSceneStage;
	
	/// <summary>
	/// Start of the kick cooldown used in PlayGameUpdate.
	/// </summary>
	private DateTime lastKickTime = DateTime.Now;
	
	void Start () {
		
		// Creates the default horse, rider, donkeys and bridle only if they are not already
		// stored.
		CreateRideAnimalsScript.CreateDefaultGameAnimals();
	
		NavigationController.GameParams.SelectedGameControlsType = GameControlsType.AllControls;
		NavigationController.GameParams.SelectedBridleName = "Western Bridle 1";
		
		leftArrowTexture = (Texture2D)Resources.Load (Paths.BuiltInGUIControlsTexturePath ("ControlsDirectionLeft"));
		rightArrowTexture = (Texture2D)Resources.Load (Paths.BuiltInGUIControlsTexturePath ("ControlsDirectionRight"));
		bendTexture = (Texture2D)Resources.Load (Paths.BuiltInGUIControlsTexturePath ("HumanControlsActionForwardSeat"));
		jumpTexture = (Texture2D)Resources.Load (Paths.BuiltInGUIControlsTexturePath ("ControlsActionJumpOnly"));
		
		levelBeingPlayed = Settings.RideWildHorseSettings.Level;
		
		// Clears the tile bookkeeping so this level counts its tiles from zero.
		TileSceneManager.Reset ();
		
		// Turns off GUILayout for this script; only fixed-rect GUI calls are used.
		useGUILayout = false;
		
		// Empty rects make touch hit tests fail until OnGUI lays out the buttons during Play.
		leftRect = new Rect ();
		rightRect = new Rect ();
		bendForwardRect = new Rect ();
		jumpRect = new Rect ();
		
	}
	
	public override void AnimalDidAction (AnimalActionEventArgs args)
	{
		// Only the player's horse, and only during Play, can fail the level; a fall or roll at any
		// other time is ignored.
		if (args.animal==horse) {
			if (GameState == GameStates.Play) {
				if (args.actionType == ActionTypes.Fall || args.actionType == ActionTypes.Roll) {
					mainGameController.LevelFailed = true;
					SetGameState (GameStates.EndGame);
				}
			}
		}
	}
	
	public override Dictionary<string, string> AnimalRiderDictionary {
		get {
			Dictionary<string, string> dictionary = new Dictionary<string, string> ();
			// Pairs the horse with the first default rider, Cowboy.
			dictionary.Add ("Horse", CreateRideAnimalsScript.defaultRiderNames [0]);
			return dictionary;
		}
	}
	
	public override List<string> AnimalsWithAmmunition {
		get {
			List<string> list = new List<string> ();
			list.Add ("Horse");
			return list;
		}
	}
	
	protected override string BeforePlayMessage {
		get {
			return String.Format("Level {0:0}", levelBeingPlayed);
		}
	}
	
	protected override void BeforePlayUpdate ()
	{
		// Shows the level banner for six seconds of level time, then starts the game.
		if (Time.timeSinceLevelLoad > 6.0f) {
			SetGameState (GameStates.StartGame);
		}
	}
	
	protected override string CreateHerdMessage {
		get {
			return string.Empty;
		}
	}
	
	protected override float DelayBeforePrepareGameSeconds {
		get {
			return 1f;
		}
	}
	
	public override bool FoodFieldEnabled {
		get {
			return false;
		}
	}
	
	public override List<string> GameAnimals {
		get {
			List<string> list = new List<string> ();
			list.Add ("Horse");
			return list;
		}
	}
	
	protected override string GameDescription {
		get {
			return string.Empty;
		}
	}
	
	protected override string GameLoadingMessage {
		get {
			return string.Empty;
		}
	}
	
	protected override string GameOverMessage {
		get {
			// levelFailed is set through LevelFailed, either by AnimalDidAction or by the finish
			// trigger.
			if (levelFailed) {
				return "Fall!";
			}
			return "Awesome!";
		}
	}
	
	protected override string GameOverSummary {
		get {
			if (levelFailed) {
				return "Level " + levelBeingPlayed;
			}
			// Finishing the last level, 7, gives the final win text.
			if (levelBeingPlayed == TileSceneManager.NUM_GAME_LEVELS) {
				return "You win! You own the horse!";
				
			} else { 
				return "You completed level " + levelBeingPlayed + "!";
			}
		}
	}
	
	protected override void GameOverUpdate() {
		if (!levelFailed) {
			// Zeroed on every game-over frame to keep a finishing horse stopped; after a fall the
			// horse is left as it is.
			horse.currentSpeed = 0f;
			horse.smoothedSpeed = 0f;
		}
	}
	
	protected override string GameTitle {
		get {
			return "Wild Horse Ride";
		}
	}
	
	protected override void EndGame() {
		
		// Advances and saves the level only on success below the last level, so level 7 stays at 7
		// until Start Again resets it.
		if (!levelFailed && TileSceneManager.Level < TileSceneManager.NUM_GAME_LEVELS) {
				
			TileSceneManager.Level ++;
		}
		
		// Hands the horse back to its own brain for the end animation.
		brain.brainEnabled = true;
		// A failed ride that is still mounted plays a fall; a success, or a rider already off,
		// makes the horse rear.
		if (ab.animal.IsMounted && levelFailed) {
			SimpleActionGoal fallGoal = new SimpleActionGoal (ActionTypes.Fall, ActionParams.RandomActionParams);
			ab.animal.currentGoal = fallGoal;
		} else {
			ab.Rear(ActionParams.RandomActionParams);
		}
			
	}
	
	protected override void LoadingGame ()
	{
		
	}
	
	protected ParentalControl parentalControl;
	
	/// <summary>
	/// While a gate is pending, OnGUI shows only the gate and skips everything else.
	/// </summary>
	protected bool ParentalControlMode {
		get {
			return parentalControl!=null;
		}
	}
	
	public override void OnGUI() { 
				
		try {
			if (ParentalControlMode) {
				parentalControl.OnGUI ();
				// Once the gate is solved, its link opens and the gate is cleared, so normal
				// drawing resumes on the next call.
				if (parentalControl.Solved) {
					Application.OpenURL (parentalControl.Url);
					parentalControl = null;
				}
				return;
			}
			
			base.OnGUI ();
			
			// The reload runs one stage per OnGUI call and returns early each time: first the herd
			// is destroyed, then the tile state and donkey flag are reset, then scene 0 is loaded.
			if (loadNextSceneStage==1) {
				loadNextSceneStage++;
				HerdFactory.DestroyHerd ();
				return;
			}
			if (loadNextSceneStage==2) {
				loadNextSceneStage++;
				TileSceneManager.Reset();
				TerrainPositionScript.donkeysAdded = false;
				return;
			}
			if (loadNextSceneStage==3) {
				loadNextSceneStage++;
				SceneManager.LoadScene (0);
				return;
			}

			switch (GameState) {
			case GameStates.Play:
				
				// Button side is the shorter screen side divided by 3.14, and divided again by 1.3
				// in portrait. For example, 1920x1080 gives about 343.9 with a border of about
				// 63.3.
				float buttonsSize = Mathf.Min(Screen.width,Screen.height)/3.14f;
				if (Screen.height>Screen.width) {
					buttonsSize /= 1.3f;
				}
				float border = buttonsSize/5.436f;
				
				if (Screen.height>Screen.width) {
					border /= 1.3f;
				}
				
				// Left and right arrows sit on the bottom row, one button in from each edge; bend
				// and jump sit above them at the outer edges.
				leftRect = new Rect (
					buttonsSize, 
					Screen.height-buttonsSize - border,  
					buttonsSize,
					buttonsSize);
				
				rightRect = new Rect(
					Screen.width-2.0f*buttonsSize, 
					Screen.height-buttonsSize - border, 
					buttonsSize,
					buttonsSize);
				
				bendForwardRect = new Rect(
					border,
					Screen.height-2.0f*buttonsSize, 
					buttonsSize,
					buttonsSize);
				
				jumpRect = new Rect(
					Screen.width-buttonsSize - border, 
					Screen.height-2.0f*buttonsSize, 
					buttonsSize,
					buttonsSize);
				
				// The rects are kept in fields so PlayGameUpdate can hit-test touches against what
				// was drawn.
				GUI.DrawTexture (leftRect, leftArrowTexture, ScaleMode.ScaleToFit);
				GUI.DrawTexture (rightRect, rightArrowTexture, ScaleMode.ScaleToFit);
				GUI.DrawTexture (bendForwardRect, bendTexture, ScaleMode.ScaleToFit);
				GUI.DrawTexture (jumpRect, jumpTexture, ScaleMode.ScaleToFit);
				
				break;
			case GameStates.GameIsOver:
				
				// All three end buttons share one rect; only the label and its effect differ.
				float btnWidth = UIUtils.dialogButtonWidth*1.2f;
				
				if (levelFailed) {
					if (GUI.Button (new Rect ((Screen.width-btnWidth)/4.0f, Screen.height/1.57f, btnWidth, UIUtils.dialogButtonHeight*2.0f), "Play Again!", UIUtils.ButtonStyle)) {
						loadNextSceneStage = 1;
					}
				}
				else {
					if (levelBeingPlayed>=TileSceneManager.NUM_GAME_LEVELS) {
						if (GUI.Button (new Rect ((Screen.width-btnWidth)/4.0f, Screen.height/1.57f, btnWidth, UIUtils.dialogButtonHeight*2.0f), "Start Again!", UIUtils.ButtonStyle)) {
							// After the final level, the saved level goes back to 1 before the
							// reload.
							TileSceneManager.Level = 1;
							loadNextSceneStage = 1;
						}
					}
					else {
						if (GUI.Button (new Rect ((Screen.width-btnWidth)/4.0f, Screen.height/1.57f, btnWidth, UIUtils.dialogButtonHeight*2.0f), "Play Next Level", UIUtils.ButtonStyle)) {
							loadNextSceneStage = 1;
						}
					}
					
					// The promo icons appear only after a successful level.
					DrawAd ();
				}
				break;
			}
		} catch (Exception e) {
			// Exceptions are logged here instead of propagating.
			Debug.Log (e);
		}
	}
	
	/// <summary>
	/// Half of maxSpeed with a fixed 17-degree turn; the sign of the rotation sets the direction.
	/// </summary>
	void GoLeft () {
		SpeedAndRotation ang = new SpeedAndRotation ();
		ang.Speed = 18.5f;
		ang.Rotation = -17.0f;
		ab.SetSpeedAndRotation(ang);
	}
	
	void GoRight () {
		SpeedAndRotation ang = new SpeedAndRotation ();
		ang.Speed = 18.5f;
		ang.Rotation = 17.0f;
		ab.SetSpeedAndRotation(ang);
	}
	
	void Jump () {
		// Ignored while a jump is already running, so a touch held on the button does not restart
		// the jump every frame.
		if (!(horse.currentAction is JumpAnimalAction)) {
			ActionParams ap = new ActionParams (1.0f, 1.0f);
			float obstacleHeight = 1.2f;
			float obstacleLength = 2.0f;
			
			// When an obstacle is found ahead, jump strength and clearance scale with its size.
			// For example, height 1.0 gives magnitude 1.0, clearance height 1.2 and clearance
			// length of at least 2.
			ObstacleCheckInfo obi = ab.animal.sensoryInput.CheckForObstacleAhead (0.1f, 12.0f, true);
			if (obi!=null) {
				ap.magnitude = Mathf.Clamp01(0.75f + obi.obstacleSize.height / 4.0f);
				obstacleHeight = Mathf.Max (1.2f * obi.obstacleSize.height, 1.2f);
				obstacleLength = Mathf.Max (1.5f * obi.obstacleSize.length, 2.0f);
			} else {
				// With nothing ahead, a random magnitude from 0.75 to 1.0 is used.
				ap.magnitude = Mathf.Clamp01(0.75f + UnityEngine.Random.value * 0.25f);
			}
			
			// Sets both the goal and a ready-made jump action linked to it.
			Goal jumpGoal = new SimpleActionGoal(ActionTypes.Jumping, ap);
			ab.animal.currentGoal = jumpGoal;
			AnimalAction action = new JumpAnimalAction (ab.animal, obstacleHeight, obstacleLength);
			action.goal = jumpGoal;
			ab.animal.currentAction = action;
			Debug.Log ("Jump");
		}
	}
	
	void RiderBendForward () {
		rb.ForwardSeat ();
	}
	
	void DrawAd () {
		float iconBtnWidthHeight = UIUtils.IconButtonWidthHeight;
		Rect btn1Rect = new Rect(Screen.width-iconBtnWidthHeight*1.2f, Screen.height/2.0f, iconBtnWidthHeight, iconBtnWidthHeight);
		Rect btn2Rect = new Rect(btn1Rect.x, btn1Rect.yMax + UIUtils.dialogMargin, iconBtnWidthHeight, iconBtnWidthHeight);
		
		if (GUI.Button(btn1Rect, string.Empty, UIUtils.InvisibleButtonStyle)) {
			// Opens a parental gate rather than the link itself; OnGUI opens the link once the
			// gate is solved.
			parentalControl = new ParentalControl (App.ShowJumpingDownloadUrl);     
		}
		// The invisible button comes first, and the icon is drawn over the same rect.
		GUI.DrawTexture(btn1Rect, (Texture2D)Resources.Load ("GUI/IconShowJumping"), ScaleMode.ScaleToFit);
		
		if (GUI.Button(btn2Rect, string.Empty, UIUtils.InvisibleButtonStyle)) {
			parentalControl = new ParentalControl (App.BreedingDownloadUrl);
		}
		GUI.DrawTexture(btn2Rect, (Texture2D)Resources.Load ("GUI/IconBreeding"), ScaleMode.ScaleToFit);
	}
	
	protected override void PlayGameUpdate() {
		
		// Any steering, seat or jump input this frame skips the automatic speed and goal below.
		bool keyHandled = false;
		
		try {
			
			//Keyboard
			if (Input.GetKey(KeyCode.LeftArrow)) {
				GoLeft ();
				keyHandled = true;
			}
			if (Input.GetKey (KeyCode.RightArrow)) {
				GoRight ();
				keyHandled = true;
			}
			// Bend and jump react to key presses, while steering reacts as long as a key is held.
			if (Input.GetKeyDown (KeyCode.DownArrow) || Input.GetKeyDown (KeyCode.LeftAlt) || Input.GetKeyDown (KeyCode.RightAlt) || Input.GetKeyDown (KeyCode.LeftControl) || Input.GetKeyDown (KeyCode.RightControl)) {
				RiderBendForward ();
				keyHandled = true;
			}
			if (Input.GetKeyDown (KeyCode.UpArrow) || Input.GetKeyDown (KeyCode.Space)) {
				Jump ();
				keyHandled = true;
			}
			
			//Multi Touch
			var touches = ScreenUtils.GetCurrentTouchesPosition();
			
			foreach (var touchPosition in touches) {
				Vector2 buttonTestPos = touchPosition;
				// Flips y into the top-down GUI coordinates that the button rects use.
				buttonTestPos.y = Screen.height-buttonTestPos.y;
				
				//Multi Touch
				if (leftRect.Contains(buttonTestPos)) {
					GoLeft ();
					keyHandled = true;
				}
				if (rightRect.Contains(buttonTestPos)) {
					GoRight ();
					keyHandled = true;
				}
				if (bendForwardRect.Contains(buttonTestPos)) {
					RiderBendForward ();
					keyHandled = true;
				}
				if (jumpRect.Contains(buttonTestPos)) {
					Jump ();
					keyHandled = true;
				}		
			}
		
			if (!keyHandled) {
				// Without input, the horse runs at maxSpeed 37 when x is outside 20 to 80, and at
				// 33.3 inside that range.
				if (horse.GetPosition ().x > 80.0f || horse.GetPosition ().x < 20.0f) {
					horse.currentSpeed = maxSpeed;
					horse.smoothedSpeed = maxSpeed;
				} else { 
					horse.currentSpeed = 33.3f;
					horse.smoothedSpeed = 33.3f;
				}
				if (horse.currentGoal == null) {
					// A far point along +x at z 25 keeps the horse running forward when it has no
					// goal.
					horse.currentGoal = new GoToPointGoal (new Vector3(1000000.0f,0.0f,25.0f), maxSpeed, true);
				}
			}
			
			// Iterates over a copy so animals can be removed from the herd inside the loop. Any
			// animal more than 5 units behind the horse in x is destroyed.
			foreach (var obj in new List<GameObject> (HerdFactory.herd)) {
				if (obj!=horse.gameObject) {
					if (obj.transform.position.x < horse.GetPosition ().x-5f) {
						HerdFactory.herd.Remove (obj);
						AnimalFactory.DestroyAnimal (obj);
					}
				}
			}
			
		} catch (Exception e) {
			Debug.Log (e);
		}
		
		try {
			// Between x 30 and 80 the horse's own brain runs and the horse is pushed to kick;
			// everywhere else the brain is off.
			if (horse.GetPosition ().x > 30.0f && horse.GetPosition ().x < 80.0f) {
				brain.brainEnabled = true;
				// A kick is started at most once per second. A kick still running when the second
				// is up restarts the wait.
				if (lastKickTime.AddSeconds(1.0f) < DateTime.Now) {
					if (horse.currentAction is KickAnimalAction) {
						lastKickTime = DateTime.Now;
					}
					if (!(horse.currentGoal is SimpleActionGoal) && !(horse.currentAction is KickAnimalAction)) {
						lastKickTime = DateTime.Now;
						Debug.Log ("Kick");
						Goal kickGoal = new SimpleActionGoal (ActionTypes.Kick, ActionParams.RandomActionParams);
						horse.currentGoal = kickGoal;
					}
				}
				
			} else {
				brain.brainEnabled = false;
			}
		} catch (Exception e) {
			Debug.Log (e);
		}
		
	}
	
	protected override string PlayStatusMessage {
		get {
			return string.Empty;
		}
	}
	
	protected override void PrepareGame ()
	{
		
		// Loads a single tile; trigger scripts inside the tiles load the rest.
		for (int i=0;i<1; i++) {
			TileSceneManager.LoadNextTile ();
		}
		
		// The first herd entry is used as the horse and turned to face +x.
		GameObject herd = HerdFactory.herd [0];
		
		herd.transform.position = HerdFactory.horsesHerdCenter;
		herd.transform.rotation = Quaternion.Euler (0.0f, -270.0f, 0.0f);
		ab = herd.GetComponent<AnimalBehavior> ();
		horse = ab.animal;
		
		// Jumps happen only through Jump, and the brain stays off until PlayGameUpdate enables it
		// between x 30 and 80.
		horse.jumpOnCommandOnly = true;
		horse.autoBehaviourCorrectionEnabled = false;
		
		brain = herd.GetComponent<AnimalBrain> ();
		brain.brainEnabled = false;
		
		rb = ab.animal.MountedGameObject.GetComponent<RiderBehavior> ();
		
		// Keeps the horse alive across tile loads; the reload in OnGUI destroys the herd before
		// scene 0 is loaded.
		DontDestroyOnLoad (herd);
		
		ZoomAndPanScene zoomAndPan = Camera.main.GetComponent<ZoomAndPanScene> ();
		zoomAndPan.currentCameraPreset = new CameraPreset (CameraPresetTypes.Back);
		zoomAndPan.currentCameraPreset.angleHorizontal = 25.0f;
		zoomAndPan.currentCameraPreset.angleVertical = 16.0f;
		zoomAndPan.currentCameraPreset.distance = 2.0f;
		zoomAndPan.currentCameraPreset.altitude = 1.6f;
		zoomAndPan.currentCameraPreset.horizontalOffset = -0.5f;
		
		// The camera snaps to the horse with no transition; StartGame later tightens the angle and
		// distance.
		zoomAndPan.setTargetImmediately (herd.transform);
		
	}
	
	public override void ProcessRouteEvent (RouteEventArgs args)
	{
		
	}
	
	protected override bool RemembersPlayerCameraPreset {
		get {
			return false;
		}
	}
	
	protected override string ScoreText {
		get {
			return string.Empty;
		}
	}
	
	public override void SelectAnimal (string name)
	{
		
	}
	
	public override bool ShowPlayTime {
		get {
			return true;
		}
	}
	
	protected override void StartGame() {
		ZoomAndPanScene zoomAndPan = Camera.main.GetComponent<ZoomAndPanScene> ();
		zoomAndPan.currentCameraPreset.angleHorizontal = 14.0f;
		zoomAndPan.currentCameraPreset.distance = 1.9f;
	}
}
