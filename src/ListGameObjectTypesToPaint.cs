/*
 * Shows three icon buttons, for horses, riders and ammunition, under the label of the current
 * navigation node. Horses and riders set the animal type in NavigationController.GameParams, clear
 * any ammunition chosen for painting, and go to navigation index 1. Ammunition goes to index 0.
 * After any of these, the component removes itself and returns, so nothing more is drawn that
 * frame.
 */
using UnityEngine;
using System;

public class ListGameObjectTypesToPaint : MenuScriptBase {

	#region implemented abstract members of MenuScriptBase

	public override TextAnchor TitleAlignment {
		get {
			return TextAnchor.MiddleCenter;
		}
	}

	#endregion

	void Start() {
		base.Start ();

		HideZoomAndSnapshotScripts ();
	}

	void  OnGUI (){
		try {

			ShowTitleLabel (MenuNavigationPath.NavigationPath.currentNode.Value.label);

			float centerVertical = 0.6f * Screen.height;

			float buttonWidth = 1.0f;
			// Subtracting one icon, one gap and half an icon puts the second icon's x half an icon
			// left of the screen centre. Each later button moves right by one icon width plus one
			// gap.
			float x = Screen.width / 2 - (IconButtonWidthHeight (buttonWidth) + DistanceBetweenIconButtons (buttonWidth) + IconButtonWidthHeight (buttonWidth) / 2);
			if (MenuScriptBase.ShowIconButton (x, centerVertical, buttonWidth, "HorsesButton")) {        
				NavigationController.GameParams.SelectedAnimalTypeForGame = AnimalTypes.Horse;
				NavigationController.GameParams.SelectedAmmunitionItemForPaint = null;
				GoNext (1);
				return;
			}
			x += IconButtonWidthHeight (buttonWidth) + DistanceBetweenIconButtons (buttonWidth);
			if (MenuScriptBase.ShowIconButton (x, centerVertical, buttonWidth, "RidersButton")) {        
				NavigationController.GameParams.SelectedAnimalTypeForGame = AnimalTypes.Human;
				NavigationController.GameParams.SelectedAmmunitionItemForPaint = null;
				GoNext (1);
				return;
			}
			x += IconButtonWidthHeight (buttonWidth) + DistanceBetweenIconButtons (buttonWidth);
			if (MenuScriptBase.ShowIconButton(x, centerVertical, buttonWidth, "AmmunitionButton")) {        
				GoNext (0);
				return;
			}

			if (NavigationController.CanGoBack) {
				if (MenuScriptBase.ShowBackIconButton ()) {        
					DefaultGoBack ();
				}
			}

		} catch (Exception e) {
			Debug.Log ("" + e);
		}
	}

	void GoNext(int index) {
		NavigationController.GoNext (index);
		// DestroyImmediate removes this component in the same frame, so its OnGUI is not called
		// again after the return.
		DestroyImmediate (this);
	}
}
