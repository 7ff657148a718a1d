/*
 * Lists the files in the user pictures folder as a plain list, and when Select is pressed it loads
 * the chosen file as a texture and returns it to the previous menu through
 * NavigationController.TempParams. LoadListItems reports each file name through ListItemDidLoad
 * and then calls AllListItemsLoadFinshed. The search, sort, view, delete and selection hooks do
 * nothing here, and sorting and view switching are turned off, so the list keeps the name sort and
 * the list view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CustomImagePicker_OSX : ListItemsMenuScript {

	#region implemented abstract members of MenuScriptBase

	public override TextAnchor TitleAlignment {
		get {
			return TextAnchor.MiddleCenter;
		}
	}

	#endregion

	#region implemented abstract members of ListItemsMenuScript

	protected override string Title {
		get {
			return TextManager.GetText("Choose Picture");
		}
	}

	protected override string EditButtonTitle {
		get {
			return TextManager.GetText ("Select");
		}
	}


	protected override bool ShowItemsDescription {
		get {
			return false;
		}
	}
		

	protected override bool ListViewTypeButtonEnabled {
		get {
			return false;
		}
	}		

	protected override bool SortButtonEnabled {
		get {
			return false;
		}
	}		

	protected override SortTypes DefaultSortType {
		get {
			return SortTypes.Name;
		}
	}
		

	protected override ListItemViewTypes DefaultViewType {
		get {
			return ListItemViewTypes.List;
		}
	}
		

	protected override ListItem DefaultSelectedListItem {
		get {
			return null;
		}
	}
		

	/// <summary>
	/// Each get builds a new GUIStyle from the shared UIUtils style, so MakeTextBlue changes only
	/// the copy and leaves the shared style as it was.
	/// </summary>
	protected override GUIStyle ButtonStyle {
		get {
			GUIStyle buttonStyle = new GUIStyle(UIUtils.ButtonStyleWhite);
			UIUtils.MakeTextBlue (buttonStyle);
			return buttonStyle;
		}
	}

	protected override GUIStyle ButtonStyleSelected {
		get {
			GUIStyle buttonStyle = new GUIStyle(UIUtils.ButtonStyleWhiteSelected);
			UIUtils.MakeTextBlue (buttonStyle);
			return buttonStyle;
		}
	}
		

	protected override GUIStyle ListButtonStyle {
		get {
			GUIStyle buttonStyle = new GUIStyle(UIUtils.ButtonStyleWhite);
			UIUtils.MakeTextBlue (buttonStyle);
			// List buttons keep a white background in the normal, active and hover states, so a
			// row does not change colour when pointed at or pressed.
			buttonStyle.normal.background = UIUtils.WhiteTexture;
			buttonStyle.active.background = UIUtils.WhiteTexture;
			buttonStyle.hover.background = UIUtils.WhiteTexture;

			return buttonStyle;
		}
	}
		

	protected override GUIStyle ListButtonStyleSelected {
		get {
			GUIStyle buttonStyle = new GUIStyle (UIUtils.ListButtonStyleWhiteSelected);
			return buttonStyle;
		}
	}		

	#endregion

	protected void OnGUI () {		
		try {
			// The negative depth draws this GUI above scripts with a higher depth. The full-screen
			// box then covers whatever menu lies beneath before the list is drawn over it.
			GUI.depth = -100;
			GUI.Box (new Rect (0, 0, Screen.width, Screen.height), UIUtils.BoxBackgroundTextureNotSelectable);
			base.OnGUI ();
		} catch (Exception e) {
			Debug.Log ("" + e);
		}
	}

	protected override IEnumerator LoadListItems() {
		string path = Paths.PathToUserPictures;
		List<string> names = SpritePackages.FileNamesWithExtension (path); 
		foreach (string fileNameWithExt in names) { 
			ListItem item = new ListItem ();
			item.name = fileNameWithExt;
			item.description = string.Empty;
			ListItemDidLoad (item);
			// Yields after each file, so a large folder is spread over frames instead of filling
			// one frame.
			yield return null;
		}
		AllListItemsLoadFinshed ();
		yield return null;
	}		

	protected override void OnSearchStringChanged() {
		// noop
	}		

	protected override void OnSortTypeChanged() {
	}		

	protected override void OnViewTypeChanged() {
	}		
		
	protected override void DeleteSelectedItem() {
	}		

	protected override void OnListItemSelected(ListItem listItem) {
	}		

	protected override void OnEditButtonPressed() {
		if (selectedListItem != null) {
			// The path joins the pictures folder, the separator and the stored file name. Nothing
			// happens if no item is selected.
			Texture2D newLoadedTexture = TextureLoader.CreateLinearTexture (Paths.PathToUserPictures + Paths.DirectorySeparatorChar + selectedListItem.name, false);
			NavigationController.TempParams.LoadedTexture = newLoadedTexture;
			NavigationController.TempParams.LoadedTextureName = selectedListItem.name;
			DefaultGoBack ();
		}
	}

	protected override void OnBackButtonPressed() {
		DefaultGoBack ();
	}		
}
