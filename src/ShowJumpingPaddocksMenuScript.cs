/*
 * Lists one button per built-in show-jumping paddock scene, drawn over an optional background and
 * a title. Start loads the background named by the current navigation node. OnGUI matches paddock
 * names by position with the current node's children and labels each button with that child's
 * first child. A click makes the chosen child the current node, loads its scene and destroys this
 * script.
 */
using UnityEngine;

public class ShowJumpingPaddocksMenuScript : MenuScriptBase {
	
	public override TextAnchor TitleAlignment {
		get { return TextAnchor.MiddleCenter; }
	}
	
	private Texture2D backgroundTexture;
	
	void Start ()
	{
		base.Start ();

		string backgroundImageName = MenuNavigationPath.NavigationPath.currentNode.Value.backgroundImageName;
		
		if (!string.IsNullOrEmpty (backgroundImageName)) {
			backgroundTexture = (Texture2D)Resources.Load(Paths.BuiltInGUITexturePath(backgroundImageName));
		}
		
		HideZoomAndSnapshotScripts ();
	}
	
	void Update ()
	{
	
	}
	
	void OnGUI ()
	{   
		if (destroying) {
			return;
		}
		try {
			
			if (backgroundTexture != null ) {
				// The background is drawn at Screen.height / 0.75 and centred vertically; for
				// example, a screen height of 600 gives a height of 800 drawn from y = -100.
				float backgroundHeight = Screen.height / 0.75f;
				GUI.DrawTexture (new Rect (0, (Screen.height - backgroundHeight) / 2f, Screen.width, backgroundHeight), backgroundTexture, ScaleMode.StretchToFill);
			}
			ShowTitleLabel (TextManager.GetText ("Horse Breeds"));

			float vOffset = 0.18f;

			int paddickCount = 0;

			foreach (string paddockName in BuiltInSpritePackages.ShowJumpingPaddockSceneNames) {
				Node<MenuNavigationItem> menuNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[paddickCount].ChildNodes[0];
				if (ShowMenuButton(vOffset, MenuButtonWidthType.Short, menuNode.Value.label)) {
					MenuNavigationPath.NavigationPath.currentNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[paddickCount];
					NavigationController.LoadCurrentScene(true);
					// The script is destroyed right after the scene load is requested, so its
					// OnGUI draws no more buttons.
					DestroyImmediate(this);
					return;
				}
				vOffset += vStep;
				paddickCount++;
			}

			if(NavigationController.CanGoBack && 
			   ShowBackIconButton ()) {
				DefaultGoBack ();
			}
		} catch (System.Exception ex) {
			Debug.Log (ex);
		}
	}
}
