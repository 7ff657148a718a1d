using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using UnityEngine;

// Represents the user interface for show jumping course design
public class CourseDesignerScript : MonoBehaviour, CourseDesignerInterface {

	private const float waypointsVerticalOffset = 0.15f;

	private const int UNDO_STACK_SIZE = 6;

	// Course design - waypoints and their sequence
	private CourseDesign courseDesign;

	// Design mode, does not get saved with the other scale parameters
	public static CourseDesignModes courseDesignMode = CourseDesignModes.None;

	// Camera mode
	public static CameraModes cameraMode = CameraModes.Tilt;

	// Camera mode before edit
	public static CameraModes cameraModeBeforeEdit = CameraModes.Pan;

	// Set when the scene reloads over changes that are not saved (a loaded auto-save, a new
	// arena or scene), whose undo history starts anew; cleared with the auto-save
	public static bool unsavedChangesReloaded;

	// Y position of the course design image
	public float courseDesignImagePlaneY = 0.08f;

	// Object that the camera orbits, tilts, and zooms around
	private Transform cameraOrbitCenter;

	// Center pos when touch down
	private Vector3 touchDownCameraOrbitCenterPosition = Vector3.zero;

	// Screen positions of the current and previous touch down
	private Vector2 touchDownPosition = Vector2.zero;
	private Vector2 previousTouchDownPosition = Vector2.zero;

	// Game object that is the parent for the waypoint and line game objects
	private GameObject routeGameObject;

	// Borders and terrain game object
	private GameObject bordersGameObject;

	// Game object for horse course design image
	private GameObject courseDesignImagePlane;

	// Texture for horse course design image
	private Texture2D courseDesignImageTexture2D;

	// Currently and previously selected waypoint game objects
	private GameObject selectedWaypointGameObject;
	private GameObject previousSelectedWaypointGameObject;
	private Vector3 selectedWaypointInitialPosition = Vector3.zero;

	protected Waypoint waypointBeingEdited;

	// Game object that is displayed under selectedWaypointGameObject
	protected GameObject selectionLight;

	// List of course design errors
	private List<CourseDesignError> errors = new List<CourseDesignError>();

	private float defaultObstacleHeight = 1.5f;

	// Main menu buttons dialog
	private CourseDesignerMainMenuButtonsDialog courseDesignerTopButtonsScript = null;

	private CourseDesignerWidthHeightDialog courseDesignerWidthHeightScript = null;

	private CourseDesignerCourseTypeDialog courseDesignerCourseTypeDialog = null;

	private CourseDesignerSceneDialog courseDesignerSceneDialog = null;

	private CourseDesignerArenaDialog courseDesignerArenaDialog = null;

	private CourseDesignerTerrainMaterialDialog courseDesignerTerrainMaterialScript = null;

	private CourseDesignerImagePositionAndSizeDialog courseDesignerImagePositionAndSizeScript = null;

	private CourseDesignerHelpDialog courseDesignerHelpScript = null;

	private CourseDesignerErrorsDialog courseDesignerErrorsDialogScript = null;

	private CourseDesignerSaveDialog courseDesignerSaveDialogScript = null;

	private CourseDesignerRestoreAutoSaveDialog courseDesignerRestoreAutoSaveDialog = null;

	// Undo list
	private LimitedSizeStack<byte[]> undoStack;
	private bool undoInProgess = false;
	private bool lastActionWasUndo = false;

	private DateTime lastSaveDateTime = DateTime.Now.AddDays(-1);

	private DateTime lastAutoSaveDateTime = DateTime.MinValue;

	private DateTime touchDownDateTime = DateTime.Now;

	private static List<Rect> controlsBoxRects = new List<Rect>();

	private bool courseDesignTimeLimitsNeedUpdate = false;

	// True once the designer is being destroyed
	private bool destroying;

	// Current course design
	public CourseDesign CourseDesign {
		get { return courseDesign; }
	}

	// Mode of design editing input
	public CourseDesignModes CourseDesignMode {
		get { return courseDesignMode; }
		set { courseDesignMode = value; }
	}

	// Mode of camera touch input
	public CameraModes CameraMode {
		get { return cameraMode; }
		set { cameraMode = value; }
	}

	// Mode of camera touch input
	public CameraModes CameraModeBeforeEdit {
		get { return cameraModeBeforeEdit; }
		set { cameraModeBeforeEdit = value; }
	}

	public List<Rect> ControlsBoxRects {
		get { return controlsBoxRects; }
	}

	public GameObject CourseDesignImagePlane {
		get { return courseDesignImagePlane; }
	}

	public Waypoint SelectedWaypoint {
		get {
			return waypointFromGameObject(selectedWaypointGameObject);
		}
	}

	/// <summary>
	/// Maps a route child object back to its model entry. The name, minus "Waypoint" or
	/// "Decoration", must parse as a 1-based index, and the tag picks the array: "Decoration" reads
	/// decorations, any other tag reads waypoints. If the name holds no number, int.Parse throws.
	/// </summary>
	private Waypoint waypointFromGameObject(GameObject obj) {
		if (obj == null) return null;
		string name = obj.name.Replace("Waypoint", string.Empty);
		name = name.Replace("Decoration", string.Empty);
		int i = int.Parse(name);
		if (string.Equals(obj.tag, "Decoration")) {
			return courseDesign.decorations[i - 1];
		} else {
			return courseDesign.waypoints[i - 1];
		}
	}

	public List<CourseDesignError> Errors {
		get { return errors; }
		set { errors = value; }
	}

	// If true, shows the number for each waypoint
	private bool ShowNumbers {
		get { return errors.Count > 0; }
	}

	// Height of obstacles created by default
	public float DefaultObstacleHeight {
		get { return defaultObstacleHeight; }
		set { defaultObstacleHeight = value; }
	}

	// Indicates whether the top menu buttons are visible
	public bool MainMenuButtonsVisible {
		get {
			return
				courseDesignMode != CourseDesignModes.EditObstacle &&
				courseDesignMode != CourseDesignModes.EditDecoration &&
				courseDesignMode != CourseDesignModes.EditWaypointCamera &&
				courseDesignMode != CourseDesignModes.ShowHelp &&
				courseDesignMode != CourseDesignModes.ShowErrors &&
				courseDesignMode != CourseDesignModes.Save &&
				courseDesignMode != CourseDesignModes.Exit &&
				courseDesignMode != CourseDesignModes.SetCourseImagePositionAndScale &&
				courseDesignMode != CourseDesignModes.SetCourseWidthHeight &&
				courseDesignMode != CourseDesignModes.SetTerrainMaterial &&
				courseDesignMode != CourseDesignModes.SetCourseType &&
				courseDesignMode != CourseDesignModes.SetCourseScene &&
				courseDesignMode != CourseDesignModes.SetCourseArena &&
				courseDesignMode != CourseDesignModes.LoadOrDeleteAutoSave;
		}
	}

	// Indicates whether course design time limits need an update
	public bool CourseDesignTimeLimitsNeedUpdate {
		get { return courseDesignTimeLimitsNeedUpdate; }
		set { courseDesignTimeLimitsNeedUpdate = value; }
	}

	// Date and time the course design file was last saved on local disk
	public DateTime LastSaveDateTime {
		get { return lastSaveDateTime; }
		set { lastSaveDateTime = value; }
	}

	// Zoom 500 meters for cross-country, 140 meters otherwise
	float DefaultZoomDistance(CourseDesignTypes courseDesignType, bool isIndoor)
	{
		switch (courseDesignType)
		{
		case CourseDesignTypes.CrossCountry:
			return 500;
		default:
			return 140;
		}
	}

	Vector3 CourseDesignCenter {
		get {
			if (courseDesign == null)
				return new Vector3(1000, 0, 1000);
			Vector3 p = new Vector3(1000 + courseDesign.baseX, 0, 1000 + courseDesign.baseZ);
			p = new Vector3(p.x, TerrainSensoryData.SampleHeight(p), p.z);
			return p;
		}
	}

