/*
 * Picks the camera preset of one waypoint from a scrollable list built from the CameraPresetTypes
 * names, leaving out Auto, Custom and Route. A click maps the name back through Enum.Parse, unless
 * the scroll view is blocking buttons during a scroll. On the first draw the list scrolls to the
 * current preset. Done tells the course designer to end camera editing and removes this component.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WaypointEditScript : MonoBehaviour
{
	public Waypoint waypoint;
	private List<String> cameraPresetsList;

	private ScrollView scrollView = new ScrollView();
	public Rect dialogBoxRect = new Rect();
	
	void Start () {
		cameraPresetsList = new List<String>();
		cameraPresetsList.AddRange(Enum.GetNames(typeof(CameraPresetTypes)));
		cameraPresetsList.Remove("Auto");
		cameraPresetsList.Remove("Custom");
		cameraPresetsList.Remove("Route");
	}

	void OnDestroy() {
		dialogBoxRect = new Rect(0f, 0f, 0f, 0f);
	}

	public void OnGUI () {		
		try {
            float marginSize = UIUtils.dialogMargin;
            float boxContentsWidth = UIUtils.dialogButtonWidth;
			float buttonHeight = UIUtils.dialogButtonHeight;
			
			float left = marginSize;
			float top = marginSize;			
			float dialogWidth = boxContentsWidth * 2 + marginSize * 5;
			float dialogHeight = 9 * (buttonHeight + marginSize) + 12 * marginSize;
			dialogBoxRect = new Rect(left, top, dialogWidth, dialogHeight);
			GUI.Box(dialogBoxRect, TextManager.GetText("Waypoint ") + waypoint.number + TextManager.GetText(" Camera: ") + waypoint.CameraPresetType, UIUtils.BoxStyle);


			float listLeft = left + marginSize;
			float listTop = top + 12 * marginSize;
			
			float listWidth = dialogWidth - marginSize * 2;
			float listHeight = 4 * (buttonHeight + marginSize);
			// The content height holds one row per preset, and the buttons below use content
			// coordinates starting at 0,0.
			scrollView.Begin(new Rect(listLeft, listTop, listWidth, listHeight), scrollView.scrollPosition, 
							 new Rect(0, 0, listWidth * 0.94f, cameraPresetsList.Count * (buttonHeight + marginSize)), false, false);
		

			float buttonLeft = 0;
			float buttonTop = 0;
			foreach (String cameraPreset in cameraPresetsList) {
				if(GUI.Button(new Rect(buttonLeft + marginSize, buttonTop, boxContentsWidth * 1.92f, buttonHeight), TextManager.GetText(cameraPreset), !String.Equals(cameraPreset, waypoint.CameraPresetType.ToString()) ? UIUtils.ListButtonStyle : UIUtils.ListButtonStyleSelected) && !scrollView.BlockButtonsForScroll) {
						waypoint.CameraPresetType = (CameraPresetTypes)Enum.Parse(typeof(CameraPresetTypes), cameraPreset);
				}
				buttonTop += buttonHeight + marginSize;
			}

			GUI.EndScrollView();
			
			// The flag is set after the first scroll so later frames do not pull the list back to
			// the selection.
			if(!scrollView.scrolledToSelection) {
				scrollView.ScrollToSelectedString(cameraPresetsList, waypoint.CameraPresetType.ToString(), (int)buttonHeight);
				scrollView.scrolledToSelection = true;
			}
			
			GUI.Label(new Rect(listLeft, top + dialogHeight - buttonHeight * 5 - marginSize, listWidth, buttonHeight * 4), TextManager.GetText("For each point of the route, camera can be set to show the horse and rider from different sides and angles. You can present your design from the best view points. In the game, camera must be set to 'Route' from the camera button on the right."), UIUtils.LabelStyle);

			// Done
			buttonLeft = left + dialogWidth - boxContentsWidth - marginSize;
			buttonTop = top + dialogHeight - buttonHeight - marginSize;
			if(GUI.Button(new Rect(buttonLeft, buttonTop, boxContentsWidth, buttonHeight), "Done", UIUtils.ButtonStyle)) {
				UIUtils.ClearKeyboardFocus();
				EndEditWaypoint();
				// Removed at once, after the course designer has been told editing ended.
				DestroyImmediate(this);
			}
		} catch(Exception e) {Debug.Log(e);}
	}
	
	
	void EndEditWaypoint() {
		CourseDesignerScript courseDesignerScript = (CourseDesignerScript)FindObjectsOfType(typeof(CourseDesignerScript))[0];
		courseDesignerScript.EndEditWaypointCamera();
	}
}
