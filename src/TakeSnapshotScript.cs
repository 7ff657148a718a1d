/*
 * Draws an on-screen photo button and video-recording controls, and takes screenshots through a
 * stage machine that OnGUI advances once per call. Pressing the photo button saves and hides the
 * controls, menu and zoom controls. The next passes capture the image and then restore them. On
 * handheld devices a coroutine may copy the capture to caches and then pushes its path onto a
 * stack, and Update hands one path at a time to ScreenshotManager, with saveScreenshotInProgress
 * acting as a lock until HandleImageFinishedSaving fires. Recording starts at StartGame and is
 * stopped with a delay after the game ends, and a finished recording reveals replay and share
 * buttons behind a parental gate. Static rects remember the drawn areas so
 * handleEventAtScreenPoint can tell whether a touch landed on these controls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

public class TakeSnapshotScript : MonoBehaviour
{
	/// <summary>
	/// Starts a day in the past so no "Saved" message appears at load; the message shows for
	/// STATUS_MSG_TIME_SECONDS after this is reset to now.
	/// </summary>
	private DateTime lastScreenshotDateTime = DateTime.Now.AddDays(-1);
	private Texture2D photoButtonTexture, autoRecordVideoOffButtonTexture, autoRecordVideoOnButtonTexture, recordVideoInProgressButtonTexture;
	/// <summary>
	/// Captured when the photo button is pressed and written back at the EnableControls stage, so a
	/// snapshot restores each control to its earlier state rather than forcing it on.
	/// </summary>
	private bool controlsWereEnabled, menuWasShown, zoomControlsWereShown;
	
	/// <summary>
	/// Wait1 gives one OnGUI pass with controls hidden before capture, and Wait2 gives one pass
	/// after capture before they are restored.
	/// </summary>
	private enum TakeSnapshotStages
	{
		None,
		Wait1,
		TakeSnapshot,
		Wait2,
		EnableControls
	}
	
	private TakeSnapshotStages takeSnapshotStage = TakeSnapshotStages.None;

	/// <summary>
	/// Lock for saving: while true, Update starts no new save and the photo button is not drawn;
	/// only HandleImageFinishedSaving clears it.
	/// </summary>
	private bool saveScreenshotInProgress = false;
	private string pathToScreenshotBeingSaved = string.Empty;
	/// <summary>
	/// A stack, so the most recently captured screenshot is saved first.
	/// </summary>
	private Stack<string> filesToCopyToPictures = new Stack<string>();

	public float verticalPosition = 4f;

	/// <summary>
	/// Static so the static hit test can read them; OnDestroy zeroes them so a destroyed instance's
	/// areas stop claiming touches.
	/// </summary>
	private static Rect controlsBoxRect = new Rect(0, 0, 0, 0), recordMenuBoxRect = new Rect (0, 0, 0, 0), replayShareBoxRect = new Rect (0, 0, 0, 0);
	public static bool hidden = false;
	private GameStates currentGameState = GameStates.Loading;
	/// <summary>
	/// Static and only queried in Start while false, so a true result carries over to later
	/// instances unless HandleReadyForRecording reports false.
	/// </summary>
	private static bool isRecordingSupported = false;
	private bool recordingVideoInProgress = false, showingRecordControls = false, showReplayAndShareRecordedVideoButtons = false;
	/// <summary>
	/// While set, OnGUI draws only the gate and nothing else.
	/// </summary>
	private ParentalControl parentalControl = null;

	void Awake()
	{
		Everyplay.ReadyForRecording += HandleReadyForRecording;
		Everyplay.RecordingStarted += RecordingStartedDelegate;
		Everyplay.RecordingStopped += RecordingStoppedDelegate;
	}
	
	void Start()
	{
		hidden = false;
		ScreenshotManager.ImageFinishedSaving += HandleImageFinishedSaving;
		photoButtonTexture = (Texture2D)Resources.Load("GUI/Photo");
		autoRecordVideoOffButtonTexture = (Texture2D)Resources.Load("GUI/Video");
		autoRecordVideoOnButtonTexture = (Texture2D)Resources.Load("GUI/VideoR");
		recordVideoInProgressButtonTexture = (Texture2D)Resources.Load ("GUI/VideoRec");
		Everyplay.Initialize();
		if (!isRecordingSupported) {
			isRecordingSupported = Everyplay.IsRecordingSupported();
		}
		Everyplay.SetMaxRecordingMinutesLength(20);
		// Picks up a recording that is already running when this component starts.
		this.recordingVideoInProgress = Everyplay.IsRecording();
		currentGameState = GameStates.Loading;
	}
	
	void OnDestroy()
	{
		controlsBoxRect = new Rect(0, 0, 0, 0);
		recordMenuBoxRect = new Rect (0, 0, 0, 0);
		replayShareBoxRect = new Rect (0, 0, 0, 0);
		ScreenshotManager.ImageFinishedSaving -= HandleImageFinishedSaving;
		Everyplay.ReadyForRecording -= HandleReadyForRecording;
		Everyplay.RecordingStarted -= RecordingStartedDelegate;
		Everyplay.RecordingStopped -= RecordingStoppedDelegate;
	}

	/// <summary>
	/// On handheld non-Android devices the saved file was a temporary copy in persistentDataPath,
	/// so it is deleted here and failures are only logged. The lock is cleared in every case, so
	/// Update can pop the next queued path.
	/// </summary>
	void HandleImageFinishedSaving()
	{
		lastScreenshotDateTime = DateTime.Now;
		try {
			if (SystemInfo.deviceType == DeviceType.Handheld && !PlatformUtils.AndroidPlatform) {
				if (SpritePackages.FileExists(pathToScreenshotBeingSaved)) {
					File.Delete(pathToScreenshotBeingSaved);
				} else {
					Debug.Log ("Temporary file " + pathToScreenshotBeingSaved + " does not exist");
				}
			}
		} catch (Exception exception) {
			Debug.Log (exception);
		}
		saveScreenshotInProgress = false;
	}

	public void GameStateChangedMessageHandler(GameStates gameState)
	{
		try {
			currentGameState = gameState;
			switch (gameState) {
			case GameStates.StartGame:
				Debug.Log("Start recording");
				// Starts only when the auto-record setting is on and nothing is already recording.
				if (Settings.AppSettings.RecordReplayVideo && !Everyplay.IsRecording ()) {
					Everyplay.StartRecording ();
				}
				break;
			case GameStates.GameIsOver:
			case GameStates.GameControllerDestroyed:
				Debug.Log("Stop recording");
				if (Everyplay.IsRecording ()) {
					// The 3-second delay keeps the end of the run in the video.
					StartCoroutine(StopRecordingDelayed(3.0f));
				}
				break;
			}
		} catch (Exception exception) {
			Debug.Log(exception);
		}
	}

	/// <summary>
	/// Waits on the wall clock, one frame per yield, so Time.timeScale does not stretch the delay.
	/// Metadata and the stop call sit in separate try blocks, so a metadata failure still lets the
	/// recording stop.
	/// </summary>
	private IEnumerator StopRecordingDelayed(float seconds)
	{
		Debug.Log("StopRecordingDelayed " + seconds);
		var startDateTime = DateTime.Now;
		do {
			yield return null;
		} while (startDateTime.AddSeconds(seconds) >= DateTime.Now);
		try {
			ShowJumpingScore gameScore = NavigationController.GameParams.GameScore as ShowJumpingScore;
			Debug.Log ("Game score = " + gameScore);
			if (gameScore != null) {
				Everyplay.SetMetadata ("horse", gameScore.animalName);
				Everyplay.SetMetadata ("time", gameScore.timeSeconds);
				// Reported penalty is the sum of disobedience, obstacle and time penalties.
				Everyplay.SetMetadata ("penaltypoints", gameScore.penaltyPointsForDisobedience + gameScore.penaltyPointsForHitObstacles + gameScore.penaltyPointsForTime);
			}
			if (NavigationController.GameParams.SelectedCourseDesign != null) {
				Everyplay.SetMetadata ("competition", NavigationController.GameParams.SelectedCourseDesign.name);
			}
			if (NavigationController.GameParams.SelectedCompetition != null) {
				Everyplay.SetMetadata ("competition", NavigationController.GameParams.SelectedCompetition.Title);
			}
			if (!String.IsNullOrEmpty (ApiClient.UserName)) {
				Everyplay.SetMetadata ("playername", ApiClient.UserName);
			}
		} catch (Exception exception) {
			Debug.Log (exception);
		}
		yield return null;
		try {
			Everyplay.StopRecording();
		} catch (Exception exception) {
			Debug.Log (exception);
		}
		yield return null;
	}
	
	void HandleReadyForRecording (bool enabled)
	{
		Debug.Log (String.Concat ("HandleReadyForRecording enabled = ", enabled));
		isRecordingSupported = enabled;
	}
	
	public void RecordingStartedDelegate ()
	{
		Debug.Log (String.Concat ("Recording was started"));
		this.recordingVideoInProgress = true;
	}

	public void RecordingStoppedDelegate()
	{
		Debug.Log (String.Concat ("Recording ended"));
		this.recordingVideoInProgress = false;
		// A finished recording makes the replay and share buttons appear.
		this.showReplayAndShareRecordedVideoButtons = true;
	}

	void OnGUI()
	{		
		try {
			if (hidden) {
				return;
			}
			// Nothing is drawn during the first second after a level loads.
			if(Time.timeSinceLevelLoad < 1f)
			{
				return;
			}
			if (this.parentalControl != null) {
				ShowParentalControl();
				return;
			}
			
			Color color = GUI.color;
			// Only alpha changes, taken from the opacity setting; the original color is restored
			// after EndGroup.
			GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, Settings.ControlsSettings.Opacity);
			
			// Layout unit: with GUIScale 2, guiSize is 64 and padding is 4.
			var guiSize = 32f * UIUtils.GUIScale;
			var padding = 2f * UIUtils.GUIScale;
			var marginY = padding;

			if (this.showingRecordControls) {
				// Places the record menu one row above the controls box.
				recordMenuBoxRect = new Rect(padding, marginY + (verticalPosition - 2) * guiSize + 5 * padding, UIUtils.dialogButtonWidth + padding, guiSize + padding);
				GUI.BeginGroup (recordMenuBoxRect);
				if (GameController.mainGameController != null) {
					GUI.Label(new Rect(0, 0, UIUtils.dialogButtonWidth, UIUtils.dialogButtonHeight), "Replay", UIUtils.LabelStyleWhite);
					var rect1 = new Rect(0, guiSize / 2, guiSize, guiSize * 38f / 97f);
					if (GUI.Button(rect1, string.Empty, UIUtils.InvisibleButtonStyle)) {
						Settings.AppSettings.RecordReplayVideo = !Settings.AppSettings.RecordReplayVideo;
						Settings.AppSettings.Save ();
						if (Settings.AppSettings.RecordReplayVideo) {
							// Relies on enum order: recording starts only in states up to
							// GameIsOver.
							if (currentGameState <= GameStates.GameIsOver && !Everyplay.IsRecording()) {
								Everyplay.StartRecording ();
							}
						} else {
							if (Everyplay.IsRecording()) {
								Everyplay.StopRecording();
							}
						}
					}
					GUI.DrawTexture (rect1, (Texture2D)Resources.Load (Settings.AppSettings.RecordReplayVideo ? "GUI/everyplay-on" : "GUI/everyplay-off"));
				} else {
					// Outside a game the button starts or stops recording directly and closes the
					// menu.
					var rect2 = new Rect(0, 0, guiSize * 2, guiSize * 60f / 126f);
					if (GUI.Button(rect2, string.Empty, UIUtils.InvisibleButtonStyle)) {
						if (this.recordingVideoInProgress) {
							Everyplay.StopRecording();
						} else {
							Everyplay.StartRecording();
						}
						this.showingRecordControls = false;
					}
					GUI.DrawTexture (rect2, (Texture2D)Resources.Load (!recordingVideoInProgress ? "GUI/everyplay-start" : "GUI/everyplay-stop"));
				}
				GUI.EndGroup();
			}

			if (this.showReplayAndShareRecordedVideoButtons) {
				// Sits to the right of the controls box. Each button opens the gate with a label
				// that ShowParentalControl later uses to choose replay or share.
				replayShareBoxRect = new Rect(padding * 2 + guiSize, (verticalPosition - 1) * guiSize + 5 * padding, guiSize * 2 + padding, 2 * guiSize * 60f / 126f + padding);
				GUI.BeginGroup (replayShareBoxRect);
				var rect1 = new Rect(0, 0, guiSize * 2, guiSize * 60f / 126f);
				if (GUI.Button(rect1, string.Empty, UIUtils.InvisibleButtonStyle)) {
					this.parentalControl = new ParentalControl("Replay");
				}
				GUI.DrawTexture (rect1, (Texture2D)Resources.Load ("GUI/everyplay-replay"));
				var rect2 = new Rect(0, guiSize * 60f / 126f + padding, guiSize * 2, guiSize * 60f / 126f);
				if (GUI.Button(rect2, string.Empty, UIUtils.InvisibleButtonStyle)) {
					this.parentalControl = new ParentalControl("Share");
				}
				GUI.DrawTexture (rect2, (Texture2D)Resources.Load ("GUI/everyplay-share"));
				GUI.EndGroup();
			}

			// Two cells stacked: record button on top, photo button below. With guiSize 64,
			// padding 4 and verticalPosition 4, y = 4 + 3*64 + 20 = 216 and height = 132.
			controlsBoxRect = new Rect(padding, marginY + (verticalPosition - 1) * guiSize + 5 * padding, guiSize + padding, 2 * guiSize + padding);
			GUI.BeginGroup (controlsBoxRect);

			if (isRecordingSupported) {
				var texture = !Settings.AppSettings.RecordReplayVideo ? this.autoRecordVideoOffButtonTexture : this.autoRecordVideoOnButtonTexture;
				if (this.recordingVideoInProgress) {
					// Swaps the texture for the upper half of each second, so the button blinks
					// while recording.
					if(System.DateTime.Now.Millisecond > 500){
						texture = this.recordVideoInProgressButtonTexture;
					}
				}
				var rect = new Rect(0, padding, guiSize, guiSize);
				GUI.DrawTexture (rect, texture);
				if (GUI.Button(rect, string.Empty, UIUtils.InvisibleButtonStyle)) {
					this.showingRecordControls = !this.showingRecordControls;
				}
			}

			switch (this.takeSnapshotStage){
				case TakeSnapshotStages.None:
					if(!this.saveScreenshotInProgress){
						Rect buttonRect = new Rect(0, padding + guiSize, guiSize, guiSize);
						GUI.DrawTexture(buttonRect, this.photoButtonTexture);
						if(GUI.Button(buttonRect, String.Empty, UIUtils.GameLabelStyle)){
							
							controlsWereEnabled = ControlsScript.controlsEnabled;
							menuWasShown = GameMenuScript.ShowMenu;
							zoomControlsWereShown = ZoomAndPanScene.ShowZoomControls; 
							ControlsScript.controlsEnabled = false;
							GameMenuScript.ShowMenu = false;
							ZoomAndPanScene.ShowZoomControls = false; 
							
							GameController.PlayerIsTakingSnapshot = true;
							this.takeSnapshotStage = TakeSnapshotStages.Wait1;
						}
					}

					float labelWidth = controlsBoxRect.width * 1.4f;
					if(Time.timeSinceLevelLoad < Constants.HINT_SHOW_TIME_SECONDS){
						GUIStyle style = new GUIStyle(UIUtils.LabelStyleWhite);
						style.alignment = TextAnchor.MiddleCenter;
					}
					GUIStyle labelStyle = new GUIStyle(UIUtils.LabelStyleWhite);
					labelStyle.alignment = TextAnchor.MiddleCenter;
					
					// Message priority: saving in progress, then queued count, then a recent
					// "Saved" notice.
					if(this.saveScreenshotInProgress){
						GUI.Label(new Rect(controlsBoxRect.x , controlsBoxRect.y + controlsBoxRect.height * 0.8f , labelWidth,
							UIUtils.dialogButtonHeight * 2), TextManager.GetText("Saving Photo..."), labelStyle);
					} else if(this.filesToCopyToPictures.Count > 0){
						GUI.Label(new Rect(controlsBoxRect.x , controlsBoxRect.y + controlsBoxRect.height * 0.8f , labelWidth,
							UIUtils.dialogButtonHeight * 2), TextManager.GetText(string.Format("Queued {0} Pictures, Resume to Save", this.filesToCopyToPictures.Count)), labelStyle);
					}else if(lastScreenshotDateTime.AddSeconds(Constants.STATUS_MSG_TIME_SECONDS) > DateTime.Now){
							GUI.Label(new Rect(controlsBoxRect.x, controlsBoxRect.y + controlsBoxRect.height * 0.8f, labelWidth,
								UIUtils.dialogButtonHeight * 2), 
							          SystemInfo.deviceType == DeviceType.Handheld?TextManager.GetText("Saved to Photos"):TextManager.GetText ("Saved to Pictures"), labelStyle);
					}					
					break;
				case TakeSnapshotStages.Wait1:
					this.takeSnapshotStage = TakeSnapshotStages.TakeSnapshot;
					break;
				case TakeSnapshotStages.TakeSnapshot:
	
					// Timestamp resolves to seconds, so two snapshots in the same second get the
					// same name.
					var screenshotFilename = "JumpyHorse3D" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".png";
	
					// Handheld path: capture with the bare filename, then copy and queue it for
					// saving to the photo library. On Android the queued path points to the user
					// content folder instead.
					if(SystemInfo.deviceType == DeviceType.Handheld){
						var fullPathToScreenshot = Application.persistentDataPath + "/" + screenshotFilename;
						if(PlatformUtils.AndroidPlatform){
							fullPathToScreenshot = Paths.UserContentPath + Paths.DirectorySeparatorChar + screenshotFilename;
						}
						{
							Application.CaptureScreenshot(screenshotFilename);
						}

						CopyScreenshotToCachesAsync(screenshotFilename, fullPathToScreenshot, true/*add to photo stack*/);
					} else {
						Debug.Log(screenshotFilename);
						var fullPathToScreenshot = Paths.PathToAppPictures + Paths.DirectorySeparatorChar + screenshotFilename;
						// On Windows the screen is read back into an RGB24 texture and written as
						// PNG. The texture is destroyed in finally even if encoding or writing
						// throws.
						if(PlatformUtils.WindowsPlatform){
							var resWidth = Screen.width; 
							var resHeight = Screen.height;
			        Texture2D screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
							try {
							screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
							byte[] bytes = screenShot.EncodeToPNG();
				      System.IO.File.WriteAllBytes(fullPathToScreenshot, bytes);
							} catch (Exception exception) {
								Debug.Log(exception);
							} finally {
							UnityEngine.Object.Destroy(screenShot);
							screenShot = null;
							}
							
							Debug.Log(String.Format("Took screenshot to: {0}", fullPathToScreenshot));
						}else {			
							Application.CaptureScreenshot(fullPathToScreenshot);
						}
						
						// Desktop captures already land in the app pictures folder, so they are
						// not queued.
						CopyScreenshotToCachesAsync(screenshotFilename, fullPathToScreenshot, false/*add to photo stack*/);
					}
	
					this.takeSnapshotStage = TakeSnapshotStages.Wait2;
					break;
				case TakeSnapshotStages.Wait2:
					this.takeSnapshotStage = TakeSnapshotStages.EnableControls;
					break;
				// Desktop has no save callback, so its "Saved" time is set here; handheld devices
				// set it in HandleImageFinishedSaving.
				case TakeSnapshotStages.EnableControls:
					ControlsScript.controlsEnabled = controlsWereEnabled;
					GameMenuScript.ShowMenu = menuWasShown;
					ZoomAndPanScene.ShowZoomControls = zoomControlsWereShown; 
					GameController.PlayerIsTakingSnapshot = false;
					this.takeSnapshotStage = TakeSnapshotStages.None;
					if(SystemInfo.deviceType != DeviceType.Handheld){
						lastScreenshotDateTime = DateTime.Now;
					}
					break; 
			}
			
			GUI.EndGroup();
			GUI.color = color;
		} catch(Exception exception) {
			Debug.Log (exception);
		}
	}
	
	/// <summary>
	/// Once readyToDispose is set, the next call drops the gate. controlsBoxRect takes the gate's
	/// rect so the hit test claims touches on the gate. When solved, a label containing "Share"
	/// opens sharing and any other label replays.
	/// </summary>
	protected void ShowParentalControl()
	{
		if (this.parentalControl.readyToDispose) {
			this.parentalControl = null;
			return;
		}
		GameMenuScript.showMenuButtons = false;
		controlsBoxRect = this.parentalControl.OnGUI();
		if (this.parentalControl.Solved) {
			if(parentalControl.Url.Contains("Share")){
				Everyplay.ShowSharingModal();
			} else {
				Everyplay.PlayLastRecording();
			}
			this.parentalControl.Clear();
			this.parentalControl.readyToDispose = true;
			GameMenuScript.showMenuButtons = true;
		} else if (this.parentalControl.Canceled) {
			this.parentalControl.Clear();
			this.parentalControl.readyToDispose = true;
			GameMenuScript.showMenuButtons = true;
		}
	}

	/// <summary>
	/// Pops at most one path per save. The next path waits until the save callback clears the lock,
	/// and nothing is popped while the game is paused.
	/// </summary>
	void Update()
	{
		if (Time.timeScale < 0.1) {
			return;
		}
		if(this.saveScreenshotInProgress) {
			return;
		}
		if (this.filesToCopyToPictures.Count > 0) {
			saveScreenshotInProgress = true;
			pathToScreenshotBeingSaved = this.filesToCopyToPictures.Pop();
			StartCoroutine(ScreenshotManager.SaveExisting(pathToScreenshotBeingSaved));
		}
	}

	void CopyScreenshotToCachesAsync(string screenshotFilename, string fullPathToScreenshot, bool addToFilesToCopyToPicturesStack)
	{
		StartCoroutine(CopyScreenshotToCaches (screenshotFilename, fullPathToScreenshot, addToFilesToCopyToPicturesStack));
	}


	/// <summary>
	/// When enabled, retries the copy every 25 frames until it succeeds or 15 seconds have passed.
	/// The path is queued even if every attempt fails.
	/// </summary>
	IEnumerator CopyScreenshotToCaches(string screenshotFilename, string fullPathToScreenshot, bool addToFilesToCopyToPicturesStack)
	{
		if (NavigationController.GameParams.SaveCopyOfScreenshotsToCaches) {
			var start = DateTime.Now;
			var copied = false;
			do {
				copied = SpritePackages.CopyScreenshotToCaches (screenshotFilename, fullPathToScreenshot);
				for (int i = 0; i < 25; i++) {
					yield return null;
				}
				if (start.AddSeconds(15.0) < DateTime.Now) {
					break;
				}
			} while(!copied);
		}
		yield return null;
		if (addToFilesToCopyToPicturesStack) {
			filesToCopyToPictures.Push (fullPathToScreenshot);
		}
		yield return null;
	}
	
	
	/// <summary>
	/// Flips y from the bottom-left screen origin to GUI's top-left origin: with Screen.height
	/// 1080, a touch at y 100 becomes 980. Returns true if any of the three stored rects contains
	/// the point.
	/// </summary>
	public static bool handleEventAtScreenPoint(Vector2 point) {
		var convertedPoint = new Vector2(point.x, Screen.height - point.y);
		var result = controlsBoxRect.Contains(convertedPoint)
			|| recordMenuBoxRect.Contains (convertedPoint)
				|| replayShareBoxRect.Contains (convertedPoint);
		return result;
	}
}