	private void Start() {
		useGUILayout = true;

		// Game ojbect for route parent
		routeGameObject = GameObject.Find("JumpingRoute");
		GameObject orbitCenter = GameObject.Find("CameraOrbitCenter");
		if (orbitCenter == null) {
			// Create camera orbit center
			orbitCenter = new GameObject();
			orbitCenter.name = "CameraOrbitCenter";
		}
		Vector3 p = routeGameObject.transform.position;
		p.y = TerrainSensoryData.SampleHeight(p);
		orbitCenter.transform.position = p;
		cameraOrbitCenter = orbitCenter.transform;

		// Obtain game object for borders
		bordersGameObject = GameObject.Find("Borders");

		// Obtain game object for course design image
		courseDesignImagePlane = GameObject.Find("CourseDesignImagePlane");

		// Selection light
		selectionLight = GameObject.Find("SelectionLight");
		selectionLight.GetComponent<Light>().enabled = true;

		// No design waypoint selected
		courseDesignMode = CourseDesignModes.None;

		// Touch controls
		cameraMode = CameraModes.Pan;
		cameraModeBeforeEdit = cameraMode;

		// Undo stack
		undoStack = new LimitedSizeStack<byte[]>(UNDO_STACK_SIZE);

		// Design or create course design
		if (NavigationController.GameParams.SelectedCourseDesign == null) {
			// Create a new course design
			courseDesign = new CourseDesign();
			DefaultObstacleHeight = global::CourseDesign.DefaultHeightForCourseDesign(courseDesign.type);
			if (string.IsNullOrEmpty(NavigationController.GameParams.SelectedCourseDesignImageName)) {
				courseDesign.name = Paths.GetValidFileName(string.Format("My Course Design Created On {0:dd MMM yyyy hh mm tt}", DateTime.Now));
			} else {
				courseDesign.name = "My " + NavigationController.GameParams.SelectedCourseDesignImageName;
			}
			courseDesign.description = string.Empty;
			courseDesign.imageName = NavigationController.GameParams.SelectedCourseDesignImageName;
			courseDesignMode = CourseDesignModes.SetCourseWidthHeight;

			// Set to selected course design
			NavigationController.GameParams.SelectedCourseDesign = courseDesign;
		} else {
			courseDesign = NavigationController.GameParams.SelectedCourseDesign;
			DefaultObstacleHeight = Mathf.Clamp(courseDesign.MaxObstacleHeight, 1, 2);
		}
		if (string.IsNullOrEmpty(courseDesign.sceneName)) {
			courseDesign.sceneName = "Jumping";
		}
		UpdateCourseDeisgnCenterAndWaypointsY();

		ArenaFactory.AddShowJumpingFacility(courseDesign, true);

		// Load course route which depends on RouteGameObjectFactory from being destroyed
		StartCoroutine(LoadCourseDesignRouteCoroutine());

		// Create the top buttons controller script
		courseDesignerTopButtonsScript = this.gameObject.AddComponent<CourseDesignerMainMenuButtonsDialog>();
		courseDesignerTopButtonsScript.courseDesigner = this;

		courseDesignerWidthHeightScript = this.gameObject.AddComponent<CourseDesignerWidthHeightDialog>();
		courseDesignerWidthHeightScript.courseDesigner = this;

		courseDesignerCourseTypeDialog = this.gameObject.AddComponent<CourseDesignerCourseTypeDialog>();
		courseDesignerCourseTypeDialog.courseDesigner = this;

		courseDesignerSceneDialog = this.gameObject.AddComponent<CourseDesignerSceneDialog>();
		courseDesignerSceneDialog.courseDesigner = this;

		courseDesignerArenaDialog = this.gameObject.AddComponent<CourseDesignerArenaDialog>();
		courseDesignerArenaDialog.courseDesigner = this;

		courseDesignerTerrainMaterialScript = this.gameObject.AddComponent<CourseDesignerTerrainMaterialDialog>();
		courseDesignerTerrainMaterialScript.courseDesigner = this;

		courseDesignerImagePositionAndSizeScript = this.gameObject.AddComponent<CourseDesignerImagePositionAndSizeDialog>();
		courseDesignerImagePositionAndSizeScript.courseDesigner = this;

		courseDesignerHelpScript = this.gameObject.AddComponent<CourseDesignerHelpDialog>();
		courseDesignerHelpScript.courseDesigner = this;

		courseDesignerErrorsDialogScript = this.gameObject.AddComponent<CourseDesignerErrorsDialog>();
		courseDesignerErrorsDialogScript.courseDesigner = this;

		courseDesignerSaveDialogScript = this.gameObject.AddComponent<CourseDesignerSaveDialog>();
		courseDesignerSaveDialogScript.courseDesigner = this;

		courseDesignerRestoreAutoSaveDialog = this.gameObject.AddComponent<CourseDesignerRestoreAutoSaveDialog>();
		courseDesignerRestoreAutoSaveDialog.courseDesigner = this;

		// Set camera orbit center
		cameraOrbitCenter.position = CourseDesignCenter;


		// camera setup
		float centerAltitude = 110;
	    // setup the camera to show the whole terrain
	    Camera.main.transform.position = new Vector3(cameraOrbitCenter.position.x, centerAltitude + cameraOrbitCenter.position.y, cameraOrbitCenter.position.z);

	    // Apply rotation
	    Camera.main.transform.rotation = Quaternion.Euler(new Vector3(90, 180.0f, 0.0f));

	    // setup the zoom and pan scene
	    var zoomAndPanSceneScript = Camera.main.GetComponent<ZoomAndPanScene>();
	    zoomAndPanSceneScript.simpleMode = true;
	    zoomAndPanSceneScript.setTarget(cameraOrbitCenter);
	    zoomAndPanSceneScript.goToTargetOnStart = true;
	    zoomAndPanSceneScript.distanceMinLimit = 5f;
	    zoomAndPanSceneScript.distanceMaxLimit = 280;
	    zoomAndPanSceneScript.zoomSpeed = 3.0f;
		zoomAndPanSceneScript.linearZoom = false;
	    zoomAndPanSceneScript.smoothTranslationSpeed = 1.0f;
	    zoomAndPanSceneScript.smoothRotationSpeed = 1.0f;
	    zoomAndPanSceneScript.followSpeed = 40.0f;
	    zoomAndPanSceneScript.frontPan = 0.0f;
	    zoomAndPanSceneScript.xSpeed = 200.0f;
	    zoomAndPanSceneScript.ySpeed = 80.0f;
	    zoomAndPanSceneScript.yMinLimit = 5;
	    zoomAndPanSceneScript.yMaxLimit = 85;
	    zoomAndPanSceneScript.ignoreTouchBegin = true;
	    zoomAndPanSceneScript.currentCameraPreset.angleHorizontal = 180.0f;
	    zoomAndPanSceneScript.currentCameraPreset.angleVertical = 85.0f;
	    zoomAndPanSceneScript.currentCameraPreset.altitude = 1.2f;
	    zoomAndPanSceneScript.currentCameraPreset.distance = DefaultZoomDistance(courseDesign.type, courseDesign.IsIndoor);
	    zoomAndPanSceneScript.currentCameraPreset.rotateWithTarget = false;
	    zoomAndPanSceneScript.currentCameraPreset.type = CameraPresetTypes.Auto;
	    zoomAndPanSceneScript.UserInteractionEnabled = true;
	    zoomAndPanSceneScript.FollowTerrain = true;
		UpdateZoomLimits();

		// Update selection light size
		UpdateSelectionLightSize();

		RenderSettings.fog = false;

		var autosaveFile = Paths.PathToCourseDesignAutoSaveXML(courseDesign.name);
		if (SpritePackages.FileExists(autosaveFile)) {
			courseDesignMode = CourseDesignModes.LoadOrDeleteAutoSave;
		}
	}

	private void UpdateZoomLimits()
	{
		var zoomAndPanSceneScript = Camera.main.GetComponent<ZoomAndPanScene>();
		// The max zoom is 2.4 times the larger course side, held to 90..900. For example, a 100 x
		// 60 m course allows 240 m.
		zoomAndPanSceneScript.distanceMaxLimit = Mathf.Clamp(2.4f * Mathf.Max(courseDesign.size.widthMeters, courseDesign.size.heightMeters), 90, 900);
	}

	// Load course design image and route
	private IEnumerator LoadCourseDesignRouteCoroutine() {
		yield return null;

		LoadCourseDesignImage(courseDesign.imageName);

		yield return null;

		UpdateCourseDeisgnCenterAndWaypointsY();

		UpdateRoute();
	}

	private void UpdateCourseDeisgnCenterAndWaypointsY() {
		Vector3 p = routeGameObject.transform.localPosition;
		var x = p.x;
		var z = routeGameObject.transform.localPosition.z;
		var deltaX = x - courseDesign.baseX;
		var deltaZ = z - courseDesign.baseZ;

		// The design is shifted only when the route object moved more than 0.1 m from the stored
		// base. Waypoints then follow the object and take new terrain heights.
		if (Mathf.Abs(deltaX) > 0.1f || Mathf.Abs(deltaZ) > 0.1f) {
			courseDesign.Translate(deltaX, deltaZ);
			courseDesign.baseX = x;
			courseDesign.baseZ = z;

			UpdateWaypointsForTerrainY();
		}
	}

	private void OnDestroy() {
		// Remove the top buttons controller script
        try {
			destroying = true;
			ArenaFactory.RemoveShowJumpingFacility();

			RenderSettings.fog = true;

			// No design waypoint selected
			courseDesignMode = CourseDesignModes.None;

			// Touch controls
			cameraMode = CameraModes.Tilt;

			if (courseDesignerTopButtonsScript) {
				Destroy(courseDesignerTopButtonsScript);
			}
			courseDesignerTopButtonsScript = null;
			if (courseDesignerSceneDialog) {
				Destroy(courseDesignerSceneDialog);
			}
			courseDesignerSceneDialog = null;

			if (courseDesignerArenaDialog) {
				Destroy(courseDesignerArenaDialog);
			}
			courseDesignerArenaDialog = null;
			
			if (courseDesignerWidthHeightScript) {
				Destroy(courseDesignerWidthHeightScript);
			}
			courseDesignerWidthHeightScript = null;

			if (courseDesignerCourseTypeDialog) {
				Destroy(courseDesignerCourseTypeDialog);
			}
			courseDesignerCourseTypeDialog = null;

			if (courseDesignerTerrainMaterialScript) {
				Destroy(courseDesignerTerrainMaterialScript);
			}
			courseDesignerTerrainMaterialScript = null;

			if (courseDesignerImagePositionAndSizeScript) {
				Destroy(courseDesignerImagePositionAndSizeScript);
			}
			courseDesignerImagePositionAndSizeScript = null;

			if (courseDesignerHelpScript) {
				Destroy(courseDesignerHelpScript);
			}
			courseDesignerHelpScript = null;

			if (courseDesignerErrorsDialogScript) {
				Destroy(courseDesignerErrorsDialogScript);
			}
			courseDesignerErrorsDialogScript = null;

			if (courseDesignerSaveDialogScript) {
				Destroy(courseDesignerSaveDialogScript);
			}
			courseDesignerSaveDialogScript = null;

			if (courseDesignerRestoreAutoSaveDialog) {
				Destroy(courseDesignerRestoreAutoSaveDialog);
			}
			courseDesignerRestoreAutoSaveDialog = null;

			// No controls boxes on screen
			controlsBoxRects = new List<Rect>();
        } catch (System.Exception ex) {
            Debug.Log(ex);
        }
	}

	public void DestroyImmediateCourseDesigner() {
		GameObject game = GameObject.Find("Game");
		GameMenuScript gms = game.GetComponent<GameMenuScript>();
		gms.DisableOtherGameControls();
		DestroyImmediate(this);
	}

	// Select a waypoint game object
	private void Select(GameObject waypointGameObject, bool sideView) {
		selectedWaypointGameObject = waypointGameObject;
		cameraOrbitCenter.position = selectedWaypointGameObject.transform.position;
		ZoomIn(sideView ? 30 : 60, sideView);
	}

