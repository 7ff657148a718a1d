/*
 * Takes over the main camera so the user can frame and capture a photo of one animal, then puts
 * the scene back as it was. Start records the camera pose, near clip plane and ambient light, and
 * disables the camera's zoom and snapshot scripts and the parent script. Each LateUpdate then
 * holds the animal in a still pose and places the camera on an orbit around an aim transform,
 * driven by two angles. OnGUI draws the capture frame, arrow buttons that change those angles, and
 * Pose, Photo, Delete, Save and close buttons. The CapturePhoto coroutine fills the screenshot
 * texture, and OnDestroy restores everything Start changed.
 */
using System;
using System.Collections;
using UnityEngine;

public class TakeAnimalPhotoScript : MonoBehaviour
{
    /// <summary>
    /// One degree in radians. Each OnGUI call that sees an arrow button held moves the matching
    /// angle by this amount.
    /// </summary>
    const float deltaAngle = Mathf.PI/180f;
    
    public enum TakeAnimalPhotoMode
    {
        Portrait,
        Preview
    }

    /// <summary>
    /// Orbit radius: 8 in Preview, 2 in Portrait. It is stretched on tall screens, e.g. Portrait on
    /// 1080x1920 gives 2 * 1.25 * 1920 / 1080 ≈ 4.44.
    /// </summary>
    private float DistanceToHorse
    {
        get
        {
            float ret = takeAnimalPhotoMode == TakeAnimalPhotoMode.Preview ? 8f : 2f;
            if (Screen.width < Screen.height)
                ret *= 1.25f * Screen.height / Screen.width;
            return ret;
        }
    }

    /// <summary>
    /// For runtime breeding game only
    /// </summary>
    private float NearClipPlaneBreedingGameOnly
    {
        get
        {
            // The wanted value is capped at DistanceToHorse - 0.8 so the aim point stays beyond
            // the near plane, then floored at 0.3. The floor is applied last, so it wins if both
            // apply. Example: Portrait on a wide screen has distance 2, cap 1.2, result 1.2.
            float epectedValue = takeAnimalPhotoMode == TakeAnimalPhotoMode.Preview ? 4f : 1.2f;
                
            if (epectedValue > DistanceToHorse - 0.8f)
                epectedValue = DistanceToHorse - 0.8f;
            if (epectedValue < 0.3f)
                epectedValue = 0.3f;
            return epectedValue;
        }
    }

    /// <summary>
    /// Must carry an AnimalBehavior, which Start reads and dereferences.
    /// </summary>
    public GameObject animalGameObject;
    /// <summary>
    /// Disabled while this component lives and re-enabled at the end of OnDestroy.
    /// </summary>
    public MonoBehaviour parentScript;
    public TakeAnimalPhotoMode takeAnimalPhotoMode = TakeAnimalPhotoMode.Portrait;

    private AnimalBehavior ab;
    /// <summary>
    /// Position in the Pose button's four-action cycle.
    /// </summary>
    private int currentHorseActionIndex = 0;
    private Transform cameraAimTransform;
    /// <summary>
    /// Orbit angles in radians. Horizontal starts random; vertical starts at 0. LateUpdate clamps
    /// both.
    /// </summary>
    private float cameraHorizontalAngle;
    private float cameraVerticalAngle;

    private Rect captureRect;
    private Texture2D photoFrameTexture;
    private Texture2D rightArrowButtonTexture;
    private Texture2D upArrowButtonTexture;
    private Texture2D leftArrowButtonTexture;
    private Texture2D downArrowButtonTexture;
    /// <summary>
    /// True from the Photo click until CapturePhoto finishes. It hides all framing controls so they
    /// are not captured.
    /// </summary>
    private bool screenshotInProgress;

    private Texture2D screenshot;

    private ZoomAndPanScene zoomScript;
    /// <summary>
    /// Remembered enable states, so OnDestroy re-enables only the scripts that were enabled before.
    /// </summary>
    private bool zoomAndPanScriptWasEnabled;
    private TakeSnapshotScript snapshotScript;
    private bool takeSnapshotScriptWasEnabled;

    private Vector3 startCameraPosition;
    private Quaternion startCameraRotation;
    private float startCameraNearClipPlane;
    private Color ambientLightColor;

