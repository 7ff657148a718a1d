/*
 * Shows the terrain material list while the designer is in SetTerrainMaterial mode. Unlike the
 * scene picker, a click writes the material straight into the course design's terrainTextureName
 * and calls UpdateBorders at once, so there is no pending choice and no cancel. The highlighted
 * row is always whatever the design currently holds. Done only clears keyboard focus and returns
 * to SetCourseWidthHeight mode.
 */
using System.Collections.Generic;
using UnityEngine;


public class CourseDesignerTerrainMaterialDialog : CourseDesignerDialog
{
	private List<string> materialsList;
	ScrollView scrollView = new ScrollView ();

	public void OnGUI ()
	{
		try {
			if (courseDesigner.CourseDesignMode == CourseDesignModes.SetTerrainMaterial) {
				float guiScale = UIUtils.GUIScale;
				float margin = UIUtils.dialogMargin;
				float buttonWidth = UIUtils.dialogButtonWidth;
				float buttonHeight = UIUtils.dialogButtonHeight;
				float left = 200 * guiScale;
				float top = 20 * guiScale;
				float dialogWidth = buttonWidth * 2 + margin * 5;
				float dialogHeight = 6 * (buttonHeight + margin) + 9 * margin;
				dialogRect = new Rect (left, top, dialogWidth, dialogHeight);
				courseDesigner.ControlsBoxRects.Add (dialogRect);
				GUI.Box (dialogRect, 
					TextManager.GetText ("Terrain Material:") + courseDesigner.CourseDesign.terrainTextureName, UIUtils.BoxStyle);
			
				float y = top + 12 * margin;
				
				float materialsListWidth = dialogWidth - 2 * margin;
				float materialsListHeight = 4 * (buttonHeight + margin);

				if (materialsList == null) {
					// Loaded on first display and kept for the lifetime of the component.
					materialsList = BuiltInSpritePackages.TerrainAssetNames;
				}						
				
				// Content height grows by one button plus one margin per material, with a vertical
				// scrollbar always shown.
				scrollView.Begin (new Rect (left + margin, y, materialsListWidth, materialsListHeight), scrollView.scrollPosition, new Rect (0, 0, materialsListWidth * 0.94f, materialsList.Count * (buttonHeight + margin)), false, true);
				y = 0;
				foreach (string materialName in materialsList) {					
					if (GUI.Button (new Rect (margin, y, buttonWidth * 1.92f, buttonHeight), materialName, 
						(!string.Equals (courseDesigner.CourseDesign.terrainTextureName, materialName)) ? UIUtils.ListButtonStyle : UIUtils.ListButtonStyleSelected)) {	
						// Clicks made while BlockButtonsForScroll is set are ignored, so the
						// design and its borders stay as they were.
						if (!scrollView.BlockButtonsForScroll) {
							courseDesigner.CourseDesign.terrainTextureName = materialName;
							courseDesigner.UpdateBorders ();
						}
					}
					y += buttonHeight + margin;
				}

				GUI.EndScrollView (true);
				// Scrolls to the design's current material once. The flag is not reset here, so
				// later visits keep their scroll position.
				if (!scrollView.scrolledToSelection) {
					scrollView.ScrollToSelectedString (materialsList, courseDesigner.CourseDesign.terrainTextureName, (int)buttonHeight);
					scrollView.scrolledToSelection = true;
				}

				if (GUI.Button (new Rect (left + dialogWidth - buttonWidth - margin, top + dialogHeight - buttonHeight - margin, buttonWidth, buttonHeight), 
					TextManager.GetText ("Done"), UIUtils.ButtonStyle)) {
					UIUtils.ClearKeyboardFocus ();
					courseDesigner.CourseDesignMode = CourseDesignModes.SetCourseWidthHeight;
				}			
			
			} 
		} catch (System.Exception ex) {
			Debug.Log (ex);
		}
	}

}