	// Load image for use with course design
	private void LoadCourseDesignImage(string imageName) {
		if (string.IsNullOrEmpty(imageName)) {
			DestroyImmediate(courseDesignImagePlane);
		} else {
			// Destroy previous course design image texture if it exists
			if (courseDesignImageTexture2D != null) {
				Destroy(courseDesignImageTexture2D);
				courseDesignImageTexture2D = null;
			}
	
			// Load new image into texture 2D
			courseDesignImageTexture2D = SpritePackages.LoadCourseDesignImage(imageName);
			if (courseDesignImageTexture2D != null) {
				courseDesignImagePlane.transform.localPosition = new Vector3(courseDesign.imageX, courseDesignImagePlane.transform.localPosition.y, courseDesign.imageZ);
				courseDesignImagePlane.transform.position = new Vector3(courseDesignImagePlane.transform.position.x, TerrainSensoryData.SampleHeight(CourseDesignCenter) + courseDesignImagePlaneY, courseDesignImagePlane.transform.position.z);
				// The saved scale is used only when both axes differ from 1.
				if (Mathf.Abs(courseDesign.imageScaleX - 1) > 0.001 && Mathf.Abs(courseDesign.imageScaleZ - 1) > 0.001) {
					//NOTE: for 3D, if we set y to courseDesign.imageScaleY, it'll be huge, a small factor seems to be right
					courseDesignImagePlane.transform.localScale = new Vector3(courseDesign.imageScaleX, 1, courseDesign.imageScaleZ);
				} else {
					// With no saved scale, the image gets 112 pixels per unit, capped at 20 units
					// wide with the aspect ratio kept. A 4480 x 2240 image gives 40 x 20, scaled
					// down to 20 x 10.
					float x = courseDesignImageTexture2D.width / 112.0f; //NOTE: hardcoded
					float z = courseDesignImageTexture2D.height / 112.0f;
					//NOTE: hardcoded, don't let the course image be too large
					if (x > 20) {
						var factor = 20 / x;
						x = 20;
						z *= factor;
					}
					//NOTE: for 3D, if we set y to courseDesign.imageScaleY, it'll be huge, a small factor seems to be right
					courseDesignImagePlane.transform.localScale = new Vector3(x, 1, z);
				}
				courseDesignImagePlane.GetComponent<Renderer>().material.mainTexture = courseDesignImageTexture2D;
			} else {
				DestroyImmediate(courseDesignImagePlane);
			}
		}
	}

	private IEnumerator SaveAutoSaveCoroutine() {
		yield return null;

		try {
			SpritePackages.SaveCourseDesign(courseDesign, courseDesign.name, true);
		} catch (Exception ex) {
			Debug.Log(ex);
		}

		yield return null;
	}

	// Update is called once per frame
	void Update() {
		if (destroying) return;

		// Save autosave if needed
		if (courseDesignMode != CourseDesignModes.LoadOrDeleteAutoSave &&
			courseDesignMode != CourseDesignModes.Save && 
			courseDesignMode != CourseDesignModes.Exit && 
			courseDesignMode != CourseDesignModes.MoveWaypoint && 
			lastAutoSaveDateTime.AddMinutes(1) < DateTime.Now) {
			
			lastAutoSaveDateTime = DateTime.Now;
			StartCoroutine(SaveAutoSaveCoroutine());
		}

		// Hide/show screenshot photobooth
		TakeSnapshotScript.hidden = IsModalDialogPresent() || courseDesignMode == CourseDesignModes.EditObstacle || courseDesignMode == CourseDesignModes.EditDecoration || courseDesignMode == CourseDesignModes.EditWaypointCamera;

		// Update selection light
		if (selectedWaypointGameObject != null) {
			selectionLight.transform.position = selectedWaypointGameObject.transform.position + Vector3.up * 1;
		} else {	// If no selected waypoint, make sure selection light is not noticeable
			selectionLight.transform.position = Vector3.up * 1000;
		}

		// Get current touch position
		Vector2 screenPosition = ScreenUtils.GetCurrentTouchPosition();
		TouchEvents touchEvent = ScreenUtils.GetCurrentTouchEvent();

		// Make sure the course design image plane is always almost on the ground
		if (courseDesignImagePlane != null) {
			if (courseDesignMode == CourseDesignModes.SetTerrainMaterial) {
				var pos = courseDesignImagePlane.transform.position;
				// While picking the terrain material, the image is pushed below the ground at y =
				// -1 so it does not hide the terrain.
				if (pos.y > 0) {
					courseDesignImagePlane.transform.position = new Vector3(courseDesignImagePlane.transform.position.x, -1, courseDesignImagePlane.transform.position.z);
				}
			} else if (!string.IsNullOrEmpty(courseDesign.imageName)) {
				courseDesignImagePlane.transform.position = new Vector3(courseDesignImagePlane.transform.position.x, courseDesignImagePlaneY + TerrainSensoryData.SampleHeight(CourseDesignCenter), courseDesignImagePlane.transform.position.z);
			}
		}
		
		// If no touch or touch belongs to controls
		if (screenPosition == Vector2.zero || 
			ScreenUtils.GetTouchesCount() > 1 || 
			IsInsideMenuOrDialog(screenPosition) ||
			TakeSnapshotScript.handleEventAtScreenPoint(screenPosition) ||
			ZoomAndPanScene.handleEventAtScreenPoint(screenPosition) ||
		    ColorPickerScript.handleEventAtScreenPoint(screenPosition) ||
			SkyboxManagerScript.handleEventAtScreenPoint(screenPosition)||
			ChatScript.handleEventAtScreenPoint(screenPosition))
		{
			// Forget touch down, do nothing
			touchDownPosition = screenPosition;
			// touchDownPosition is reset to the current point here. A later Moved or Ended is then
			// judged by where the touch really began, so drags that start on a dialog are dropped.
			return;	// Allow top menu buttons and dialogs to handle input
		}

		switch (touchEvent) {
			case TouchEvents.Began:
				TouchBegan(screenPosition);
				break;
			case TouchEvents.Moved:
				if (!IsInsideMenuOrDialog(touchDownPosition)) {
					TouchMoved(screenPosition);
				}
				break;
			case TouchEvents.Ended:
				if (!IsInsideMenuOrDialog(touchDownPosition)) {
					TouchEnded(screenPosition);
				}
				break;
			case TouchEvents.Canceled:
				TouchCanceled(screenPosition);
				break;
		}
	}

	private void TouchBegan(Vector2 screenPosition)
	{
		touchDownPosition = screenPosition;
		touchDownDateTime = DateTime.Now;

		// If UI is in the process of setting the ruler, ignore UI clicks
		if (courseDesignMode == CourseDesignModes.RulerStart || courseDesignMode == CourseDesignModes.RulerMeasure) {
			selectedWaypointGameObject = null;
		} else {
			Vector3 hitPoint;
			Collider hitCollider;
			var l = new List<string>();
			l.Add("Waypoint");
			l.Add("Decoration");
			GameObject obj = ScreenUtils.GetGameObjectAtScreenPoint(Camera.main, screenPosition, l, out hitPoint, out hitCollider);
			selectedWaypointGameObject = obj;
		}

		if (selectedWaypointGameObject != null) {
			selectedWaypointInitialPosition = selectedWaypointGameObject.transform.position;
		}

		// Remember camera orbit center position
		touchDownCameraOrbitCenterPosition = cameraOrbitCenter.position;

		// Depress active waypoint button if a waypoint was not added
		if (SelectedWaypoint == null) {
			if (courseDesignMode == CourseDesignModes.MoveWaypoint) {
				courseDesignMode = CourseDesignModes.None;
			}
		} else {
			if (courseDesignMode == CourseDesignModes.AddWaypoint) {
				courseDesignMode = CourseDesignModes.None;
			}
		}
	}

