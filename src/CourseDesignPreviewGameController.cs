/*
 * Presents a saved course design with no animals. LoadingGame places the camera relative to the
 * route object and starts a coroutine that builds the arena, texture, waypoints and decorations
 * over several frames. The coroutine then adds a Route, hides its waypoint markers, aims the
 * camera at the arena borders and finally sets the Loaded state, which this controller waits for
 * because WaitForAsyncLoadingGame is true. Once before-play begins it goes straight to StartGame
 * and shows the menu buttons; PresentCourseDesign later draws the preview line and clears the
 * first-time flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CourseDesignPreviewGameController : GameController
{

	#region implemented abstract members of GameController

	protected override bool WaitForAsyncLoadingGame {
		get { return true; }
	}

	protected override string GameTitle {
		get { return TextManager.GetText ("Course Design Presentation"); }
	}

	protected override string GameDescription {
		get {
			// The course name is shown only for training designs when the controls type is not
			// Free; otherwise the description is empty.
			if (courseDesign != null && courseDesign.training && NavigationController.GameParams.SelectedGameControlsType != GameControlsType.Free) {
				return courseDesign.name;
			} else {
				return string.Empty; 
			}
		}
	}

	protected override string GameLoadingMessage {
		get { return string.Empty; }
	}

	protected override string CreateHerdMessage {
		get { return GameLoadingMessage; }
	}

	protected override string BeforePlayMessage {
		get {
			// Empty while the player takes a snapshot; otherwise the course name, or a generic
			// title when no design is loaded.
			if (PlayerIsTakingSnapshot) {
				return string.Empty;
			} else {
				if (courseDesign != null) {
					return courseDesign.name;
				} else {
					return TextManager.GetText ("Course Design Presentation");
				}
			}
		}
	}

	protected override string PlayStatusMessage {
		get { return null; }
	}

	protected override string GameOverSummary {
		get { return null; }
	}

	protected override string GameOverMessage {
		get { return string.Empty; }
	}

	protected override string ScoreText {
		get { return null; }
	}

	protected override float DelayBeforePrepareGameSeconds {
		get { return 3.0f; }
	}

	private CourseDesign courseDesign;
	private Route route;
	private GameObject routeGameObject;
	ZoomAndPanScene zoomPan;
	/// <summary>
	/// True until PresentCourseDesign has drawn the preview line once.
	/// </summary>
	private bool firstTimePresented = true;

	public override bool FoodFieldEnabled {
		get { return false; }
	}

	public override List<string> GameAnimals {
		get {
			return new List<string> ();
		}
	}

	public override List<string> AnimalsWithAmmunition {
		get { return new List<string> (); }
	}

	public override Dictionary<string, string> AnimalRiderDictionary {
		get { return new Dictionary<string, string> (); }
	}

	public bool FirstTimePresented {
		get {
			return firstTimePresented;
		}
	}

	protected override void LoadingGame ()
	{
		try {
			zoomPan = Camera.main.GetComponent<ZoomAndPanScene> ();

			// Without a selected design nothing is built and this class never sets the Loaded
			// state.
			if (NavigationController.GameParams.SelectedCourseDesign != null) {
				courseDesign = NavigationController.GameParams.SelectedCourseDesign;

				routeGameObject = GameObject.Find ("JumpingRoute");

				// Indoor courses cap the zoom distance at 90 and pull an already farther preset
				// back to that cap; outdoor courses allow up to 240 without clamping.
				if (courseDesign.IsIndoor) {
					zoomPan.distanceMaxLimit = 90;
					if (zoomPan.currentCameraPreset.distance > zoomPan.distanceMaxLimit) {
						zoomPan.currentCameraPreset.distance = zoomPan.distanceMaxLimit;
					}
				} else {
					zoomPan.distanceMaxLimit = 240;
				}

				Camera.main.transform.position = routeGameObject.transform.position + (!courseDesign.IsIndoor ? new Vector3 (-1, 40, -132) : new Vector3 (50, 19, -38));
				Camera.main.transform.rotation = !courseDesign.IsIndoor ? Quaternion.Euler (15, 0, 0) : Quaternion.Euler (15, -48, 0);

				zoomPan.simpleMode = true;
				zoomPan.InterruptSmoothActions ();


				StartCoroutine (LoadCourseDesignCoroutine ());
			}
		} catch (Exception e) {
			Debug.Log (e);
		}
	}

	IEnumerator LoadCourseDesignCoroutine ()
	{
		// Each yield null hands control back for a frame, so the heavy build steps run on separate
		// frames.
		yield return null;

		ArenaFactory.AddShowJumpingFacility (courseDesign);

		yield return null;

		ArenaFactory.ApplyCourseDesignTextureOnJumpingPlane (courseDesign);

		yield return null;  

		RouteGameObjectFactory.AddRouteWaypointsToGameObject (courseDesign, routeGameObject, 0.5f, false, false, false, false, 0.05f);

		yield return null;

		RouteGameObjectFactory.AddRouteDecorationsToGameObject (courseDesign, routeGameObject, false);

		// The Route is added only after the waypoints exist, and HideAllWaypoints reads
		// route.Waypoints, so this order has to stay.
		route = routeGameObject.AddComponent<Route> ();
		route.waypointReachedDistance = 2.0f;

		yield return null;

		HideAllWaypoints ();

		yield return null;

		var arenaBorders = GameObject.Find ("Routes/JumpingRoute/Borders");
		if (arenaBorders != null) {
			var center = arenaBorders.transform.position;

			// These camera settings match the initial placement: distance 130 and angle 0
			// outdoors, 70 and -48 indoors, both tilted 15 degrees.
			zoomPan.currentCameraPreset.type = CameraPresetTypes.Auto;
			zoomPan.currentCameraPreset.distance = !courseDesign.IsIndoor ? 130 : 70;
			zoomPan.currentCameraPreset.angleHorizontal = !courseDesign.IsIndoor ? 0 : -48;
			zoomPan.currentCameraPreset.angleVertical = 15;

			// A new empty object at the borders' centre, parented to the active terrain, serves as
			// the camera target.
			Transform target = new GameObject ().transform;
			target.transform.position = center;
			target.transform.parent = Terrain.activeTerrain.transform;
			zoomPan.setTarget (target);

		} else {
			Debug.Log ("Arena borders not found");
		}

		SetGameState (GameStates.Loaded);

		yield return null;
	}

	protected override void PrepareGame ()
	{
	}

	protected override void BeforePlayUpdate ()
	{
		SetGameState (GameStates.StartGame);
	}

	protected override void StartGame ()
	{
		GameMenuScript.showMenuButtons = true;
	}

	public void PresentCourseDesign ()
	{
		RouteGameObjectFactory.DrawPreviewLine (courseDesign, routeGameObject, true, this);
		firstTimePresented = false;
	}


	protected override void PlayGameUpdate ()
	{

	}

	protected override void EndGame ()
	{

	}

	protected override void GameOverUpdate ()
	{

	}

	public override bool ShowPlayTime {
		get { return false; }
	}

	private void HideAllWaypoints ()
	{
		foreach (var waypoint in route.Waypoints) {
			// Each waypoint must carry a Renderer; only its rendering is switched off, and the
			// objects themselves stay in place.
			var renderer = waypoint.transform.GetComponent<Renderer> ();
			renderer.enabled = false;
		}
	}

	private void OnGUI ()
	{
		try {
			base.OnGUI ();
			// Skips the rest when game messages are disabled; the base GUI has already been drawn
			// by then.
			if (!GameMessagesEnabled) {
				return;
			}

			var color = GUI.color;

			GUI.color = new Color (GUI.color.r, GUI.color.g, GUI.color.b, Settings.ControlsSettings.Opacity);

			GUI.color = color;
		} catch (Exception e) {
			Debug.Log (e);
		}
	}

	protected override bool RemembersPlayerCameraPreset {
		get {
			return false;
		}
	}

	public override void AnimalDidAction (AnimalActionEventArgs args)
	{
	}

	public override void ProcessRouteEvent (RouteEventArgs args)
	{
	}

	public override void SelectAnimal (string name)
	{
	}

	#endregion
}
