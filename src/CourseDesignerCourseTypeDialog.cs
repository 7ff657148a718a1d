/*
 * Lets the user choose the competition type while the designer is in SetCourseType mode,
 * highlighting the type currently set on the course design. Picking a row sets the design type and
 * then has the designer rebuild borders and route; Done returns to SetCourseWidthHeight mode. The
 * list of type names is built once, and the scroll view jumps to the current type on first
 * display.
 */
using UnityEngine;
using System.Collections.Generic;

public class CourseDesignerCourseTypeDialog : CourseDesignerDialog {

	string[] courseTypesList;

	ScrollView scrollView = new ScrollView();

	public void OnGUI () {

		try {
			
			if (courseDesigner.CourseDesignMode == CourseDesignModes.SetCourseType) {
				
				
				float m = UIUtils.GUIScale;
				float b = UIUtils.dialogMargin;
				// Buttons here are 10% wider than the shared dialog button width.
				float w = UIUtils.dialogButtonWidth * 1.1f;
				float h = UIUtils.dialogButtonHeight;
				
				
				
				float l = 200 * m;
				float t = 20 * m;
				float width = w * 2 + b * 5;
				float height = 6 * (h+b) + 9 * b;
				dialogRect = new Rect(l, t, width, height);
				
				courseDesigner.ControlsBoxRects.Add(dialogRect);
				
				GUI.Box(dialogRect, TextManager.GetText("Competition Type:") + UIUtils.AddSpacesToSentence( ((CourseDesignTypes)CourseDesign.type).ToString(), true), UIUtils.BoxStyle);
				
				l += b * 3.5f;
				t += 12 * b;
				width -= 2 * b;
				height = 4 * (h+b);
				
				
				
				// Built once from the enum names in order of their values, with "All" removed so
				// it cannot be picked as a course type.
				if (courseTypesList == null) {
					courseTypesList = System.Enum.GetNames(typeof(CourseDesignTypes));
					var courseTypesArray = new List<string>();
					courseTypesArray.AddRange(courseTypesList);
					courseTypesArray.Remove(((CourseDesignTypes)CourseDesignTypes.All).ToString());
					courseTypesList = courseTypesArray.ToArray();

				}
				
				scrollView.Begin(new Rect(l, t, width, height), 
				                 scrollView.scrollPosition, 
				                 new Rect(0, 0, width * 0.94f, courseTypesList.Length * (h+b)), false, false);
				
				
				t = 0;
				foreach (string courseTypeName in courseTypesList) {
					// Labels get spaces inserted for display, but the highlight comparison and
					// parsing use the raw enum name.
					if (GUI.Button(new Rect(b, t, w * 1.92f, h), UIUtils.AddSpacesToSentence(courseTypeName, true), 
					               (!string.Equals(((CourseDesignTypes)CourseDesign.type).ToString(), courseTypeName)) ? UIUtils.ListButtonStyle : UIUtils.ListButtonStyleSelected)
					    && scrollView.BlockButtonsForScroll == false) {
						
						// The raw name always parses back, since the list came from the same enum.
						courseDesigner.SetCourseDesignType((CourseDesignTypes)System.Enum.Parse(typeof(CourseDesignTypes), courseTypeName));

						courseDesigner.UpdateBorders();
						courseDesigner.UpdateRoute();

					}
					t += (h+b);
				}
				
				GUI.EndScrollView();
				
				if (!scrollView.scrolledToSelection) {
					scrollView.ScrollToSelectedString(courseTypesList, ((CourseDesignTypes)CourseDesign.type).ToString(), (int)h);
					scrollView.scrolledToSelection = true;
				}
				
				if (GUI.Button(new Rect(dialogRect.x + dialogRect.width - w - b, dialogRect.y + dialogRect.height - h - b, w, h), TextManager.GetText("Done"), UIUtils.ButtonStyle)) {
					UIUtils.ClearKeyboardFocus();
					courseDesigner.CourseDesignMode = CourseDesignModes.SetCourseWidthHeight;
				}


			} 
		}
		catch (System.Exception ex) {
			Debug.Log(ex);
		}
	}
}