	private void TouchMoved(Vector2 screenPosition)
	{
		// Must move at least a few pixels for dragging to start when adding waypoints or decorations
		var minimumDragScreenPixels = courseDesignMode == CourseDesignModes.AddWaypoint || courseDesignMode == CourseDesignModes.AddDecoration ? 16 : 1;
		// If movement was too short, ignore it
		var diff = touchDownPosition - screenPosition;
		// Drags shorter than the pixel threshold, or within 150 ms of touch down, are ignored.
		// This keeps a tap from becoming a move. Add modes need 16 px so that placing a point does
		// not start a pan.
		if (diff.magnitude < minimumDragScreenPixels || touchDownDateTime.AddMilliseconds(150) > DateTime.Now) {
			return;
		}
		
		var hitPointBeganOnTerrain = ScreenUtils.GetTerrainPointAtScreenPoint(Camera.main, touchDownPosition);
		var hitPointMovedOnTerrain = ScreenUtils.GetTerrainPointAtScreenPoint(Camera.main, screenPosition);
		var diffPoints = hitPointMovedOnTerrain - hitPointBeganOnTerrain;

		if (selectedWaypointGameObject != null) {

			if (!IsModalDialogPresent()) {
				courseDesignMode = CourseDesignModes.MoveWaypoint;
			}
		} else if (courseDesignMode == CourseDesignModes.AddWaypoint ||
		           courseDesignMode == CourseDesignModes.MoveWaypoint ||
		           courseDesignMode == CourseDesignModes.RulerStart ||
		           courseDesignMode == CourseDesignModes.RulerMeasure) {
			if (courseDesignMode != CourseDesignModes.None) {
				courseDesignMode = CourseDesignModes.None;
			}
		}

		switch (courseDesignMode) {
			case CourseDesignModes.MoveWaypoint:
				if (selectedWaypointGameObject != null) {
					// Move waypoint by the same amount that it was moved by the end of the touch drag
					selectedWaypointGameObject.transform.position = selectedWaypointInitialPosition + diffPoints;
					if (SelectedWaypoint is Decoration) {
						var decorationIndex = int.Parse(selectedWaypointGameObject.name.Replace("Decoration", string.Empty));
						courseDesign.decorations[decorationIndex - 1].x = selectedWaypointGameObject.transform.position.x;
						courseDesign.decorations[decorationIndex - 1].z = selectedWaypointGameObject.transform.position.z;
					} else {
						var waypointIndex = int.Parse(selectedWaypointGameObject.name.Replace("Waypoint", string.Empty));
						courseDesign.waypoints[waypointIndex - 1].x = selectedWaypointGameObject.transform.position.x;
						courseDesign.waypoints[waypointIndex - 1].z = selectedWaypointGameObject.transform.position.z;
					}
				}
			break;
		}

		if (selectedWaypointGameObject == null)
		{
			switch (cameraMode)
			{
				case CameraModes.Pan:
					//NOTE: adjust drag sensitivity based on current camera tilt and distance
					if (ScreenUtils.GetTouchesCount() == 1)
					{
						var adjustedDiffPoints = diffPoints;
						
						var cameraDistanceFromTarget = Vector3.Distance(Camera.main.transform.position, hitPointMovedOnTerrain);
						var cameraEulerAngles = Camera.main.transform.rotation.eulerAngles;
						var absSinCameraPitch = Mathf.Abs(Mathf.Sin(cameraEulerAngles.x * Mathf.PI / 180));
						// Only at shallow pitch (|sin| < 0.33, about 19 degrees or less) and
						// beyond 12 m is the terrain delta scaled down. Far terrain points move a
						// lot per pixel there. For example, at 100 m distance and sin 0.25, the
						// factor is 39.6 * 0.5 / 100, about 0.2.
						if (cameraDistanceFromTarget > 12 && absSinCameraPitch < 0.33) {
							adjustedDiffPoints = adjustedDiffPoints * (39.6f * Mathf.Sqrt(absSinCameraPitch) / cameraDistanceFromTarget);
						}

	                    // The offset is taken from the center saved at touch down, not added each
	                    // frame. Small per-frame errors therefore do not pile up while dragging.
	                    cameraOrbitCenter.position = touchDownCameraOrbitCenterPosition - adjustedDiffPoints;
						cameraOrbitCenter.position = new Vector3(cameraOrbitCenter.position.x, TerrainSensoryData.SampleHeight(cameraOrbitCenter.position), cameraOrbitCenter.position.z);
						// Don't allow camera to go outside of the design area
						if (courseDesign.type == CourseDesignTypes.CrossCountry)
						{
							var zoomAndPanSceneScript = Camera.main.GetComponent<ZoomAndPanScene>();
							// Cross-country panning is held inside 250..1750 on both axes. The
							// margin shrinks that box by a quarter of the zoom distance, so at
							// distance 400 the center stays within 350..1650.
							float panSpeedLimit = zoomAndPanSceneScript.currentCameraPreset.distance / 4;
							cameraOrbitCenter.position = new Vector3(Mathf.Clamp(cameraOrbitCenter.position.x, 250 + panSpeedLimit, 1750 - panSpeedLimit),  cameraOrbitCenter.position.y,
							                                         Mathf.Clamp(cameraOrbitCenter.position.z, 250 + panSpeedLimit, 1750 - panSpeedLimit));
						} else {
							// Allow for a 50 meter border around the route game object
							var designSizeLimit = 0.5f * Mathf.Max(courseDesign.size.widthMeters, courseDesign.size.heightMeters) + 50;
							cameraOrbitCenter.position = new Vector3(Mathf.Clamp(cameraOrbitCenter.position.x, routeGameObject.transform.position.x - designSizeLimit, routeGameObject.transform.position.x + designSizeLimit), cameraOrbitCenter.position.y,
							                                         Mathf.Clamp(cameraOrbitCenter.position.z, routeGameObject.transform.position.z - designSizeLimit, routeGameObject.transform.position.z + designSizeLimit));
						}
						cameraOrbitCenter.position = new Vector3(cameraOrbitCenter.position.x, TerrainSensoryData.SampleHeight(cameraOrbitCenter.position), cameraOrbitCenter.position.z); //math doesn't always bring pos back to ground
					}
				break;
			}
		}
	}

	// Touch ended
	private void TouchEnded(Vector2 screenPosition)
	{
		switch (courseDesignMode)
		{
			case CourseDesignModes.None:
				// Check if touch was actually a tap
				Vector2 diff = touchDownPosition - screenPosition;
				// It counts as a tap when the finger moved under 10 px and the same object was
				// selected on the previous touch too. So the first tap selects the object and a
				// second tap opens its editor.
				if (diff.magnitude < 10 && selectedWaypointGameObject == previousSelectedWaypointGameObject) {
					if (SelectedWaypoint is Obstacle) {
						EditObstacle(SelectedWaypoint as Obstacle);
					} else if (SelectedWaypoint is Decoration) {
						EditDecoration(SelectedWaypoint as Decoration);
					}
				}
				break;
			case CourseDesignModes.SetCourseArena:
				break;
			case CourseDesignModes.LoadOrDeleteAutoSave:
			case CourseDesignModes.SetCourseWidthHeight:
			case CourseDesignModes.SetTerrainMaterial:
			case CourseDesignModes.SetCourseType:
			case CourseDesignModes.SetCourseScene:
			case CourseDesignModes.SetCourseImagePositionAndScale:
				break;
			case CourseDesignModes.AddWaypoint:
				var hitPointTerrain = ScreenUtils.GetTerrainPointAtScreenPoint(Camera.main, screenPosition);
				Debug.Log(hitPointTerrain);

				Waypoint waypoint = new Waypoint();
				waypoint.x = hitPointTerrain.x;
				waypoint.z = hitPointTerrain.z;
				AddWaypoint(waypoint);
				break;
			case CourseDesignModes.EditObstacle:
			case CourseDesignModes.EditDecoration:
			case CourseDesignModes.EditWaypointCamera:
				// While an editor is open, a tap on a different object switches the editor to it.
				// A tap on the same object does nothing.
				if (selectedWaypointGameObject != null && selectedWaypointGameObject != previousSelectedWaypointGameObject) {
					if (SelectedWaypoint is Obstacle) {
						EditObstacle(SelectedWaypoint as Obstacle);
					} else if (SelectedWaypoint is Decoration) {
						EditDecoration(SelectedWaypoint as Decoration);
					} else {
						EditWaypointCamera(SelectedWaypoint);
					}
				}
			break;
			case CourseDesignModes.MoveWaypoint:
				if (selectedWaypointGameObject != null) {
					FixCourseDesignWaypointsDirection();
					UpdateRouteAroundWaypoint(SelectedWaypoint.number);
						// Indicate that time calculations should be updated
						courseDesignTimeLimitsNeedUpdate = true;
				}
				CourseDesignMode = CourseDesignModes.None;
				break;
			case CourseDesignModes.AddDecoration:
				var hitPointTerrain2 = ScreenUtils.GetTerrainPointAtScreenPoint(Camera.main, screenPosition);
				Debug.Log(hitPointTerrain2);

				var decoration = new Decoration ();
				decoration.x = hitPointTerrain2.x;
				decoration.z = hitPointTerrain2.z;
				decoration.modelName = BuiltInSpritePackages.DecorationsList[0];
				AddDecoration(decoration);
				break;
			case CourseDesignModes.RulerStart:
				RouteGameObjectFactory.ClearRuler();
				CourseDesignMode = CourseDesignModes.RulerMeasure;
				break;
			case CourseDesignModes.RulerMeasure:
				// The ruler runs from the touch that ended RulerStart, kept in
				// previousTouchDownPosition, to this release point.
				var hitPointTerrain2FromStart = ScreenUtils.GetTerrainPointAtScreenPoint(Camera.main, previousTouchDownPosition);
				var hitPointTerrain2FromEnd = ScreenUtils.GetTerrainPointAtScreenPoint(Camera.main, screenPosition);
				RouteGameObjectFactory.ShowRuler(hitPointTerrain2FromStart, hitPointTerrain2FromEnd, 0.2f, Color.red, routeGameObject);
				CourseDesignMode = CourseDesignModes.None;
				break;
		}

		// These are updated after the switch so that the tap checks above compare against the
		// touch before this one.
		previousTouchDownPosition = touchDownPosition;
		previousSelectedWaypointGameObject = selectedWaypointGameObject;
	}

	// Touch canceled
	private void TouchCanceled(Vector2 screenPosition) {
		Debug.Log("TouchCanceled");
	}

	// Repaint controls
	void OnGUI() {
        try {
			if (destroying) return;
			
			// List of control boxes
			controlsBoxRects = new List<Rect>();

			// Paint controls
			
			// Delete or add route waypoint button
			if (MainMenuButtonsVisible) {
				controlsBoxRects.Add(courseDesignerTopButtonsScript.dialogRect);
			}
			
			switch (CourseDesignMode) {
				case CourseDesignModes.SetCourseWidthHeight:
					CameraMode = CameraModes.Pan;
					controlsBoxRects.Add(courseDesignerWidthHeightScript.dialogRect);
					break;
				case CourseDesignModes.SetTerrainMaterial:
					controlsBoxRects.Add(courseDesignerWidthHeightScript.dialogRect);
					// Terrain material controls
					controlsBoxRects.Add(courseDesignerTerrainMaterialScript.dialogRect);
					break;
				case CourseDesignModes.SetCourseType:
					controlsBoxRects.Add(courseDesignerWidthHeightScript.dialogRect);
					// Course type controls
					controlsBoxRects.Add(courseDesignerCourseTypeDialog.dialogRect);
					break;
				case CourseDesignModes.SetCourseScene:
					controlsBoxRects.Add(courseDesignerWidthHeightScript.dialogRect);
					// Course scene controls
					controlsBoxRects.Add(courseDesignerSceneDialog.dialogRect);
					break;
				case CourseDesignModes.SetCourseArena:
					controlsBoxRects.Add(courseDesignerWidthHeightScript.dialogRect);
					// Arena type controls
					controlsBoxRects.Add(courseDesignerArenaDialog.dialogRect);
					break;
				case CourseDesignModes.SetCourseImagePositionAndScale:
					controlsBoxRects.Add(courseDesignerImagePositionAndSizeScript.dialogRect);
					break;
				case CourseDesignModes.EditObstacle:
	                // Fence edit dialog (order is important because it is on top)
					{
						var go = FindObjectsOfType(typeof(FenceEditScript));
						foreach (var g in go) {
							FenceEditScript s = (FenceEditScript)g;
							controlsBoxRects.Add(s.dialogRect);
						}
					}
					
					// Obstacle dialog (order is important because it is on top)
					{
						var go = FindObjectsOfType(typeof(ObstacleEditScript));
						foreach (var g in go) {
							ObstacleEditScript s = (ObstacleEditScript)g;
				            controlsBoxRects.Add(s.dialogRect);
				        }
					}

					// Obstacle combination controls
					{
						var go = FindObjectsOfType(typeof(CombinationEditScript));
						foreach (var g in go) {
							CombinationEditScript s = (CombinationEditScript)g;
				            controlsBoxRects.Add(s.dialogBoxRect);
				        }
					}

		            controlsBoxRects.Add(ColorPickerScript.controlsBoxRect);

					if (selectedWaypointGameObject) {
	                    cameraOrbitCenter.position = Vector3.Lerp(cameraOrbitCenter.position, new Vector3(selectedWaypointGameObject.transform.position.x, cameraOrbitCenter.position.y, selectedWaypointGameObject.transform.position.z), 2 * Time.deltaTime);
					}
		            break;
			case CourseDesignModes.EditDecoration:
				// Decoration color dialog (order is important because it is on top)
				{
					var go = FindObjectsOfType(typeof(DecorationEditScript));
					foreach (var g in go) {
						DecorationEditScript s = (DecorationEditScript)g;
						controlsBoxRects.Add(s.dialogRect);
					}
				}

				controlsBoxRects.Add(ColorPickerScript.controlsBoxRect);

				if (selectedWaypointGameObject) {
					cameraOrbitCenter.position = Vector3.Lerp(cameraOrbitCenter.position, new Vector3(selectedWaypointGameObject.transform.position.x, TerrainSensoryData.SampleHeight(selectedWaypointGameObject.transform.position), selectedWaypointGameObject.transform.position.z), 2 * Time.deltaTime);
				}
				break;
			case CourseDesignModes.EditWaypointCamera:
				// Waypoint camera view editing
				{
					var go = FindObjectsOfType(typeof(WaypointEditScript));
					foreach (var g in go) {
						WaypointEditScript s = (WaypointEditScript)g;
						controlsBoxRects.Add(s.dialogBoxRect);
					}
				}

				if (selectedWaypointGameObject) {
					cameraOrbitCenter.position = Vector3.Lerp(cameraOrbitCenter.position, new Vector3(selectedWaypointGameObject.transform.position.x, TerrainSensoryData.SampleHeight(selectedWaypointGameObject.transform.position), selectedWaypointGameObject.transform.position.z), 2 * Time.deltaTime);
				}
				break;
			case CourseDesignModes.ShowHelp:
				controlsBoxRects.Add(courseDesignerHelpScript.dialogRect);
				break;
			case CourseDesignModes.ShowErrors:
				controlsBoxRects.Add(courseDesignerErrorsDialogScript.dialogRect);
				break;
			case CourseDesignModes.Save:
				controlsBoxRects.Add(courseDesignerSaveDialogScript.dialogRect);
				break;
			case CourseDesignModes.Exit:
				controlsBoxRects.Add(courseDesignerSaveDialogScript.dialogRect);
				break;
			case CourseDesignModes.LoadOrDeleteAutoSave:
				controlsBoxRects.Add(courseDesignerRestoreAutoSaveDialog.dialogRect);
				break;
			}
        } catch (System.Exception ex) {
            Debug.Log(ex);
        }
	}

