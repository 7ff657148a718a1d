/*
 * Lets the user line up the course plan image with the design while in
 * SetCourseImagePositionAndScale mode, by nudging and scaling the image plane directly. On Done,
 * it copies the plane's local x/z position and x/z scale into the course design and returns to
 * mode None. Until Done, only the plane's transform changes; the design's image fields are written
 * only there.
 */
using UnityEngine;

public class CourseDesignerImagePositionAndSizeDialog : CourseDesignerDialog {

	public void OnGUI() {

		try {

			if (courseDesigner.CourseDesignMode == CourseDesignModes.SetCourseImagePositionAndScale) {
				
				float m = UIUtils.dialogMargin;
				float w = UIUtils.dialogButtonWidth;
				float h = UIUtils.dialogButtonHeight;
				
				float l = m;
				float t = m;
				float width = w + 26 * m;
				float height = 9 * (h+m) + 12.0f * m;

				this.CourseDesign.heightMeters = this.CourseDesign.MaxObstacleHeight;

				GameObject courseDesignImagePlane = courseDesigner.CourseDesignImagePlane;
				var courseDesign = this.CourseDesign;



				
				dialogRect = new Rect(l, t, width, height);
				
				courseDesigner.ControlsBoxRects.Add(dialogRect);
				
				GUI.Box(dialogRect, TextManager.GetText("Course Plan\nPosition and Size"), UIUtils.BoxStyle);
				
				l += 2 * m;
				t += h;
				t += 10 * m;


				// Each OnGUI event in which a repeat button is held moves the plane 0.05 units or
				// scales it by 0.2%, so the speed follows how often OnGUI runs.
				float distanceToMove = 0.05f;
				float scaleFactor = 0.002f;


				// Up lowers local z and left raises local x; down and right do the reverse.
				if (GUI.RepeatButton(new Rect(w/2 + l, t, w / 2, h), "/\\", UIUtils.ButtonStyle)) {
					courseDesignImagePlane.transform.localPosition += new Vector3(0, 0, -distanceToMove);
				}
				
				t += h + m;
				
				if (GUI.RepeatButton(new Rect(l, t, w / 2, h), "<", UIUtils.ButtonStyle)) {
					courseDesignImagePlane.transform.localPosition += new Vector3(distanceToMove, 0, 0);
				}
				if (GUI.RepeatButton(new Rect(w + l, t, w / 2, h), ">", UIUtils.ButtonStyle)) {
					courseDesignImagePlane.transform.localPosition += new Vector3(-distanceToMove, 0, 0);
				}
				
				t += h + m;

				if (GUI.RepeatButton(new Rect(w/2 + l, t, w / 2, h), "\\/", UIUtils.ButtonStyle)) {
					courseDesignImagePlane.transform.localPosition += new Vector3(0, 0, distanceToMove);
				}
				
				t += h + m;

				t += 2 * m;


				if (GUI.RepeatButton(new Rect(l + w/5, t, w / 2, h), "-", UIUtils.ButtonStyle)) {
					// Only x and z are scaled, but the limits test the length of the full scale
					// vector, y included, so shrinking stops at a length of 2 and growing at 50;
					// an x of 10 becomes 9.98 per step.
					if (courseDesignImagePlane.transform.localScale.magnitude > 2) courseDesignImagePlane.transform.localScale = new Vector3(courseDesignImagePlane.transform.localScale.x * (1 - scaleFactor), courseDesignImagePlane.transform.localScale.y, courseDesignImagePlane.transform.localScale.z * (1 - scaleFactor));
				}
				if (GUI.RepeatButton(new Rect(w * 4/5 + l, t, w / 2, h), "+", UIUtils.ButtonStyle)) {
					if (courseDesignImagePlane.transform.localScale.magnitude < 50) courseDesignImagePlane.transform.localScale = new Vector3(courseDesignImagePlane.transform.localScale.x * (1 + scaleFactor), courseDesignImagePlane.transform.localScale.y, courseDesignImagePlane.transform.localScale.z * (1 + scaleFactor));
				}
				
				t += h + m;

				GUI.Label(new Rect(l, t, width - 2*m, 3 * h + 2 * m), TextManager.GetText("Move and scale the course plan using the arrow and (+/-) buttons until the black border of the plan (black) matches the orange border of your design (orange)."), UIUtils.LabelStyle);

				if (GUI.Button(new Rect(width - w - m, height - h - m, w, h), TextManager.GetText("Done"), UIUtils.ButtonStyle)) {
					
					courseDesign.imageX = courseDesignImagePlane.transform.localPosition.x;
					courseDesign.imageZ = courseDesignImagePlane.transform.localPosition.z;
					courseDesign.imageScaleX = courseDesignImagePlane.transform.localScale.x;
					courseDesign.imageScaleZ = courseDesignImagePlane.transform.localScale.z;
					
					courseDesigner.CourseDesignMode = CourseDesignModes.None;
					
				}
				


			} 
		}
		catch (System.Exception ex) {
			Debug.Log(ex);
		}
	}
}
