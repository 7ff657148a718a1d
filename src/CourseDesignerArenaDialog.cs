/*
 * Lets the user pick one of the built-in arenas while the designer is in SetCourseArena mode, and
 * on Apply stores it in the course design and reloads the scene. The arena list and its names are
 * loaded once. The highlighted choice defaults to the design's current arena or the first built-in
 * one, and leaving the mode clears that choice so the next opening re-reads the design's arena.
 * Each pass also adds the dialog's rect to the designer's ControlsBoxRects.
 */
using UnityEngine;
using System.Collections.Generic;

public class CourseDesignerArenaDialog : CourseDesignerDialog {

	/// <summary>
	/// Loaded lazily on first draw; arenaNamesList holds the same names in the same order, for
	/// scrolling to the selection.
	/// </summary>
	List<Arena> arenasList;
	List<string> arenaNamesList;

	Arena selectedArena;

	ScrollView scrollView = new ScrollView();
	
	public void Start() {
		
	}
	
	public void OnGUI () {
		
		try {

			if (courseDesigner.CourseDesignMode == CourseDesignModes.SetCourseArena) {

				if (arenasList == null) {
					arenasList = ArenaFactory.GetBuiltinArenas();
					arenaNamesList = new List<string>();
					foreach (Arena arena in arenasList) arenaNamesList.Add(arena.name);
				}

				if (selectedArena == null) {
					selectedArena = (CourseDesign.arena == null) ? arenasList[0] : CourseDesign.arena;
				}

				float m = UIUtils.GUIScale;
				float b = UIUtils.dialogMargin;
				float w = UIUtils.dialogButtonWidth;
				float h = UIUtils.dialogButtonHeight;
				
		
				float l = 200 * m;
				float t = 20 * m;
				float width = w * 2 + b * 5;
				float height = 6 * (h+b) + 9 * b;
				dialogRect = new Rect(l, t, width, height);
				
				courseDesigner.ControlsBoxRects.Add(dialogRect);
				
				GUI.Box(dialogRect, TextManager.GetText("Arena:") + courseDesigner.CourseDesign.ArenaName, UIUtils.BoxStyle);
				
				l += b;
				t += 12 * b;
				width -= 2 * b;
				height = 4 * (h+b);
				
				// Content height is one row of h+b per arena, so the view scrolls once there are
				// more than four.
				scrollView.Begin(new Rect(l, t, width, height), 
				                 scrollView.scrollPosition, 
				                 new Rect(0, 0, width * 0.94f, arenasList.Count * (h+b)), false, false);


				t = 0;
				foreach (Arena arena in arenasList) {
					// Rows are matched to the selection by name, and clicks are ignored while the
					// scroll view is blocking buttons for a scroll gesture.
					if (GUI.Button(new Rect(b, t, w * 1.92f, h), arena.name, 
					               (!string.Equals(selectedArena.name, arena.name)) ? UIUtils.ListButtonStyle : UIUtils.ListButtonStyleSelected)
					    && scrollView.BlockButtonsForScroll == false) {
						selectedArena = arena;
					}
					t += (h+b);
				}

				GUI.EndScrollView();

				// The jump to the selected name happens once for this component, since nothing
				// here sets scrolledToSelection back to false.
				if (!scrollView.scrolledToSelection) {
					scrollView.ScrollToSelectedString(arenaNamesList, selectedArena.name, (int)h);
					scrollView.scrolledToSelection = true;
				}

				if (GUI.Button(new Rect(dialogRect.x + b, dialogRect.y + dialogRect.height - h - b, w, h), TextManager.GetText("Cancel"), UIUtils.ButtonStyle)) {
					UIUtils.ClearKeyboardFocus();
					courseDesigner.CourseDesignMode = CourseDesignModes.SetCourseWidthHeight;
				}
				if (GUI.Button(new Rect(dialogRect.x + dialogRect.width - w - b, dialogRect.y + dialogRect.height - h - b, w, h), TextManager.GetText("Apply"), 
				               (selectedArena.name == null) ? UIUtils.ButtonStyleSelected : UIUtils.ButtonStyle)
				    && selectedArena != null) {
					courseDesigner.CourseDesign.arena = selectedArena;
					// The new arena takes effect through a full scene reload, and the auto-save is
					// discarded first.
					courseDesigner.DeleteAutoSave();
					CourseDesignerScript.unsavedChangesReloaded = true;
					UIUtils.ClearKeyboardFocus();
					NavigationController.LoadCurrentScene(true);
				}


			} else {
				selectedArena = null;
			}
		}
		catch (System.Exception ex) {
			Debug.Log(ex);
		}
	}
}