	public void SetCourseDesignType(CourseDesignTypes designType) {
		if (courseDesign.type != designType) {
			// When the course type changes, all obstacles turn back into plain waypoints, because
			// the obstacle types depend on the course type.
			courseDesign.ConvertAllObstaclesToWaypoints();
		}
		courseDesign.type = designType;
		if (courseDesign.type == CourseDesignTypes.CrossCountry) {
			courseDesign.arena = null;
		}
		DefaultObstacleHeight = global::CourseDesign.DefaultHeightForCourseDesign(courseDesign.type);
		courseDesignerWidthHeightScript.UpdateDefaultObstacleHeight();

		courseDesign.size = global::CourseDesign.DefaultSizeForCourseDesign(courseDesign.type);
		courseDesignerWidthHeightScript.UpdateDefaultCourseDesignSize();

		// Update selection light size
		UpdateSelectionLightSize();
	}

	public void UpdateSelectionLightSize() {
		var selectionMarkerTransform = selectionLight.transform.FindChild("SelectionMarker");
		if (courseDesign.type == CourseDesignTypes.CrossCountry) {
			selectionMarkerTransform.localScale = new Vector3(16, 16, 16);
			selectionMarkerTransform.localPosition = Vector3.up * 1;
		} else {
			// Show Jumping
			selectionMarkerTransform.localScale = new Vector3(8, 8, 8);
			selectionMarkerTransform.localPosition = Vector3.up * 0;
		}
	}

	// Deletes the selected waypoint or decoration; works for obstacles
	public void DeleteSelectedWaypoint() {
		if (SelectedWaypoint is Decoration) {
			DeleteDecoration(courseDesign.decorations[SelectedWaypoint.number - 1]);
		} else {
			DeleteWaypoint(courseDesign.waypoints[SelectedWaypoint.number - 1]);
		}
	}

	// Returns true if can insert waypoint: is first waypoint or distance to previous waypoint is above the minimum distance
	public bool CanInsertWaypointBeforeSelected {
		get {
			if (SelectedWaypoint == null) {
				return false;
			}
			var index = SelectedWaypoint.number - 1;
			if (index == 0) {
				// Always allow inserting a waypoint before first waypoint
				return true;
			}
			var distance = Vector3.Distance(SelectedWaypoint.Position, courseDesign.waypoints[index - 1].Position);
			// A new point is allowed only when the gap to the previous waypoint is more than 4.015
			// m. Inserting always works before the first waypoint.
			return distance > 4.015f;
		}
	}

	// Inserts a waypoint before the selected waypoint or obstacle
	public void InsertWaypointBeforeSelected() {
		var wpt = courseDesign.InsertWaypointAtIndex(SelectedWaypoint.number - 1);
		UpdateRoute();
		selectedWaypointGameObject = routeGameObject.transform.Find("Waypoint" + wpt.number).gameObject;
	}

	// Returns true if selected waypoint exists and is allowed to be start waypoint - only first half of waypoints may have start line
	public bool SelectedWaypointCanBeStart {
		get {
			if (SelectedWaypoint == null) {
				return false;
			}
			// Integer division: with 5 waypoints only 1 and 2 can be the start, and 3 to 5 take
			// the finish role.
			return SelectedWaypoint.number <= courseDesign.waypoints.Length / 2;
		}
	}

	// Sets selected waypoint as Start (if it is first half of waypoints) or Finish (in the second half of waitpoints)
	public void MarkStartFinish() {
		// Remove the start or finish attribute from all other waypoints
		if (SelectedWaypointCanBeStart) {
			for (int i = 0; i < courseDesign.waypoints.Length; i++) {
				if (courseDesign.waypoints[i].waypointRole == WaypointRoles.Start) {
					courseDesign.waypoints[i].waypointRole = WaypointRoles.None;
				}
			}
			courseDesign.waypoints[SelectedWaypoint.number - 1].waypointRole = WaypointRoles.Start;
		} else {
			for (int i = 0; i < courseDesign.waypoints.Length; i++) {
				if (courseDesign.waypoints[i].waypointRole == WaypointRoles.Finish) {
					courseDesign.waypoints[i].waypointRole = WaypointRoles.None;
				}
			}
			courseDesign.waypoints[SelectedWaypoint.number - 1].waypointRole = WaypointRoles.Finish;
		}

		// Indicate that time calculations should be updated
		courseDesignTimeLimitsNeedUpdate = true;

		UpdateRoute();
	}

	// Create or update game objects for borders
	public void UpdateBorders() {
		RouteGameObjectFactory.RemoveChildGameObjects(bordersGameObject);
		RouteGameObjectFactory.AddCourseDesignTerrainAndBorders(courseDesign, bordersGameObject, 
			courseDesign.type == CourseDesignTypes.ShowJumping ? 3600 / 1000f : 0);

		UpdateZoomLimits();
	}

	private void AddDecoration(Decoration decoration) {
		var decorationList = new List<Decoration>();
		if (courseDesign.decorations != null) {
			decorationList.AddRange(courseDesign.decorations);
		}
		// Numbers are 1-based and equal the array position plus one. waypointFromGameObject and
		// the object names depend on this.
		decoration.number = decorationList.Count + 1;
		decorationList.Add(decoration);
		courseDesign.decorations = decorationList.ToArray();

		UpdateRoute();
	}

	// Add waypoint
	private void AddWaypoint(Waypoint waypoint) {
		var waypointList = new List<Waypoint>();
		if (courseDesign.waypoints != null) {
			waypointList.AddRange(courseDesign.waypoints);
		}
		waypoint.number = waypointList.Count + 1;
		waypointList.Add(waypoint);
		courseDesign.waypoints = waypointList.ToArray();
		FixCourseDesignWaypointsDirection();

		Debug.Log("Waypoint number = " + waypoint.number);

		UpdateRouteAroundWaypoint(waypoint.number);

		// Indicate that time calculations should be updated
		courseDesignTimeLimitsNeedUpdate = true;
	}

	// Delete specific decoration
	private void DeleteDecoration(Decoration decoration) {
		var decorationList = new List<Decoration>();
		if (courseDesign.decorations != null) {
			foreach (var d in courseDesign.decorations) {
				if (d != decoration) {
					d.number = decorationList.Count + 1;
					decorationList.Add(d);
				}
			}
		}
		courseDesign.decorations = decorationList.ToArray();
		selectedWaypointGameObject = null;

		UpdateRoute();
	}

	// Delete specific waypoint
	private void DeleteWaypoint(Waypoint waypoint) {
		var waypointList = new List<Waypoint>();
		if (courseDesign.waypoints != null) {
			foreach (var w in courseDesign.waypoints) {
				if (w != waypoint) {
					// Survivors are renumbered in order so the numbers stay contiguous and 1-based
					// after a removal.
					w.number = waypointList.Count + 1;
					waypointList.Add(w);
				}
			}
		}
		courseDesign.waypoints = waypointList.ToArray();
		FixCourseDesignWaypointsDirection();
		selectedWaypointGameObject = null;

		UpdateRoute();
	
		// Indicate that time calculations should be updated
		courseDesignTimeLimitsNeedUpdate = true;
	}

