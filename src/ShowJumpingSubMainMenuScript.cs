/*
 * Draws a submenu of buttons: one that deletes the list-item image cache, buttons for child nodes
 * 0 to 3 and 5, a node-4 button drawn only on Windows, and a back button. The node-4 label
 * switches to the localized "Account" text once Win8PlayerAuthenticated is set. Clicking a
 * navigation button sets hideButtons and calls LoadMenu, so later frames draw nothing.
 */
using UnityEngine;

public class ShowJumpingSubMainMenuScript : MenuScriptBase {
	
	public override TextAnchor TitleAlignment {
		get { return TextAnchor.MiddleCenter; }
	}
	
	private bool hideButtons = false;
	/// <summary>
	/// Changes only the button's label; pressing the button again still deletes the directory
	/// again.
	/// </summary>
	private bool cacheCleared = false;

	void OnGUI ()
	{    	
		try {
			if(destroying) {
				return;
			}
			
			if (hideButtons) {
				return;
			}

			GUIStyle buttonStyle = UIUtils.ButtonStyle;
			
			if (ShowMenuButton (0.55f, hBase, 0.25f, 1.5f, (!cacheCleared ? "Clear Cache" : "Cached Files Deleted"), buttonStyle, null, 0, 0.045f)) {
				// A failed delete is only logged, and cacheCleared is still set to true, so the
				// label changes either way.
				try {
					SpritePackages.DeleteDirectoryRecursive(Paths.ListItemImagesCachePath);
				} catch (System.Exception ex) {
					Debug.Log(ex); 
				}
				cacheCleared = true;
				return;
			}
			
			Node<MenuNavigationItem> menuNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[0];
			if (ShowMenuButton(0.20f, 0.50f, 0.25f, 1.5f, menuNode.Value.label, buttonStyle, null, 0, 0.045f)) {
				hideButtons = true;
				LoadMenu(menuNode);
				return;
			}	
			
			menuNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[1];
			if (ShowMenuButton(0.55f, 0.50f, 0.25f, 1.5f, menuNode.Value.label, buttonStyle, null, 0, 0.045f)) {
				hideButtons = true;
				LoadMenu(menuNode);
				return;
			}	
			
			menuNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[2];
			if (ShowMenuButton(0.2f, 0.70f, 0.25f, 1.5f, menuNode.Value.label, buttonStyle, null, 0, 0.045f)) {
				hideButtons = true;
				LoadMenu(menuNode);
				return;
			}	
			
			menuNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[3];
			if (ShowMenuButton(0.55f, 0.7f, 0.25f, 1.5f, menuNode.Value.label, buttonStyle, null, 0, 0.045f)) {
				hideButtons = true;
				LoadMenu(menuNode);
				return;
			}

			// Node 4 is drawn only on Windows; on other platforms that child is skipped.
			if (PlatformUtils.WindowsPlatform) {
				menuNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes [4];
				if (ShowMenuButton (
						    0.20f, 0.3f, 0.25f, 1.5f,
						    !Settings.AppSettings.Win8PlayerAuthenticated ? menuNode.Value.label : TextManager.GetText ("Account"), 
						    buttonStyle, null, 
						    0, 0.045f)) {
					hideButtons = true;
					LoadMenu (menuNode);
					return;
				}
			}

			menuNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[5];
			if (ShowMenuButton(0.55f, 0.30f, 0.25f, 1.5f, menuNode.Value.label, buttonStyle, null, 0, 0.045f)) {
				hideButtons = true;
				LoadMenu(menuNode);
				return;
			}	

			// The back button is drawn last, so it is only reached in frames where no earlier
			// button was clicked.
			if(MenuScriptBase.ShowBackIconButton()) {
				DefaultGoBack();
				return;
			}			
		} catch (System.Exception ex) {
			Debug.Log(ex);
		}	
	}
}