    // Use this for initialization
    void Start ()
    {
        // Saved here and written back in OnDestroy.
        startCameraPosition = Camera.main.transform.position;
        startCameraRotation = Camera.main.transform.rotation;
        startCameraNearClipPlane = Camera.main.nearClipPlane;

        zoomScript = Camera.main.GetComponent<ZoomAndPanScene>();
        if (zoomScript != null)
        {
            zoomAndPanScriptWasEnabled = zoomScript.enabled; 
            zoomScript.enabled = false;
        }

        snapshotScript = Camera.main.GetComponent<TakeSnapshotScript>();
        if (snapshotScript != null)
        {
            takeSnapshotScriptWasEnabled = snapshotScript.enabled;
            snapshotScript.enabled = false;
        }

        if (parentScript != null)
        {
            parentScript.enabled = false;
        }

        // A value in [-1, 1]. Anything inside (-0.2, 0.2) is pushed out to ±0.2 so the camera
        // never starts square to the animal's front. Scaling by π/2 then gives an angle whose size
        // is between about 0.31 and π/2 radians, e.g. 0.1 → 0.2 → 0.314.
        cameraHorizontalAngle = 2f * (0.5f - UnityEngine.Random.value); // randomize between -1 and 1
        if (Mathf.Abs(cameraHorizontalAngle) < 0.2f)
            cameraHorizontalAngle = Mathf.Sign(cameraHorizontalAngle) * 0.2f;
        cameraHorizontalAngle *= Mathf.PI / 2f;

        photoFrameTexture = (Texture2D) Resources.Load("GUI/DarkBackground");
        rightArrowButtonTexture = (Texture2D) Resources.Load("GUI/ArrowRight");
        upArrowButtonTexture = (Texture2D) Resources.Load("GUI/ArrowUp");
        leftArrowButtonTexture = (Texture2D) Resources.Load("GUI/ArrowLeft");
        downArrowButtonTexture = (Texture2D) Resources.Load("GUI/ArrowDown");

        // A scene darker than mid grey is lit at mid grey for the photo. OnDestroy puts the saved
        // colour back.
        ambientLightColor = RenderSettings.ambientLight;
        if (ambientLightColor.grayscale < 0.5f)
            RenderSettings.ambientLight = new Color(0.5f, 0.5f, 0.5f);

        ab = animalGameObject.GetComponent<AnimalBehavior>();
        // Preview aims at a transform found by name anywhere under the animal. Portrait aims at
        // the head bone path relative to animalGameObject. LateUpdate reads this position every
        // frame.
        cameraAimTransform = takeAnimalPhotoMode == TakeAnimalPhotoMode.Preview ? GameObjectUtils.SearchHierarchy(ab.animal.gameObject.transform, "Holka") : animalGameObject.transform.Find(ab.animal.HeadBonesPath);

    }
     
    /// <summary>
    /// Runs after every Update, so the camera uses this frame's final aim position.
    /// </summary>
    void LateUpdate()
    {
        bool isFineGoal = false;
        bool isRear = false;

        // Only Idle, Neigh, Smile, Rear and Look goals may stay; any other goal, or none, is
        // replaced with Idle. Together with zero speed, this keeps the animal in place for the
        // photo.
        SimpleActionGoal actionGoal = ab.animal.currentGoal as SimpleActionGoal;
        if (actionGoal != null)
        {
            if (actionGoal.ActionType == ActionTypes.Idle || actionGoal.ActionType == ActionTypes.Neigh || actionGoal.ActionType == ActionTypes.Smile || 
                actionGoal.ActionType == ActionTypes.Rear || actionGoal.ActionType == ActionTypes.Look)
                isFineGoal = true;
            if (actionGoal.ActionType == ActionTypes.Rear)
                isRear = true;
        }
        if (!isFineGoal)
        {
            ab.animal.currentGoal = new SimpleActionGoal(ActionTypes.Idle, ActionParams.RandomActionParams);
        }

        ab.animal.currentSpeed = 0f;

        // The near clip plane is changed only in breeding mode; elsewhere it keeps its saved
        // value.
        if (App.breeding)
            Camera.main.nearClipPlane = NearClipPlaneBreedingGameOnly;
        
        // Aim point height above the aim transform, scaled by the animal's Y scale. A rearing
        // animal is aimed lower in both modes: 0.1 vs 0.15 in Portrait, -0.5 vs -0.1 in Preview.
        float aimVerticalOffset = 0f;
        if (takeAnimalPhotoMode == TakeAnimalPhotoMode.Portrait)
        {
            aimVerticalOffset = isRear ? 0.1f : 0.15f;
        }
        else
        {
            aimVerticalOffset = isRear ? -0.5f : -0.1f;
        }
        // Vertical angle stays in [-0.2π, 0.1π]. Horizontal stays in [-π/2, π/2], which keeps cos
        // ≥ 0, so the camera never passes behind the animal. Clamping here also bounds what the
        // arrow buttons can accumulate.
        cameraVerticalAngle = Mathf.Clamp(cameraVerticalAngle, -0.2f * Mathf.PI, 0.1f * Mathf.PI);
        cameraHorizontalAngle = Mathf.Clamp(cameraHorizontalAngle, -Mathf.PI / 2f, Mathf.PI / 2f);

        // From the aim point: forward by D·cos(h), right by D·sin(h), and down by scaleY·(0.15 +
        // sin(v)). With h = v = 0 and D = 2, the camera sits 2 units in front and 0.15·scaleY
        // below. At v = -0.2π, sin ≈ -0.588, so it sits about 0.44·scaleY above. The vertical term
        // is not multiplied by D.
        Camera.main.transform.position = cameraAimTransform.position +
                            animalGameObject.transform.forward * DistanceToHorse * Mathf.Cos(cameraHorizontalAngle) -
                            animalGameObject.transform.localScale.y * animalGameObject.transform.up * (0.15f + 1f * Mathf.Sin(cameraVerticalAngle)) +
                            animalGameObject.transform.right * DistanceToHorse * Mathf.Sin(cameraHorizontalAngle);
        Camera.main.transform.LookAt(cameraAimTransform.position + 
            animalGameObject.transform.localScale.y * Vector3.up * aimVerticalOffset);
    }

