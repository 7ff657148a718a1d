/*
 * Draws the competition hub menu with Unity's immediate-mode GUI: a background picked by the
 * current navigation node, a title, a PLAY button, a row of three buttons and a discussions icon.
 * Start loads the background before OnGUI redraws each frame. Each button moves the shared
 * navigation path to a fixed child of the current node (0 create, 1 play, 2 results, 3 news, 4
 * discussions), loads that node's scene and destroys this component at once.
 */
using UnityEngine;
using EvviTor;

public class CompetitionMainMenuScript : MenuScriptBase {

	protected const float dy = 0.082f;
	private Texture2D backgroundTexture;

	public CompetitionMainMenuScript () : base () { }

	public override TextAnchor TitleAlignment {
		get { return TextAnchor.MiddleCenter; }
	}

	// Use this for initialization
	void Start () {

		base.Start ();

		// The background name comes from the current navigation node; when it is null or empty no
		// texture is loaded and OnGUI skips the background.
		string bkgImNm = MenuNavigationPath.NavigationPath.currentNode.Value.backgroundImageName;
		if (!string.IsNullOrEmpty (bkgImNm)) {
			backgroundTexture = (Texture2D)Resources.Load (Paths.BuiltInGUITexturePath (bkgImNm));
		}

		HideZoomAndSnapshotScripts ();

		NavigationController.CurrentSearchListItems = null;
	}

	private void OnGUI() {
		
		try
		{
			if (backgroundTexture != null)
			{
				// The texture is drawn taller than the screen and centered vertically, so it
				// overflows top and bottom equally; on a 768-pixel-high screen it is 1024 high and
				// starts at y = -128.
				float bkgTextureHeight = Screen.height / 0.75f;
				GUI.DrawTexture(new Rect(0, (Screen.height - bkgTextureHeight) / 2, Screen.width, bkgTextureHeight),
				                backgroundTexture, ScaleMode.StretchToFill);
			}
			
			// After destruction has begun only the background is drawn; the title and buttons are
			// skipped.
			if(destroying) {
				return;
			}
			
			ShowTitleLabel (MenuNavigationPath.NavigationPath.currentNode.Value.label);
			
			float playY = .55f * Screen.height;
			
			float buttonsYposition = 0.72f * Screen.height;

			float createButtonWidth = MenuScriptBase.PointsForWidth (MenuButtonWidthType.Mini) * 1.2f;
			float smallerButtonsWidth = MenuScriptBase.PointsForWidth (MenuButtonWidthType.Mini) * 0.9f;

			// The three buttons sit side by side with two margins between them, and the row is
			// centered; with a Mini width of 100 and a margin of 10 the row is 120 + 10 + 90 + 10
			// + 90 = 320 wide.
			float totalWBtns = createButtonWidth + UIUtils.dialogMargin + smallerButtonsWidth + UIUtils.dialogMargin + smallerButtonsWidth;

			Rect createButtonRect = new Rect ((Screen.width - totalWBtns) / 2, buttonsYposition, 
			                                  createButtonWidth, UIUtils.dialogButtonHeight);
			Rect resultsButtonRect = new Rect (createButtonRect.xMax + UIUtils.dialogMargin, buttonsYposition, 
			                                   smallerButtonsWidth, UIUtils.dialogButtonHeight);
			Rect newsButtonRect = new Rect (resultsButtonRect.xMax + UIUtils.dialogMargin, buttonsYposition, 
			                                smallerButtonsWidth, UIUtils.dialogButtonHeight);

			if(GUI.Button(createButtonRect, "Create | Manage", UIUtils.ButtonRoundedLeftOnlyStyle)) {
				NavigationController.GameParams.SelectedGameType = GameTypes.CreateCompetition;
				MenuNavigationPath.NavigationPath.currentNode = 
					MenuNavigationPath.NavigationPath.currentNode.ChildNodes [0];
				NavigationController.LoadCurrentScene ();
				// The component removes itself right after the scene load starts and returns, so
				// the rest of this OnGUI pass draws nothing against the changed navigation node.
				DestroyImmediate (this);
				return;
			}

			float playButtonW = MenuScriptBase.PointsForWidth (MenuButtonWidthType.Normal) /2;
			if (GUI.Button (new Rect ((Screen.width - playButtonW) / 2, playY, playButtonW, UIUtils.dialogButtonHeight * 1.3f), 
			                "PLAY", UIUtils.ButtonStyle)) {
				NavigationController.GameParams.SelectedAnimalTypeForGame = AnimalTypes.Horse;
				MenuNavigationPath.NavigationPath.currentNode = 
					MenuNavigationPath.NavigationPath.currentNode.ChildNodes [1];
				NavigationController.LoadCurrentScene ();
				DestroyImmediate (this);
				return;
			}

			if(GUI.Button(resultsButtonRect, "Results", UIUtils.ButtonSquareStyle)) {
				MenuNavigationPath.NavigationPath.currentNode = 
					MenuNavigationPath.NavigationPath.currentNode.ChildNodes [2];
				NavigationController.LoadCurrentScene ();
				DestroyImmediate (this);
				return;
			}

			if (GUI.Button (newsButtonRect, "News", UIUtils.ButtonRoundedRightOnlyStyle)) {
				MenuNavigationPath.NavigationPath.currentNode = 
					MenuNavigationPath.NavigationPath.currentNode.ChildNodes [3];
				NavigationController.LoadCurrentScene ();
				DestroyImmediate (this);
				return;
			}

			if (ShowIconButton (0.195f * Screen.width, 0.84f * Screen.height, 1, 
			               "BreedingGUISkin/PublicDiscussions2")) {
				MenuNavigationPath.NavigationPath.currentNode = 
					MenuNavigationPath.NavigationPath.currentNode.ChildNodes [4];
				NavigationController.LoadCurrentScene ();
				DestroyImmediate (this);
				return;
			}
			
			if(NavigationController.CanGoBack) {
				if (ShowBackIconButton()) {
					DefaultGoBack ();
				}
			}
			
		}
		catch(System.Exception exc) {
			Debug.Log(exc);
		}
	}
	
}
