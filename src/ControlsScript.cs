/*
 * Turns player input into movement and action commands for the animal on this game object, and
 * leaves what each command does to subclasses through the abstract On... methods. On desktop,
 * Update reads keyboard keys and joystick axes every frame. FixedUpdate, on every second physics
 * step, reads mouse or touch positions and sorts each one into the direction control, the action
 * control or the scene, by hit-testing against static screen rectangles that OnGUI recomputes from
 * screen size and settings. Direction drags become smoothed speed and rotation, swipes or taps on
 * the action control become one of six directional commands with power and distance, and short
 * taps on the scene become a raycast target point. Each Handle... method stamps its gesture's time
 * so IsHighlighted can light the matching control, and the last speed command is kept both for
 * drawing and as the base for smoothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Abstract class of user controls in the gameplay scene.
/// </summary>
public abstract class ControlsScript : MonoBehaviour
{
    
    /// <summary>
    /// Top speed; keyboard and touch speeds are capped at it, and joystick speed scales from it.
    /// </summary>
    public const float MAX_SPEED = 50f;
    /// <summary>
    /// Lowest speed SpeedFromKeyPressRate can give, reached when speed-key presses come 3 s or more
    /// apart (50 × 0.3 / 3 = 5).
    /// </summary>
    public const float MIN_SPEED = 5f;
    /// <summary>
    /// Upper edge of the trot band as a fraction of MAX_SPEED, 50 × 0.335 = 16.75;
    /// ProcessDirectionGesture uses it to sort raw touch speed into a band.
    /// </summary>
    public const float MAX_TROT_SPEED_COEFF = 0.335f;
    /// <summary>
    /// Upper edge of the walk band, 50 × 0.145 = 7.25.
    /// </summary>
    public const float MAX_WALK_SPEED_COEFF = 0.145f;
    /// <summary>
    /// Rotation limit in both directions; keyboard and joystick turn at most 40 % of it (±32), and
    /// touch rotation is clamped to ±80.
    /// </summary>
    public const float MAX_ROTATION = 80f;
    
    // Undefined Delta-x
    public const int UNDEFINED_DX = -100;
    
    /// <summary>
    /// How long after a gesture IsHighlighted keeps reporting true; IsHighlighted2 uses half of it,
    /// 0.6 s.
    /// </summary>
    public const float TIME_HIGHLIGHTED_SECONDS = 1.2f;
    
    /// <summary>
    /// When true, ResizeControls lays out the small minimize button; otherwise its rectangle has
    /// zero size and taps never hit it.
    /// </summary>
    public bool minimizable = false;
    /// <summary>
    /// Set by the minimize and maximize methods, and also set to true by joystick input in Update.
    /// </summary>
    public bool minimized = false;
    
    /// <summary>
    /// Created in Start with a reference back to this script, and drawn on each OnGUI call.
    /// </summary>
    public ControlsGUI controlsGUI = null;
    
    /// <summary>
    /// Global switch shared by all instances: when false, Update and FixedUpdate do nothing and
    /// every hit test returns false.
    /// </summary>
    public static bool controlsEnabled = true;
    
    /// <summary>
    /// Global switch for tap-to-go; FixedUpdate raycasts a scene tap into OnPointCommand only while
    /// it is true.
    /// </summary>
    public static bool GotoPointEnabled = true;
    
    /// <summary>
    /// Screen rectangles in GUI coordinates (origin top-left), static so that other scripts can
    /// hit-test them; ResizeControls rewrites them on each OnGUI call and gives a disabled control
    /// a zero-size rectangle, so Contains is false for it.
    /// </summary>
    public static Rect controlsBoxRectDirection = new Rect(0, 0, 0, 0);
    public static Rect controlsBoxRectAction = new Rect(0, 0, 0, 0);
    public static Rect controlsBoxRectMinimize = new Rect(0, 0, 0, 0);

    /// <summary>
    /// Set when a touch first enters the action control and when it leaves it; their difference
    /// sets the gesture power in ProcessActionGesture.
    /// </summary>
    protected System.DateTime actionBeginDateTime;
    protected System.DateTime actionEndDateTime;

    /// <summary>
    /// Result of the latest HandleUpCommandGesture, that is, whether CanJump allowed the jump.
    /// </summary>
    public bool jumpCommandWasSuccessful = false;
    public bool lastJumpCommandAlreadyInProgress = false;
    /// <summary>
    /// Normalized x of the direction touch at the last processed step; UNDEFINED_DX marks a new
    /// touch, so the first step's rotation change is zero.
    /// </summary>
    protected float lastDirectionDx = UNDEFINED_DX;
    /// <summary>
    /// Speed picked by the last speed-key press; a held key and the left and right turns reuse it.
    /// </summary>
    protected float lastKeyboardSetSpeed = 0f;
    /// <summary>
    /// Joystick horizontal value from the last Update with a joystick connected; it holds the
    /// squared value when the stick left the dead zone, and the raw value otherwise.
    /// </summary>
    protected float lastJoystickHorizontalAxis = 0f;

    /// <summary>
    /// Scene touch tracking in Input coordinates (origin bottom-left). Vector2.zero means "none",
    /// so a touch exactly at the screen origin reads as no touch.
    /// </summary>
    protected Vector2 touchSceneBeginPoint = Vector2.zero;
    protected Vector2 touchScenePoint = Vector2.zero;
    protected Vector2 lastTouchScenePoint = Vector2.zero;
    protected Vector2 touchSceneEndPoint = Vector2.zero;
    
    /// <summary>
    /// Action control tracking; the begin point is kept from the first step inside the control, and
    /// the end point is filled once the touch is gone.
    /// </summary>
    protected Vector2 actionBeginPoint = Vector2.zero;
    protected Vector2 actionPoint = Vector2.zero;
    protected Vector2 lastActionPoint = Vector2.zero;
    protected Vector2 actionEndPoint = Vector2.zero;
    
    /// <summary>
    /// Direction control tracking; the begin point anchors the horizontal offset and is cleared
    /// when no touch is on the control.
    /// </summary>
    protected Vector2 directionBeginPoint = Vector2.zero;
    protected Vector2 directionPoint = Vector2.zero;

    /// <summary>
    /// Cached in Start; CanJump and the joystick path read it.
    /// </summary>
    protected AnimalBehavior ab = null;

    /// <summary>
    /// Defaults to the creation time, so the first speed-key press measures its rate from when the
    /// script was created.
    /// </summary>
    protected System.DateTime lastSpeedKeyDownDateTime = System.DateTime.Now;
    protected System.DateTime lastDirectionLeftKeyDownDateTime = System.DateTime.Now;
    protected System.DateTime lastDirectionRightKeyDownDateTime = System.DateTime.Now;
    
    /// <summary>
    /// Last time each gesture direction was handled, written by the Handle... methods and read by
    /// IsHighlighted; a direction with no entry is never highlighted.
    /// </summary>
    protected Dictionary<GestureDirection, System.DateTime> gestureLastTimeDictionary = new Dictionary<GestureDirection, System.DateTime>();
    
    // Dictionary of last times gestures were handled

    protected SpeedAndRotation lastSpeedAndRotation = new SpeedAndRotation();
    // Last <see cref="SpeedAndRotation"/> sent to controlled object

    public string CONTROLS_ACTION_JUMP_ONLY_TEXTURE_NAME
    {
        get
        {
            // Texture name fixed for every subclass, unlike the abstract texture names below.
            return "ControlsActionJumpOnly";
        }
    }

    public static bool SpeedAndDirectionControlsEnabled
    {
        get
        {
            // These four flags read the selected controls type from the game parameters on every
            // access, so a change applies at once to layout, input and CanJump.
            return GameControlsUtils.IsSpeedControlEnabled(NavigationController.GameParams.SelectedGameControlsType);
        }
    }
    
    public static bool ActionControlsEnabled
    {
        get
        {
            return GameControlsUtils.IsJumpControlEnabled(NavigationController.GameParams.SelectedGameControlsType);
        }
    }

    public static bool ImmediatelyJumpControlsEnabled
    {
        get
        {
            return GameControlsUtils.IsImmediatelyJumpControls(NavigationController.GameParams.SelectedGameControlsType);
        }
    }

    public static bool SimpleJumpControlsEnabled
    {
        get
        {
            return GameControlsUtils.IsSimpleJumpControls(NavigationController.GameParams.SelectedGameControlsType);
        }
    }

    /// <summary>
    /// When true, show key controls for the first few seconds 
    /// </summary>
    public static bool ShowKeyControls
    {
        get
        {
            // True only on desktop, during the first HINT_SHOW_TIME_SECONDS after the level
            // loaded.
            return SystemInfo.deviceType == DeviceType.Desktop && Time.timeSinceLevelLoad < Constants.HINT_SHOW_TIME_SECONDS;
        }
    }

    public abstract string CONTROLS_SPEED_TEXTURE_NAME { get; }

    public abstract string CONTROLS_DIRECTION_TEXTURE_NAME { get; }

    public abstract string CONTROLS_ACTION_TEXTURE_NAME { get; }

   
    /// <summary>
    /// Should we highlight controls for this gesture direction at this time? 
    /// </summary>
    /// <param name="gestureDirection">Gesture direction</param>
    /// <returns>True, if it is time to highlight</returns>
    public bool IsHighlighted(GestureDirection gestureDirection)
    {
        // Example: a gesture stamped at 10.0 s stays highlighted until 11.2 s inclusive.
        if (gestureLastTimeDictionary.ContainsKey(gestureDirection))
        {
            return gestureLastTimeDictionary[gestureDirection].AddSeconds(TIME_HIGHLIGHTED_SECONDS) >= System.DateTime.Now;
        }

        return false;
    }

    public bool IsHighlighted2(GestureDirection gestureDirection)
    {
        // Same test with half the window, 0.6 s.
        if (gestureLastTimeDictionary.ContainsKey(gestureDirection))
        {
            return gestureLastTimeDictionary[gestureDirection].AddSeconds(TIME_HIGHLIGHTED_SECONDS/2f) >= System.DateTime.Now;
        }

        return false;
    }

    /// <summary>
    /// Handles a speed and direction command
    /// </summary>
    /// <param name="spdRot">Speed and direction</param>
    protected void HandleSpeedAndDirectionCommandGesture(SpeedAndRotation spdRot)
    {
        // The stamp drives highlighting; the stored value is both what OnGUI draws and the base
        // that ProcessDirectionGesture blends the next command with.
        gestureLastTimeDictionary[GestureDirection.SpeedAndDirection] = System.DateTime.Now;
        lastSpeedAndRotation = spdRot;
        OnSpeedAndDirectionCommand(spdRot);
    }

    /// <summary>
    /// Handles up command gesture
    /// </summary>
    /// <param name="actionParams">Action parameters</param>
    protected void HandleUpCommandGesture(ActionParams actionParams)
    {
        gestureLastTimeDictionary[GestureDirection.Up] = System.DateTime.Now;
        // The time is stamped even when the jump is refused, so a refused up gesture still
        // highlights; OnUpCommand runs only when CanJump allows it.
        bool wasSucessful = CanJump;
        if (wasSucessful)
        {
            OnUpCommand(actionParams);
        }
        // Recorded after the attempt so that callers can tell whether the last up command was
        // acted on.
        jumpCommandWasSuccessful = wasSucessful;
        lastJumpCommandAlreadyInProgress = false;
    }

    /// <summary>
    /// Handles up-left command gesture
    /// </summary>
    /// <param name="actionParams">Action parameters</param>
    protected void HandleUpLeftCommandGesture(ActionParams actionParams)
    {
        // The other five directions dispatch without any CanJump check.
        gestureLastTimeDictionary[GestureDirection.UpLeft] = System.DateTime.Now;
        OnUpLeftCommand(actionParams);
    }

    /// <summary>
    /// Handles up-right command gesture
    /// </summary>
    /// <param name="actionParams">Action parameters</param>
    protected void HandleUpRightCommandGesture(ActionParams actionParams)
    {
        gestureLastTimeDictionary[GestureDirection.UpRight] = System.DateTime.Now;
        OnUpRightCommand(actionParams);
    }

    /// <summary>
    /// Handles down command gesture
    /// </summary>
    /// <param name="actionParams">Action parameters</param>
    protected void HandleDownCommandGesture(ActionParams actionParams)
    {
        gestureLastTimeDictionary[GestureDirection.Down] = System.DateTime.Now;
        OnDownCommand(actionParams);
    }

    /// <summary>
    /// Handles down-left command gesture
    /// </summary>
    /// <param name="actionParams">Action parameters</param>
    protected void HandleDownLeftCommandGesture(ActionParams actionParams)
    {
        gestureLastTimeDictionary[GestureDirection.DownLeft] = System.DateTime.Now;
        OnDownLeftCommand(actionParams);
    }

    /// <summary>
    /// Handles down-right command gesture
    /// </summary>
    /// <param name="actionParams">Action parameters</param>
    protected void HandleDownRightCommandGesture(ActionParams actionParams)
    {
        gestureLastTimeDictionary[GestureDirection.DownRight] = System.DateTime.Now;
        OnDownRightCommand(actionParams);
    }

    /// <summary>
    /// Handles speed and direction command
    /// </summary>
    /// <param name="spdRot">Speed and direction</param>
    protected abstract void OnSpeedAndDirectionCommand(SpeedAndRotation spdRot);

    /// <summary>
    /// Handles point path follow command
    /// </summary>
    /// <param name="point">World point to path</param>
    protected abstract void OnPointCommand(Vector3 point);

    /// <summary>
    /// Handles up command
    /// </summary>
    /// <param name="actionParams">Action parameters</param>
    protected abstract void OnUpCommand(ActionParams actionParams);

    /// <summary>
    /// Handles up-left command
    /// </summary>
    /// <param name="actionParams">Action parameters</param>
    protected abstract void OnUpLeftCommand(ActionParams actionParams);

    /// <summary>
    /// Handles up-right command
    /// </summary>
    /// <param name="actionParams">Action parameters</param>
    protected abstract void OnUpRightCommand(ActionParams actionParams);

    /// <summary>
    /// Handles down command
    /// </summary>
    /// <param name="actionParams">Action parameters</param>
    protected abstract void OnDownCommand(ActionParams actionParams);

    /// <summary>
    /// Handles down-left command
    /// </summary>
    /// <param name="actionParams">Action parameters</param>
    protected abstract void OnDownLeftCommand(ActionParams actionParams);

    /// <summary>
    /// Handles down-right command
    /// </summary>
    /// <param name="actionParams">Action parameters</param>
    protected abstract void OnDownRightCommand(ActionParams actionParams);

    protected void Start()
    {
        // The maximize call below fetches AnimalBehavior again and dereferences it, so the object
        // must carry that component.
        ab = gameObject.GetComponent<AnimalBehavior>();
        // The GUI drawer gets this script so it can read its state.
        controlsGUI = new ControlsGUI(this);
        // Player control begins at full: autonomous behavior is turned off, activity is lowered,
        // and the current goal is dropped.
        MaximizeControlsAndDisableWlidlifeBehavior();
    }

    void OnDestroy()
    {
        // Hands the animal back to autonomous behavior when this script is destroyed.
        MinimizeControlsAndEnableWlidlifeBehavior();
    }

    /// <summary>
    /// Draws OnGUI
    /// </summary>
    void OnGUI()
    {
        try
        {
            // No layout or drawing happens in the first 3 s of a level; until then the rectangles
            // keep whatever values they last had, so touches are tested against those.
            if (Time.timeSinceLevelLoad < 3)
            {
                return;
            }
            // Layout is recomputed on every GUI call, so changes to screen size or settings apply
            // at once.
            ResizeControls();

            controlsGUI.DrawControls(controlsBoxRectDirection, controlsBoxRectAction, lastSpeedAndRotation);
        }
        catch (System.Exception ex)
        {
            // Exceptions are logged and swallowed so that one failing draw does not stop later GUI
            // calls.
            UnityEngine.Debug.Log(ex);
        }
    }

    /// <summary>
    /// Is jump command allowed? 
    /// </summary>
    public bool CanJump
    {
        get
        {
            // In simple jump mode a jump is allowed only for a horse whose current goal is an
            // obstacle and which is not already jumping; in every other mode a jump is always
            // allowed.
            if (SimpleJumpControlsEnabled)
            {
                bool retVal = false;
                if (ab != null && ab.animal is Horse)
                {
                    retVal = (ab.animal.currentGoal is ObstacleGoal) && (!ab.animal.IsJumpInProgress);
                }

                return retVal;
            }

            return true;
        }
    }
    
    /// <summary>
    /// Is jump currently in progress?
    /// </summary>
    public bool JumpInProgress
    {
        get
        {
            // Looks up the component on every read instead of using the cached field.
            AnimalBehavior ab = gameObject.GetComponent<AnimalBehavior>();
            // True only for a horse that is mid-jump and past the halfway point of its current
            // action's animation.
            return (ab != null) && 
                (ab.animal is Horse) && 
                (ab.animal.IsJumpInProgress) && 
                (ab.animal.currentAction.normalizedTime > 0.5f);
        }

    }

    /// <summary>
    /// Ajust buttons' sizes  and their positions based on the screen size
    /// </summary>
    void ResizeControls()
    {
        // Base button size is 128 px, scaled by the GUI scale and the user's controls scale; with
        // both at 1 the box is 128 × 128.
        float btnDim = 128f * UIUtils.GUIScale * Settings.ControlsSettings.Scale;

        float width = btnDim;
        float height = btnDim;

        if (SpeedAndDirectionControlsEnabled)
        {
            // Direction control sits in the bottom-left corner, or bottom-right when the switch
            // setting is on.
            controlsBoxRectDirection = 
                (!Settings.ControlsSettings.SwitchActionAndDirectionControls ? 
                new Rect(0,
                         Screen.height - height,
                         width,
                         height):
                new Rect(Screen.width - width,
                         Screen.height - height,
                         width,
                         height));
            
        } else
        {
            controlsBoxRectDirection = new Rect(0, 0, 0, 0);
        }
        
        if (ActionControlsEnabled)
        {
            if (SimpleJumpControlsEnabled)
            {
                // The simple jump button is half size and inset by half its own size: with a 128
                // px base it is 64 px, placed 96 px from the right and bottom edges, or 32 px from
                // the left edge when switched.
                width = width / 2f;
                height = height / 2f;
                controlsBoxRectAction = 
                    !Settings.ControlsSettings.SwitchActionAndDirectionControls ? 
                    new Rect(Screen.width - width * 1.5f, Screen.height - height * 1.5f, width, height) : 
                    new Rect(width * 0.5f, Screen.height - height * 1.5f, width, height);            
            }
            else
            {
                // Full-size action control in the bottom corner opposite the direction control.
                controlsBoxRectAction = 
                    !Settings.ControlsSettings.SwitchActionAndDirectionControls ? 
                    new Rect(Screen.width - width, Screen.height - height, width, height) : 
                    new Rect(0, Screen.height - height, width, height);            
            }
        } else
        {
            controlsBoxRectAction = new Rect(0, 0, 0, 0);
        }

        if (minimizable)
        {
            // Small square at the bottom edge just right of screen center: 24 px scaled, offset 32
            // px scaled from the middle.
            controlsBoxRectMinimize = new Rect(Screen.width / 2 + 32f * UIUtils.GUIScale,
                Screen.height - 24f * UIUtils.GUIScale,
                24f * UIUtils.GUIScale,
                24f * UIUtils.GUIScale
            );
        } else
        {
            controlsBoxRectMinimize = new Rect(0, 0, 0, 0);
        }
     
    }

   
    /// <summary>
    /// Checks if touch event is inside of our controls rectangle or not
    /// </summary>
    /// <param name='point'>
    /// Touch position
    /// </param>
    /// <returns>
    /// True - event belongs to our controls rectangle
    /// False - otherwise
    /// </returns>
    public static bool handleEventAtScreenPoint(Vector2 point)
    {
        // True if the point hits any of the three controls, which lets other scripts ignore input
        // that the controls own.
        return handleActionEventAtScreenPoint(point) || 
            handleDirectionEventAtScreenPoint(point) ||
            handleMinimizeEventArScreenPoint(point);
    }

    public static bool handleActionEventAtScreenPoint(Vector2 point)
    {
        if (!controlsEnabled)
        {
            return false;
        }
        // Input positions count y from the bottom and GUI rectangles count it from the top, so y
        // is flipped before Contains.
        Vector2 p = new Vector2(point.x, Screen.height - point.y);
        bool retVal = controlsBoxRectAction.Contains(p);
        return retVal;
    }

    public static bool handleMinimizeEventArScreenPoint(Vector2 point)
    {
        if (!controlsEnabled)
        {
            return false;
        }
        Vector2 p = new Vector2(point.x, Screen.height - point.y);
        bool retVal = controlsBoxRectMinimize.Contains(p);
        return retVal;
    }

    public static bool handleDirectionEventAtScreenPoint(Vector2 point)
    {
        if (!controlsEnabled)
        {
            return false;
        }
        Vector2 p = new Vector2(point.x, Screen.height - point.y);
        bool retVal = controlsBoxRectDirection.Contains(p);
        return retVal;
    }
    
    /// <summary>
    /// Speed when user set it using keyboard
    /// </summary>
    private float SpeedFromKeyPressRate
    {
        get
        {
            // Speed rises with how fast the key is re-pressed: 50 × 0.3 / seconds since the
            // previous press, clamped to 5..50. For example, 0.6 s gives 25, and 0.3 s or less
            // gives 50. The interval runs from press to press, because the timestamp is set on key
            // down.
            float x = 0.3f;
            // interval in seconds from key down to key up
            return Mathf.Clamp(MAX_SPEED*(float)(x / (System.DateTime.Now - lastSpeedKeyDownDateTime).TotalSeconds), MIN_SPEED, MAX_SPEED);
        }
    }
    
    public void MinimizeControlsAndEnableWlidlifeBehavior()
    {
        // Gives the animal back to autonomous behavior at full activity.
        minimized = true;
        Animal animal = gameObject.GetComponent<AnimalBehavior>().animal;
        animal.wildlifeBehaviorEnabled = true;
        animal.activityCoefficient = 1f;
        
    }
    
    public void MaximizeControlsAndDisableWlidlifeBehavior()
    {
        // Takes control: autonomous behavior off, activity cut to 0.1, and the current goal
        // cancelled, so the animal waits for commands.
        minimized = false;
        AnimalBehavior animalBehavior = gameObject.GetComponent<AnimalBehavior>();
        Animal animal = animalBehavior.animal;
        animal.wildlifeBehaviorEnabled = false;
        animal.activityCoefficient = 0.1f;
        animalBehavior.CancelCurrentGoal();
    }
    
    /// <summary>
    /// Checks user input each frame
    /// </summary>
    void Update()
    {
        // Keyboard and joystick are read only on desktop; mouse and touch go through FixedUpdate.
        if (!controlsEnabled) { return; }
        
        if (SystemInfo.deviceType == DeviceType.Desktop) {

            // SPEED and DIRECTION handling
            if (SpeedAndDirectionControlsEnabled)
            {
                // Turning caps rotation at 80 × 0.4 = 32, and rotationCoeff scales speed to 40 %
                // while turning.
                float joySpdCoeff = 0.4f;

                float rotationCoeff = 0.4f;
                // Stays null unless some input sets it, so no command is sent on idle frames.
                SpeedAndRotation spdRot = null;

                if (Input.GetKeyDown(Settings.ControlsSettings.SpeedForward))
                {
                    if (spdRot == null)
                    {
                        spdRot = new SpeedAndRotation();
                    }
                    // A new press sets speed from the press rate and restarts the rate timer;
                    // holding the key resends that speed every frame.
                    spdRot.Speed = SpeedFromKeyPressRate;
                    lastKeyboardSetSpeed = spdRot.Speed;
                    lastSpeedKeyDownDateTime = System.DateTime.Now;
                }
                else if (Input.GetKey(Settings.ControlsSettings.SpeedForward))
                {
                    if (spdRot == null)
                    {
                        spdRot = new SpeedAndRotation();
                    }
                    spdRot.Speed = lastKeyboardSetSpeed;
                }

                if (Input.GetKey(Settings.ControlsSettings.SpeedLeft))
                {
                    if (spdRot == null)
                    {
                        spdRot = new SpeedAndRotation();
                    }
                    // Turn keys override speed with 40 % of the last key speed; if both are held,
                    // right wins because it is applied last.
                    spdRot.Speed = lastKeyboardSetSpeed * rotationCoeff;
                    spdRot.Rotation = -MAX_ROTATION * joySpdCoeff;
                    lastDirectionLeftKeyDownDateTime = System.DateTime.Now;
                }
                if (Input.GetKey(Settings.ControlsSettings.SpeedRight))
                {
                    if (spdRot == null)
                    {
                        spdRot = new SpeedAndRotation();
                    }
                    spdRot.Speed = lastKeyboardSetSpeed * rotationCoeff;
                    spdRot.Rotation = MAX_ROTATION * joySpdCoeff;
                    lastDirectionRightKeyDownDateTime = System.DateTime.Now;
                }

                // When a turn key is released and neither turn key is still held or just pressed,
                // a straight command is sent at the reduced turning speed.
                if (Input.GetKeyUp(Settings.ControlsSettings.SpeedLeft) || Input.GetKeyUp(Settings.ControlsSettings.SpeedRight))
                {
                    if (!Input.GetKey(Settings.ControlsSettings.SpeedLeft) &&
                        !Input.GetKey(Settings.ControlsSettings.SpeedRight) &&
                        !Input.GetKeyDown(Settings.ControlsSettings.SpeedLeft) &&
                        !Input.GetKeyDown(Settings.ControlsSettings.SpeedRight)
                        )
                    {
                        float ddt = 0.1f;
                        // Compares against the last frame each turn key was seen held; if either
                        // was more than 0.1 s ago, rotation resets to 0.
                        if (lastDirectionLeftKeyDownDateTime.AddSeconds(ddt) < System.DateTime.Now ||
                            lastDirectionRightKeyDownDateTime.AddSeconds(ddt) < System.DateTime.Now)
                        {
                            if (spdRot == null)
                            {
                                spdRot = new SpeedAndRotation();
                            }
                            spdRot.Speed = lastKeyboardSetSpeed * rotationCoeff;
                            spdRot.Rotation = 0;
                        }
                    }
                    
                }

                // The joystick overrides keyboard values set earlier in the same frame.
                if (Input.GetJoystickNames().Length > 0)
                {
                    // Each axis adds the generic axis to the platform-specific one for Windows or
                    // for other platforms.
                    float rawHorizontalAxis = Input.GetAxisRaw("Horizontal") + (!PlatformUtils.WindowsPlatform ? Input.GetAxisRaw("HorizontalMac") : Input.GetAxisRaw("HorizontalWin"));
                    float rawVerticalAxis = Input.GetAxisRaw("Vertical") + (!PlatformUtils.WindowsPlatform ? Input.GetAxisRaw("VerticalMac") : Input.GetAxisRaw("VerticalWin"));
                    
                    // Dead zone: the stick acts only when |v| + |h| exceeds 0.025.
                    if (Mathf.Abs(rawVerticalAxis) + Mathf.Abs(rawHorizontalAxis) > 0.025f)
                        {

                            minimized = true;
                            if (spdRot == null)
                            {
                                spdRot = new SpeedAndRotation();
                            }
                            // Response curve 0.6 v + 0.4 v|v| keeps full deflection at 1 and
                            // softens the middle; half deflection gives 0.4.
                            rawVerticalAxis =
                                0.6f * rawVerticalAxis +
                                        0.4f * Mathf.Sign(rawVerticalAxis) * Mathf.Abs(
                                        Mathf.Pow(
                                            rawVerticalAxis,
                                            2f
                                        )
                                      );
                            
                            // Speed drops by up to 30 % as the stick turns: v = 0.5 with h = 0
                            // gives 50 × 0.4 × 1 = 20, and with |h| = 1 it gives 14.
                            float spdCoeff = 1f - 0.3f*Mathf.Abs(rawHorizontalAxis);
                            spdRot.Speed = MAX_SPEED*rawVerticalAxis*spdCoeff;

                            // A signed square softens small steering: h = 0.5 gives 0.25, so
                            // rotation is 80 × 0.4 × 0.25 = 8.
                            rawHorizontalAxis =
                                       Mathf.Sign(rawHorizontalAxis) * Mathf.Abs(
                                       Mathf.Pow(
                                           rawHorizontalAxis,
                                           2f
                                       )
                                        );
                            
                            spdRot.Rotation = MAX_ROTATION*joySpdCoeff*rawHorizontalAxis;

                            // Lets the animal change direction without the usual limit while it is
                            // steered by stick.
                            ab.UnlimitedDirectionChangeEnabled = true;

                        }
                        
                        
                    lastJoystickHorizontalAxis = rawHorizontalAxis;
                }

                if (spdRot != null)
                {
                    // At most one speed command per frame, carrying whatever the last input block
                    // above set.
                    HandleSpeedAndDirectionCommandGesture(spdRot);
                }
            }

            // ACTION handling

            if (ActionControlsEnabled)
            {
                // Keyboard and joystick actions use a fixed power of 1 and a distance of 0.75.
                ActionParams actionParams = new ActionParams(1f, 0.75f);

                // The chain handles at most one action per frame; earlier keys win.
                if (Input.GetKeyDown(Settings.ControlsSettings.UpLeftKey))
                {
                    HandleUpLeftCommandGesture(actionParams);

                } else if (
                    Input.GetKeyDown(Settings.ControlsSettings.UpKey) ||
                    Input.GetKey("joystick button 0") ||
                    Input.GetKey("joystick button 1") ||
                    Input.GetKey("joystick button 2") ||
                    Input.GetKeyDown(KeyCode.Space)
                    )
                {
                    // Joystick buttons 0 to 2 are tested with GetKey, so holding one issues an up
                    // command every frame, and CanJump filters those.
                    HandleUpCommandGesture(actionParams);
                }
                else if (Input.GetKeyDown(Settings.ControlsSettings.UpRightKey))
                {
                    HandleUpRightCommandGesture(actionParams);
                    
                }
                else if (Input.GetKeyDown(Settings.ControlsSettings.DownLeftKey))
                {
                    HandleDownLeftCommandGesture(actionParams);
                }
                else if (Input.GetKeyDown(Settings.ControlsSettings.DownKey))
                {
                    HandleDownCommandGesture(actionParams);
                }
                else if (Input.GetKeyDown(Settings.ControlsSettings.DownRightKey))
                {
                    HandleDownRightCommandGesture(actionParams);
                    
                }
                else if (Input.GetKeyDown(Settings.ControlsSettings.DigKey))
                {
                    // SendMessage calls a method of that name on every component of this object
                    // and, with RequireReceiver, logs an error if no component has one.
                    SendMessage("Dig", actionParams, SendMessageOptions.RequireReceiver);

                }
                else if (Input.GetKeyDown(Settings.ControlsSettings.DrinkKey))
                {
                    SendMessage("Drink", actionParams, SendMessageOptions.RequireReceiver);

                }
                else if (Input.GetKeyDown(Settings.ControlsSettings.ScratchingKey))
                {
                    SendMessage("Scratching", actionParams, SendMessageOptions.RequireReceiver);

                }
                else if (Input.GetKeyDown(Settings.ControlsSettings.ShakeKey))
                {
                    SendMessage("Shake", actionParams, SendMessageOptions.RequireReceiver);

                }
                else if (Input.GetKeyDown(Settings.ControlsSettings.ShowTeethKey))
                {
                    SendMessage("ShowTeeth", actionParams, SendMessageOptions.RequireReceiver);

                }
                else if (Input.GetKeyDown(Settings.ControlsSettings.SmileKey))
                {
                    SendMessage("Smile", actionParams, SendMessageOptions.RequireReceiver);

                }
                else if (Input.GetKeyDown(Settings.ControlsSettings.TailKey))
                {
                    SendMessage("Tail", actionParams, SendMessageOptions.RequireReceiver);

                }
                else if (Input.GetKeyDown(Settings.ControlsSettings.TurnBackKey))
                {
                    SendMessage("TurnBack", actionParams, SendMessageOptions.RequireReceiver);

                }

            }
            
         
        }
    }

    /// <summary>
    /// Counts FixedUpdate calls so that every other one can be skipped.
    /// </summary>
    long counter = 0;

    // Receives touches
    void FixedUpdate()
    {
        // The counter is incremented first, so odd calls (1, 3, 5…) run and even calls return;
        // touch input runs at half the physics rate.
        counter++;
        bool doConstraints = (counter % 2) == 0;

        if (doConstraints)
        {
            return;
        }
        
        if (!controlsEnabled) { return; }

        // Desktop treats the left mouse button as a single touch; other devices use all current
        // touches.
        List<Vector2> touchPositions = new List<Vector2>();
        
        if (SystemInfo.deviceType == DeviceType.Desktop)
        {
            if (Input.GetMouseButton(0))
            {
                touchPositions.Add(Input.mousePosition);
            }
        } else {
            for (var i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.touches[i];
                touchPositions.Add(touch.position);
            }
        }
        
        // Current points reset each step, while begin points persist until a gesture completes.
        actionPoint = Vector2.zero;
        directionPoint = Vector2.zero;
        touchScenePoint = Vector2.zero;

        foreach (Vector2 position in touchPositions)
        {
            // Each position goes to at most one region, tested in order: action, then direction,
            // then scene. With several positions in one region, the last one wins.
            if (handleActionEventAtScreenPoint(position))
            {
                actionPoint = position;
                lastActionPoint = position;
                // The first step inside the action control records the start point and time; later
                // steps only update the current and last points.
                if (actionBeginPoint == Vector2.zero)
                {
                    actionBeginPoint = position;
                    actionBeginDateTime = System.DateTime.Now;
                }
                // Cleared while the control is touched, so the gesture is not taken as finished.
                actionEndPoint = Vector2.zero;
            }
            else if (handleDirectionEventAtScreenPoint(position))
            {
                directionPoint = position;
                if (directionBeginPoint == Vector2.zero)
                {
                    directionBeginPoint = position;
                    // A new direction touch resets the dx baseline, so rotation starts from zero.
                    lastDirectionDx = UNDEFINED_DX;
                }
            }
            else
            {
                touchScenePoint = position;
                lastTouchScenePoint = position;

                // The scene uses the same begin and end pattern, without timing.
                if (touchSceneBeginPoint == Vector2.zero)
                {
                    touchSceneBeginPoint = position;
                }
                touchSceneEndPoint = Vector2.zero;
            }
        }
        
        // Release detection: with no action touch this step and no end set yet, the end becomes
        // the last touched point. Before any action touch, lastActionPoint is zero, so the end
        // stays zero.
        if (actionPoint == Vector2.zero && actionEndPoint == Vector2.zero)
        {
            actionEndPoint = lastActionPoint;
            actionEndDateTime = System.DateTime.Now;
        }
        
        // Lifting the finger ends the direction drag; the next touch starts a new baseline.
        if (directionPoint == Vector2.zero)
        {
            directionBeginPoint = Vector2.zero;
        }
        
        // Scene release uses the same pattern.
        if (touchScenePoint == Vector2.zero && touchSceneEndPoint == Vector2.zero)
        {
            touchSceneEndPoint = lastTouchScenePoint;
        }
        
        // SPEED and DIRECTION handling
        if (directionPoint != Vector2.zero)
        {
            ProcessDirectionGesture(directionPoint);
        }
        
        // ACTION handling
        if (actionBeginPoint != Vector2.zero && actionEndPoint != Vector2.zero)
        {
            // Both points are set only on the release step, because a held touch keeps clearing
            // the end point.
            ProcessActionGesture(actionBeginPoint, actionEndPoint);
        }
        
        RaycastHit hit;

        // Tap-to-go fires only when the release point is off the direction control and the other
        // on-screen UI, and the touch moved less than 4 pixels from where it began; a drag sends
        // no command.
        if (
            GotoPointEnabled &&
            !handleDirectionEventAtScreenPoint(touchSceneEndPoint) &&
            !TakeSnapshotScript.handleEventAtScreenPoint(touchSceneEndPoint) &&
            !ZoomAndPanScene.handleEventAtScreenPoint(touchSceneEndPoint) &&
            !GameMenuScript.handleEventAtScreenPoint(touchSceneEndPoint) &&
            !FeedAndGroomScript.handleEventAtScreenPoint(touchScenePoint) &&
            !SkyboxManagerScript.handleEventAtScreenPoint(touchScenePoint) &&
            !ChatScript.handleEventAtScreenPoint(touchScenePoint) &&
            touchSceneEndPoint != Vector2.zero && 
            Vector2.Distance(touchSceneBeginPoint, touchSceneEndPoint) < 4 &&
            Physics.Raycast(Camera.main.ScreenPointToRay(touchSceneEndPoint), out hit)
            )
        {
            GameObject go = hit.collider.gameObject;
            
            // Taps that hit an animal-tagged object do not move the player.
            if (!Animal.IsAnimalTag(go.tag))
            {
                // Send message with clicked point
                OnPointCommand(hit.point);
            }
        }

        // After a completed scene tap or drag, both points are cleared so the next touch starts
        // fresh.
        if (touchSceneBeginPoint != Vector2.zero && touchSceneEndPoint != Vector2.zero)
        {
            touchSceneBeginPoint = Vector2.zero;
            touchSceneEndPoint = Vector2.zero;
        }

        // The same reset applies to the action gesture. lastActionPoint is kept, so the next step
        // refills the end point with it, but nothing is processed until a new touch sets a begin
        // point.
        if (actionBeginPoint != Vector2.zero && actionEndPoint != Vector2.zero)
        {
            actionBeginPoint = Vector2.zero;
            actionEndPoint = Vector2.zero;
        }

    }
    
    /// <summary>
    /// Processes direction touch gesture
    /// </summary>
    /// <param name='position'>
    /// Direction control touch position
    /// </param>
    private void ProcessDirectionGesture(Vector2 position)
    {
        // center.y is the bottom edge of the direction control in Input coordinates, which is 0
        // when the control sits at the screen bottom.
        Vector2 center = new Vector2(controlsBoxRectDirection.center.x,
                                     Screen.height - (controlsBoxRectDirection.y + controlsBoxRectDirection.height));
        
        // A zero-width rectangle means the control is disabled, so nothing is sent.
        if (controlsBoxRectDirection.width > 0)
        {
            // USER CONTROLLABLE PARAMETERS
            
            // Rotation parameters
            const float MAX_ROTATION_COEFF_DX = 200f;
            
            // Speed parameters
            const float SPEED_COEFF = 0.95f;
            const float SPEED_POWER = 2.2f;
            const float SPEED_MIN = 0.2f;
            const float SPEED_RATE = 0.3f;

            // Horizontal offset from where the touch began, in half-widths: moving 64 px on a 128
            // px control gives dx = 1.
            float dx = (position.x - directionBeginPoint.x) / (controlsBoxRectDirection.width / 2f);
            // On the first step of a touch the baseline equals dx, so the change is zero.
            if (lastDirectionDx == UNDEFINED_DX)
            {
                lastDirectionDx = dx;
            }
            
            // Rotation follows the change in dx since the previous processed step, not the offset
            // itself, so a finger held still adds no new rotation.
            float rawDDx = dx - lastDirectionDx;

            float interpolatedDDx =
                rawDDx;

            // Example: a change of 0.01 with smoothDeltaTime 0.02 s gives 80 × 0.01 × 200 × 0.04 =
            // 6.4 degrees, which is then clamped to ±80.
            float rotVal = Mathf.Clamp(
                MAX_ROTATION * interpolatedDDx * MAX_ROTATION_COEFF_DX
                * (2f*Time.smoothDeltaTime)
                ,
                -80, MAX_ROTATION);

            // Map y-axix position to speed 
            float dy = (position.y - center.y) / (controlsBoxRectDirection.height * SPEED_COEFF);
            // Height above the bottom edge, divided by 95 % of the control height, maps through
            // (0.2 + 0.8 dy)^2.2: dy = 0 gives about 0.029 (speed 1.45), dy = 0.5 gives about
            // 0.325 (16.25), and the top edge, dy ≈ 1.05, exceeds 1 before the cap.
            float rawSpdVal = Mathf.Pow(SPEED_MIN + (1f - SPEED_MIN) * dy, SPEED_POWER);
            
            float rawSpdPwr = (float) (rawSpdVal * MAX_SPEED);

            if (rawSpdPwr > MAX_SPEED)
	        {
                rawSpdPwr = MAX_SPEED;
	        }

            float compensatedSpdPwr;
            // Speed drops with sideways offset; at dx = 1.5 it is halved.
            compensatedSpdPwr = rawSpdPwr * (1f - Mathf.Abs(dx / 3f));
            // The floor depends on the band of the raw speed, so sideways compensation never
            // pushes speed below the band beneath it: raw under 7.25 floors at 2.1, raw under
            // 16.75 floors at 7.6125 (7.25 × 1.05), and higher raw floors at 17.5875 (16.75 ×
            // 1.05). For example, raw 16.25 at dx 1.5 gives 8.125, which is kept.
            if (rawSpdPwr < MAX_SPEED * MAX_WALK_SPEED_COEFF)
            {
                if (compensatedSpdPwr < 2.1f)
                {
                    compensatedSpdPwr = 2.1f;
                }
                
            }
            else if (rawSpdPwr < MAX_SPEED * MAX_TROT_SPEED_COEFF)
            {
                if (compensatedSpdPwr < MAX_SPEED * MAX_WALK_SPEED_COEFF * 1.05f)
                {
                    compensatedSpdPwr = MAX_SPEED * MAX_WALK_SPEED_COEFF * 1.05f;
                }

            }
            else
            {
                if (compensatedSpdPwr < MAX_SPEED * MAX_TROT_SPEED_COEFF * 1.05f)
                {
                    compensatedSpdPwr = MAX_SPEED * MAX_TROT_SPEED_COEFF * 1.05f;
                }
            }

            
            SpeedAndRotation spdRot = new SpeedAndRotation();
            // Exponential smoothing takes 30 % of the new value and 70 % of the previous command.
            // From rest, a target of 16.25 gives 4.875, then 8.29, and approaches the target over
            // later steps.
            spdRot.Speed = SPEED_RATE * compensatedSpdPwr + (1f-SPEED_RATE) * lastSpeedAndRotation.Speed;
           
            spdRot.Rotation = SPEED_RATE * rotVal + (1f - SPEED_RATE) * lastSpeedAndRotation.Rotation;
            HandleSpeedAndDirectionCommandGesture(spdRot);

            // Stored only after sending, so the next step's change is measured from here.
            lastDirectionDx = dx;
        }
    }

    /// <summary>
    /// Processes action touch gesture
    /// </summary>
    /// <param name='actionBeginPoint'>
    /// Begin point.
    /// </param>
    /// <param name='actionEndPoint'>
    /// End point.
    /// </param>
    private void ProcessActionGesture(Vector2 actionBeginPoint, Vector2 actionEndPoint)
    {
        // DateTime ticks are 100 ns, so a 0.2 s gesture is 2,000,000 ticks; the guard keeps the
        // division finite when begin and end share a timestamp.
        long dt = actionEndDateTime.Ticks - actionBeginDateTime.Ticks;
        
        if (dt < 1)
        {
            dt = 1;
        }
        
        // Faster swipes are stronger: 0.2 s gives power 1. After clamping to 0.6..1.6, 0.125 s or
        // less gives 1.6, and about 0.333 s or more gives 0.6.
        float power = 2000000f / dt;
        Vector2 gestureVector = actionEndPoint - actionBeginPoint;
        
        // Determine power
        float dist = gestureVector.magnitude / controlsBoxRectAction.height;
        
        // A swipe shorter than a fifth of the control height counts as a tap: its direction runs
        // from the control center to the release point, and its power is 1.
        if (dist < 0.2f)
        {
            // Converts the release point to GUI y and flips it, so positive y means above the
            // center, matching the up-positive y of a swipe vector.
            gestureVector = new Vector2(actionEndPoint.x - controlsBoxRectAction.center.x, -(Screen.height - actionEndPoint.y - controlsBoxRectAction.center.y));
            power = 1f;
        }

        if (power < 0.6f)
        {
            power = 0.6f;
        }
        
        if (power > 1.6f)
        {
            power = 1.6f;
        }
        
        // Length in control heights times 2.5, clamped to 0.2..1: a swipe of 0.3 heights gives
        // 0.75, and 0.4 heights or more gives 1.
        dist = dist * 2.5f;
        
        if (dist > 1f)
        {
            dist = 1f;
        } else if (dist < 0.2)
        {
            dist = 0.2f;
        }

        ActionParams actParams = new ActionParams(power, dist);

        // Simple mode ignores direction and always sends an up command.
        if (SimpleJumpControlsEnabled)
        {
            gestureVector.x = 0;
            gestureVector.y = 1;
        }

        // Gestures within about 18° of vertical (|x/y| < 0.33) go straight up or down, and wider
        // ones pick a side. A gesture with y = 0 falls into the down branch and, since x/0 is
        // infinite, goes to down-left or down-right.
        if (gestureVector.y > 0)
        {
            // UP
            if (Mathf.Abs(gestureVector.x / gestureVector.y) < 0.33)
            {
                // UP-Center
                HandleUpCommandGesture(actParams);
            }
            else if (gestureVector.x > 0)
            {
                // UP-Right
                HandleUpRightCommandGesture(actParams);
                
            }
            else
            {
                // UP-Left
                HandleUpLeftCommandGesture(actParams);
            }
        }
        else
        {
            // DOWN
            if (Mathf.Abs(gestureVector.x / gestureVector.y) < 0.33)
            {
                // DOWN-Center
                HandleDownCommandGesture(actParams);
            }
            else if (gestureVector.x < 0)
            {
                // DOWN-LEFT
                HandleDownLeftCommandGesture(actParams);
            }
            else
            {
                // DOWN-RIGHT
                HandleDownRightCommandGesture(actParams);
            }
        }
    }
}