    long frameIndex = 0;
    /// <summary>
    /// Counts OnGUI calls, not rendered frames. Unused assets are unloaded on call 3 and a
    /// collection runs on call 6. Nothing is drawn during the first 8 calls.
    /// </summary>
    void OnGUI()
    {
        try
        {
            frameIndex++;
            if (frameIndex == 3)
            {
                Resources.UnloadUnusedAssets();
            }
            if (frameIndex == 6)
            {
                GC.Collect();
            }
            if (frameIndex < 9)
            {
                return;
            }

            // Example at 1920x1080: Preview gives w = 1080 / 0.84 ≈ 1285.7 (under the 0.9·width
            // cap of 1728) and h ≈ 722.3. Portrait gives a 720x720 square. The two even-size fixes
            // change only exactly odd whole values, so fractional sizes pass unchanged.
            var minSize = Mathf.Min(Screen.height, Screen.width);
            float w = Mathf.Clamp(takeAnimalPhotoMode == TakeAnimalPhotoMode.Preview ? minSize / 0.84f : minSize / 1.5f, 0f, 0.9f * Screen.width);
            float h = takeAnimalPhotoMode == TakeAnimalPhotoMode.Preview ? w / 1.78f : w; // 16:9 aspect ratio for preview
            captureRect = new Rect((Screen.width - w) / 2, (Screen.height - h) / 2, w, h);
            if (captureRect.width % 2 == 1f) captureRect.width += 1f;
            if (captureRect.height % 2 == 1f) captureRect.height += 1f;

            // darken the outside of the window
            GUI.DrawTexture(new Rect(0f, 0f, Screen.width, (Screen.height - h) / 2), photoFrameTexture);
            GUI.DrawTexture(new Rect(0f, captureRect.yMax, Screen.width, (Screen.height - h) / 2), photoFrameTexture);
            GUI.DrawTexture(new Rect(0f, captureRect.yMin, (Screen.width - w)/2, h), photoFrameTexture);
            GUI.DrawTexture(new Rect(captureRect.xMax, captureRect.yMin, (Screen.width - w)/2, h), photoFrameTexture);

            // Custom style 11 is used only when the skin defines at least 12 styles.
            if (GUI.skin.customStyles.Length >= 12)
            {
                GUIStyle beautifulBox = GUI.skin.customStyles[11];
                GUI.Box(captureRect, string.Empty, beautifulBox);   //show the window to be captured
            }

            float buttonWidth = UIUtils.dialogButtonWidth;
            // In Preview, or when the screen is not wider than tall, the two buttons sit below the
            // rect at its left and right edges. Otherwise they sit outside its left and right
            // sides, aligned to its bottom.
            var buttonRect1 = (takeAnimalPhotoMode == TakeAnimalPhotoMode.Preview || Screen.width <= Screen.height) ?
                new Rect(captureRect.xMin, captureRect.yMax + UIUtils.dialogMargin * 2, buttonWidth, UIUtils.dialogButtonHeight) :
                new Rect(captureRect.xMin - UIUtils.dialogMargin * 5 - UIUtils.dialogButtonWidth, captureRect.yMax - UIUtils.dialogButtonHeight, buttonWidth, UIUtils.dialogButtonHeight);
            var buttonRect2 = (takeAnimalPhotoMode == TakeAnimalPhotoMode.Preview || Screen.width <= Screen.height) ?
                new Rect(captureRect.xMax - buttonWidth, captureRect.yMax + UIUtils.dialogMargin * 2, buttonWidth, UIUtils.dialogButtonHeight) :
                new Rect(captureRect.xMax + UIUtils.dialogMargin * 5, captureRect.yMax - UIUtils.dialogButtonHeight, buttonWidth, UIUtils.dialogButtonHeight);

            // A screenshot exists only after CapturePhoto. Delete returns to framing with time
            // running again. Save writes the photo, then Destroy(this) triggers OnDestroy, which
            // restores the scene.
            if (screenshot != null)
            {
                // white frame indicating that it's been taken
                int margins = 2;
                GUI.DrawTexture(new Rect(captureRect.x - margins / 2, captureRect.y - margins / 2, margins, captureRect.height + margins), UIUtils.WhiteTexture);
                GUI.DrawTexture(new Rect(captureRect.x - margins / 2, captureRect.y - margins / 2, captureRect.width + margins, margins), UIUtils.WhiteTexture);
                GUI.DrawTexture(new Rect(captureRect.x + captureRect.width - margins / 2, captureRect.y, margins, captureRect.height + margins), UIUtils.WhiteTexture);
                GUI.DrawTexture(new Rect(captureRect.x - margins / 2, captureRect.y + captureRect.height - margins / 2,
                    captureRect.width + margins / 2, margins), UIUtils.WhiteTexture);

                if (GUI.Button(buttonRect1, "Delete photo", UIUtils.BreedingButtonStyle))
                {
                    Time.timeScale = 1f;
                    Destroy(screenshot);
                    screenshot = null;
                }
                if (GUI.Button(buttonRect2, "Save", UIUtils.BreedingButtonStyle))
                {
                    Time.timeScale = 1f;
                    SavePhoto();
                    Destroy(this);
                }
            }
            else if (!screenshotInProgress)
            {
                // Each arrow is a textured Box with an invisible RepeatButton over it.
                // RepeatButton reports true on every call while held. Up lowers the vertical
                // angle, which raises the camera in LateUpdate's formula. Left raises the
                // horizontal angle.
                float size = 24f * UIUtils.GUIScale;
                float buttonSize = size;

                Rect upArrowButtonRect = new Rect(Screen.width / 2f - size/2, UIUtils.dialogMargin * 2, size, buttonSize);
                Rect downArrowButtonRect = new Rect(Screen.width / 2f - size/2, Screen.height - buttonSize - UIUtils.dialogMargin, size, buttonSize);
                Rect leftArrowButtonRect = new Rect(UIUtils.dialogMargin, Screen.height / 2f - size/2, size, buttonSize);
                Rect rightArrowButtonRect = new Rect(Screen.width - size - UIUtils.dialogMargin, Screen.height / 2f - size/2, size, buttonSize);
                GUIStyle invisibleButton = UIUtils.InvisibleButtonStyle;
                GUI.Box(upArrowButtonRect, upArrowButtonTexture, invisibleButton);
                if (GUI.RepeatButton(upArrowButtonRect, string.Empty, invisibleButton))
                    cameraVerticalAngle -= deltaAngle;
                GUI.Box(downArrowButtonRect, downArrowButtonTexture, invisibleButton);
                if (GUI.RepeatButton(downArrowButtonRect, string.Empty, invisibleButton))
                    cameraVerticalAngle += deltaAngle;
                GUI.Box(leftArrowButtonRect, leftArrowButtonTexture, invisibleButton);
                if (GUI.RepeatButton(leftArrowButtonRect, string.Empty, invisibleButton))
                    cameraHorizontalAngle += deltaAngle;
                GUI.Box(rightArrowButtonRect, rightArrowButtonTexture, invisibleButton);
                if (GUI.RepeatButton(rightArrowButtonRect, string.Empty, invisibleButton))
                    cameraHorizontalAngle -= deltaAngle;

                if (GUI.Button(buttonRect1, "Pose", UIUtils.BreedingButtonStyle))
                {
                    // Cycles Neigh → Smile → Rear → Look and wraps back to Neigh. LateUpdate
                    // accepts all four, so it does not reset them to Idle.
                    ActionTypes[] actionTypes = {ActionTypes.Neigh, ActionTypes.Smile, ActionTypes.Rear, ActionTypes.Look};
                    ActionTypes actionType = actionTypes[currentHorseActionIndex];
                    ++currentHorseActionIndex;
                    if (currentHorseActionIndex > actionTypes.Length - 1)
                        currentHorseActionIndex = 0;

                    var actionGoal = new SimpleActionGoal(actionType, ActionParams.RandomActionParams);
                    ab.pendingUserGoal = actionGoal;
                }
                if (GUI.Button(buttonRect2, "Photo", UIUtils.BreedingButtonStyle))
                {
                    // The flag is set before the coroutine starts, so the next OnGUI call already
                    // hides the controls.
                    screenshotInProgress = true;
                    StartCoroutine(CapturePhoto());
                }
            }
            
            Rect closeRect;
            float margin = 18f * UIUtils.GUIScale;
            float topMargin = 18f * UIUtils.GUIScale;
            // Shown in every state. Closing restores normal time and lets OnDestroy undo all scene
            // changes.
            if (UIUtils.CloseButton(Screen.width - margin * 2f, topMargin, out closeRect))
            {
                Time.timeScale = 1f;
                Destroy(this);
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed, so the next OnGUI call draws again.
            Debug.Log(ex);
        }
    }

    private IEnumerator CapturePhoto()
    {
        // A previous capture is freed before a new one is made.
        if (screenshot != null)
        {
            Destroy(screenshot);
            screenshot = null;
        }
        // We should only read the screen after all rendering is complete
        yield return new WaitForEndOfFrame();

        // Create a texture the size of the capture area, RGB24 format
        screenshot = new Texture2D(Mathf.RoundToInt(captureRect.width), Mathf.RoundToInt(captureRect.height), TextureFormat.RGB24, false, true);
        // Read screen contents into the texture
        screenshot.ReadPixels(captureRect, 0, 0, false);
        // Writes the read pixels into the texture and keeps it readable, so SavePhoto can still
        // scale it.
        screenshot.Apply(updateMipmaps:true, makeNoLongerReadable:false);

        yield return null;

        // Pause the screen so we can see what we took a picture of
        Time.timeScale = 0.000001f;
        // Time was nearly frozen just above so the captured pose stays on screen. Clearing the
        // flag with a non-null screenshot makes OnGUI show Delete and Save. Delete, Save, close
        // and OnDestroy all set time back to 1.
        screenshotInProgress = false;

        yield return null;
    }

    void SavePhoto()
    {
        // Files are keyed by the animal object's name. Portrait also stores a half-size bilinear
        // copy, e.g. 720x720 → 360x360, which is destroyed right after saving. Preview stores one
        // texture.
        if (takeAnimalPhotoMode == TakeAnimalPhotoMode.Portrait)
        {
            AnimalFactory.SaveAnimalPortraitTexture(animalGameObject.name, screenshot);
            var screenshotSmall = PaintUtils.BilinearScale(screenshot, screenshot.width / 2, screenshot.height / 2);
            AnimalFactory.SaveAnimalPortraitTextureSmall(animalGameObject.name, screenshotSmall);
            Destroy(screenshotSmall);
        }
        else
        {
            AnimalFactory.SaveAnimalPreviewTexture(animalGameObject.name, screenshot);
        }
    }

    void OnDestroy()
    {
        // Reset before the try block so time resumes even if restoring the camera throws. The
        // parent script is re-enabled after the catch for the same reason.
        Time.timeScale = 1f;

        try
        {
            RenderSettings.ambientLight = ambientLightColor;
            // Camera state and scripts are restored only while a main camera still exists.
            if (Camera.main != null)
            {
                Camera.main.transform.position = startCameraPosition;
                Camera.main.transform.rotation = startCameraRotation;
                Camera.main.nearClipPlane = startCameraNearClipPlane;
                if (zoomAndPanScriptWasEnabled)
                    zoomScript.enabled = true;
                if (takeSnapshotScriptWasEnabled)
                    snapshotScript.enabled = true;
            }

            if (screenshot != null)
            {
                Destroy(screenshot);
                screenshot = null;
            }

            // Runs after the screenshot texture is freed.
            GC.Collect();
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
        if (parentScript != null)
        {
            parentScript.enabled = true;
        }
    }
}
