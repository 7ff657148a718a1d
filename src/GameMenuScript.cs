/*
 * Base for in-game menus drawn with immediate-mode GUI. A small icon at the bottom centre toggles
 * between play mode and menu mode: in play mode subclasses enable the scene's controls, and in
 * menu mode they are disabled and menu buttons are drawn. Start finds the Game object and, unless
 * the menu is already open, starts the subclass coroutine that enables controls. OnGUI runs every
 * frame and stores the icon and menu-panel rects in static fields; handleEventAtScreenPoint tests
 * those rects so other input code can ignore touches over the menu. Navigation buttons disable
 * controls, move the navigation path and then destroy this component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvviTor;
using UnityEngine;

public abstract class GameMenuScript : MenuScriptBase {
	
	protected const float top = 0.4f; 
	/// <summary>
	/// Height of the menu panel as a fraction of the screen height.
	/// </summary>
	protected const float h = 0.48f;
	protected const float dy = 0.082f;
	
	/// <summary>
	/// Static, so all menus share it; Start sets it true, and OnGUI draws nothing while it is
	/// false.
	/// </summary>
	public static bool ShowMenu = true;

    /// <summary>
    /// Screen rect of the toggle icon; OnGUI rebuilds it every frame and the static hit test reads
    /// it.
    /// </summary>
    private static Rect controlsBoxRect;

    private Texture2D controlsBoxTexture;

    protected static Rect menuItemsControlsBoxRect;

    /// <summary>
    /// Extra rects that the hit test treats as covered by the menu; a null list is allowed, and
    /// OnDestroy sets it back to null.
    /// </summary>
    protected static List<Rect> otherDialogsRects;

	/// <summary>
	/// Number of navigation nodes the back button pops: for n it calls GoBack on the path n-1
	/// times, then NavigationController.GoBack once.
	/// </summary>
	public virtual int BackButtonGoBackNumNodes
	{
		get
        {
            return 1;
        }
    }

    public GameController GameControllerScript
    {
        get
        {
            if (gameGameObject == null)
                return null;
            return gameGameObject.GetComponent<GameController>();
        }
    }
	
	/// <summary>
	/// Static menu-open flag, so it outlives this component; Start enables the controls only when
	/// it is false.
	/// </summary>
	public static bool showMenuButtons;

    protected bool hideDefaultBackButton;
	
    protected GameObject gameGameObject;

    public abstract bool BackButtonEnabled { get; }

    public override TextAnchor TitleAlignment {
		get {
			return TextAnchor.MiddleCenter;
		}
	}

    protected Light DirectionalLight
    {
        get
        {
            var lightGameObject = GameObject.Find("Lights/Directional light");
            if (lightGameObject != null)
                return lightGameObject.GetComponent<Light>();
            return null;
        }
    }
	
	protected void Start () {
        base.Start();
        ShowMenu = true;
        gameGameObject = GameObject.Find("Game");

        controlsBoxTexture = (Texture2D)Resources.Load("GUI/Menu");

        // If the menu was left open, the controls stay disabled until the icon closes it.
        if (!showMenuButtons)
        {
            StartCoroutine(EnableOtherGameControls());
        }

        // With the dark-scenes setting on, the light is switched off now and switched back on a
        // frame later by the coroutine.
        if (Settings.AppSettings.DarkScenesFixRequired && DirectionalLight != null)
        {
            DirectionalLight.enabled = false;
            StartCoroutine(TurnOnDirectionalLight());
        }
    }

    /// <summary>
    /// Clears the shared rect list, then runs the base teardown; any exception is logged and not
    /// rethrown.
    /// </summary>
    new protected void OnDestroy () {
        try
        {
            otherDialogsRects = null;
            base.OnDestroy();
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Looks the light up again after the frame wait, because Find returns null if the object is
    /// gone by then.
    /// </summary>
    IEnumerator TurnOnDirectionalLight()
    {
        yield return null;
        if (DirectionalLight != null)
        {
            DirectionalLight.enabled = true;
        }
        yield return null;
    }
	
	public abstract void DoGameOverActions ();

    public abstract IEnumerator EnableOtherGameControls ();
    
    public abstract void DisableOtherGameControls ();
	
	public void OnGUI ()
    {
		
		try
		{

            // Nothing is drawn while destroying is set, during the first second after the level
            // loads, or while ShowMenu is false.
            if (destroying)
            {
                return;
            }

            if (Time.timeSinceLevelLoad < 1)
                return;

			if (!ShowMenu)
				return;

            Color oldColor = GUI.color;

            // In play mode the controls are drawn at the configured opacity; the previous GUI
            // colour is put back at the end.
            if (!showMenuButtons)
            {
                GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, Settings.ControlsSettings.Opacity);
            }
			
			// The icon side is 64 points times GUIScale and its top sits at height minus size/1.6.
			// At scale 1 on 1920x1080 the rect is (928, 1040, 64, 64), so 24 pixels lie below the
			// screen edge.
			var controlsSize = 64*UIUtils.GUIScale;
			controlsBoxRect = new Rect ((Screen.width-controlsSize)/2, Screen.height-controlsSize/1.6f, controlsSize, controlsSize);

		    var dialogWidthDetails = MenuScriptBase.PointsForWidth(MenuButtonWidthType.Short);
		    const float dialogHeigthCoeffDetails = h;
            // Menu panel for the hit test: short-button width, centred, with its top at 39.5% of
            // the height and a height of h (48%) of the screen.
            menuItemsControlsBoxRect = new Rect ((Screen.width - dialogWidthDetails)/2, Screen.height*0.395f, dialogWidthDetails, Screen.height*dialogHeigthCoeffDetails);
			
			GUI.DrawTexture(controlsBoxRect, controlsBoxTexture);

            var styleEditBox = new GUIStyle();
            styleEditBox.fontSize = (int)(controlsBoxRect.width/4);
            styleEditBox.alignment = TextAnchor.MiddleCenter;
            styleEditBox.normal.textColor = new Color(0.2f, 0.4f, 0.8f, 1.0f);

			// A click flips the mode: opening disables the controls at once, while closing
			// re-enables them through the coroutine over later frames.
			if (GUI.Button(controlsBoxRect, string.Empty, styleEditBox))
			{
				showMenuButtons = !showMenuButtons;

                if (showMenuButtons)
                {
                    DisableOtherGameControls();
                }
                else
                {
                    StartCoroutine(EnableOtherGameControls());
                }
			}

            // The Pause/Resume button is drawn only while the menu is closed and either the game
            // is paused or the ShowPauseButton setting is on.
            var showPauseResumeButton = false;
            if (showMenuButtons)
            {
                showPauseResumeButton = GameControllerScript != null && GameControllerScript.GameState < GameStates.EndGame;
				DrawMenuButtons();
                DrawGameMenuButtons();
            }
            else if (GameControllerScript!=null && GameControllerScript.IsPaused)
            {
                showPauseResumeButton = true;
            }
            else if (Settings.AppSettings.ShowPauseButton)
            {
                showPauseResumeButton = true;
            }
            if (showPauseResumeButton && !showMenuButtons)
            {
                DrawPauseResumeButton();
            }

            GUI.color = oldColor;
		}
		catch (Exception e)
		{
			Debug.Log (e);
		}
	}

    /// <summary>
    /// Both the label and the action follow IsPaused, so a single button toggles between pausing
    /// and resuming.
    /// </summary>
    void DrawPauseResumeButton()
    {
        if (GameControllerScript != null)
        {
            if (ShowMenuButton(0.075f, 0.05f, MenuButtonWidthType.Micro, GameControllerScript.IsPaused ? TextManager.GetText("RESUME") : TextManager.GetText("PAUSE")))
            {
                if (GameControllerScript.IsPaused)
                {
                    GameControllerScript.Resume();
                }
                else
                {
                    GameControllerScript.Pause();
                }
            }
        }
    }

    void DrawMenuButtons()
    {
        // The back icon needs both the subclass opt-in and navigation history; a subclass can also
        // suppress it with hideDefaultBackButton.
        bool showBackButton = BackButtonEnabled && NavigationController.CanGoBack;
        if (showBackButton && !hideDefaultBackButton && ShowBackIconButton())
        {
            // Order matters: close the menu flag, pop the extra path nodes, go back, disable this
            // menu's controls, and finally remove the component at once so it draws nothing more.
            showMenuButtons = false;
            for (int i = 1; i < BackButtonGoBackNumNodes; i++)
            {
                MenuNavigationPath.NavigationPath.GoBack();
            }
            NavigationController.GoBack(true);
            DisableOtherGameControls();
			Component.DestroyImmediate(this);
        }
    }

    /// <summary>
    /// Draws a button for child node index of the current navigation node, using a
    /// "&lt;label&gt;Button" texture or, if none loads, a text button. X is centre + (index -
    /// numButtons/2)*1.5*width + spacing. With 3 buttons of width 100 on a 1000-wide screen, the
    /// indices land at 275, 425 and 575, each plus the spacing.
    /// </summary>
    protected void ShowIconButtonWithGoNextAction(float y, int index, int numButtons)
    {
        var childNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[index];
        var iconTextureName = childNode.Value.label + "Button";
        Texture2D iconTexture = (Texture2D)Resources.Load(Paths.BuiltInGUITexturePath(iconTextureName));

        float buttonWidth = UIUtils.IconButtonWidthHeight;
        float buttonHeight = buttonWidth;

        float panelCenterX = Screen.width/2;
        float buttonX = panelCenterX + (index - numButtons/2.0f)*(buttonWidth*1.5f) + DistanceBetweenIconButtons(1);
        
        Rect rect = new Rect(buttonX, y, buttonWidth, buttonHeight);

        string buttonLabel = (iconTexture == null)? childNode.Value.label: string.Empty;

        // With an icon, the button is invisible and the texture is drawn over it afterwards; a
        // click returns before that because the component is already destroyed.
        if (GUI.Button (rect, buttonLabel, (iconTexture != null)? UIUtils.InvisibleButtonStyle: UIUtils.ButtonStyle))
        {
            DisableOtherGameControls();
            NavigationController.GoNext(index);
			Component.DestroyImmediate(this);
            return;
        }
        if (iconTexture!=null)
        {
            GUI.DrawTexture(rect, iconTexture);
        }
    }

    protected virtual void DrawGameMenuButtons()
    {
    }

    /// <summary>
    /// Missing parts are skipped by null checks; an exception is logged and stops the remaining
    /// steps.
    /// </summary>
    public void DefaultEnableOtherGameControls() {
	    try
	    {
            // The animal object is found by the selected name in the game parameters, and its
            // ControlsScript is enabled only if it has one.
            var animal = GameObject.Find(NavigationController.GameParams.SelectedAnimalName);
            if (animal != null && animal.GetComponent<ControlsScript>() != null)
            {
                animal.GetComponent<ControlsScript>().enabled = true;
            }

	        ZoomAndPanScene zoomAndPanScene = Camera.main.transform.GetComponent<ZoomAndPanScene> ();
            if (zoomAndPanScene != null)
            {
                zoomAndPanScene.UserInteractionEnabled = true;
            }

	        TakeSnapshotScript takeSnapshotScript = Camera.main.transform.GetComponent<TakeSnapshotScript> ();
            if (takeSnapshotScript != null)
            {
                takeSnapshotScript.enabled = true;
            }

            if (GameControllerScript != null)
            {
                GameControllerScript.GameMessagesEnabled = true;
            }
	    }
	    catch (Exception e)
	    {
			Debug.Log (e);
		}
    }
    
    /// <summary>
    /// Turns off the same four things the enable method turns on: the animal controls, zoom/pan
    /// interaction, snapshots and game messages.
    /// </summary>
    public void DefaultDisableOtherGameControls () {
	    try
	    {
            var animal = GameObject.Find(NavigationController.GameParams.SelectedAnimalName);
            if (animal != null && animal.GetComponent<ControlsScript>() != null)
            {
                animal.GetComponent<ControlsScript>().enabled = false;
            }

            ZoomAndPanScene zoomAndPanScene = Camera.main.transform.GetComponent<ZoomAndPanScene>();
            if (zoomAndPanScene != null)
            {
                zoomAndPanScene.UserInteractionEnabled = false;
            }

            TakeSnapshotScript takeSnapshotScript = Camera.main.transform.GetComponent<TakeSnapshotScript>();
            if (takeSnapshotScript != null)
            {
                takeSnapshotScript.enabled = false;
            }

            if (GameControllerScript != null)
            {
                GameControllerScript.GameMessagesEnabled = false;
            }
	    }
	    catch (Exception e)
	    {
			Debug.Log (e);
		}
    }
	
	void Update () {
    }

    /// <summary>
    /// Flips y to turn a screen point (origin bottom-left) into GUI coordinates (origin top-left):
    /// at height 1080, y=20 becomes 1060. The point counts if it hits the icon, the menu panel
    /// while it is open, or any registered dialog rect, all as drawn in the last OnGUI. Returns
    /// false after logging an exception.
    /// </summary>
    public static bool handleEventAtScreenPoint (Vector2 point) {
        try
        {
            Vector2 p = new Vector2(point.x, Screen.height - point.y);
            bool result = controlsBoxRect.Contains(p) || (showMenuButtons && menuItemsControlsBoxRect.Contains(p));
            if (result)
            {
                return true;
            }

            bool isOverOtherDialogRect = false;
            if (otherDialogsRects != null)
            {
                foreach (var r in otherDialogsRects)
                {
                    isOverOtherDialogRect = isOverOtherDialogRect || r.Contains(p);
                }
            }

            return result ? true : isOverOtherDialogRect;
        }
        catch (Exception e)
        {
            Debug.Log (e);
        }
        return false;
    }
}
