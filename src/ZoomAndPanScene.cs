/*
 * Orbits a camera around a target transform and keeps it following that target on every physics
 * step, driven by mouse or touch input, on-screen buttons and camera presets. FixedUpdate, and
 * LateUpdate while the game is paused, call MoveCamera. MoveCamera first advances any running
 * target change (SmoothTranslation) or preset blend (SmoothPresetTransition), then calls
 * RotateCamera, which computes the wanted rotation and position and eases the transform toward
 * them. LateUpdate reads input and writes straight into currentCameraPreset, the state every
 * method reads; direct adjustments call InterruptSmoothActions so a running blend cannot overwrite
 * them. While a target change runs, user input is ignored.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using System.Linq;

public class ZoomAndPanScene : MonoBehaviour
{
    /// <summary>
    /// Name given to the temporary orbit centre; DestroyEmptyTarget looks the object up by this
    /// name among the active terrain's children.
    /// </summary>
    const string emptyTargetName = "CameraOrbitCenter";
    
    /// <summary>
    /// Degrees. Used as the raised lower pitch limit when the target is in deep water, and also as
    /// the base pitch and blend rate of the rider-helmet view.
    /// </summary>
    const float insideDeepWaterMinLimit = 10.0f;
    /// <summary>
    /// Range for currentCameraPreset.distance, enforced by the pinch gesture, ZoomIn and ZoomOut.
    /// </summary>
    public float distanceMinLimit = 1.3f;
    public float distanceMaxLimit = 50;
    public float zoomSpeed = 3.0f;
    public bool linearZoom = true;
    public float smoothTranslationSpeed = 1.0f;
    public float smoothRotationSpeed = 1.0f;
    public float followSpeed = 1.0f;
    public float frontPan = 3.0f;
    /// <summary>
    /// These two only scale the button-driven pan steps: xSpeed in MoveCameraLeft/Right and ySpeed
    /// in MoveCameraUp/Down.
    /// </summary>
    public float xSpeed = 250.0f;
    public float ySpeed = 120.0f;
    /// <summary>
    /// Pitch limits in degrees, applied through ClampAngle in RotateCamera and again after the
    /// terrain slope correction.
    /// </summary>
    public float yMinLimit = 0;
    public float yMaxLimit = 25;
    /// <summary>
    /// When true, drags and pinches act even though no press start was seen, so a gesture already
    /// under way is still handled.
    /// </summary>
    public bool ignoreTouchBegin = true;

    /// <summary>
    /// Extra scale factor for the button pan steps.
    /// </summary>
    float speed = 0.04f;
    /// <summary>
    /// Clamp range for altitude, the height of the look point above the target; used by mouse,
    /// touch and button adjustments.
    /// </summary>
    public float cameraAdjustMaxAlititde = 4f;
    public float cameraAdjustMinAlititde = 0.1f;
    public float cameraAdjustMaxHorizontalOffset = 4f;
    public Transform target;
    /// <summary>
    /// The transform actually followed. During a target change it is the intermediate object, while
    /// target keeps the old transform until MoveCamera finds no blend running and copies _target
    /// back.
    /// </summary>
    Transform _target;
    public bool goToTargetOnStart = false;

    public bool simpleMode = false;
    public bool moveCameraImmediately = false;
    public CameraPresetTypes DefaultCameraPresetType;

    public SmoothPresetTransition smoothPresetTransition;
    public SmoothTranslation smoothTranslation;

    /// <summary>
    /// Static so the static handleEventAtScreenPoint can reach them; rectangles are in GUI
    /// coordinates with the origin at the top left and are refreshed in every OnGUI.
    /// </summary>
    public static bool ShowZoomControls = true;
    static Rect controlsBoxRect;
    static Rect[] arrowsControlsBoxRect;
    public static bool ShowCameraModeControls = false;
    public bool ShowPanArrowsOnBigZoom = false;
    /// <summary>
    /// ShowPanArrowsOnBigZoom draws the arrow pad only while distance is at or below this value.
    /// </summary>
    public float showArrowsAtDistance = 3.3f;

    protected float lastTargetVelocityMagnitude = 0;
    /// <summary>
    /// Set when the sphere test in IntersectsWithTarget found geometry. While set, ZoomIn does
    /// nothing and RotateCamera repeats the test on every step instead of every eighth.
    /// </summary>
    bool cameraIntersectsWithObject = false;
    public float checkForIntersectWithTargetDistance = 2.8f;
    /// <summary>
    /// Degrees of extra pitch added when terrain behind the camera is higher than at the target;
    /// eased toward its goal each step.
    /// </summary>
    protected float verticalAngleTerrainCorr = 0; // for smoothness
    /// <summary>
    /// Set by a mouse press or a first touch. Gates input unless ignoreTouchBegin is set, and
    /// doubles the follow speed. Only cleared when the pointer is over a UI control.
    /// </summary>
    bool touchBeginDetected = false;
    /// <summary>
    /// Finger spacing in pixels and camera distance captured when a pinch starts; zero spacing
    /// means no pinch is active.
    /// </summary>
    protected float pinchStartFingersDistance = 0;
    protected float pinchStartDistance = 0;
    public bool UserInteractionEnabled = true;
    public bool FollowTerrain = true;
    /// <summary>
    /// Lets RotateCameraOnRiderHelmet look up the rider's head and renderers once, on the first
    /// step of the helmet preset.
    /// </summary>
    bool lastCameraPresetWasRiderHelmet = false;
    Transform riderHead = null;
    bool cameraIsRouteAligned = false;
    /// <summary>
    /// Counts FixedUpdate calls; used to run the intersection check on every eighth step.
    /// </summary>
    long frameIndex = 0;

    CameraGUI gui = null;
    /// <summary>
    /// Written at the end of RotateCamera and read near its start for the forward pan, so each step
    /// uses the previous step's value.
    /// </summary>
    float corrCoeff;

    /// <summary>
    /// Kept out of Unity serialization; Start replaces it with a preset built from
    /// DefaultCameraPresetType.
    /// </summary>
    [NonSerialized]
    public CameraPreset currentCameraPreset = new CameraPreset();


    public delegate void CameraPresetChangedEventHandler(CameraPresetChangedEventArgs args);
    public delegate void SmoothTranslationFinishedEventHandler(EventArgs args);
    public event CameraPresetChangedEventHandler CameraPresetChangedDelegate;
    public event SmoothTranslationFinishedEventHandler SmoothTranslationFinishedDelegate;

    public Transform currentTarget
    { get { return _target; } }   
	
    public float DistanceToTarget
    {
        get { return currentCameraPreset.distance; }

    }

    /// <summary>
    /// True when the Route preset type is active; MoveCamera then lets the target's current
    /// waypoint choose the preset.
    /// </summary>
    public bool applyCameraPresetsFromRoute
    {
        get { return currentCameraPreset.type == CameraPresetTypes.Route; }
    }

    bool CameraPresetIsRiderHelmet
    {
        get { return currentCameraPreset.IsRiderHelmetPreset; }
    }

    bool IsPaused
    {
        get
        {
            // A time scale below 0.1 counts as paused, not only an exact zero.
            return Mathf.Abs(Time.timeScale) < 0.1;
        }

    }

    /// <summary>
    /// While paused, returns a fixed 0.025 s step so smoothing and zoom keep moving even though
    /// Unity's frame delta is near zero.
    /// </summary>
    public float DeltaTime
    {
        get
        {
            if (IsPaused)
                return 0.025f;
            else
                return Time.deltaTime;
        }
    }

    float FixedDeltaTime
    {
        get
        {
            if (IsPaused)
                return 0.025f;
            else
                return Time.fixedDeltaTime;
        }
    }

    /// <summary>
    /// True while any finger touches the screen or the left mouse button is held.
    /// </summary>
    public bool UserInteractsWithCamera
    {
        get
        { 
            return Input.touchCount > 0 || Input.GetMouseButton(0);
        }
    }

    /// <summary>
    /// Rider renderers hidden in the helmet view, kept so they can be shown again when the view is
    /// left.
    /// </summary>
    List<Renderer> riderMeshRenderers = new List<Renderer>();

    void Start()
    {
        gui = new CameraGUI(this);
        currentCameraPreset = new CameraPreset(DefaultCameraPresetType);
        // With no target assigned and goToTargetOnStart set, builds an orbit centre from the
        // current view, so the camera starts where it already looks.
        if (target == null && goToTargetOnStart)
        {
            CreateEmptyTargetAtCurrentPosition();
        }
        _target = target;

        // Stops physics from rotating the camera; rotation is set only by this script.
        if (GetComponent<Rigidbody>())
            GetComponent<Rigidbody>().freezeRotation = true;

    }

    public void DestroyEmptyTarget()
    {
        // Uses Terrain.activeTerrain, so it needs an active terrain in the scene, the same parent
        // CreateEmptyTargetAtCurrentPosition uses.
        Transform terrainObj = Terrain.activeTerrain.transform;
        Transform emptyTargetObject = terrainObj.Find(emptyTargetName);
        if (emptyTargetObject != null)
        {
            GameObject.Destroy(emptyTargetObject.gameObject);
        }
    }

    public void CreateEmptyTargetAtCurrentPosition()
    {
        target = (new GameObject()).transform;
        target.name = emptyTargetName;
        target.tag = "CameraTemporaryTarget";
        // Places the centre distance metres ahead of the main camera and altitude metres lower,
        // which is where RotateCamera will put the look point. Example: camera at (0,5,0) facing
        // +Z, distance 10, altitude 2 gives (0,3,10).
        target.transform.position = Camera.main.transform.position + Camera.main.transform.forward * currentCameraPreset.distance - Vector3.up * currentCameraPreset.altitude;
        // Only the yaw is kept, so the centre stays level even when the camera pitches down.
        target.transform.rotation = Quaternion.Euler(0, Camera.main.transform.rotation.eulerAngles.y, 0);
        target.transform.parent = Terrain.activeTerrain.transform;
        _target = target;
        // The next RotateCamera snaps the camera instead of easing it toward the new centre.
        moveCameraImmediately = true;
    }

    /// <summary>
    /// Switches target without a SmoothTranslation; the next RotateCamera snaps the camera to its
    /// new place.
    /// </summary>
    public void setTargetImmediately(Transform newTarget)
    {
        _target = newTarget;
        moveCameraImmediately = true;
    }

    public void setTarget(Transform newTarget)
    {
        // A null argument clears the followed target; MoveCamera and LateUpdate then do nothing
        // until a new one is set.
        if (newTarget == null)
        {
            _target = null;
            return;
        }
        // With no followed target yet, the inspector target is used as the starting point of the
        // move.
        if (_target == null)
            _target = target;

        if (_target != newTarget)
        {
            // In the helmet view the switch is immediate, because the camera sits on the rider's
            // head rather than orbiting.
            if (currentCameraPreset.IsRiderHelmetPreset)
            {
                _target = newTarget;
            }
            else
            {
                if (_target == null)
                    _target = newTarget;
                // The SmoothTranslation's intermediate object becomes the followed target, and
                // MoveCamera walks it toward newTarget. Example: if nothing was followed, both
                // ends are newTarget and the move ends on the next step.
                smoothTranslation = new SmoothTranslation(_target, newTarget);
                _target = smoothTranslation.intermediateTargetObject.transform;
            }
            // Forces the helmet view to look up the head of the new target's rider again.
            lastCameraPresetWasRiderHelmet = false;
        }

    }

    private void OnGUI()
    {  
        try
        {
            // Nothing is drawn in the first second after a level load; until then the hit-test
            // rectangles keep their previous values.
            if (Time.timeSinceLevelLoad < 1.0f)
                return;

            if (gui == null)
            {
                gui = new CameraGUI(this);
            }
            controlsBoxRect = gui.DrawGUI();
            if (ShowPanArrowsOnBigZoom && currentCameraPreset.distance <= showArrowsAtDistance)
                arrowsControlsBoxRect = gui.DrawArrowsPanControlsBox();
            else
                arrowsControlsBoxRect = new Rect[0];
        }
        catch (System.Exception ex)
        {
            // GUI errors are logged and swallowed, so a failing draw does not stop later frames.
            Debug.Log(ex);
        }
    }

    /// <summary>
    /// Starts a timed blend from the current preset to preset. Before that, it puts the current
    /// horizontal angle in the same frame the target preset uses.
    /// </summary>
    public void ApplyCameraPreset(CameraPreset preset, float timeSeconds)
    {
        if (_target)
        {
            // rotateWithTarget angles are relative to the target's yaw. Example: world angle 120
            // with target yaw 90 becomes 30 when switching to target-relative, and back to 120
            // when leaving.
            if (preset.rotateWithTarget && !currentCameraPreset.rotateWithTarget)
            {
                currentCameraPreset.rotateWithTarget = true;
                currentCameraPreset.angleHorizontal -= _target.rotation.eulerAngles.y;
            }
            else if (!preset.rotateWithTarget && currentCameraPreset.rotateWithTarget)
            {
                currentCameraPreset.rotateWithTarget = false;
                currentCameraPreset.angleHorizontal += _target.rotation.eulerAngles.y;
            }
            // Leaving the rider view starts from an Auto preset at 2 m distance and 2 m height,
            // with a short 0.25 s blend, instead of from the zeroed helmet values.
            if (currentCameraPreset.riderView && !preset.riderView)
            {
                currentCameraPreset.type = CameraPresetTypes.Auto;
                currentCameraPreset.riderView = false;
                currentCameraPreset.distance = 2f;
                currentCameraPreset.altitude = 2f;
                timeSeconds = 0.25f;
            }
        }
        // MoveCamera consumes this object each step until its time runs out.
        smoothPresetTransition = new SmoothPresetTransition(currentCameraPreset, preset, timeSeconds);
    }

    /// <summary>
    /// Returns a preset type only when the target is an animal following a Mandatory route with a
    /// current waypoint; returns None in every other case.
    /// </summary>
    CameraPresetTypes GetCameraPresetTypeFromTargetGameObject()
    {
        if (_target == null)
            return CameraPresetTypes.None;
        AnimalBehavior ab = _target.GetComponent<AnimalBehavior>();
        if (ab == null) 
            return CameraPresetTypes.None;
        Animal animal = ab.animal;
        RouteGoal rg = animal.routeGoal;
        if (rg != null && rg.routeToFollow.type == RouteTypes.Mandatory)
        {
            WaypointScript currentWaypoint = rg.CurrentWaypoint;
            if (currentWaypoint != null)
            {
                return currentWaypoint.CameraPresetType;
            }
        }
        return CameraPresetTypes.None;
    }

    void LateUpdate()
    {
        // FixedUpdate stops running at a time scale of zero, so the camera is driven from here
        // while paused.
        if (IsPaused)
        {
            MoveCamera();
        }

        // No user input is read while the camera is moving to a new target.
        if (smoothTranslation != null)
            return;

        if (_target)
        {
            Vector2 screenPoint = GetCurrentScreenPoint();

            // When the pointer is over any UI control, this script's own boxes included, the press
            // start is cleared and the input is left to that control, so dragging a slider does
            // not orbit the camera.
            if (ControlsScript.handleEventAtScreenPoint(screenPoint)
                || AnimalCustomizationBase.handleEventAtScreenPoint(screenPoint)
                || GameMenuScript.handleEventAtScreenPoint(screenPoint)
                || CourseDesignerScript.handleEventAtScreenPoint(screenPoint)
                || TakeSnapshotScript.handleEventAtScreenPoint(screenPoint)
                || FeedAndGroomScript.handleEventAtScreenPoint(screenPoint)
                || ColorPickerScript.handleEventAtScreenPoint(screenPoint)
                || SkyboxManagerScript.handleEventAtScreenPoint(screenPoint)
                || ChatScript.handleEventAtScreenPoint(screenPoint)
                || ZoomAndPanScene.handleEventAtScreenPoint(screenPoint))
            {
                touchBeginDetected = false;
                return;
            }



            // Only registers a press start. On desktop it is a left-button press; on handheld it
            // is the first touch entering the Began phase.
            if (SystemInfo.deviceType == DeviceType.Desktop)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    touchBeginDetected = true;
                }
            }
            else if (SystemInfo.deviceType == DeviceType.Handheld && Input.touchCount > 0)
            {
                Touch touch0 = Input.touches[0];
                if (touch0.phase == TouchPhase.Began)
                {
                    touchBeginDetected = true;
                }
            }

            if (touchBeginDetected || ignoreTouchBegin)
            {
                if (UserInteractionEnabled)
                {
                    if (SystemInfo.deviceType == DeviceType.Desktop)
                    {
                        #region Desktop controls

                        if (Input.GetMouseButton(0))
                        {
                            // Shift-drag moves the look point: mouse Y changes altitude within its
                            // clamp, and mouse X, times 3, changes the sideways offset within
                            // ±cameraAdjustMaxHorizontalOffset.
                            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                            {
                                currentCameraPreset.altitude -= Input.GetAxis("Mouse Y");
                                currentCameraPreset.altitude = Mathf.Clamp(currentCameraPreset.altitude, cameraAdjustMinAlititde, cameraAdjustMaxAlititde);

                                currentCameraPreset.horizontalOffset -= 3 * Input.GetAxis("Mouse X");
                                if (Mathf.Abs(currentCameraPreset.horizontalOffset) > cameraAdjustMaxHorizontalOffset)
                                    currentCameraPreset.horizontalOffset = Mathf.Sign(currentCameraPreset.horizontalOffset) * cameraAdjustMaxHorizontalOffset;
                            }
                            else
                            {
                                // A plain drag orbits: mouse X, times 3, turns the yaw and mouse Y
                                // changes the pitch. RotateCamera clamps the pitch later.
                                currentCameraPreset.angleHorizontal += 3 * Input.GetAxis("Mouse X");
                                currentCameraPreset.angleVertical -= Input.GetAxis("Mouse Y");
                            }

                            // Stops any preset blend or target move so they do not override the
                            // drag.
                            InterruptSmoothActions();
                        }


                        // On release the preset becomes Custom. When it was not Custom, the angles
                        // are copied from the actual transform, because Auto and obstacle modes
                        // aim the camera without using these angles; this keeps the camera from
                        // jumping.
                        if (Input.GetMouseButtonUp(0))
                        {
                            bool cameraPresetIsCustom = currentCameraPreset.type == CameraPresetTypes.Custom;
                            currentCameraPreset.type = CameraPresetTypes.Custom;
                            if (!cameraPresetIsCustom)
                            {
                                currentCameraPreset.angleHorizontal = transform.rotation.eulerAngles.y;
                                currentCameraPreset.angleVertical = transform.rotation.eulerAngles.x;

                                CameraGUI.ShowChoosePresetControls = true;
                            }
                            // Turns obstacle tracking off so it does not pull the camera away from
                            // the angle just chosen.
                            currentCameraPreset.keepNextObstacleInView = false;
                            // Listeners get the adjusted preset once per release, not on every
                            // drag step.
                            FireCameraPresetChangedEvent(currentCameraPreset);
                        }

                        #endregion
                    }
                    else if (SystemInfo.deviceType == DeviceType.Handheld)
                    {
                        #region Handled (mobile) controls

                        // Fewer than two fingers ends any pinch, so the next two-finger touch
                        // starts a fresh one.
                        if (Input.touchCount < 2)
                        {
                            pinchStartFingersDistance = 0;
                        }

                        if (Input.touchCount >= 3)
                        {
                            Touch touch0 = Input.touches[0];
                            if (touch0.phase == TouchPhase.Moved)
                            {
                                // Pixel deltas are scaled by 640/Screen.width so the same swipe
                                // gives a similar change at any resolution. Example: width 1280,
                                // deltaY 20 px, deltaTime 0.02 s lowers altitude by 2×20×0.02×0.5
                                // = 0.4.
                                currentCameraPreset.altitude -= 2.0f * touch0.deltaPosition.y * touch0.deltaTime * 640 / (1.0f * Screen.width);
                                currentCameraPreset.altitude = Mathf.Clamp(currentCameraPreset.altitude, cameraAdjustMinAlititde, cameraAdjustMaxAlititde);
                                currentCameraPreset.horizontalOffset += 4.0f * touch0.deltaPosition.x * touch0.deltaTime * 640 / (1.0f * Screen.width);
                                if (Mathf.Abs(currentCameraPreset.horizontalOffset) > cameraAdjustMaxHorizontalOffset)
                                    currentCameraPreset.horizontalOffset = Mathf.Sign(currentCameraPreset.horizontalOffset) * cameraAdjustMaxHorizontalOffset;
                                InterruptSmoothActions();
                            }
                        }
                        else if (Input.touchCount == 2)
                        {
                            Touch touch0 = Input.touches[0];
                            Touch touch1 = Input.touches[1];

                            // The pinch baseline is recorded when either finger lands, or, with
                            // ignoreTouchBegin, when no baseline exists yet.
                            if (touch0.phase == TouchPhase.Began || touch1.phase == TouchPhase.Began || (ignoreTouchBegin && pinchStartFingersDistance == 0))
                            {
                                pinchStartFingersDistance = Vector2.Distance(touch0.position, touch1.position);
                                pinchStartDistance = currentCameraPreset.distance;
                            }

                            if (pinchStartFingersDistance > 0)
                            {
                                float fingersDistance = Vector2.Distance(touch0.position, touch1.position);

                                // Distance scales inversely with the finger spread. Example:
                                // baseline 200 px at distance 10; spreading to 400 px gives
                                // 10/(400/200) = 5, then clamped to the zoom limits.
                                float d = pinchStartDistance / (fingersDistance / pinchStartFingersDistance);
                                currentCameraPreset.distance = Mathf.Clamp(d, distanceMinLimit, distanceMaxLimit);
                            }

                        }
                        else if (Input.touchCount == 1)
                        {
                            Touch touch0 = Input.touches[0];
                            if (touch0.phase == TouchPhase.Moved)
                            {

                                // The multiplier ends up as 3. Example: deltaX 10 px, deltaTime
                                // 0.016 s, width 1280 turns the yaw by 3×4×10×0.016×0.5 ≈ 0.96
                                // degrees.
                                float coeff = 1.0f;
                                coeff = 3.0f;
                                currentCameraPreset.angleHorizontal += coeff * 4.0f * touch0.deltaPosition.x * touch0.deltaTime * 640 / (1.0f * Screen.width);
                                currentCameraPreset.angleVertical -= coeff * 2.0f * touch0.deltaPosition.y * touch0.deltaTime * 640 / (1.0f * Screen.width);
                                InterruptSmoothActions();
                            }
                            pinchStartFingersDistance = 0;
                        }
                        else
                        {
                            pinchStartFingersDistance = 0;
                        }

                        if (Input.touchCount > 0)
                        {
                            Touch touch0 = Input.touches[0];

                            // Lifting the first finger converts the preset to Custom, the same as
                            // a mouse release.
                            if (touch0.phase == TouchPhase.Ended)
                            {
                                bool cameraPresetIsCustom = currentCameraPreset.type == CameraPresetTypes.Custom;
                                currentCameraPreset.type = CameraPresetTypes.Custom;
                                if (!cameraPresetIsCustom)
                                {
                                    currentCameraPreset.angleHorizontal = transform.rotation.eulerAngles.y;
                                    currentCameraPreset.angleVertical = transform.rotation.eulerAngles.x;
                                    CameraGUI.ShowChoosePresetControls = true;
                                }
                                currentCameraPreset.keepNextObstacleInView = false;
                                FireCameraPresetChangedEvent(currentCameraPreset);

                            }

                        }
                        #endregion
                    }
                }
            }
        }
    }

    void FixedUpdate()
    {
        // Advances the counter used to space out the intersection checks in RotateCamera.
        this.frameIndex++;
        MoveCamera();
    }

    void MoveCamera()
    {
        if (_target)
        {
            
            // With Route presets active and no blend running, the waypoint's preset is applied
            // again. Each call starts a new 1.75 s blend, and no new one starts until it ends.
            if (applyCameraPresetsFromRoute && smoothPresetTransition == null)
            {
                CameraPresetTypes presetType = GetCameraPresetTypeFromTargetGameObject();
                if (presetType != CameraPresetTypes.None)
                {
                    CameraPreset preset = new CameraPreset(presetType);
                    preset.type = CameraPresetTypes.Route;
                    ApplyCameraPreset(preset, 1.75f);
                }
            }

            // The intermediate object was destroyed elsewhere; the move is dropped and the camera
            // is not updated this step.
            if (smoothTranslation != null && smoothTranslation.IsDestroyed)
            {
                smoothTranslation = null;
                return;
            }

            if (smoothTranslation != null)
            {
                // The move may last 3/smoothTranslationSpeed seconds. Example: speed 1 allows 3 s.
                float smoothTransitionTimeAllowedSeconds = 3f / smoothTranslationSpeed;
                DateTime smoothTranslationEnd = smoothTranslation.startDateTime.AddSeconds(smoothTransitionTimeAllowedSeconds);
                // The intermediate object keeps moving while it is farther than 12 m, or than the
                // zoom distance if that is larger, and time remains. Otherwise the move ends at
                // once.
                if (smoothTranslation.DistanceLeft > Mathf.Max(12, currentCameraPreset.distance) && smoothTranslationEnd > DateTime.Now)
                {
                    // ratio climbs from 0 to 5 across the window, so steps grow as time passes.
                    // Example: halfway through, 2.5 × 0.02 s moves it 5% of the remaining gap.
                    float ratio = 5f * (float)(1.0 - (smoothTranslationEnd - DateTime.Now).TotalSeconds / smoothTransitionTimeAllowedSeconds);
                    smoothTranslation.intermediateTargetObject.transform.position = Vector3.Lerp(smoothTranslation.intermediateTargetObject.transform.position, smoothTranslation.nextTarget.transform.position, ratio * FixedDeltaTime);
                    smoothTranslation.intermediateTargetObject.transform.rotation = Quaternion.Lerp(smoothTranslation.intermediateTargetObject.transform.rotation, smoothTranslation.nextTarget.transform.rotation, ratio * FixedDeltaTime);
                    _target = smoothTranslation.intermediateTargetObject.transform;
                }
                else
                {
                    // On arrival the real target takes over. A Custom world-fixed yaw is copied
                    // from the transform so the camera does not turn back, and the finish time
                    // starts the follow damping in RotateCamera.
                    _target = smoothTranslation.nextTarget;
                    if (currentCameraPreset.type == CameraPresetTypes.Custom && !currentCameraPreset.rotateWithTarget)
                    {
                        currentCameraPreset.angleHorizontal = transform.rotation.eulerAngles.y;
                    }
                    lastSmoothTranslationFinishedDateTime = DateTime.Now;
                    if (smoothTranslation.intermediateTargetObject != null)
                        GameObject.DestroyImmediate(smoothTranslation.intermediateTargetObject);
                    smoothTranslation = null;
                    if (SmoothTranslationFinishedDelegate != null)
                    {
                        SmoothTranslationFinishedDelegate(System.EventArgs.Empty);
                    }
                }
            }


            if (smoothPresetTransition != null)
            {
                // A transition with zero or negative time falls straight to the else branch and
                // applies the target preset on the first step.
                DateTime smoothTransitionEnd = smoothPresetTransition.startDateTime.AddSeconds(smoothPresetTransition.transitionTimeAllowedSeconds);
                if (smoothPresetTransition.transitionTimeAllowedSeconds > 0 && smoothTransitionEnd > DateTime.Now)
                {
                    // ratio rises from 0 to 4 over the transition time. Distance and offset use
                    // 1.33 times that weight.
                    float ratio = (float)(1.0 - (smoothTransitionEnd - DateTime.Now).TotalSeconds / smoothPresetTransition.transitionTimeAllowedSeconds) * 4f;
                    currentCameraPreset.altitude = Mathf.Lerp(smoothPresetTransition.sourcePreset.altitude, smoothPresetTransition.targetPreset.altitude, ratio * FixedDeltaTime);
                    currentCameraPreset.angleHorizontal = Mathf.LerpAngle(smoothPresetTransition.sourcePreset.angleHorizontal, smoothPresetTransition.targetPreset.angleHorizontal, ratio * FixedDeltaTime);
                    currentCameraPreset.angleVertical = Mathf.LerpAngle(smoothPresetTransition.sourcePreset.angleVertical, smoothPresetTransition.targetPreset.angleVertical, ratio * FixedDeltaTime);
                    currentCameraPreset.distance = Mathf.Lerp(smoothPresetTransition.sourcePreset.distance, smoothPresetTransition.targetPreset.distance, ratio * FixedDeltaTime * 1.33f);
                    currentCameraPreset.horizontalOffset = Mathf.Lerp(smoothPresetTransition.sourcePreset.horizontalOffset, smoothPresetTransition.targetPreset.horizontalOffset, ratio * FixedDeltaTime * 1.33f);
                    // Flags and type cannot be interpolated, so they switch to the target's values
                    // at the start of the blend.
                    currentCameraPreset.rotateWithTarget = smoothPresetTransition.targetPreset.rotateWithTarget;
                    currentCameraPreset.type = smoothPresetTransition.targetPreset.type;
                    currentCameraPreset.riderView = smoothPresetTransition.targetPreset.riderView;
                    currentCameraPreset.keepNextObstacleInView = smoothPresetTransition.targetPreset.keepNextObstacleInView;
                }
                else
                {
                    // At the end the target preset object itself becomes the current preset.
                    currentCameraPreset = smoothPresetTransition.targetPreset;
                    smoothPresetTransition = null;
                }
                
            }
            

            if (smoothTranslation == null && smoothPresetTransition == null)
            {
                // Once nothing is blending, the public target field reflects the transform being
                // followed.
                target = _target;
            }

            RotateCamera();
        }
    }

    public void MoveCameraImmediately()
    {
        // Ends blends first so MoveCamera does not restart a move, then positions the camera with
        // the snap flag set.
        InterruptSmoothActions();
        moveCameraImmediately = true;
        MoveCamera();
        RotateCamera();
    }

    public void FireCameraPresetChangedEvent(CameraPreset newPreset)
    {
        if (CameraPresetChangedDelegate != null)
        {
            // The event arguments are built only when something is subscribed, and carry
            // preset.Clone() rather than newPreset.
            CameraPreset preset = newPreset.Clone();
            CameraPresetChangedEventArgs args = new CameraPresetChangedEventArgs(preset);
            CameraPresetChangedDelegate(args);
        }
    }

    /// <summary>
    /// Jumps any target move to its end, making the final target current and destroying the
    /// intermediate object. Also drops any preset blend, leaving the preset at its current values.
    /// </summary>
    public void InterruptSmoothActions()
    {
        smoothPresetTransition = null;

        if (smoothTranslation != null)
        {
            if (smoothTranslation.nextTarget)
            {
                _target = smoothTranslation.nextTarget;
                if (smoothTranslation.intermediateTargetObject != null)
                    Destroy(smoothTranslation.intermediateTargetObject);
            }
            smoothTranslation = null;
        }
        if (smoothPresetTransition != null)
        {
            smoothPresetTransition = null;
        }
    }

    Vector2 GetCurrentScreenPoint()
    {
        if (SystemInfo.deviceType == DeviceType.Desktop)
        {
            // Both sources give pixels with the origin at the bottom left; with no touch on a
            // handheld, (0,0) is returned.
            return Input.mousePosition; 
        }
        else if (SystemInfo.deviceType == DeviceType.Handheld && Input.touchCount > 0)
        {
            return Input.touches[0].position;
        }
        return Vector2.zero;
    }

    /// <summary>
    /// Starts at MinValue so the post-move damping in RotateCamera is inactive until a first move
    /// finishes.
    /// </summary>
    DateTime lastSmoothTranslationFinishedDateTime = DateTime.MinValue;

    /// <summary>
    /// Returns true when it has placed the camera at the rider's eye; RotateCamera then skips its
    /// own positioning for that step.
    /// </summary>
    bool RotateCameraOnRiderHelmet()
    {
        bool ret = false;
        if (CameraPresetIsRiderHelmet)
        {
            if (!lastCameraPresetWasRiderHelmet)
            {
                // Head and renderers are looked up once, when the helmet view begins. The target
                // must carry AnimalBehavior here.
                AnimalBehavior ab = _target.GetComponent<AnimalBehavior>();
                string mountedGameObjectPath = ab.animal.MountedGameObjectPath; ; 
                GameObject mountedGameObject = ab.animal.MountedGameObject; ;
                if (mountedGameObject != null)
                {
                    // The eye is found through a fixed bone path under the mounted object's first
                    // child; if the path does not match, riderHead stays null and the view falls
                    // back to Auto below.
                    riderHead = mountedGameObject.transform.GetChild(0).Find("hip/abdomen/abdomen2/chest/neck/head/rEye");

                    riderMeshRenderers = new List<Renderer>();
                    foreach (Renderer r in mountedGameObject.GetComponentsInChildren<Renderer>())
                    {
                        // Only renderers visible at that moment are recorded, so leaving the view
                        // does not show parts that were hidden for other reasons.
                        if (r.enabled)
                            riderMeshRenderers.Add(r);
                    }
                }
            }

            if (riderHead != null)
            {
                // Zeroing distance and offsets keeps later code and listeners consistent with a
                // camera sitting on the rider.
                currentCameraPreset.altitude = 0;
                currentCameraPreset.distance = 0;
                currentCameraPreset.angleHorizontal = 0;

                // A short near plane lets geometry just in front of the eye stay visible.
                GetComponent<Camera>().nearClipPlane = 0.1f;
                foreach (Renderer r in riderMeshRenderers)
                {
                    r.enabled = false;
                }

                Quaternion headRot = riderHead.rotation;

                Vector3 lookAngle = new Vector3(insideDeepWaterMinLimit + headRot.x * 0.5f, headRot.eulerAngles.y, headRot.z);

                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(lookAngle), insideDeepWaterMinLimit * DeltaTime);
                // The camera sits 0.1 m behind the eye along the head's forward axis and eases its
                // rotation toward the head's yaw.
                transform.position = riderHead.position - riderHead.forward.normalized * 0.1f;

                ret = true;
            }
            else
            {
                // With no rider found, the helmet preset is replaced by Auto.
                currentCameraPreset = new CameraPreset(CameraPresetTypes.Auto);
            }
            lastCameraPresetWasRiderHelmet = true;
        }
        else
        {
            if (riderHead != null)
            {
                // Leaving the view raises the near plane back to at least 0.5 and shows the hidden
                // renderers again.
                if (GetComponent<Camera>().nearClipPlane < 0.5f)
                    GetComponent<Camera>().nearClipPlane = 0.5f;
                foreach (Renderer r in riderMeshRenderers)
                {
                    r.enabled = true;
                }
                riderHead = null;
                riderMeshRenderers = new List<Renderer>();
            }
            lastCameraPresetWasRiderHelmet = false;
        }
        return ret;
    }

    /// <summary>
    /// Builds the wanted camera rotation and position from the preset, then lets Auto route
    /// alignment or obstacle tracking override them. It then lifts the result above terrain and
    /// eases the transform toward it at a speed derived from how far off the camera is. Exceptions
    /// are logged and the step skipped.
    /// </summary>
    private void RotateCamera()
    {
        try
        {
            if (_target == null)
                return;

            if (RotateCameraOnRiderHelmet())
                return;
            
            float yMinLimit = this.yMinLimit;
            // A target in deep water raises the lower pitch limit to 10 degrees for this step
            // only, keeping the camera looking down onto it.
            if (yMinLimit < insideDeepWaterMinLimit && currentCameraPreset.angleVertical < insideDeepWaterMinLimit)
            {
                AnimalBehavior ab = _target.GetComponent<AnimalBehavior>();
                if (ab != null && ab.animal.terrainSensoryData.IsInsideDeepWater && yMinLimit < insideDeepWaterMinLimit)
                {
                    yMinLimit = insideDeepWaterMinLimit;
                }    
                    
            }
            currentCameraPreset.angleVertical = ClampAngle(currentCameraPreset.angleVertical, yMinLimit, yMaxLimit);
            

            Transform cameraTargetObject = _target;

            // Screen-shape factor. Example: 1920×1080 gives 0.5×3.16, clamped to 1; portrait
            // 1080×1920 gives about 0.16, so the forward pan nearly vanishes.
            float coefWidthScreen = Mathf.Clamp01(0.5f * Screen.width * Screen.width / (Screen.height * Screen.height));
            // How far ahead of the target the look point moves. Example: frontPan 3, corrCoeff 1,
            // distance 8 gives 3×2×1 = 6 m on a wide screen.
            float frontPanForCurrentDistance = (frontPan * (1 + Mathf.Clamp(corrCoeff, 0, 2)) * Mathf.Clamp(currentCameraPreset.distance / 8f, 0.75f, 3f)) * coefWidthScreen;
            // Up close the pan is pulled toward distance minus 2. Example: distance 4, pan 4.5,
            // camera aligned with the target (angle 0) gives a weight of 0.5, so the pan becomes
            // 3.25.
            if (currentCameraPreset.distance < 6 && currentCameraPreset.distance < frontPanForCurrentDistance + 2)
            {
                float absAngle = Mathf.Abs(angleBetweenCameraAndTargetForward);
                frontPanForCurrentDistance = Mathf.Lerp(frontPanForCurrentDistance, Mathf.Max(0, currentCameraPreset.distance - 2.0f), 0.5f * (180 - absAngle) / 180f);
            }

            float rotationAngleY = 0;
            if (currentCameraPreset.rotateWithTarget)
                rotationAngleY = cameraTargetObject.rotation.eulerAngles.y;

            // During a target move the yaw points at the destination, keeping the current pitch
            // and roll.
            if (smoothTranslation != null)
            {
                Quaternion rot = transform.rotation;
                transform.LookAt(smoothTranslation.nextTarget.position);
                rotationAngleY = transform.rotation.eulerAngles.y;
                transform.rotation = Quaternion.Euler(rot.eulerAngles.x, rotationAngleY, rot.eulerAngles.z);
            }

            float finalAngleHorizontal = currentCameraPreset.angleHorizontal + rotationAngleY;

            Quaternion currentRotation = Quaternion.Euler(currentCameraPreset.angleVertical, finalAngleHorizontal, 0);
            // Look point: target position raised by altitude, moved forward by the pan and
            // sideways along the camera's right axis by horizontalOffset.
            Vector3 lookAtPosition = new Vector3(cameraTargetObject.position.x, cameraTargetObject.position.y + currentCameraPreset.altitude, cameraTargetObject.position.z)
                + _target.forward * frontPanForCurrentDistance + transform.TransformDirection(Vector3.right).normalized * currentCameraPreset.horizontalOffset;
            // The camera is placed distance metres behind the look point along the preset
            // rotation.
            Vector3 desiredPosition = currentRotation * new Vector3(0.0f, 0.0f, -currentCameraPreset.distance) + lookAtPosition;


            // Close to the target, a sphere test just in front of the camera runs every eighth
            // step, or every step while it keeps hitting, and each hit zooms out a little.
            if (currentCameraPreset.distance < checkForIntersectWithTargetDistance)
            {
                if (frameIndex % 8 == 0 || cameraIntersectsWithObject)
                {
                    if (IntersectsWithTarget(0.25f))
                    {
                        cameraIntersectsWithObject = true;
                        ZoomOut();
                    }
                    else
                    {
                        cameraIntersectsWithObject = false;
                    }
                }
            }
            else
            {
                cameraIntersectsWithObject = false;
            }

            // Interaction or any running blend makes the camera react faster: 5 instead of 1.5.
            bool moveCoeff = touchBeginDetected || smoothPresetTransition != null || smoothTranslation != null;
            float rotatioCoeff = moveCoeff ? 5f : 1.5f;

            // Auto mode aims the camera along the route: the yaw is the waypoint's angle turned
            // 180 degrees plus a side offset, eased at 12×dt instead of the preset's yaw.
            if (currentCameraPreset.type == CameraPresetTypes.Auto)
            {
                cameraIsRouteAligned = false;
                AnimalBehavior ab = _target.GetComponent<AnimalBehavior>();
                if (ab != null && ab.animal.routeGoal != null)
                {
                    RouteGoal rg = ab.animal.routeGoal;
                    WaypointScript currentWaypoint = rg.CurrentWaypoint;
                    if (currentWaypoint != null)
                    {
                        float angle = currentWaypoint.Angle;

                        // The waypoint after next is preferred as the blend end, so turns are
                        // anticipated earlier.
                        WaypointScript nextWaypoint = rg.NextNextWaypoint != null ? rg.NextNextWaypoint : rg.NextWaypoint;
                        if (nextWaypoint != null)
                        {
                            float targetDistance = Vector3.Distance(currentWaypoint.Position, _target.position);
                            if (targetDistance > 0)
                            {
                                float x = 1 + 3f * (CameraPreset.CameraSideOffsetDegreesForAutoMode / 90f);
                                // Blend weight toward the next waypoint's angle grows as the
                                // target nears the current waypoint. Example: side offset 0, reach
                                // distance 2, target 8 m away gives 0.25; at 2 m or less it is 1.
                                float coeff = Mathf.Clamp01(x * rg.routeToFollow.waypointReachedDistance / targetDistance); // coeff = 0..1
                                angle = Mathf.LerpAngle(currentWaypoint.Angle, nextWaypoint.Angle, coeff);
                            }
                        }
                        angle += 180 + CameraPreset.CameraSideOffsetDegreesForAutoMode;

                        currentRotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(currentCameraPreset.angleVertical, angle, 0), 12f * FixedDeltaTime);
                        // The sideways offset is left out here, so Auto mode centres the target.
                        lookAtPosition = new Vector3(cameraTargetObject.position.x, cameraTargetObject.position.y + currentCameraPreset.altitude, cameraTargetObject.position.z) + cameraTargetObject.forward * frontPanForCurrentDistance;
                        desiredPosition = currentRotation * new Vector3(0.0f, 0.0f, -currentCameraPreset.distance) + lookAtPosition;

                        // The time is kept so that, for 3 s after alignment stops, the follow
                        // speed is cut.
                        lastRouteAlignCameraTime = DateTime.Now;
                        cameraIsRouteAligned = true;
                    }
                }
            }
            else if (currentCameraPreset.keepNextObstacleInView)
            {
                AnimalBehavior ab = _target.GetComponent<AnimalBehavior>();
                if (ab != null)
                {
                    if (ab.animal.routeGoal != null)
                    {
                        RouteGoal rg = ab.animal.routeGoal;
                        if (!ab.animal.IsJumpInProgress)
                        {
                            Vector3 nextObstaclePosition = rg.NextObstaclePosition;
                            // A zero vector means there is no next obstacle, and the rotation is
                            // left unchanged.
                            if (nextObstaclePosition != Vector3.zero)
                            {
                                Vector3 direction = (nextObstaclePosition - this.transform.position).normalized;
                                Quaternion lookRotation = new Quaternion();
                                lookRotation.SetLookRotation(direction);
                                Vector3 eulerAngles = lookRotation.eulerAngles;
                                float tmpRotation = currentRotation.eulerAngles.x;
                                eulerAngles.x = tmpRotation;
                                // Existing pitch is kept, roll is removed and yaw is turned 15
                                // degrees.
                                eulerAngles.y += 15f; // add some angle to give more view space in left side
                                eulerAngles.z = 0;
                                lookRotation.eulerAngles = eulerAngles;

                                // Without interaction the turn is very slow. Example:
                                // 0.02×1.5×0.02 s moves 0.06% of the way per step; with
                                // interaction 5×0.02 moves 10%.
                                currentRotation = Quaternion.Lerp(transform.rotation, lookRotation, (!moveCoeff ? 0.02f * rotatioCoeff : rotatioCoeff) * FixedDeltaTime);

                                desiredPosition = currentRotation * new Vector3(0.0f, 0.0f, -currentCameraPreset.distance) + lookAtPosition;
                                lastRouteRotation = currentRotation;
                            }
                        }
                    }
                    else if (lastRouteRotation != Quaternion.identity)
                    {
                        // Without a route, the camera holds the last obstacle-facing rotation
                        // recorded.
                        currentRotation = Quaternion.Lerp(currentRotation, lastRouteRotation, (!moveCoeff ? 0.01f * rotatioCoeff : rotatioCoeff) * FixedDeltaTime);
                        desiredPosition = lastRouteRotation * new Vector3(0.0f, 0.0f, -currentCameraPreset.distance) + lookAtPosition;
                    }
                }
            }

            if (FollowTerrain)
            {
                // check for obstacles
                float step = Mathf.Max(1.5f, currentCameraPreset.distance / 8);
                int angleIndex = 0;
                // Terrain is sampled along the line from the camera toward the target, starting 1
                // m in, every max(1.5, distance/8) m. Example: distance 20 gives samples at 1,
                // 3.5, …, 18.5, eight in all, and the camera is raised above the highest one plus
                // altitude.
                for (float cameraDistance = 1f; cameraDistance < currentCameraPreset.distance; cameraDistance += step)
                {
                    Vector3 position2 = desiredPosition + cameraDistance * (currentTarget.position - desiredPosition).normalized;
                    // Every other sample ring is turned by π/16 so that consecutive rings probe
                    // different directions.
                    var currentOffsetRad = angleIndex % 2 == 0 ? 0 : 1 * Mathf.PI / (2 * 8);
                    float h = SampleTerrainHeight(position2, step, (Mathf.PI / 8), currentOffsetRad);
                    if (desiredPosition.y < h + currentCameraPreset.altitude)
                    {
                        desiredPosition.y = h + currentCameraPreset.altitude;
                    }
                    angleIndex++;
                }

                if (smoothTranslation == null)
                {
                    // LOOK DOWN ON POSITIONS UNDER TERRAIN
                    float y1 = Mathf.Max(TerrainSensoryData.SampleHeight(cameraTargetObject.transform.position), cameraTargetObject.transform.position.y - 2.0f);
                    float y2 = TerrainSensoryData.SampleHeight(desiredPosition);

                    if (currentCameraPreset.distance > 0 && y2 > y1)
                    {
                        // When terrain under the camera is higher, pitch is raised by the slope
                        // angle. Example: 2 m higher at distance 4 gives asin(0.5) = 30 degrees,
                        // reached gradually at 3×dt.
                        float sinVal0 = Mathf.Clamp((y2 - y1) / (currentCameraPreset.distance), -1, 1);
                        float value = Mathf.Asin(sinVal0);
                        float rad = 180 / Mathf.PI * value;

                        verticalAngleTerrainCorr = Mathf.Lerp(verticalAngleTerrainCorr, rad, 3.0f * DeltaTime);

                        // This clamp uses the inspector lower limit, not the deep-water one.
                        currentRotation = Quaternion.Euler(Mathf.Clamp(currentCameraPreset.angleVertical + verticalAngleTerrainCorr, this.yMinLimit, yMaxLimit), currentRotation.eulerAngles.y, 0f);
                    }
                }
            }

            corrCoeff = 1.0f;

            if (smoothTranslation == null)
            {
                // Each term grows with how far off the camera is, scaled down at longer zoom: yaw
                // difference in turns per metre, and camera-to-target distance relative to the
                // zoom.
                float camRotationOffsetCorr = Mathf.Abs(transform.rotation.eulerAngles.y - currentRotation.eulerAngles.y) / 360f / (currentCameraPreset.distance + 0.1f);
                float positionOffsetCorr = Vector3.Distance(transform.position, cameraTargetObject.position) / (currentCameraPreset.distance + 0.1f);

                corrCoeff += 24 * camRotationOffsetCorr;
                corrCoeff += 1 * positionOffsetCorr;

                if (touchBeginDetected)
                    corrCoeff *= 2;


                if (_target != null && _target.GetComponent<AnimalBehavior>() == null)
                {

                    // For targets without AnimalBehavior, a camera that is already aligned and at
                    // about the right range snaps on the next step, so it moves rigidly with the
                    // target.
                    if (camRotationOffsetCorr < 0.000001f && positionOffsetCorr < 1.05f)
                    {
                        this.moveCameraImmediately = true; // simulate rigidness
                    }
                }
            }
            else
            {
                // During a target move the follow speed is fixed low.
                corrCoeff = 0.4f;
            }

            if (!IsPaused && lastSmoothTranslationFinishedDateTime.AddSeconds(7) > DateTime.Now)
            {
                // For 7 s after a move ends, follow speed is limited. Example: 2 s after, the cap
                // is clamp(2/8) = 0.25, so a corrCoeff of 3 becomes (3+0.25)/2 = 1.625.
                float maxSmoothness = Mathf.Clamp((float)(DateTime.Now - lastSmoothTranslationFinishedDateTime).TotalSeconds / 8, 0.2f, 1f);
                if (corrCoeff > maxSmoothness)
                {
                    corrCoeff = (corrCoeff + maxSmoothness) / 2f;
                }
            }

            if (currentCameraPreset.distance > 16)
                rotatioCoeff = rotatioCoeff * 4f / (Mathf.Sqrt(currentCameraPreset.distance));

            float finalFollowSpeed = followSpeed * corrCoeff * rotatioCoeff;

            if (lastRouteAlignCameraTime.AddSeconds(3) > DateTime.Now && !cameraIsRouteAligned)
                finalFollowSpeed = finalFollowSpeed / 5f;

            // A snap places the camera exactly. The easing below then starts from the goal, so it
            // changes nothing.
            if (moveCameraImmediately)
            {
                transform.rotation = currentRotation;
                transform.position = desiredPosition;
                moveCameraImmediately = false;
            }
            transform.rotation = Quaternion.Lerp(transform.rotation, currentRotation, finalFollowSpeed * FixedDeltaTime);
            transform.position = Vector3.Lerp(transform.position, desiredPosition, finalFollowSpeed * FixedDeltaTime);
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    bool IntersectsWithTarget(float addedDistanceForward)
    {
        // Checks for any collider in a 0.33 m sphere just beyond the main camera's near plane,
        // moved forward by the given amount (a negative value moves it back).
        return Physics.CheckSphere(transform.position + transform.forward * (Camera.main.nearClipPlane + addedDistanceForward), 0.33f);
    }

    /// <summary>
    /// Starts a day in the past so the 3 s slowdown after route alignment is inactive at startup.
    /// </summary>
    DateTime lastRouteAlignCameraTime = DateTime.Now.AddDays(-1);
    Quaternion lastRouteRotation = Quaternion.identity;

    /// <summary>
    /// Returns the highest terrain height among the centre and a ring of points at the given
    /// radius, every stepRad radians (16 points for π/8). Outside any terrain it returns the
    /// point's own height, which never lifts the camera above itself.
    /// </summary>
    float SampleTerrainHeight(Vector3 position, float radius, float stepRad, float startAngleOffsetRad)
    {
        Terrain tInst = TerrainSensoryData.GetTerrainAtPoint(position);

        if (tInst != null)
        {
            float result = TerrainSensoryData.SampleHeight(position);

            for (float angleRad = startAngleOffsetRad; angleRad < 2 * Mathf.PI + startAngleOffsetRad; angleRad += stepRad)
            {
                var p1 = new Vector3(position.x + radius * Mathf.Cos(angleRad), position.y, position.z + radius * Mathf.Sin(angleRad));
                float h1 = TerrainSensoryData.SampleHeight(p1);
                if (result < h1)
                {
                    result = h1;
                }
            }
            return result;
        }
        else
        {
            return position.y;
        }
    }

    public void ZoomIn()
    {
        // Zooming in is refused while the camera already touches geometry.
        if (cameraIntersectsWithObject)
        {
            return;
        }

        if (smoothPresetTransition != null)
        {
            smoothPresetTransition = null;
        }

        // Step for this frame. Example: zoomSpeed 3, dt 0.02 and linear mode (coefficient 2) give
        // 0.12 m.
        float distance = zoomSpeed * DeltaTime * this.ZoomCoeff;

        if (currentCameraPreset.distance < checkForIntersectWithTargetDistance)
        {
            // Close up, zooming is refused if geometry lies a little beyond the step ahead, or
            // just behind the near plane.
            if (IntersectsWithTarget(distance * 1.2f) || IntersectsWithTarget(-0.1f))
                return;
        }

        float newDistance = currentCameraPreset.distance - distance;
        if (newDistance < distanceMinLimit)
            newDistance = distanceMinLimit;

        currentCameraPreset.distance = newDistance;
        FireCameraPresetChangedEvent(currentCameraPreset);
    }

    public void ZoomOut()
    {
        if (smoothPresetTransition != null)
        {
            smoothPresetTransition = null;
        }

        // Same step as ZoomIn, limited by distanceMaxLimit. RotateCamera also calls this after a
        // hit, so ZoomOut can fire events without user input.
        float distance = currentCameraPreset.distance + zoomSpeed * DeltaTime * this.ZoomCoeff;
        
        if (distance > distanceMaxLimit)
            distance = distanceMaxLimit;

        currentCameraPreset.distance = distance;
        FireCameraPresetChangedEvent(currentCameraPreset);
    }

    float ZoomCoeff
    {
        // Non-linear zoom speeds up with distance. Example: distance 10, minimum 1.3 gives
        // (2+8.7)/2.3 ≈ 4.65, against 2 in linear mode.
        get { return linearZoom ? 2.0f : (2.0f + currentCameraPreset.distance - distanceMinLimit) / (1.0f + distanceMinLimit); }
    }

    public void MoveCameraUp()
    {
        // The step scales with distance. Example: 120×0.04×0.003 = 0.0144 per metre, so 0.144 at
        // distance 10.
        currentCameraPreset.altitude += ySpeed * speed * 0.003f * currentCameraPreset.distance;
        currentCameraPreset.altitude = Mathf.Clamp(currentCameraPreset.altitude, cameraAdjustMinAlititde, cameraAdjustMaxAlititde);
        InterruptSmoothActions();
    }

    public void MoveCameraDown()
    {
        currentCameraPreset.altitude -= ySpeed * speed * 0.003f * currentCameraPreset.distance;
        currentCameraPreset.altitude = Mathf.Clamp(currentCameraPreset.altitude, cameraAdjustMinAlititde, cameraAdjustMaxAlititde);
        InterruptSmoothActions();
    }

    public void MoveCameraLeft()
    {
        // The step is 250×0.04×0.001 = 0.01 per metre of distance, clamped symmetrically.
        currentCameraPreset.horizontalOffset -= xSpeed * speed * 0.001f * currentCameraPreset.distance;
        currentCameraPreset.horizontalOffset = Mathf.Clamp(currentCameraPreset.horizontalOffset, -cameraAdjustMaxHorizontalOffset, cameraAdjustMaxHorizontalOffset);
        InterruptSmoothActions();
    }

    public void MoveCameraRight()
    {
        currentCameraPreset.horizontalOffset += xSpeed * speed * 0.001f * currentCameraPreset.distance;
        currentCameraPreset.horizontalOffset = Mathf.Clamp(currentCameraPreset.horizontalOffset, -cameraAdjustMaxHorizontalOffset, cameraAdjustMaxHorizontalOffset);
        InterruptSmoothActions();
    }

    /// <summary>
    /// Signed horizontal angle between the camera's and the target's facing. The sign comes from
    /// which side of the camera-to-target line the camera faces; RotateCamera uses only its
    /// magnitude.
    /// </summary>
    float angleBetweenCameraAndTargetForward
    {
        get
        {
            if (_target == null)
                return 0;

            Vector3 camFwd = transform.forward;
            camFwd.y = 0;
            Vector3 targetFwd = _target.forward;
            targetFwd.y = 0;
            float angle = Vector3.Angle(camFwd, _target.forward);
            Vector3 dir = _target.gameObject.transform.position - transform.position;
            dir.y = 0;
            float direction = Vector3.Cross(dir, camFwd).y;
            if (direction >= 0)
                angle = -angle;
            return angle;
        }
    }

    /// <summary>
    /// Switches between target-relative and world-fixed yaw without moving the camera. Requires a
    /// followed target, and leaves the preset Custom with rider view and obstacle tracking off.
    /// </summary>
    public void ToggleFollowOrLockMode(bool rotateWithTarget)
    {
        if (smoothPresetTransition != null)
        {
            smoothPresetTransition = null;
        }

        currentCameraPreset.rotateWithTarget = rotateWithTarget;
        if (currentCameraPreset.rotateWithTarget)
        {
            currentCameraPreset.angleHorizontal -= _target.rotation.eulerAngles.y;
        }
        else {
            currentCameraPreset.angleHorizontal += _target.rotation.eulerAngles.y;
        }
        currentCameraPreset.riderView = false;
        currentCameraPreset.keepNextObstacleInView = false;
        currentCameraPreset.type = CameraPresetTypes.Custom;
        FireCameraPresetChangedEvent(currentCameraPreset);
    }

    /// <summary>
    /// Brings the angle back by one turn if it is past ±360, then clamps it. Example: -370 becomes
    /// -10 before clamping.
    /// </summary>
    static float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360F)
            angle += 360F;
        if (angle > 360F)
            angle -= 360F;
        return Mathf.Clamp(angle, min, max);
    }

    public static bool handleEventAtScreenPoint(Vector2 point)
    {
        // Flips y because input has its origin at the bottom left while GUI rectangles start at
        // the top left. Example: screen height 1080, input y 100 becomes 980.
        Vector2 pointInCanvasCoordinates = new Vector2(point.x, Screen.height - point.y);
        bool handled = controlsBoxRect.Contains(pointInCanvasCoordinates);

        if (arrowsControlsBoxRect != null)
        {
            foreach (Rect r in arrowsControlsBoxRect)
            {
                handled = handled || r.Contains(pointInCanvasCoordinates);
            }
        }

        return handled;
    }

    /// <summary>
    /// Converts the vertical field of view to a horizontal one via the aspect ratio. Example: 60
    /// degrees at 16:9 gives 2×atan(0.577×1.778) ≈ 91.5 degrees.
    /// </summary>
    static float getHorizontalAngle(Camera camera)
    {
        float vertAngleRad = camera.fieldOfView * Mathf.Deg2Rad;
        float vertHalfAngleTan = Mathf.Tan(vertAngleRad / 2f);
        return Mathf.Atan(vertHalfAngleTan * camera.aspect) * 2f * Mathf.Rad2Deg;
    }

}