	// Convert selected waypoint to an obstacle, select new obstacle
	public void ConvertSelectedWaypointToObstacle() {
		Obstacle obstacleAsWaypoint = null;

		// If waypoint is already an obstacle
		if (SelectedWaypoint is Obstacle) {
			obstacleAsWaypoint = SelectedWaypoint as Obstacle;
		} else {
			// Make waypoint into an obstacle
			obstacleAsWaypoint = new Obstacle();
			obstacleAsWaypoint.obstacleType = Obstacle.ObstacleTypesForCourseType(CourseDesign.type)[0];
			obstacleAsWaypoint.number = SelectedWaypoint.number;
			obstacleAsWaypoint.angle = SelectedWaypoint.angle;
			obstacleAsWaypoint.x = SelectedWaypoint.x;
			obstacleAsWaypoint.z = SelectedWaypoint.z;
			obstacleAsWaypoint.obstacleSpread = Obstacle.DefaultLengthForObstacleType(obstacleAsWaypoint.obstacleType);
			obstacleAsWaypoint.InitFences(defaultObstacleHeight, CourseDesign.type == CourseDesignTypes.ShowJumping || CourseDesign.type == CourseDesignTypes.FreeJumping);
			obstacleAsWaypoint.waypointRole = WaypointRoles.Obstacle;

			// Update couse design data
			courseDesign.waypoints[SelectedWaypoint.number - 1] = obstacleAsWaypoint;
		}

		waypointBeingEdited = obstacleAsWaypoint;
		UpdateObstacleNumbers();
		EditObstacle(obstacleAsWaypoint);
	
		UpdateSelectedWaypointOrObstacle();
	}

	// Convert selected obstacle to a waypoint, select new waypoint
	public void ConvertSelectedObstacleToWaypoint() {
		Waypoint waypointAtObstacle = null;

		// If waypoint is an obstacle
		if (SelectedWaypoint is Obstacle) {
			// Make obstacle into a waypoint
			waypointAtObstacle = global::CourseDesign.ConvertObstacleToWaypoint(SelectedWaypoint as Obstacle);
			
			// Update couse design data
			courseDesign.waypoints[SelectedWaypoint.number - 1] = waypointAtObstacle;
		} else {
			waypointAtObstacle = SelectedWaypoint;
		}

		
		waypointBeingEdited = waypointAtObstacle;
		
		// Delete the old selected waypoint game object
		DestroyImmediate(selectedWaypointGameObject);

		UpdateObstacleNumbers();
		UpdateSelectedWaypointOrObstacle();
	}

	// Edit waypoint camera
	public void EditWaypointCamera(Waypoint waypoint) {
		courseDesignMode = CourseDesignModes.EditWaypointCamera;
		cameraMode = CameraModes.Tilt;
		
		// Remember what waypoint is being edited
		waypointBeingEdited = waypoint;

		// Destroy any other edit scripts
		DestroyOtherEditScripts();

		// Add waypoint script so it can be edited
		WaypointEditScript waypointEditScript = selectedWaypointGameObject.AddComponent<WaypointEditScript>();
		waypointEditScript.waypoint = waypoint;
	}
	
	// Edit obstacle
	public void EditObstacle(Obstacle obstacle) {
		courseDesignMode = CourseDesignModes.EditObstacle;
		cameraMode = CameraModes.Tilt;
	
		// Remember what obstacle is being edited
		waypointBeingEdited = obstacle;
		
		// Destroy any other edit scripts
		DestroyOtherEditScripts();

		// Add obstacle script so it can be edited
		ObstacleEditScript obstacleEditScript = selectedWaypointGameObject.AddComponent<ObstacleEditScript>();
		obstacleEditScript.courseDesigner = this;
		obstacleEditScript.obstacle = obstacle;
		obstacle.waypointRole = WaypointRoles.Obstacle;
		obstacleEditScript.defaultObstacleHeight = defaultObstacleHeight;

		// Add a script to edit a combination if this obstacle is a part of one
		var combination = courseDesign.FindAllCombinationObstacles(obstacle);
		if (combination != null) {
			var combinationEditScript = selectedWaypointGameObject.AddComponent<CombinationEditScript>();
			combinationEditScript.combination = combination;
			combinationEditScript.OnCombinationDistanceChanged += HandleOnCombinationDistanceChanged;
		}

		ZoomIn ();
	}

	// Edit decoration
	public void EditDecoration(Decoration decoration) {
		courseDesignMode = CourseDesignModes.EditDecoration;
		cameraMode = CameraModes.Tilt;

		// Remember what decoration is being edited
		waypointBeingEdited = decoration;

		// Destroy any other edit scripts
		DestroyOtherEditScripts();

		// Add decoration script so it can be edited
		var decorationEditScript = gameObject.AddComponent<DecorationEditScript>();
		decorationEditScript.courseDesigner = this;
		decorationEditScript.decoration = decoration;

		ZoomIn();
	}

	// Destroy other edit scripts
	private void DestroyOtherEditScripts() {
		// Destroy any other edit scripts
		{
			var go = FindObjectsOfType(typeof(FenceEditScript));
			foreach (var g in go) {
				DestroyImmediate(g);
			}
		}
		{
			var go = FindObjectsOfType(typeof(ObstacleEditScript));
			foreach (var g in go) {
				DestroyImmediate(g);
			}
		}
		{
			var go = FindObjectsOfType(typeof(CombinationEditScript));
			foreach (var g in go) {
				CombinationEditScript s = (CombinationEditScript)g;
				DestroyImmediate(s);
			}
		}
		{
			var go = FindObjectsOfType(typeof(DecorationEditScript));
			foreach (var g in go) {
				DestroyImmediate(g);
			}
		}
		{
			var go = FindObjectsOfType(typeof(WaypointEditScript));
			foreach (var g in go) {
				DestroyImmediate(g);
			}
		}
	}

	private void ZoomIn() {
		// Zoom distance depends on the course type
		var distanceMeters = (CourseDesign.type == CourseDesignTypes.ShowJumping || CourseDesign.type == CourseDesignTypes.FreeJumping) ? 32 : 16;
		ZoomIn(distanceMeters);
	}

	private void ZoomIn(float distanceMeters, bool sideView = true) {
		var zoomAndPanSceneScript = Camera.main.GetComponent<ZoomAndPanScene>();
		// This only ever zooms in; a camera already closer than distanceMeters is left alone.
		if (zoomAndPanSceneScript.currentCameraPreset.distance > distanceMeters) {
			var cp = zoomAndPanSceneScript.currentCameraPreset.Clone();
			cp.distance = distanceMeters;
			if (sideView) {
				if (Mathf.Abs(cp.angleVertical) > 15) {
					cp.angleVertical = 15;
				}	
				cp.horizontalOffset = -5;
			}
			zoomAndPanSceneScript.ApplyCameraPreset(cp, 1);
		}
	}

	private void HandleOnCombinationDistanceChanged(Combination combination)
	{
		foreach (Obstacle wp in combination.obstacles) {
			RouteGameObjectFactory.UpdateRouteGameObject(courseDesign, wp, wp.number, 1, routeGameObject, true, ShowNumbers, true, waypointsVerticalOffset);
		}
	}

	// End editing arena, update borders/terrain and route
	public void EndEditArena() {
		// Must do this terrain update when app is started with a course design already loaded
		UpdateBorders();
		UpdateRoute();
		ZoomToDistance(DefaultZoomDistance(courseDesign.type, courseDesign.IsIndoor));
	}

	// End editing obstacle
	public void EndEditObstacle() {
		CourseDesignMode = CourseDesignModes.None;
		cameraMode = cameraModeBeforeEdit;
		ZoomOut();
		UpdateRoute();
	}

	// End editing decoration
	public void EndEditDecoration() {
		CourseDesignMode = CourseDesignModes.None;
		cameraMode = cameraModeBeforeEdit;

		UpdateRoute();
	}

	// End editing waypoint camera
	public void EndEditWaypointCamera() {
		CourseDesignMode = CourseDesignModes.None;
		cameraMode = cameraModeBeforeEdit;
		
		UpdateRoute();
	}

	private void ZoomToDistance(float distance) {
		var zoomAndPanSceneScript = Camera.main.GetComponent<ZoomAndPanScene>();
		var cp = zoomAndPanSceneScript.currentCameraPreset.Clone();
		cp.distance = distance;
		zoomAndPanSceneScript.ApplyCameraPreset(cp, 1);
	}

	// Zoom out to at least the normal distance for the course type and angle (90 degrees top-down view)
	private void ZoomOut() {
		var zoomAndPanSceneScript = Camera.main.GetComponent<ZoomAndPanScene>();
		var cp = zoomAndPanSceneScript.currentCameraPreset.Clone();
		// Don't zoom far for show jumping arenas
		var distance = (CourseDesign.type == CourseDesignTypes.ShowJumping || CourseDesign.type == CourseDesignTypes.FreeJumping) ? 40 : 240;
		// The camera is pushed out to at least 40 m for arenas or 240 m otherwise, then turned to
		// look straight down.
		if (cp.distance < distance) {
			cp.distance = distance;
		}
		cp.angleVertical = 90;
		cp.horizontalOffset = 0;
		zoomAndPanSceneScript.ApplyCameraPreset(cp, 1);
	}

	// Update course design with new obstacle
	// (added to facilitate ObstacleEditScript updating itself directly)
	public void UpdateSelectedWaypointOrObstacle() {
		Debug.Log("UpdateSelectedObstacle [" + waypointBeingEdited + "]"); 
		if (waypointBeingEdited != null) {
			if (waypointBeingEdited is Decoration) {
				var d = waypointBeingEdited as Decoration;
				// Number checks guard against an entry removed while being edited. A stale one is
				// then ignored.
				if (d.number <= courseDesign.decorations.Length) {
					d = courseDesign.decorations[d.number - 1];
					var go = RouteGameObjectFactory.UpdateRouteDecoration(d, routeGameObject, true);
					selectedWaypointGameObject = go;
				}
			} else {
				if (waypointBeingEdited.number <= courseDesign.waypoints.Length) {
					var w = courseDesign.waypoints[waypointBeingEdited.number - 1];
					var go = RouteGameObjectFactory.UpdateRouteGameObject(courseDesign, w, w.number, 1, routeGameObject, true, ShowNumbers, true, waypointsVerticalOffset);
					selectedWaypointGameObject = go;
				}
			}
		}
	}

