/*
 * Shows the root menu of the jumping horse game. Start clears the shared navigation path and
 * controller, then loads an optional background for the current node. Each OnGUI pass draws that
 * background, the node's title and one button per child node. The first child starts the jumping
 * game by filling NavigationController.GameParams before LoadMenu, while the other children just
 * open their menu.
 */
using UnityEngine;
using static MenuNavigationPath;

public class JumpyHorseMainMenuScript : MenuScriptBase
{

    private Texture2D backgroundTexture;


    /// <summary>
    /// Set once the first button is chosen and never cleared, so later OnGUI passes of this
    /// instance draw only the background.
    /// </summary>
    private bool hideButtons = false;

    public override TextAnchor TitleAlignment {
        get {
            return TextAnchor.MiddleCenter;
        }
    }

    // Use this for initialization
    void Start ()
    {
        base.Start ();
        MenuNavigationPath.NavigationPath.Reset ();
        NavigationController.Reset ();

        // Load the background image
        string backgroundImageName = NavigationPath.currentNode.Value.backgroundImageName;
        if (!string.IsNullOrEmpty (backgroundImageName)) {
            backgroundTexture = (Texture2D)Resources.Load (Paths.BuiltInGUITexturePath (backgroundImageName));
        }
    }
	
    // Update is called once per frame
    void Update ()
    {
	}

    void OnGUI ()
    {
        if (backgroundTexture != null) {
            // Calculate vertical dimension to cover whole height of the screen
            float bgHeight = (Screen.height / 0.75f);
            GUI.DrawTexture (new Rect (0, (Screen.height - bgHeight) / 2, Screen.width, bgHeight), backgroundTexture, ScaleMode.StretchToFill);
        }

        if (hideButtons) {
            return;
        }

        if (destroying) {
            return;
        }

        ShowTitleLabel (NavigationPath.currentNode.Value.label);

        Node<MenuNavigationItem> node;

        // The current node must have at least one child, since element 0 is read without a check.
        node = NavigationPath.currentNode.ChildNodes [0];
        if (ShowMenuButton (0.05f, 0.069f, 0.5f, node.Value.label, UIUtils.ButtonStyle)) {
            hideButtons = true;
            NavigationController.GameParams.SelectedGameType = GameTypes.Jumping;
            NavigationController.GameParams.SelectedAnimalTypeForGame = AnimalTypes.Horse;
            NavigationController.MenuEditMode = MenuEditModes.NoEdit;
            LoadMenu (node);
            return;
        }

        // The other screens follow, one button each below the one before.
        for (int i = 1; i < NavigationPath.currentNode.ChildNodes.Count; i++) {
            node = NavigationPath.currentNode.ChildNodes [i];
            if (ShowMenuButton (0.05f, 0.069f + i * vStep, 0.5f, node.Value.label, UIUtils.ButtonStyle)) {
                LoadMenu (node);
                return;
            }
        }
    }
}
