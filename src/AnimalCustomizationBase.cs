/*
 * Sets up a scene for painting one loaded animal, rider or ammunition item, then turns touches
 * into painting or colour picking. Start picks the object from the navigation game parameters,
 * parks it out of view, adds mesh colliders and maps each collider to the rendered object that
 * owns its mesh. A coroutine moves the object into place one frame later. Each frame, Update first
 * checks the control rectangles that OnGUI recorded and other overlay scripts, then runs a touch
 * state machine kept in the static mode field. Paint touches go to the subclass through DoPaint,
 * and pick touches copy a texel into the brush; the subclass also supplies PaintControlsVisible,
 * Save and Exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class AnimalCustomizationBase : MonoBehaviour
{
    /// <summary>
    /// Tag of the palette object; a touch that both begins and ends on it, within
    /// PICK_COLOR_TOUCH_MAX_OFFSET, becomes a colour pick.
    /// </summary>
    protected const string PALETTE = "Palette";
    /// <summary>
    /// Maximum distance, in touch-position units, between where a palette touch starts and where it
    /// ends for it to still count as a tap.
    /// </summary>
    protected const float PICK_COLOR_TOUCH_MAX_OFFSET = 10;
    /// <summary>
    /// Assigned in AdjustCamera; Update re-adjusts the camera on an orientation change only once
    /// this is non-null.
    /// </summary>
    private ZoomAndPanScene zoomAndPanSceneScript;
    protected GameObject paintedGameObject = null;
    protected Pedigree pedigree = null;
    protected AmmunitionInfo ammunitionInfo = null;
    protected MeshCollider touchedMeshCollider = null;
    /// <summary>
    /// Filled in Start when an object was loaded; each key is a mesh collider on the painted
    /// object, and its value is the object whose Renderer draws that mesh.
    /// </summary>
    protected Dictionary<MeshCollider, GameObject> colliderGameObjectsDictionary = null;
    protected Vector3 center;
    /// <summary>
    /// Added to the vertical position the object gets in ShowPaintedGameObject; stays 0 unless it
    /// is changed before that coroutine resumes.
    /// </summary>
    protected float addedHeight = 0;
    /// <summary>
    /// These three rectangles are static so the static IsInsideControlsBox can read them; OnGUI
    /// rewrites them in GUI coordinates (origin top-left) and OnDestroy zeroes them.
    /// </summary>
    protected static Rect brushControlsBoxRect;
    protected static Rect animalControlsBoxRect;
    protected static Rect saveControlsBoxRect;
    protected float margin;
    protected float buttonWidth;
    protected float buttonHeight;
    protected Texture2D tex = null;
    protected Material material = null;
    protected Texture2D brushSizeTexture = null;
    protected GUIStyle style;
    /// <summary>
    /// Set when the back button is pressed with unsaved changes; it hides the paint controls,
    /// widens the buttons and swaps the save box for Save/Discard.
    /// </summary>
    protected bool showExitDialog = false;
    /// <summary>
    /// MinValue keeps the "Saved" label hidden until the first save through the Save button.
    /// </summary>
    protected DateTime lastSaveDateTime = DateTime.MinValue;
    /// <summary>
    /// When true, the back button opens the exit dialog instead of exiting; the Save button clears
    /// it.
    /// </summary>
    protected bool changedAfterLastSave = false;
    /// <summary>
    /// TouchedSafetyZoneAroundObject marks a touch that began on empty space close to a
    /// customizable object; Cancelled marks a touch that began but is not painting.
    /// </summary>
    protected enum Modes
    {
        None,
        Paint,
        PickColor,
        TouchedSafetyZoneAroundObject,
        Cancelled
    }
    protected enum PaintModes
    {
        Brush,
        Fill
    }
    /// <summary>
    /// Static, so the static handleEventAtScreenPoint can report it; Start resets it because its
    /// value outlives the instance.
    /// </summary>
    protected static Modes mode = Modes.None;
    protected static PaintModes paintMode = PaintModes.Brush;

    protected string touchedObjectTag;
    protected Vector2 touchedPoint;
    /// <summary>
    /// Starts true so the first OnGUI draws the brush preview even if the brush matches
    /// previousBrush.
    /// </summary>
    protected bool brushSizeTextureNeedsUpdate = true;
    protected Brush brush;
    /// <summary>
    /// Brush values as of the last preview redraw; OnGUI compares them with brush to decide whether
    /// to redraw.
    /// </summary>
    protected Brush previousBrush;
    protected bool applyGrayscale = true;

    /// <summary>
    /// Scales 40 by texture width over 1024 with integer math: a 2048-wide texture gives 80, 512
    /// gives 20, and 100 gives 3; with no texture it is 40.
    /// </summary>
    protected int MaxBrushSize {
        get {
            if (tex != null) {
                return tex.width * 40 / 1024;
            }
            return 40;
        }
    }
    /// <summary>
    /// With grayscale on, hardness 0.5 gives 0.5 and hardness 1 gives 0; with it off, the ratio is
    /// always 0.
    /// </summary>
    protected float applyGrayscaleMapRatio {
        get {
            return applyGrayscale ? 1.0f - brush.hardness : 0;
        }
    }
    /// <summary>
    /// Only the animal/rider branch of Start sets pedigree, and only the ammunition branch sets
    /// ammunitionInfo, so at most one of these is true.
    /// </summary>
    protected bool CustomizedGameObjectIsAnimal {
        get {
            return (pedigree != null);
        }
    }
    protected bool CustomizedGameObjectIsAmmunition {
        get {
            return (ammunitionInfo != null);
        }
    }
    /// <summary>
    /// Customizable means an animal tag as judged by Animal.IsAnimalTag, or exactly "Ammunition".
    /// </summary>
    protected bool IsCustomizableTag(String tag) {
        return Animal.IsAnimalTag(tag) || String.Equals(tag, "Ammunition");
    }
    public void Start()
    {
        style = new GUIStyle();
        // Default brush: medium hardness, size 24.
        brush.hardness = 0.5f;
        brush.size = 24;
        // Resets the shared static mode, which may still hold a value from a previous instance.
        mode = Modes.None;

        // The scene must contain Terrain/PaintCenter; GameObject.Find returns null otherwise and
        // the next line throws.
        GameObject paintCenterGameObject = GameObject.Find("Terrain/PaintCenter");
        center = paintCenterGameObject.transform.position;

        GameObject lightGameObject = GameObject.Find("Lights/Directional light");
        // The light is placed relative to the paint centre: 2000 units left, 5000 units toward the
        // camera and high above, tilted 30 degrees.
        lightGameObject.transform.position = new Vector3(center.x - 2000, 10000, center.z - 5000);
        lightGameObject.transform.rotation = Quaternion.Euler(30, 30, 0);
        lightGameObject.GetComponent<Light>().intensity = 0.08f;
        RenderSettings.ambientLight = new Color(0.95f, 0.95f, 0.95f);

        // The camera starts 1.6 units above the centre and 5 units back along -z, pitched 5
        // degrees down toward the object.
        Camera.main.transform.position = new Vector3(center.x, center.y + 1.6f, center.z - 5);
        Camera.main.transform.rotation = Quaternion.Euler(5, 0, 0);

        // A non-empty ammunition tag takes precedence over any selected animal or rider.
        String selectedAmmunitionItemTag = NavigationController.GameParams.SelectedAmmunitionItemForPaint;
        if (!String.IsNullOrEmpty(selectedAmmunitionItemTag)) {
            // user is customizing an ammunition item
            ammunitionInfo = SpritePackages.LoadAmmunitionInfo(selectedAmmunitionItemTag);

            paintedGameObject = AmmunitionFactory.LoadAmmunitionItem(selectedAmmunitionItemTag, true, AnimalBreeds.All);
            // Parked far below the scene until ShowPaintedGameObject moves it into view after one
            // frame.
            paintedGameObject.transform.position = new Vector3(0, -1000, 0);
            paintedGameObject.transform.rotation = Quaternion.Euler(0, -90, 0);

            // Existing colliders are replaced with mesh colliders so that Update's raycast returns
            // texture coordinates; boots get the animal-style colliders, all other items the
            // ammunition ones.
            GameObjectUtils.RemoveColliders(paintedGameObject);           
            if (ammunitionInfo.AmmunitionItemType == AmmunitionItemTypes.Boots) {
                GameObjectUtils.AddAnimalMeshColliders(paintedGameObject);                
            } else {
                GameObjectUtils.AddAmmunitionMeshColliders(paintedGameObject);
            }

            // The main texture of the first textured material becomes tex; if there is none, tex
            // stays null and MaxBrushSize falls back to 40.
            List<Material> texturedMaterials = GameObjectUtils.GetTexturedMaterials(paintedGameObject);
            if (texturedMaterials.Count > 0) {
                Material mainMaterial = texturedMaterials[0];
                tex = (Texture2D)mainMaterial.mainTexture;
            }
        } else {
            // user is customizing an animal or knight
            String selectedAnimalName = NavigationController.GameParams.SelectedAnimalTypeForGame != AnimalTypes.Human ? NavigationController.GameParams.SelectedAnimalName : NavigationController.GameParams.SelectedRiderName;
            if (!String.IsNullOrEmpty(selectedAnimalName)) {
                pedigree = SpritePackages.LoadAnimalPedigree(selectedAnimalName);
                paintedGameObject = AnimalFactory.LoadAnimal(selectedAnimalName, true, true);
                // Humans are turned 180 degrees about y and other animals 270, so each presents a
                // chosen side to the camera at -z.
                if (pedigree.animalType == AnimalTypes.Human) {
                    paintedGameObject.transform.rotation = Quaternion.Euler(0, 180, 0);
                    lightGameObject.GetComponent<Light>().intensity *= 1.4f; // more light for the knight (who doesn't have fur)
                } else {
                    paintedGameObject.transform.rotation = Quaternion.Euler(0, 270, 0);
                }

                // remove iks scripts (iks are not necessary for animal customization)
                EatIKScript eatIKScript = paintedGameObject.GetComponent<EatIKScript>();
                if (eatIKScript) {
                    UnityEngine.Object.DestroyObject(eatIKScript);
                }
                // The animator is disabled at once because DestroyObject only takes effect later
                // in the frame.
                Animator animator = paintedGameObject.GetComponent<Animator>();
                if (animator != null) {
                    animator.enabled = false;
                    UnityEngine.Object.DestroyObject(animator);
                }
                // add mesh colliders
                GameObjectUtils.AddAnimalMeshColliders(paintedGameObject);            
                if (pedigree.animalType == AnimalTypes.Human) {
                    // Humans get an extra collider for the hair so it can be hit by the paint
                    // raycast.
                    GameObjectUtils.AddHairMeshCollider(paintedGameObject);
                }

                // This local hides the material field; the field itself is not assigned here.
                Material material = AnimalFactory.GetMainTexturedMaterial(paintedGameObject, pedigree.animalType);
                tex = (Texture2D)material.mainTexture;
            }
        }

        // Colliders come from both the root and its children; Unity's GetComponentsInChildren also
        // returns the root's own components, so ContainsKey stops a duplicate-key exception.
        if (paintedGameObject != null) {
            colliderGameObjectsDictionary = new Dictionary<MeshCollider, GameObject>();
            List<MeshCollider> meshColliders = new List<MeshCollider>();
            meshColliders.AddRange(paintedGameObject.GetComponents<MeshCollider>());
            meshColliders.AddRange(paintedGameObject.GetComponentsInChildren<MeshCollider>());
            foreach(MeshCollider meshCollider in meshColliders) {
                GameObject meshGameObject = meshGameObjectFromCollider(meshCollider);
                if (meshGameObject != null && !colliderGameObjectsDictionary.ContainsKey(meshCollider)) {
                    colliderGameObjectsDictionary.Add(meshCollider, meshGameObject);
                }
            }
            // special case where the paintedGameObject itself contains a mesh;
            if (paintedGameObject.transform.GetComponent<MeshCollider>() != null) {
                foreach(MeshCollider meshCollider in meshColliders) {
                    if (!colliderGameObjectsDictionary.ContainsKey(meshCollider)) {
                        colliderGameObjectsDictionary.Add(meshCollider, paintedGameObject);
                    }
                }
                
            }
        }

        // AdjustCamera expects a ZoomAndPanScene component on Camera.main; the orientation is
        // recorded so Update re-runs it only after a change.
        AdjustCamera();
        lastOrientationWasLandscape = Screen.width > Screen.height;
        StartCoroutine(ShowPaintedGameObject());
    }

    /// <summary>
    /// Overwritten at the end of Start with the real orientation.
    /// </summary>
    bool lastOrientationWasLandscape = true;

    /// <summary>
    /// Waits one frame before moving the object from its parked position, then yields one more
    /// frame.
    /// </summary>
    private IEnumerator ShowPaintedGameObject() {
        // wait a frame to let any FixedUpdate calls to actually execute before enabling the paintedGameObject (positioning it up high first in case the renderer in visible before the animations are loaded);
        yield return null;
        if (paintedGameObject != null) {
            if (CustomizedGameObjectIsAmmunition) {
                // Ammunition rises 1.2 above the centre; animals sit 0.1 above it and 0.15 to the
                // left, both plus addedHeight.
                paintedGameObject.transform.position = new Vector3(center.x, center.y + 1.2f + addedHeight, center.z);
            } else {
                paintedGameObject.transform.position = new Vector3(center.x - 0.15f, center.y + 0.1f + addedHeight, center.z);
            }
        }
         
        // wait a frame to let paintedGameObject animate until the default position
        yield return null;
    }

    /// <summary>
    /// Configures the orbit camera around the object. Distances depend on orientation (landscape:
    /// max 8, start 6; portrait: max 12, start 10), which is why Update calls this again when width
    /// and height swap.
    /// </summary>
    private void AdjustCamera() {
        zoomAndPanSceneScript = Camera.main.GetComponent<ZoomAndPanScene>();            
        zoomAndPanSceneScript.goToTargetOnStart = false;
        zoomAndPanSceneScript.simpleMode=true;
        zoomAndPanSceneScript.distanceMinLimit = Camera.main.nearClipPlane + 0.75f;
        zoomAndPanSceneScript.distanceMaxLimit = Screen.width > Screen.height ? 8 : 12;
        zoomAndPanSceneScript.cameraAdjustMaxAlititde = 2.5f;
        zoomAndPanSceneScript.cameraAdjustMaxHorizontalOffset = 2;
        zoomAndPanSceneScript.checkForIntersectWithTargetDistance = 4.2f;
        zoomAndPanSceneScript.zoomSpeed = 2f;
        zoomAndPanSceneScript.linearZoom = true;
        zoomAndPanSceneScript.smoothTranslationSpeed = 10000;
        zoomAndPanSceneScript.smoothRotationSpeed = 1;
        zoomAndPanSceneScript.followSpeed = 30;
        zoomAndPanSceneScript.frontPan = 0;
        zoomAndPanSceneScript.xSpeed = 500;
        zoomAndPanSceneScript.ySpeed = 150;
        if (CustomizedGameObjectIsAnimal) {
            // Humans get a lower vertical angle limit of 8, while other animals and ammunition get
            // 5.
            zoomAndPanSceneScript.yMinLimit = pedigree.animalType == AnimalTypes.Human ? 8 : 5;
        } else {
            zoomAndPanSceneScript.yMinLimit = 5;
        }
        zoomAndPanSceneScript.yMaxLimit = 70;
        zoomAndPanSceneScript.currentCameraPreset.altitude = 1.2f;
        zoomAndPanSceneScript.currentCameraPreset.angleHorizontal = 0f;
        zoomAndPanSceneScript.currentCameraPreset.angleVertical = 5;
        zoomAndPanSceneScript.currentCameraPreset.distance = Screen.width > Screen.height ? 6 : 10;
        zoomAndPanSceneScript.currentCameraPreset.rotateWithTarget = false;

        zoomAndPanSceneScript.ignoreTouchBegin = true;
        zoomAndPanSceneScript.ShowPanArrowsOnBigZoom = true;
        zoomAndPanSceneScript.UserInteractionEnabled = true;
        zoomAndPanSceneScript.currentCameraPreset.type = CameraPresetTypes.Custom;
    }

    /// <summary>
    /// Zeroes the static control rectangles so later IsInsideControlsBox calls no longer claim
    /// screen areas, destroys the painted object and the preview texture, and empties the shared
    /// picked-colour list; any exception is only logged.
    /// </summary>
    private void OnDestroy()
    {
        try
        {
            brushControlsBoxRect = new Rect(0, 0, 0, 0);
            animalControlsBoxRect = new Rect(0, 0, 0, 0);
            saveControlsBoxRect = new Rect(0, 0, 0, 0);

            if (paintedGameObject != null) {
                AnimalFactory.DestroyAnimal(paintedGameObject);
            }

            ColorPickerScript.pickedColorsTextures = new List<ColorPickerScript.ColorWithTexture>();
            if (brushSizeTexture != null) {
                UnityEngine.GameObject.Destroy(brushSizeTexture);
                brushSizeTexture = null;
            }
        } catch(Exception e)
        {
            Debug.Log(e);
        }
    }
    
    /// <summary>
    /// The order matters: orientation first, then touches on this script's controls, then touches
    /// claimed by other overlays, and only then the touch state machine and the paint or pick
    /// action.
    /// </summary>
    public void Update()
    {
        try
        {			
            bool orientationIsLandscape = Screen.width > Screen.height;
            if (zoomAndPanSceneScript != null && orientationIsLandscape != lastOrientationWasLandscape) {
                AdjustCamera();
            }
            lastOrientationWasLandscape = orientationIsLandscape;

            Vector2 currentTouchPosition = ScreenUtils.GetCurrentTouchPosition();
            // The rectangles come from the latest OnGUI call; a touch on them resets mode so
            // painting stops under the controls.
            if (IsInsideControlsBox(currentTouchPosition)) {
                mode = Modes.None;
                return;
            }
            // If any other overlay claims the point, mode is reset and nothing is painted this
            // frame.
            if (ZoomAndPanScene.handleEventAtScreenPoint(currentTouchPosition) || 
                ColorPickerScript.handleEventAtScreenPoint(currentTouchPosition) ||
                SkyboxManagerScript.handleEventAtScreenPoint(currentTouchPosition) ||
                ChatScript.handleEventAtScreenPoint(currentTouchPosition)) {
                mode = Modes.None;
                return;
            }

            String objectTagAtScreenPoint = ScreenUtils.GetObjectTagAtScreenPoint(Camera.main, currentTouchPosition);
            // Water is treated like empty background, so it is neither customizable nor the
            // palette.
            if (String.Equals(objectTagAtScreenPoint, "Water")) {
                objectTagAtScreenPoint = null;
            }

            TouchEvents touchEvent = ScreenUtils.GetCurrentTouchEvent();
            switch (touchEvent)
            {
            case TouchEvents.Began:
                // A new touch starts as Cancelled and remembers its starting tag and point for the
                // Moved and Ended checks.
                mode = Modes.Cancelled;
                touchedObjectTag = objectTagAtScreenPoint;
                touchedPoint = currentTouchPosition;
                if (objectTagAtScreenPoint == null) {
                    // On empty space, the code probes points 60 degrees apart on a circle whose
                    // radius is 3.3% of the mean screen side, for example 49.5 pixels on
                    // 1920x1080; a customizable hit marks the safety zone.
                    float safeCircleRadius = 0.033f * (Screen.width + Screen.height) / 2;
                    for (float angle = 0; angle < 2 * Mathf.PI; angle += Mathf.PI/3) {
                        Vector2 checkSafetyZoneAroundScreenPoint = currentTouchPosition + new Vector2(safeCircleRadius * Mathf.Cos(angle), safeCircleRadius * Mathf.Sin(angle));
                        String objectTagAroundScreenPoint = ScreenUtils.GetObjectTagAtScreenPoint(Camera.main, checkSafetyZoneAroundScreenPoint);
                        if (IsCustomizableTag(objectTagAroundScreenPoint)) {
                            mode = Modes.TouchedSafetyZoneAroundObject;      
                            break;
                        }
                    }
                } else if (IsCustomizableTag(objectTagAtScreenPoint)) {
                    // Starting directly on a customizable object begins painting at once.
                    mode = Modes.Paint;
                }
                break;

            case TouchEvents.Moved:
                // Painting resumes only while both the current point and the start point are on
                // customizable objects, so a drag that began elsewhere never paints.
                if (IsCustomizableTag(objectTagAtScreenPoint) && IsCustomizableTag(touchedObjectTag)) {
                    mode = Modes.Paint;
                }
                // mistakenly on an object?
                if (mode == Modes.Paint) {
                    if (objectTagAtScreenPoint == null || !IsCustomizableTag(objectTagAtScreenPoint)) {
                        mode = Modes.Cancelled;
                    }
                }
                // mistakenly on empty screen?
                if (mode == Modes.Cancelled) {
                    if (touchedObjectTag == null || (touchedObjectTag != null && touchedObjectTag.Equals(PALETTE))) {
                        if (Vector2.Distance(touchedPoint, currentTouchPosition) > PICK_COLOR_TOUCH_MAX_OFFSET) {
                            mode = Modes.None;
                        }
                    }
                }
                break;

            case TouchEvents.Ended:
                mode = Modes.None;
                // A pick needs start and end on the palette and movement under 10: (100,100) to
                // (106,107) is about 9.2 and picks, while (100,100) to (106,108) is exactly 10 and
                // does not.
                if (objectTagAtScreenPoint != null && objectTagAtScreenPoint.Equals(PALETTE)
                    && touchedObjectTag != null && touchedObjectTag.Equals(PALETTE)
                    && Vector2.Distance(touchedPoint, currentTouchPosition) < PICK_COLOR_TOUCH_MAX_OFFSET) {
                    mode = Modes.PickColor;
                }
                touchedObjectTag = null;
                break;

            case TouchEvents.Canceled:
                mode = Modes.None;
                break;
            }

            // are we supposed to customize?
            if (mode == Modes.Paint || mode == Modes.PickColor)
            {
                RaycastHit hit;
                if (!Physics.Raycast(Camera.main.ScreenPointToRay(currentTouchPosition), out hit))
                {
                    return;
                }
                MeshCollider meshCollider = hit.collider as MeshCollider;
                if (meshCollider == null)
                {
                    return;
                }

                if (mode == Modes.Paint) {
                    DoPaint(touchEvent, hit, meshCollider);

                } else if (mode == Modes.PickColor) {
                    // Unity gives hit.textureCoord only for mesh colliders; the UV is scaled to
                    // pixels, so (0.25, 0.5) on a 1024x1024 texture reads pixel (256, 512).
                    Renderer renderer = hit.collider.GetComponent<Renderer>();
                    Texture2D texture = (Texture2D)renderer.material.mainTexture;
                    Vector2 tilingOffset = hit.textureCoord;
                    tilingOffset.x *= texture.width;
                    tilingOffset.y *= texture.height;
                    brush.color = texture.GetPixel ((int)tilingOffset.x, (int)tilingOffset.y);
                    // Reset so one tap picks exactly once.
                    mode = Modes.None;
                }
            }
        } catch(Exception e) {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Subscribed when OnGUI adds the ColorPickerScript and unsubscribed before it is destroyed.
    /// </summary>
    private void HandleColorPickedEvent(Color color, ColorPickerScript picker) {
        brush.color = color;
    }
    /// <summary>
    /// Does nothing when no ColorPickerScript is attached.
    /// </summary>
    protected void EnableColorPicker(bool enabled) {
        ColorPickerScript colorPicker = gameObject.GetComponent<ColorPickerScript>();
        if (colorPicker != null) {
            colorPicker.enabled = enabled;
        }
    }
    /// <summary>
    /// Returns the first object under paintedGameObject that has a Renderer, matching first by the
    /// collider's shared mesh name and then by the collider's own object name; returns null if
    /// neither search finds one. It needs paintedGameObject to be set.
    /// </summary>
    protected GameObject meshGameObjectFromCollider(MeshCollider meshCollider) {
        // search for object that has the same name as the mesh collider
        foreach(Transform t in GameObjectUtils.SearchHierarchyAll(paintedGameObject.transform, meshCollider.sharedMesh.name)) {
            if (t != null && t.GetComponent<Renderer>() != null) {
                return t.gameObject;
            }
        }
        // if fail, search for object that has an identical name as the mesh collider (Object vs Mesh name mismatch)
        foreach(Transform t in GameObjectUtils.SearchHierarchyAll(paintedGameObject.transform, meshCollider.name)) {
            if (t != null && t.GetComponent<Renderer>() != null) {
                return t.gameObject;
            }
        }
        return null;
    }
    /// <summary>
    /// Static query for other scripts: true while the point lies on a control box or while any
    /// touch mode other than None is active.
    /// </summary>
    public static bool handleEventAtScreenPoint(Vector2 screenPoint) {
        return IsInsideControlsBox(screenPoint) || mode != Modes.None || mode == Modes.TouchedSafetyZoneAroundObject;
    }
    
    public static bool IsInsideControlsBox(Vector2 screenPoint)
    {
        // Touch positions have their origin at the bottom-left and GUI rectangles at the top-left,
        // so y is flipped: on a 1080-high screen, touch y 1000 becomes 80.
        Vector2 p = new Vector2(screenPoint.x, Screen.height - screenPoint.y);
        return brushControlsBoxRect.Contains(p) || animalControlsBoxRect.Contains(p) || saveControlsBoxRect.Contains(p);
    }
    
    /// <summary>
    /// Unity may call OnGUI several times per frame, and each call rebuilds the control rectangles
    /// that Update and IsInsideControlsBox read.
    /// </summary>
    public void OnGUI()
    {
        try
        {
            float scale = UIUtils.GUIScale;
            margin = 2 * scale;
            
            // BRUSH CONTROL BOX
            brushControlsBoxRect = new Rect(Screen.width - 330 * scale, margin, 220 * scale, 70 * scale);
            
            float w = 50 * scale;
            float h = 20 * scale;
            // The preview square is two button heights plus one margin, the same size used for the
            // texture.
            float size = UIUtils.dialogButtonHeight * 2 + UIUtils.dialogMargin;
            
            buttonHeight = UIUtils.dialogButtonHeight;
            
            float y = brushControlsBoxRect.y;
            
            // Created once, sized from the first call, and freed in OnDestroy.
            if (brushSizeTexture == null)
            {
                int brushSizeTextureSize = Mathf.RoundToInt(UIUtils.dialogButtonHeight * 2 + UIUtils.dialogMargin);
                brushSizeTexture = new Texture2D(brushSizeTextureSize, brushSizeTextureSize);
            }            
            
            // The preview is redrawn only when the colour changes, hardness moves by more than
            // 0.025, size moves by more than 0.25, or the flag is set, so small slider jitter does
            // not repaint it.
            if (previousBrush.color != brush.color || Mathf.Abs(previousBrush.hardness - brush.hardness) > 0.025 || Mathf.Abs(previousBrush.size - brush.size) > 0.25 || brushSizeTextureNeedsUpdate) {
                if (paintMode == PaintModes.Brush) {
                    for (int r = 0; r < brushSizeTexture.height; r++) {
                        for (int c = 0; c < brushSizeTexture.width; c++) {
                            brushSizeTexture.SetPixel(c, r, new Color(0.8f, 0.8f, 0.8f, 1));
                        }
                    }
                    // In brush mode a single dab is drawn on a grey square; its size is scaled by
                    // 2048 over the device texture size, so size 24 on a 1024 device texture draws
                    // at 48.
                    PaintUtils.Paint(new Vector2(brushSizeTexture.width / 2, brushSizeTexture.height / 2), brush.size * 2048 / AnimalFactory.DeviceTextureSize, brush.color, 1, false, applyGrayscaleMapRatio, brushSizeTexture);
                }
                else {
                    // Fill mode shows a solid swatch of the brush colour.
                    for (int r = 0; r < brushSizeTexture.height; r++) {
                        for (int c = 0; c < brushSizeTexture.width; c++) {
                            brushSizeTexture.SetPixel(c, r, brush.color);
                        }
                    }
                }
                            
                // Uploads the SetPixel changes to the GPU before the texture is drawn.
                brushSizeTexture.Apply();
                previousBrush.color = brush.color;
                previousBrush.hardness = brush.hardness;
                previousBrush.size = brush.size;
                brushSizeTextureNeedsUpdate = false;
            }
            
            
            style.normal.background = brushSizeTexture;
            style.normal.textColor = Color.white;
            y += margin;
            
            // The paint controls are hidden while the exit dialog is open or when the subclass
            // says they should not show.
            if (!showExitDialog && PaintControlsVisible) {
                    
                float x = brushControlsBoxRect.x + margin + w + margin;
                
                GUI.DrawTexture(new Rect(x, y, size, size), brushSizeTexture);
                ColorPickerScript colorPickerScript = gameObject.GetComponent<ColorPickerScript>();
                // An invisible button over the preview toggles the colour picker: adding it
                // subscribes HandleColorPickedEvent, and removing it unsubscribes first, then
                // destroys it at once.
                if (GUI.Button(new Rect(x, y, size, size), String.Empty, UIUtils.InvisibleButtonStyle)) {
                    if (colorPickerScript == null) {
                        colorPickerScript = gameObject.AddComponent<ColorPickerScript>();
                        colorPickerScript.ColorPickedEvent += new ColorPickerScript.ColorPickedEventHandler(HandleColorPickedEvent);
                    } else {
                        colorPickerScript.ColorPickedEvent -= new ColorPickerScript.ColorPickedEventHandler(HandleColorPickedEvent);
                        DestroyImmediate(colorPickerScript);
                    }
                }
                
                ZoomAndPanScene zoomAndPanScript = Camera.main.GetComponent<ZoomAndPanScene>();
                // The hint appears when the camera is closer than the arrow distance or the picker
                // is open; while the picker is open its text is empty.
                if (zoomAndPanScript.currentCameraPreset.distance < zoomAndPanScript.showArrowsAtDistance || colorPickerScript != null)
                    GUI.Label(new Rect(x, y + size - UIUtils.dialogButtonHeight / 3, size, UIUtils.dialogButtonHeight / 3), (colorPickerScript == null ? "COLORS >" : String.Empty), UIUtils.LabelStyleSmallHint);
                
                x += size + 2 * margin;
                // The same brush.hardness value is labelled Hardness in brush mode and Opacity in
                // fill mode.
                GUI.Label(new Rect(x, y, w, h*2), TextManager.GetText(paintMode == PaintModes.Brush ? "Hardness" : "Opacity"), UIUtils.LabelStyleWhite);
                
                // The GUI matrix is scaled so the slider draws at GUI scale; dividing the
                // rectangle by scale keeps its screen position, and the matrix is restored for
                // later controls.
                GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one * scale);
                // Hardness is limited to 0.05 through 1.0.
                brush.hardness = GUI.HorizontalSlider(new Rect(x/scale, (y + h/1.5f)/scale, 1.8f * w/scale, h/scale), brush.hardness, 0.05f, 1.0f);
                GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one); // restore the matrix
                
                y += h + 3 * margin;
                
                if (paintMode == PaintModes.Brush) {
                    GUI.Label(new Rect(x, y, w, h), TextManager.GetText("Size"), UIUtils.LabelStyleWhite);
                    GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one * scale);
                    // Size is limited to 1 through MaxBrushSize and is only shown in brush mode.
                    brush.size = GUI.HorizontalSlider(new Rect(x/scale, (y + h/1.5f)/scale, 1.8f * w/scale, h/scale), brush.size, 1, MaxBrushSize);
                    GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one); // restore the matrix
                
                    y += h/2;
                }
            }
                
            // Buttons are full dialog width in the exit dialog and half width otherwise.
            buttonWidth = showExitDialog? UIUtils.dialogButtonWidth : UIUtils.dialogButtonWidth/2;
    
            float totalAnimalControlsWidth = buttonWidth * 2 + margin * 3;
            animalControlsBoxRect = new Rect(Screen.width - totalAnimalControlsWidth - margin, margin, totalAnimalControlsWidth, (h + margin)* 2);
    
            // Without a loaded object there is no name label and no save box, and
            // saveControlsBoxRect keeps its previous value.
            if (paintedGameObject != null) {
                float animalNameWidth = Screen.width / 3;
                GUIStyle animalNameTextStyle = new GUIStyle(UIUtils.LabelStyleWhite);
                animalNameTextStyle.alignment = TextAnchor.MiddleLeft;
                GUI.Label(new Rect(2 * margin, UIUtils.dialogButtonHeight + margin, animalNameWidth, h), paintedGameObject.name, animalNameTextStyle); 
                
                float saveControlsBoxHeight = 2 * UIUtils.dialogButtonHeight + 3 * UIUtils.dialogMargin;
                // The save box sits at the bottom-left, two button heights plus margins tall.
                saveControlsBoxRect = new Rect(0, Screen.height - saveControlsBoxHeight, buttonWidth * 2 + margin * 3, saveControlsBoxHeight);
                
                if (showExitDialog) {
                    // Save then Exit; the return skips the rest of OnGUI once the scene is left.
                    if (GUI.Button(new Rect(saveControlsBoxRect.x + margin, saveControlsBoxRect.y + buttonHeight / 2 + margin, buttonWidth, buttonHeight), TextManager.GetText("Save"), UIUtils.BreedingButtonStyle)) {
                        Save();
                        Exit();
                        return;
                    } else if (GUI.Button(new Rect(saveControlsBoxRect.x + buttonWidth + 2 * margin, saveControlsBoxRect.y + buttonHeight / 2 + margin, buttonWidth, buttonHeight), TextManager.GetText("Discard"), UIUtils.BreedingButtonStyle)) {
                        Exit();
                        return;
                    }
                    // Keeps the colour picker disabled on every GUI call while the dialog is open.
                    EnableColorPicker(false);
                } else {
                    // With unsaved changes the back button opens the Save/Discard dialog;
                    // otherwise it exits at once.
                    if (MenuScriptBase.ShowBackIconButton()) {
                        if (changedAfterLastSave) {
                            showExitDialog = true;
                        } else {
                            Exit();
                        }
                    }
                    // "Saved" shows for STATUS_MSG_TIME_SECONDS after the last Save-button press.
                    if (lastSaveDateTime.AddSeconds (Constants.STATUS_MSG_TIME_SECONDS) > System.DateTime.Now)
                    {
                        GUI.Label (new Rect (saveControlsBoxRect.x + buttonWidth + margin * 2, saveControlsBoxRect.y - buttonHeight - margin, buttonWidth, buttonHeight / 2), TextManager.GetText ("Saved"), UIUtils.LabelStyleCenteredWhite);
                    }
                    if (GUI.Button (new Rect (saveControlsBoxRect.x + buttonWidth + margin * 2, saveControlsBoxRect.y + margin, buttonWidth, UIUtils.dialogButtonHeight * 2), TextManager.GetText ("Save"), UIUtils.BreedingButtonStyle)) {
                        Save();
                        // timestamp that the save was done
                        lastSaveDateTime = System.DateTime.Now;
                        // mark that last save point
                        changedAfterLastSave = false;
                    } 
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }
    
    /// <summary>
    /// Subclass hooks: whether the brush controls show, how a paint hit changes the texture, and
    /// how the result is saved and the scene left.
    /// </summary>
    protected abstract bool PaintControlsVisible { get; }
    protected abstract void DoPaint (TouchEvents currentTouchEvent, RaycastHit hit, MeshCollider meshCollider);
    protected abstract void Save ();
    protected abstract void Exit ();
}
