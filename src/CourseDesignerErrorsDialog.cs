/*
 * While in ShowErrors mode, lists up to five course design errors, each with a "Fix!" button that
 * passes it on to the designer's FixError; Cancel returns to mode None.
 */
using UnityEngine;

public class CourseDesignerErrorsDialog : CourseDesignerDialog {

	public void OnGUI() {

		try {

			float m = UIUtils.GUIScale;
			float b = UIUtils.dialogMargin;
			float w = UIUtils.dialogButtonWidth;
			float h = UIUtils.dialogButtonHeight;

			if (courseDesigner.CourseDesignMode == CourseDesignModes.ShowErrors) {
				
				float l = b;
				float t = b;
				float width = 4.5f * w + b * 6;
				// The height allows for the listed errors, capped at 5, plus 2 rows; with 8 errors
				// it is 7*(h+b) + 6*b, and only the first 5 appear.
				float height = (Mathf.Clamp(courseDesigner.Errors.Count, 0, 5) + 2) * (h+b) + 6 * b;

				// Each draw sets the design's heightMeters to its tallest obstacle height.
				this.CourseDesign.heightMeters = this.CourseDesign.MaxObstacleHeight;
				
				dialogRect = new Rect(l, t, width, height);

				courseDesigner.ControlsBoxRects.Add(dialogRect);

				GUI.Box(dialogRect, "", UIUtils.BoxStyle);

				l += b;
				t += b * 7;


				int count = 0; 
				foreach (CourseDesignError error in courseDesigner.Errors) {
					GUI.Label(new Rect(l, t, w * 4, h), error.Message, UIUtils.LabelStyle);
					if (GUI.Button(new Rect(l + w * 4, t - b * 2, w * 0.5f, h), "Fix!", UIUtils.ButtonStyle)) {
						FixError(error);
					}
					t += (h+b);

					count++;
					
					if (count >= 5) break;
				}

				if (GUI.Button(new Rect(width - w - b, height - h - b, w, h), "Cancel", UIUtils.ButtonStyle)) {
					courseDesigner.CourseDesignMode = CourseDesignModes.None;
				}
  
			}
			
		}
		catch (System.Exception ex) {
			Debug.Log(ex);
		}
	}

	void FixError(CourseDesignError error) {
		courseDesigner.FixError(error);
	}
}
