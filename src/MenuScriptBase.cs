/*
 * Abstract base for the game's immediate-mode GUI menus. It turns screen fractions and UIUtils
 * scaling into rectangles for titles, buttons, icon buttons and dialog areas. Menus move between
 * scenes through MenuNavigationPath and NavigationController, and a menu can act as a modal over a
 * parentScript. Start disables that parent and OnDestroy re-enables it, so modals close by
 * destroying themselves. Shared state includes a lazily built background texture that OnDestroy
 * frees, a pending parentalControl that gates URL opening, and a destroying flag that stops new
 * coroutines once teardown begins.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public abstract class MenuScriptBase : MonoBehaviour {
	protected const float hBase = 0.1f;
    protected const float vStep = 0.08f;
	/// <summary>
	/// Set at the start of OnDestroy; StartCoroutineSafe and SaveCachedImageAsync check it and
	/// start no coroutine after teardown begins.
	/// </summary>
	protected bool destroying = false;
    /// <summary>
    /// When set, this menu is modal: the parent is switched off in Start and back on in OnDestroy.
    /// </summary>
    public MonoBehaviour parentScript = null;

    protected ParentalControl parentalControl = null;

    /// <summary>
    /// Built on first use by DrawYellowBackground and destroyed in OnDestroy, because a
    /// runtime-created Texture2D is not released with the component.
    /// </summary>
    private Texture2D scrollBackgroundTexture;
    
    abstract public TextAnchor TitleAlignment { get; }
    
    protected void Start() {
		// Turning off useGUILayout skips Unity's layout pass, which is possible because every
		// control here uses an explicit Rect.
		useGUILayout = false;
        if (parentScript != null) {
    		parentScript.enabled = false;
        }
    }

    protected void OnDestroy() {
    	try {
			destroying = true;
	   		
	   		if (scrollBackgroundTexture != null ) {
                Destroy(scrollBackgroundTexture);
                scrollBackgroundTexture = null;
	   		}       
	   		 
	        if (parentScript != null) {
	    		parentScript.enabled = true;
	        }
    	} catch (System.Exception e) {
    		// Errors are logged, not rethrown, so teardown cannot fail part-way.
    		Debug.Log(e);
    	}
    }


    public bool Modal { 
        get {
        	return parentScript != null;
        }
    }    

    protected bool ParentalControlMode {
       get {
       		// True while OpenURLwithParentalControls has a check pending, until
       		// ShowParentalControl sees it solved or canceled.
       		return parentalControl != null ? true : false;
       }
    }

    protected GUIStyle TitleStyle {
        get {
            // Builds a fresh copy of the skin label on each call, so changing it leaves GUI.skin
            // untouched. Its size is 1.4 times the scaled base font.
            GUIStyle localLabelStyle = new GUIStyle(GUI.skin.label);
            localLabelStyle.alignment = TitleAlignment;
            localLabelStyle.normal.textColor = Color.white;
            localLabelStyle.fontSize = Mathf.RoundToInt(UIUtils.FontSize * UIUtils.GUIScale * 1.4f);
            return localLabelStyle;
        }
    }

    /// <summary>
    /// Returns the button width in screen pixels for a size class, e.g. Normal at GUIScale 2 gives
    /// 640. ScreenWide divides by GUIScale and multiplies back, so it always comes to 75% of the
    /// screen width. An enum value with no case gives 0.
    /// </summary>
    public static int PointsForWidth(MenuButtonWidthType menuButtonWidthType) {
        float w = 0.0f;
        switch (menuButtonWidthType) {
            case MenuButtonWidthType.Micro:
                w = 50.0f;
                break;
            case MenuButtonWidthType.Mini:
                w = 110.0f;
                break;
            case MenuButtonWidthType.Short:
                w = 200.0f;
                break;
            case MenuButtonWidthType.Normal:
                w = 320.0f;
                break;
            case MenuButtonWidthType.Wide:
                w = 400.0f;
                break;
            case MenuButtonWidthType.ScreenWide:
                w = Screen.width * 0.75f / UIUtils.GUIScale;
                break;
        }
        w *= UIUtils.GUIScale;
        return Mathf.RoundToInt(w);
    }

    public static float ButtonHeight {
        get {
            return UIUtils.dialogButtonHeight;
        }
    }

    /// <summary>
    /// Centred box covering 92% by 82% of the screen. For a 1000x800 screen it is x 40, y 72, w
    /// 920, h 656.
    /// </summary>
    protected Rect DialogRect {
        get {
            float w = Screen.width * 0.92f;
            float h = Screen.height * 0.82f;
            float x = (Screen.width-w)/2;
            float y = (Screen.height-h)/2;
            Rect r = new Rect(x, y, w, h);
            return r;
        }
    }
    protected float ArrowWH {
        get {
            // Arrow size is 8% of the dialog height, e.g. 52.48 for the 656-pixel dialog above.
            return vStep * DialogRect.height;
        }
    }

    protected Rect ItemsRect {
        get {
            Rect r = DialogRect;
            // Height leaves room below for the button row, a margin and one arrow.
            float h = r.height - UIUtils.dialogButtonHeight - UIUtils.dialogMargin -ArrowWH;
            // Leaves two arrow widths on the left and one on the right for scroll arrows, and
            // starts half an arrow below the dialog top.
            Rect itemsRect = new Rect(r.x + 2 * ArrowWH, r.y + 0.5f * ArrowWH, r.width - 3.0f * ArrowWH, h);
            return itemsRect;
        }
    }

    protected void ShowTitleLabel(string title) {
        GUI.Label(new Rect(Screen.width * hBase, Screen.height * hBase, Screen.width * 0.8f, Screen.height * 0.11f), title, TitleStyle);
    }

    protected void ShowTitleLabelMultiline(string title) {
        GUI.Label(new Rect(Screen.width * hBase, Screen.height * hBase, Screen.width * 0.8f, Screen.height * 0.22f), title, TitleStyle);
    }

    /// <summary>
    /// Each centred overload puts the button mid-screen horizontally, with its top at yCoeff of the
    /// screen height. One row is 6.5% of the screen height.
    /// </summary>
    protected bool ShowMenuButton(float yCoeff, MenuButtonWidthType menuButtonWidthType, string title) {
        int w = PointsForWidth(menuButtonWidthType);
        return GUI.Button(new Rect((Screen.width - w)/2, Screen.height * yCoeff, w, Screen.height * 0.065f), title, UIUtils.ButtonStyle);
    }
    /// <summary>
    /// numRows multiplies the height, so a value of 2 fits two text lines.
    /// </summary>
    protected bool ShowMenuButton(float yCoeff, MenuButtonWidthType menuButtonWidthType, string title, int numRows) {
        int w = PointsForWidth(menuButtonWidthType);
        return GUI.Button(new Rect((Screen.width - w)/2, Screen.height * yCoeff, w, Screen.height * 0.065f * numRows), title, UIUtils.ButtonStyle);
    }
    /// <summary>
    /// Selected picks the highlighted segmented style, which lets a row of these buttons act as a
    /// tab selector.
    /// </summary>
    protected bool ShowMenuButton(float yCoeff, MenuButtonWidthType menuButtonWidthType, string title, int numRows, bool selected) {
        int w = PointsForWidth(menuButtonWidthType);
		return GUI.Button(new Rect((Screen.width - w)/2, Screen.height * yCoeff, w, Screen.height * 0.065f * numRows), title, (!selected ? UIUtils.SegmentedControlStyle : UIUtils.SegmentedControlStyleSelected));
    }

    protected bool ShowMenuButton(float yCoeff, MenuButtonWidthType menuButtonWidthType, string title, bool selected) {
        int w = PointsForWidth(menuButtonWidthType);
		return GUI.Button(new Rect((Screen.width - w)/2, Screen.height * yCoeff, w, Screen.height * 0.065f), title, (!selected ? UIUtils.SegmentedControlStyle : UIUtils.SegmentedControlStyleSelected));
    }

	/// <summary>
	/// The xCoeff overloads place the left edge at that fraction of the screen width instead of
	/// centring.
	/// </summary>
	protected bool ShowMenuButton(float xCoeff, float yCoeff, MenuButtonWidthType menuButtonWidthType, string title, bool selected) {
        int w = PointsForWidth(menuButtonWidthType);
		return GUI.Button(new Rect(Screen.width * xCoeff, Screen.height * yCoeff, w, Screen.height * 0.065f), title, (!selected ? UIUtils.SegmentedControlStyle : UIUtils.SegmentedControlStyleSelected));
    }   
    protected bool ShowMenuButton(float xCoeff, float yCoeff, MenuButtonWidthType menuButtonWidthType, string title) {
        int w = PointsForWidth(menuButtonWidthType);
        return GUI.Button(new Rect(Screen.width * xCoeff, Screen.height * yCoeff, w, Screen.height * 0.065f), title, UIUtils.ButtonStyle);
    }   
    protected bool ShowMenuButton(float xCoeff, float yCoeff, MenuButtonWidthType menuButtonWidthType, string title, int numRows) {
        int w = PointsForWidth(menuButtonWidthType);
        return GUI.Button(new Rect(Screen.width * xCoeff, Screen.height * yCoeff, w, Screen.height * 0.065f * numRows), title, UIUtils.ButtonStyle);
    }
    /// <summary>
    /// Here width is a fraction of the screen width, not a size class.
    /// </summary>
    protected bool ShowMenuButton(float xCoeff, float yCoeff, float width, string title, GUIStyle buttonStyle) {
        float w = Screen.width * width;
        return GUI.Button(new Rect(Screen.width * xCoeff, Screen.height * yCoeff, w, Screen.height * 0.065f), title, buttonStyle);
    }   

    /// <summary>
    /// Height counts rows as above. When a hint is given, it is drawn at the hint offset before the
    /// button, so the button is drawn over it.
    /// </summary>
    protected bool ShowMenuButton(float xCoeff, float yCoeff, float width, float height, string title, GUIStyle buttonStyle, string hint, float hintXOffset, float hintYOffset) {
        float w = Screen.width * width;
        if (!string.IsNullOrEmpty(hint)) {
	        // Works on a copy of the shared LabelStyle, so the font size reduction and alignment
	        // stay local to this call.
	        GUIStyle style = new GUIStyle(UIUtils.LabelStyle);
	        style.alignment = TextAnchor.MiddleCenter;
	        style.fontSize = Mathf.FloorToInt(style.fontSize * 0.92f);
	        Color oldTextColor = style.normal.textColor;
	        style.normal.textColor = new Color(0, 0, 0, 0.3f);
	        // First pass draws a translucent black copy slightly lower, as a drop shadow under the
	        // hint text.
	        GUI.Label(new Rect(Screen.width * (xCoeff + hintXOffset), Screen.height * (yCoeff + hintYOffset + 0.002f), w, Screen.height * 0.065f * height), hint, style);
	        // Putting the style's own colour back makes the second pass draw the hint in its
	        // normal colour.
	        style.normal.textColor = oldTextColor;
	        GUI.Label(new Rect(Screen.width * (xCoeff + hintXOffset), Screen.height * (yCoeff + hintYOffset), w, Screen.height * 0.065f * height), hint, style);
	    }
        return GUI.Button(new Rect(Screen.width * xCoeff, Screen.height * yCoeff, w, Screen.height * 0.065f * height), title, buttonStyle);
    }   

    public static float IconButtonWidthHeight(float scale) {
        return UIUtils.IconButtonWidthHeight * scale;
    }  
    protected float DistanceBetweenIconButtons(float scale) {
        return IconButtonWidthHeight(scale) * 0.25f;
    }   

    /// <summary>
    /// Picks the texture from the label of the current navigation node's child, e.g. "My Horses"
    /// becomes "MyHorsesButton". The index must be a valid child position.
    /// </summary>
    protected bool ShowIconButton(float x, float y, float scale, int index) {
    	Node<MenuNavigationItem> itemNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[index];
		string itemButtonTextureName = itemNode.Value.label.Replace(" ", string.Empty) + "Button";
        return ShowIconButton(x, y, scale, itemButtonTextureName);
    }

    /// <summary>
    /// Loads the texture on every call. The width keeps its aspect ratio, e.g. a 200x100 texture at
    /// height 80 is 160 wide. A missing texture leaves a square invisible button that can still be
    /// clicked.
    /// </summary>
    public static bool ShowIconButton(float x, float y, float scale, string buttonTextureName) {

        Texture2D buttonTexture = (Texture2D) Resources.Load(Paths.BuiltInGUITexturePath(buttonTextureName));
        float h = IconButtonWidthHeight(scale);
        float w = buttonTexture != null ? (buttonTexture.width * h) / ((float)buttonTexture.height * 1.0f) : h;
        
        Rect r = new Rect(x, y, w, h);
        bool pressed = false;
        // The invisible button handles the click and the texture is drawn over the same rect
        // afterwards.
        if (GUI.Button(r, string.Empty, UIUtils.InvisibleButtonStyle)) {
            pressed = true;
        }
        
        if (buttonTexture != null) {
            GUI.DrawTexture(r, buttonTexture, ScaleMode.ScaleToFit);
        }

        return pressed;
    }


    /// <summary>
    /// Same as the static icon button, plus a centred white count drawn only when badgeNumber is
    /// above zero.
    /// </summary>
    protected bool ShowIconButton(float x, float y, float scale, string buttonTextureName, int badgeNumber) {

        Texture2D buttonTexture = (Texture2D) Resources.Load(Paths.BuiltInGUITexturePath(buttonTextureName));
        float h = IconButtonWidthHeight(scale);
        float w = buttonTexture != null ? (buttonTexture.width * h) / ((float)buttonTexture.height * 1.0f) : h;
        
        Rect r = new Rect(x, y, w, h);
        bool pressed = false;
        if (GUI.Button(r, string.Empty, UIUtils.InvisibleButtonStyle)) {
            pressed = true;
        }
        
        if (buttonTexture != null) {
            GUI.DrawTexture(r, buttonTexture, ScaleMode.ScaleToFit);
        }

        if (badgeNumber > 0) {
        	// Shifts the number up by one twelfth of the icon height.
        	GUI.Label(new Rect(r.x, r.y - r.height/12.0f, r.width, r.height), badgeNumber.ToString(), UIUtils.LabelStyleCenteredWhite);
	    }

        return pressed;
    }
    
    protected bool ShowIconButtonCentered(float x, float y, float scale, string buttonTextureName) {

        Texture2D buttonTexture = (Texture2D) Resources.Load(Paths.BuiltInGUITexturePath(buttonTextureName));
        float h = IconButtonWidthHeight(scale);
        float w = buttonTexture != null ? (buttonTexture.width * h) / ((float)buttonTexture.height * 1.0f) : h;
       
        // Here x and y mark the icon's centre, not its top-left corner.
        Rect r = new Rect(x - w/2.0f, y - h/2.0f, w, h);
        bool pressed = false;
        if (GUI.Button(r, string.Empty, UIUtils.InvisibleButtonStyle)) {
            pressed = true;
        }
        
        if (buttonTexture != null) {
            GUI.DrawTexture(r, buttonTexture, ScaleMode.ScaleToFit);
        }
        return pressed;
    }

    protected bool ShowBackButton(string title) {
        // Back button at 9% from the left and 90% down, with the smallest width class.
        return ShowMenuButton(0.09f, 0.9f, MenuButtonWidthType.Micro, title);
    } 

    public static bool ShowBackIconButton() {
    	float scale = 1.0f;
    	float iconButtonWH = IconButtonWidthHeight(scale);
    	// Centres the icon on 11% of the screen width and leaves a gap of one tenth of its height
    	// above the bottom edge.
    	return ShowIconButton( 0.11f * Screen.width - UIUtils.IconButtonWidthHeight/2.0f, Screen.height - iconButtonWH * 1.1f, scale, "BreedingGUISkin/Back");
    }   

    public static bool ShowBackIconButton(float x) {
    	float scale = 1.0f;
    	float iconButtonWH = IconButtonWidthHeight(scale);
    	return ShowIconButton(x, Screen.height - iconButtonWH * 1.1f, scale, "BreedingGUISkin/Back");
    }   

    /// <summary>
    /// The node must be made current before LoadCurrentScene, which loads the scene for the current
    /// node. This component destroys itself only when there is no scene change: an empty scene
    /// name, or the scene already active. Otherwise it stays in place.
    /// </summary>
    protected void LoadMenu(Node<MenuNavigationItem> itemNode) {
        MenuNavigationPath.NavigationPath.currentNode = itemNode;
        NavigationController.LoadCurrentScene();
        if (string.IsNullOrEmpty(itemNode.Value.sceneName) || (string.Equals(SceneManager.GetActiveScene().name, itemNode.Value.sceneName))) {
            DestroyImmediate(this);
        }
    }  

	protected void DefaultGoBack() {
        if (Modal) {
            // A modal only needs to destroy itself, since OnDestroy re-enables the parent menu.
            DestroyImmediate(this);
        } else {
            LoadPreviousMenuScene();
        }
    }  

    protected void LoadPreviousMenuScene() {
        NavigationController.GoBack();
        DestroyImmediate(this);
    }  

	/// <summary>
	/// False when the scene has no config, or its animalsCreated flag is not set.
	/// </summary>
	protected bool AnimalsCreated(string sceneName) {
	 	SceneConfig sceneConfig = SpritePackages.LoadSceneConfig(sceneName);
		if (sceneConfig == null || (sceneConfig != null && !sceneConfig.animalsCreated)) {
			return false;
		}
		return true;
	}
 
	public void DrawYellowBackground() {
		DrawYellowBackground(0.82f);
	}
	
	/// <summary>
	/// wPercent is the width as a screen fraction before subtracting a margin on each side. The box
	/// runs from 20% to 87% of the screen height.
	/// </summary>
	public void DrawYellowBackground(float wPercent) {
        if (scrollBackgroundTexture == null) {
    		scrollBackgroundTexture = new Texture2D(64, 64);
            PaintUtils.Paint(scrollBackgroundTexture, (Color32)new Color(0.9f, 0.82f, 0.67f, 0.9f));
        }
        float m = UIUtils.dialogMargin;
        float w = Screen.width * wPercent - 2 * m;
        float h = Screen.height * 0.67f;
        float x = (Screen.width - w)/2.0f;
        float y = Screen.height * 0.2f;
        Rect r = new Rect(x, y, w, h);
        // Copies the shared box style so that setting its background does not affect other boxes.
        GUIStyle boxStyle = new GUIStyle(UIUtils.BoxStyle);
        boxStyle.normal.background = scrollBackgroundTexture;
        GUI.Box(r, string.Empty, boxStyle);
    }

    protected void ShowLoggedInPlayerInfoButton() {
      	// Shown only for a logged-in player, i.e. a non-empty API token.
      	if (!string.IsNullOrEmpty(ApiClient.Token)) {
            if (GUI.Button(new Rect(0, 0, UIUtils.dialogButtonWidth, UIUtils.IconButtonWidthHeight * 0.8f), string.Empty, UIUtils.ButtonStyle)) {
    			// Reuses an existing info component on this object, so repeated taps do not stack
    			// duplicates.
    			PlayerInfoMenuScript playerInfoMenuScript = gameObject.GetComponent<PlayerInfoMenuScript>();
    			if (playerInfoMenuScript == null) {
                 	playerInfoMenuScript = gameObject.AddComponent<PlayerInfoMenuScript>();
    			}
    			// Passes player 0 and makes this menu its parentScript.
    			playerInfoMenuScript.playerId = 0;
    			playerInfoMenuScript.parentScript = this;
            }
    	}
    }

    /// <summary>
    /// Call only while ParentalControlMode is true; parentalControl is dereferenced without a null
    /// check. Meant to be called every GUI frame.
    /// </summary>
    protected void ShowParentalControl() {
       parentalControl.OnGUI();
       if (parentalControl.Solved) {
            // The URL opens only after the check is solved. The hook then runs, and clearing the
            // field ends the parental-control mode.
            Application.OpenURL(parentalControl.Url);
            OnParentalControlSolved();
            parentalControl = null;
       } else if (parentalControl.Canceled) {
       		parentalControl = null;
       }
    }

    /// <summary>
    /// Override to react after a solved check opens its URL; the base does nothing.
    /// </summary>
    protected virtual void OnParentalControlSolved() {
    }

	public void OpenURLwithParentalControls(string url) {
        // Only stores the pending check; nothing opens until ShowParentalControl sees it solved.
        parentalControl = new ParentalControl(url);
	}

    /// <summary>
    /// Stops camera zoom/pan input and turns off the snapshot script, e.g. while a menu covers the
    /// scene. ShowZoomAndSnapshotScripts undoes this. A missing main camera only logs an error.
    /// </summary>
    public void HideZoomAndSnapshotScripts() {
    	try {
        	ZoomAndPanScene zoomAndPanScene = Camera.main.GetComponent<ZoomAndPanScene>();
        	if (zoomAndPanScene != null) {
          		zoomAndPanScene.UserInteractionEnabled = false;
        	}

            MonoBehaviour takeSnapshotScript = Camera.main.GetComponent<TakeSnapshotScript>();
            if (takeSnapshotScript != null) {
                takeSnapshotScript.enabled = false;
            }
    	} catch (System.Exception e) {
    		Debug.Log(e);
    	}
    }

    public void ShowZoomAndSnapshotScripts() {
    	try {
        	ZoomAndPanScene zoomAndPanScene = Camera.main.GetComponent<ZoomAndPanScene>();
        	if (zoomAndPanScene != null) {
          		zoomAndPanScene.UserInteractionEnabled = true;
        	}

            MonoBehaviour takeSnapshotScript = Camera.main.GetComponent<TakeSnapshotScript>();
            if (takeSnapshotScript != null) {
                takeSnapshotScript.enabled = true;
            }
    	} catch (System.Exception e) {
    		Debug.Log(e);
    	}
    }


    /// <summary>
    /// Returns null when teardown has begun or starting fails, so callers must allow for a null
    /// Coroutine.
    /// </summary>
    protected Coroutine StartCoroutineSafe(IEnumerator e) {
        try {
            if (!destroying) {
                return StartCoroutine(e);
            }
        } catch (System.Exception ex) {
            Debug.Log(ex);
        }
        return null;
    }

    protected Texture2D LoadCachedImage(ListItemImageTypes cachedImageType, string name) {
        string url = Paths.ListItemImageCachePath(cachedImageType, name);
        // Builds the cache path from the image type and name, then loads it through TextureLoader.
        return TextureLoader.CreateLinearTexture(url, true);
    }

    /// <summary>
    /// Fire-and-forget: the caller gets no signal when the save ends or fails.
    /// </summary>
    protected void SaveCachedImageAsync(ListItemImageTypes cachedImageType, string name, byte[] imageBytes) {
        try {
            if (!destroying) {
                StartCoroutineSafe(SaveCachedImageCoroutine(cachedImageType, name, imageBytes));
            }
        } catch (System.Exception e) {
            Debug.Log(e);
        }
    }

    protected IEnumerator SaveCachedImageCoroutine(ListItemImageTypes cachedImageType, string name, byte[] imageBytes) {
        // Yields once first, so the disk write happens on a later frame and not inside the
        // caller's frame.
        yield return null;
        try {
            SpritePackages.SaveCachedImage(cachedImageType, name, imageBytes);
        } catch (System.Exception e) {
            Debug.Log(e);
        }
        yield return null;
    }
}