	// Update route
	public void UpdateRoute() {
		// Remember what waypoint game object was selected
		var waypointBeingEditedBeforeUpdate = SelectedWaypoint;

		// The order matters. Objects are cleared, obstacle numbers and angles fixed, y taken from
		// the terrain, then objects rebuilt. The state is pushed for undo only after that, so the
		// snapshot matches what is shown.
		RouteGameObjectFactory.DeleteRouteWaypointsAndLines(routeGameObject);
		RouteGameObjectFactory.DeleteRouteDecorations(routeGameObject);

		UpdateBorders();
	
		// Make sure non-obstacle waypoints between obstacles are recognized as part of the obstacle
		UpdateObstacleNumbers();

		FixCourseDesignWaypointsDirection();
		UpdateWaypointsForTerrainY();

		RouteGameObjectFactory.AddRouteWaypointsToGameObject(courseDesign, routeGameObject, 1f, true, true, ShowNumbers, true, waypointsVerticalOffset);

		RouteGameObjectFactory.AddRouteDecorationsToGameObject(courseDesign, routeGameObject, true);

		SaveUndo();

		if (waypointBeingEditedBeforeUpdate != null) {
			// The route objects were rebuilt, so the selection is looked up again from the model
			// waypoint.
			selectedWaypointGameObject = RouteGameObjectFactory.FindRouteGameObject(routeGameObject, waypointBeingEditedBeforeUpdate);
		}
	}

	// Update route around waypoint - works for obstacles
	private void UpdateRouteAroundWaypoint(int waypointNumber) {
		// Remember what waypoint game object was selected
		var waypointBeingEditedBeforeUpdate = SelectedWaypoint;

		// Only the waypoint and its two neighbours are rebuilt, which is enough for a move or an
		// append.
		RouteGameObjectFactory.DeleteRouteWaypointsAndLines(routeGameObject, waypointNumber - 1, waypointNumber + 1);

		RouteGameObjectFactory.AddRouteWaypointsToGameObject(courseDesign, routeGameObject, 1f, true, true, ShowNumbers, true, waypointNumber - 1, waypointNumber + 1, waypointsVerticalOffset);

		SaveUndo();

		if (waypointBeingEditedBeforeUpdate != null) {
			selectedWaypointGameObject = RouteGameObjectFactory.FindRouteGameObject(routeGameObject, waypointBeingEditedBeforeUpdate);
		}
	}

	// Update waypoints for terrain y
	public void UpdateWaypointsForTerrainY()
	{
			// Fix y of waypoints for terrain
		foreach (var wpt in courseDesign.AllWaypointsObstaclesAndDecorations) {
			wpt.y = TerrainSensoryData.SampleHeight(wpt.Position);
		}
	}

	// Make sure non-obstacle waypoints between obstacles are part of the obstacle
	public void UpdateObstacleNumbers() {
		if (courseDesign.waypoints == null) {
			return;
		}
		Obstacle prevObstacle = null;
		int prevObstacleIndex = -1;
		float totalTrackDistanceFromPrevObstacle = 0;
		
		for (int i = 0; i < courseDesign.waypoints.Length; i++) {
			var wpt = courseDesign.waypoints[i];
			if (i > 0) {
				var prevWaypoint = courseDesign.waypoints[i - 1];
				// The distance is summed along every waypoint since the last obstacle, not
				// measured in a straight line. Plain waypoints between two jumps still count
				// toward the combination gap.
				totalTrackDistanceFromPrevObstacle += Vector3.Distance(wpt.Position, prevWaypoint.Position);
			}
			if (wpt is Obstacle) {
				Obstacle currentObstacle = wpt as Obstacle;
				if (prevObstacle != null) {
					// Follow-up obstacle - need to calculate the number and suffix
					string suffix = string.Empty;
					// Combination numbering: an obstacle less than 14.6 m of track after the
					// previous obstacle takes the same number with the next suffix. For example,
					// jumps 3 and then 3a and 3b. The first such follow-up turns the previous "3"
					// into "3a". Any longer gap gives obstacleNumber + 1.
					int obstacleNumber = Obstacle.DecodeObstacleNumber(prevObstacle.obstacleNumber, out suffix);
					
					if (totalTrackDistanceFromPrevObstacle < Combination.maxCombinationDistance) {
						// Combination obstacle - need to calculate a suffix
						if (string.IsNullOrEmpty(suffix)) {
							// Set first suffix in combination
							suffix = "a";
							prevObstacle.obstacleNumber = obstacleNumber.ToString() + suffix;
							courseDesign.waypoints[prevObstacleIndex] = prevObstacle;
						}
						char newSuffix = Obstacle.NextCombinationSuffix(suffix);
						currentObstacle.obstacleNumber = obstacleNumber.ToString() + newSuffix;
					} else {
						currentObstacle.obstacleNumber = (obstacleNumber + 1).ToString();
					}
				} else {
					currentObstacle.obstacleNumber = "1";
				}
				
				courseDesign.waypoints[i] = currentObstacle;
				
				prevObstacle = currentObstacle;
				prevObstacleIndex = i;
				// The distance resets at each obstacle, so each gap is measured from the nearest
				// obstacle before it.
				totalTrackDistanceFromPrevObstacle = 0;	// Start distance from obstacle
			}
		}
	}

	// Make sure jump direction is the same as (or the opposite of) the track direction
	// Sets angle for all waypoints, even though angle property is not currently used
	private void FixCourseDesignWaypointsDirection() {
		for (int i = 0; i < courseDesign.waypoints.Length; i++) {
			var prev = (i <= 0) ? null : courseDesign.waypoints[i - 1];
			var current = courseDesign.waypoints[i];
			var next = (i >= courseDesign.waypoints.Length - 1) ? null : courseDesign.waypoints[i + 1];
			FixCourseDesignWaypointDirection(prev, current, next);
		}
	}

	private Vector3 position(Waypoint wpt) {
		return new Vector3(wpt.x, 0, wpt.z);
	}

	private void FixCourseDesignWaypointDirection(Waypoint prev, Waypoint current, Waypoint next) {
		// A lone waypoint has no neighbour, so its angle is left unchanged.
		if (prev == null && next == null) return;
		if (prev == null) {
			// The first waypoint is aimed from its vector away from the next point. The sign is
			// flipped when the cross product's y is zero or more, which turns Vector3.Angle's
			// 0..180 range into a signed angle.
			var fromNext = position(current) - position(next);
			fromNext.y = 0;
			current.angle = Vector3.Angle(fromNext, Vector3.forward);
			var axis = Vector3.Cross(fromNext, Vector3.forward);
			if (axis.y >= 0) {
				current.angle = -current.angle;
			}
			return;
		}
		if (next == null) {
			var toPrev = position(prev) - position(current);
			toPrev.y = 0;
			current.angle = Vector3.Angle(toPrev, Vector3.forward);
			var axis = Vector3.Cross(toPrev, Vector3.forward);
			if (axis.y >= 0) {
				current.angle = -current.angle;
			}
			return;
		}
	
		var nextToCurrent = position(current) - position(next);
		nextToCurrent.y = 0;
		current.angle = Vector3.Angle(nextToCurrent, Vector3.forward);
		var axis1 = Vector3.Cross(nextToCurrent, Vector3.forward);
		if (axis1.y >= 0) {
			current.angle = -current.angle;
		}
		
		var currentToPrev = position(prev) - position(current);
		currentToPrev.y = 0;
		var prevAngle = Vector3.Angle(Vector3.forward, currentToPrev);
		var axis2 = Vector3.Cross(currentToPrev, Vector3.forward);
		if (axis2.y >= 0) {
			prevAngle = -prevAngle;
		}
		
		// In the middle of the route, the angles toward next and toward previous are averaged only
		// when they share a sign. When the signs differ, the angle stays the one taken from the
		// next point alone.
		if (Mathf.Sign(current.angle) == Mathf.Sign(prevAngle)) {
			current.angle = (current.angle + prevAngle) / 2;
		}
	}

	public void CenterCamera() {
		cameraMode = CameraModes.Pan;

		cameraOrbitCenter.position = CourseDesignCenter;
		// Zoom out to reasonable distance
		var zoomAndPanSceneScript = Camera.main.GetComponent<ZoomAndPanScene>();
		var cp = zoomAndPanSceneScript.currentCameraPreset.Clone();
		if (courseDesign.IsIndoor) {
			if (cp.distance < 33) {
				cp.distance = 33;
			}
		} else {
			if (cp.distance < 100) {
				cp.distance = 100;
			}
		}
		cp.angleVertical = 90;
		cp.angleHorizontal = 180;
		zoomAndPanSceneScript.ApplyCameraPreset(cp, 1);
	}

	public void SaveCourseDesign() {
		courseDesign.ApplySpeedToWaypoints();
		courseDesign.AddStartAndFinishIfNotExist();
		courseDesign.dateModified = DateTime.Now.ToString("u");

		SpritePackages.SaveCourseDesign(courseDesign, courseDesign.name);

		LastSaveDateTime = DateTime.Now;
		NavigationController.GameParams.SelectedCourseDesign = courseDesign;
		NavigationController.GameParams.SelectedCourseDesignCompletedWithoutErrors = false;
	}

	public void DeleteAutoSave() {
		unsavedChangesReloaded = false;
		try {
			var autosaveFile = Paths.PathToCourseDesignAutoSaveXML(courseDesign.name);
			if (SpritePackages.FileExists(autosaveFile)) {
				SpritePackages.FileDelete(autosaveFile);
			}
			// If design file does not exist either, delete whole design folder
			var designFile = Paths.PathToCourseDesignXML(courseDesign.name);
			if (!SpritePackages.FileExists(designFile)) {
				SpritePackages.DeleteDirectoryRecursive(Paths.PathToCourseDesign(courseDesign.name));
			}
		} catch (Exception ex) {
			Debug.Log(ex);
		}
	}

    // Save current course design into undo stack
    private void SaveUndo() {
		// An Undo sets undoInProgess and then calls UpdateRoute, which comes back here. That one
		// call is skipped so the state just restored is not pushed again. The flag is then
		// cleared, so the next real edit pushes. The skip happens only if the stack still holds an
		// entry.
		var previousUndoInProgess = undoInProgess && undoStack.Count > 0; // Can only undo if at least one action has been completed 
		if (undoInProgess) {
			undoInProgess = false;
		}
		if (!previousUndoInProgess && courseDesign != null) {
	        byte[] cou = SerializationUtils.Serialize(courseDesign);
	        undoStack.Push(cou);
			lastActionWasUndo = false;
		}
    }

