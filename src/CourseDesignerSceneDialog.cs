/*
 * Shows a scene picker while the designer is in SetCourseScene mode and applies the chosen scene
 * only when Apply is pressed. The pick is held in selectedSceneName until then. Apply writes it to
 * the course design, deletes the autosave, sets CourseDesignerScript.unsavedChangesReloaded and
 * reloads the current scene. Cancel returns to SetCourseWidthHeight without writing anything. In
 * any other mode the pick is cleared, so the next visit starts again from the design's current
 * scene.
 */
using System.Collections.Generic;
using UnityEngine;


public class CourseDesignerSceneDialog : CourseDesignerDialog
{
	private List<string> scenesList;
	/// <summary>
	/// Pending choice, highlighted in the list. It is null outside SetCourseScene mode.
	/// </summary>
	private string selectedSceneName;
	ScrollView scrollView = new ScrollView ();


	public void Start ()
	{
		
	}


	public void OnGUI ()
	{
		try {
			if (courseDesigner.CourseDesignMode == CourseDesignModes.SetCourseScene) {
				// Seeded from the design on the first pass after entering the mode, so the current
				// scene starts out highlighted.
				if (string.IsNullOrEmpty (selectedSceneName)) {
					selectedSceneName = CourseDesign.sceneName;
				}

				float guiScale = UIUtils.GUIScale;
				float margin = UIUtils.dialogMargin;
				float buttonWidth = UIUtils.dialogButtonWidth;
				float buttonHeight = UIUtils.dialogButtonHeight;
				float left = 200 * guiScale;
				float top = 20 * guiScale;
				float dialogWidth = buttonWidth * 2 + margin * 5;
				// Room for six button rows plus nine extra margins of padding and the title.
				float dialogHeight = 6 * (buttonHeight + margin) + 9 * margin;
				dialogRect = new Rect (left, top, dialogWidth, dialogHeight);
				courseDesigner.ControlsBoxRects.Add (dialogRect);
				GUI.Box (dialogRect, 
					TextManager.GetText ("Scene:") + courseDesigner.CourseDesign.sceneName, UIUtils.BoxStyle);
			
				float y = top + 12 * margin;
				
				float areasListWidth = dialogWidth - 2 * margin;
				float areasListHeight = 4 * (buttonHeight + margin);

				if (scenesList == null) {
					// Fetched once and then reused on later frames.
					scenesList = BuiltInSpritePackages.ShowJumpingAndCrossCountryScenesNames;
				}						
				
				// The content height is one button plus one margin per scene, and the vertical
				// scrollbar is always shown. Content width is 94% of the view to leave room for
				// that bar. Coordinates inside the view are relative to the content, so y restarts
				// at 0.
				scrollView.Begin (new Rect (left + margin, y, areasListWidth, areasListHeight), scrollView.scrollPosition, new Rect (0, 0, areasListWidth * 0.94f, scenesList.Count * (buttonHeight + margin)), false, true);
				y = 0;
				foreach (string sceneName in scenesList) {					
					if (GUI.Button (new Rect (margin, y, buttonWidth * 1.92f, buttonHeight), sceneName, (!string.Equals (selectedSceneName, sceneName)) ? UIUtils.ListButtonStyle : UIUtils.ListButtonStyleSelected)) {					
						// Clicks that arrive while the scroll view reports BlockButtonsForScroll
						// leave the pick unchanged.
						if (!scrollView.BlockButtonsForScroll) {
							selectedSceneName = sceneName;
						}
					}
					y += buttonHeight + margin;
				}

				GUI.EndScrollView (true);
				// The flag is never cleared in this class, so the list jumps to the selection only
				// once per dialog instance.
				if (!scrollView.scrolledToSelection) {
					scrollView.ScrollToSelectedString (scenesList, selectedSceneName, (int)buttonHeight);
					scrollView.scrolledToSelection = true;
				}
				
	
				if (GUI.Button (new Rect (left + margin, top + dialogHeight - buttonHeight - margin, buttonWidth, buttonHeight), 
					TextManager.GetText ("Cancel"), UIUtils.ButtonStyle)) {
					UIUtils.ClearKeyboardFocus ();
					courseDesigner.CourseDesignMode = CourseDesignModes.SetCourseWidthHeight;
				}

				if (GUI.Button (new Rect (left + dialogWidth - buttonWidth - margin, top + dialogHeight - buttonHeight - margin, buttonWidth, buttonHeight), 
					TextManager.GetText ("Apply"), !string.IsNullOrEmpty (selectedSceneName) ? UIUtils.ButtonStyleSelected : UIUtils.ButtonStyle)) {
					// With no pick, Apply does nothing and the dialog stays open.
					if (!string.IsNullOrEmpty (selectedSceneName)) {
						courseDesigner.CourseDesign.sceneName = selectedSceneName;
						courseDesigner.DeleteAutoSave ();
						CourseDesignerScript.unsavedChangesReloaded = true;
						UIUtils.ClearKeyboardFocus ();
						NavigationController.LoadCurrentScene (true);
					}
				}			
			
			} else {				
				selectedSceneName = null;
			}
		} catch (System.Exception ex) {
			// Exceptions are logged rather than rethrown, so one failing frame does not stop later
			// OnGUI calls.
			Debug.Log (ex);
		}
	}
}