	// True if undo is available
	public bool CanUndo { 	get { return undoStack.Count > (lastActionWasUndo ? 0 : 1); } }

	// Undo changes if possible
	public void Undo() {
		if (CanUndo) {
			// When the last action was an edit, the top entry equals the current state and is
			// thrown away first. The pop after it gives the real previous state. For example, with
			// states A and B pushed, one Undo pops B and then restores A.
			if (!lastActionWasUndo) {
				// Pop previous state as that one already reflects the current course design status
				courseDesign = (CourseDesign)SerializationUtils.Deserialize(typeof(CourseDesign), undoStack.Pop());
			}
			courseDesign = (CourseDesign)SerializationUtils.Deserialize(typeof(CourseDesign), undoStack.Pop());
			undoInProgess = true;
			lastActionWasUndo = true;
			UpdateRoute();
		}
	}

	// Zoom to the error, fix the error
	[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Project does not use .Net 4 features")]
	public void FixError(CourseDesignError error) {
		// Exit any other modes
		CourseDesignMode = CourseDesignModes.None;
		if (error is CourseDesignNoWaypointsError) {
			CourseDesignMode = CourseDesignModes.AddWaypoint;
		} else if (error is CourseDesignNoObstaclesError) {
			if (courseDesign.waypoints.Length > 1) {
				var wpt = courseDesign.waypoints[1];
				var go = findRouteGameObject(wpt);
				Select(go, false);
			}
        } else if (error is CourseDesignDistanceBetweenObstacleAndWaypointError) {
			FixCourseDesignDistanceBetweenObstacleAndWaypointError((CourseDesignDistanceBetweenObstacleAndWaypointError)error);
        } else if (error is CourseDesignDistanceBetweenObstaclesError) {
			var err = (CourseDesignDistanceBetweenObstaclesError)error;
			// If waypoint that is supposed to be between the offending obstacles is too close, move it out of the way
			if (courseDesign.waypoints.Length > err.ErrorObstacle2.number) {
				var wp2 = courseDesign.waypoints[err.ErrorObstacle2.number];
				// A plain waypoint within 7 m after the second obstacle is moved out first, so
				// moving the obstacle does not leave that waypoint too close.
				if (global::CourseDesign.Distance(err.ErrorObstacle2, wp2) < 7) {
					var fixErr = new CourseDesignDistanceBetweenObstacleAndWaypointError(null, err.ErrorObstacle2, wp2); 
					FixCourseDesignDistanceBetweenObstacleAndWaypointError(fixErr);
				}
			}
			Select(findRouteGameObject(err.ErrorObstacle2), false);
			
			// Move the obstacle out on the line of jump direction to fix the error
			var err2fixPosition = err.ErrorObstacle2.Position - err.ErrorObstacle1.Position;
			var direction = err2fixPosition.normalized;
			// The obstacle is put 7.7 m (7 × 1.1) from the first obstacle, along the line between
			// them.
			var fixedPosition = err.ErrorObstacle1.Position + direction * 7 * 1.1f;
			err.ErrorObstacle2.Position = fixedPosition;
			StartCoroutine(MoveGameObject(findRouteGameObject(err.ErrorObstacle2), fixedPosition));
		} else if (error is CourseDesignDistanceObstacleToFinishLineError) {
			var obs = courseDesign.Obstacles[courseDesign.Obstacles.Length - 1];
			var err2 = new CourseDesignDistanceBetweenObstacleAndWaypointError(null, obs, courseDesign.FinishWaypoint);
			FixCourseDesignDistanceBetweenObstacleAndWaypointError(err2);
		} else if (error is CourseDesignDistanceStartLineToObstacleError) {
			var obs = courseDesign.Obstacles[0];
			var err2 = new CourseDesignDistanceBetweenObstacleAndWaypointError(null, obs, courseDesign.StartWaypoint);
			FixCourseDesignDistanceBetweenObstacleAndWaypointError(err2);
		} else if (error is CourseDesignObstacleBarsError) {
			var err = (CourseDesignObstacleBarsError)error;
			// The bars are rebuilt at the first fence's maximum height.
			err.ErrorObstacle.InitFences(err.ErrorObstacle.fences[0].MaxBarHeight, true);
			UpdateRoute();
			Select(RouteGameObjectFactory.FindRouteGameObject(routeGameObject, err.ErrorObstacle), true);
		} else if (error is CourseDesignPropertiesError) {
			CourseDesignMode = CourseDesignModes.Save;
        } else if (error is CourseDesignTripleBarFirstObstacleInCombinationError) {
			var err = (CourseDesignTripleBarFirstObstacleInCombinationError)error;
			err.ErrorObstacle.obstacleType = ObstacleTypes.Oxer;
			err.ErrorObstacle.InitFences(err.ErrorObstacle.fences[0].MaxBarHeight, true);
			Select(RouteGameObjectFactory.FindRouteGameObject(routeGameObject, err.ErrorObstacle), false);
			UpdateRoute();
		}
	}

	private void FixCourseDesignDistanceBetweenObstacleAndWaypointError(CourseDesignDistanceBetweenObstacleAndWaypointError err) {
		// Select and zoom to the waypoint that needs to be fixed
		Select(findRouteGameObject(err.ErrorWaypoint), false);

		// Move the waypoint out on the line of jump direction to fix the error
		var direction = (err.ErrorWaypoint.Position - err.ErrorObstacle.Position).normalized;
		// The waypoint is likewise put 7.7 m from the obstacle, on the line from the obstacle
		// through it.
		var newPt = err.ErrorObstacle.Position + direction * 7 * 1.1f;
		err.ErrorWaypoint.Position = newPt;
		// If waypoint is in the middle of combination, look for combination and update all in it
		if (err.ErrorWaypoint.number - err.ErrorObstacle.number > 1) {
			var prevWpt = courseDesign.waypoints[err.ErrorWaypoint.number - 2];
			if (Vector3.Distance(prevWpt.Position, err.ErrorWaypoint.Position) > Vector3.Distance(err.ErrorObstacle.Position, err.ErrorWaypoint.Position)) {
				var ptHalfWayBack = err.ErrorWaypoint.Position - direction * 0.5f;
				prevWpt.x = ptHalfWayBack.x;
				prevWpt.y = ptHalfWayBack.y;
				prevWpt.z = ptHalfWayBack.z;
				courseDesign.waypoints[err.ErrorWaypoint.number - 2] = prevWpt;
			}
		}

		StartCoroutine(MoveGameObject(findRouteGameObject(err.ErrorWaypoint), newPt));
	}

	private IEnumerator MoveGameObject(GameObject obj, Vector3 destPosition) {
		float delaySeconds = 0.50f;
		float moveTimeSeconds = 1;
		
		DateTime startDateTime = DateTime.Now;
		// The move waits 0.5 s so the camera can zoom to the object first. It then eases toward
		// the target for 1 s and rebuilds the route, which also pushes an undo state.
		do {
			yield return null;
		} while (startDateTime.AddSeconds(delaySeconds) > DateTime.Now);
		
		do {
			obj.transform.position = Vector3.Lerp(obj.transform.position, destPosition, 10 * Time.deltaTime / moveTimeSeconds);
			yield return null;
		} while (startDateTime.AddSeconds(delaySeconds + moveTimeSeconds) > DateTime.Now);
		
		yield return null;

		UpdateRoute();
		
		yield return null;
	}

	private GameObject findRouteGameObject(Waypoint wpt) {
		return RouteGameObjectFactory.FindRouteGameObject(routeGameObject, wpt);
	}

	// Is any dialog present that really should not be hidden
	bool IsModalDialogPresent() {
		return 
			courseDesignMode == CourseDesignModes.Save ||
				courseDesignMode == CourseDesignModes.EditObstacle ||
				courseDesignMode == CourseDesignModes.EditDecoration ||
				courseDesignMode == CourseDesignModes.EditWaypointCamera ||
				courseDesignMode == CourseDesignModes.Exit ||
				courseDesignMode == CourseDesignModes.SetCourseImagePositionAndScale ||
				courseDesignMode == CourseDesignModes.SetCourseType ||
				courseDesignMode == CourseDesignModes.SetCourseScene ||
				courseDesignMode == CourseDesignModes.SetCourseArena ||
				courseDesignMode == CourseDesignModes.SetCourseWidthHeight ||
				courseDesignMode == CourseDesignModes.SetTerrainMaterial ||
				courseDesignMode == CourseDesignModes.ShowErrors ||
				courseDesignMode == CourseDesignModes.ShowHelp ||
            courseDesignMode == CourseDesignModes.LoadOrDeleteAutoSave;
	}

	// Is the screen point inside any menu or dialog?
	public static bool IsInsideMenuOrDialog(Vector2 screenPoint) {
		// The rects come from OnGUI, which has y = 0 at the top, while touch positions have y = 0
		// at the bottom. The point is flipped before testing.
		Vector2 screenPointTopLeftZero = new Vector2(screenPoint.x, Screen.height - screenPoint.y);
		foreach (Rect r in controlsBoxRects) {
			if (r.Contains(screenPointTopLeftZero)) {
				return true;
			}
		}
		return false;
	}

	// Does any of the controls from CourseDesignerScript use the touch event?
	[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Only more targeted messages are shown")]
	public static bool handleEventAtScreenPoint(Vector2 screenPoint) {
		// Is this a menu or dialog or helper control
		if (IsInsideMenuOrDialog(screenPoint)) {
			return true;
		}
		// Moving a waypoint always uses the touch event
		if (courseDesignMode == CourseDesignModes.MoveWaypoint) {
			return true;
		}
		// Exception for edit phase
		if (courseDesignMode == CourseDesignModes.EditObstacle ||
			courseDesignMode == CourseDesignModes.EditDecoration ||
			courseDesignMode == CourseDesignModes.EditWaypointCamera) {
			if (cameraMode == CameraModes.Tilt) {
				return false;
			}
		}

		if (ScreenUtils.GetTouchesCount() > 1) {
			return false;
		}
		// In Tilt mode, edit dialogs let single touches reach the camera. Otherwise one finger is
		// claimed whenever a mode is active or the camera is in Pan.
		return (courseDesignMode != CourseDesignModes.None && ScreenUtils.GetTouchesCount() < 2) || (cameraMode == CameraModes.Pan && ScreenUtils.GetTouchesCount() < 2);
	}

}
