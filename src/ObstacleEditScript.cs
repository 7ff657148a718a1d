/*
 * Edits one obstacle through an immediate-mode dialog. The left column lists the obstacle types
 * for the course type, leaving out Fan. The right column shows spread and Liverpool offset fields,
 * or a "Make Oxer" button, then one button per fence and "Done". Every edit goes straight onto the
 * Obstacle, after which UpdateSelectedWaypoint has the first CourseDesignerScript rebuild the
 * selection. A fence button replaces any FenceEditScript with a new one on the same GameObject.
 * Changing the type removes every FenceEditScript, because they hold references to the fences that
 * InitFences may replace.
 */
using UnityEngine;
using System;

public class ObstacleEditScript : CourseDesignerDialog
{
	public Obstacle obstacle;
	public float defaultObstacleHeight = 1.5f;

	private String obstacleLengthString;
	private String liverpoolOffsetString1;
	private String liverpoolOffsetString2;
	
	void Start () {
		if (obstacle.fences == null) {
			// Fences are created only when missing; the second argument is true for show jumping
			// and free jumping courses.
			obstacle.InitFences(defaultObstacleHeight, CourseDesign.type == CourseDesignTypes.ShowJumping || CourseDesign.type == CourseDesignTypes.FreeJumping);
		}

		obstacleLengthString = obstacle.obstacleSpread.ToString();
		// Default offset texts, overwritten from fences[0] and, if there are more than two fences,
		// fences[2] for a Liverpool.
		liverpoolOffsetString1 = "0.00";
		liverpoolOffsetString2 = "0.33";
		if(obstacle.obstacleType == ObstacleTypes.Liverpool) {
			liverpoolOffsetString1 = obstacle.fences[0].relativeX.ToString("0.00");
			if(obstacle.fences.Length > 2) {
				liverpoolOffsetString2 = obstacle.fences[2].relativeX.ToString("0.00");
			}
		}

		UIUtils.ClearKeyboardFocus();
	}

	void OnDestroy() {
		dialogRect = new Rect(0f, 0f, 0f, 0f);
	}

	void OnGUI () {		
		try {
			float marginSize = 2 * UIUtils.GUIScale;
			float boxContentsWidth = 82 * UIUtils.GUIScale;
			float buttonHeight = UIUtils.dialogButtonHeight;

			float left = marginSize;
			float top = marginSize;			
			float dialogWidth = boxContentsWidth * 2 + marginSize * 4;
			// At least 10 rows tall; a course type with 12 obstacle types gets 12 rows.
			float dialogHeight = Mathf.Max(Obstacle.ObstacleTypesForCourseType(CourseDesign.type).Length, 10) * (buttonHeight + marginSize) + 15.5f * marginSize;
			dialogRect = new Rect(left, top, dialogWidth, dialogHeight);
			GUI.Box(dialogRect, TextManager.GetText("Obstacle ") + obstacle.obstacleNumber, UIUtils.BoxStyle);


			float buttonLeft = left + marginSize;
			float buttonTop = top + 12 * marginSize;

			// Obstacle type
			foreach (ObstacleTypes obstacleType in Obstacle.ObstacleTypesForCourseType(CourseDesign.type)) {
				if(obstacleType == ObstacleTypes.Fan) {
					continue;
				}

				if(GUI.Button(new Rect(buttonLeft, buttonTop, boxContentsWidth, buttonHeight), UIUtils.AddSpacesToSentence(UIUtils.RemoveCourseTypeFromString(obstacleType.ToString()), true), obstacle.obstacleType != obstacleType ? UIUtils.SegmentedControlStyle : UIUtils.SegmentedControlStyleSelected)) {
					ObstacleTypes oldType = obstacle.obstacleType;
					obstacle.obstacleType = obstacleType;
					obstacle.obstacleSpread = Obstacle.DefaultLengthForObstacleType(obstacle.obstacleType);
					obstacleLengthString = obstacle.obstacleSpread.ToString();
					FenceTypes[] fenceTypesForObstacleType = Obstacle.FenceTypesForObstacleType(obstacleType);
					// The arrays are compared by reference, so InitFences runs unless both types
					// return the same array instance.
					if(Obstacle.FenceTypesForObstacleType(oldType) != fenceTypesForObstacleType) {
						obstacle.InitFences(defaultObstacleHeight, CourseDesign.type == CourseDesignTypes.ShowJumping || CourseDesign.type == CourseDesignTypes.FreeJumping);
						if(obstacle.obstacleType == ObstacleTypes.Liverpool) {
							liverpoolOffsetString1 = obstacle.fences[0].relativeX.ToString("0.00");
							liverpoolOffsetString2 = "0.33";
						}
					}

					// DestroyImmediate removes the fence editors within this frame, before they
					// can draw with the old fence references.
					UnityEngine.Object[] fenceEditScripts = FindObjectsOfType(typeof(FenceEditScript));
					foreach(UnityEngine.Object fenceEditScript in fenceEditScripts) {
						DestroyImmediate(fenceEditScript);
					}
					
					UpdateSelectedWaypoint();
				}
				buttonTop += buttonHeight + marginSize;
			}

			// Side column
			buttonTop = top + 8 * marginSize;
			buttonTop += buttonHeight + marginSize;
			buttonLeft += dialogWidth / 2;
			
			if(obstacle.HasSpread) {
				GUI.Label(new Rect(buttonLeft + 2 * marginSize, buttonTop + 2 * marginSize, boxContentsWidth/2, buttonHeight), TextManager.GetText("Spread"), UIUtils.LabelStyle);
				obstacleLengthString = GUI.TextField(new Rect(buttonLeft + boxContentsWidth/2 + marginSize, buttonTop, boxContentsWidth/4, buttonHeight), obstacleLengthString, UIUtils.TextFieldStyle);
				float length;
				if(float.TryParse(obstacleLengthString, out length)) {
					Boolean changed = Mathf.Abs(obstacle.obstacleSpread - length) > 0.001;
					if(changed) {
						// Clamping happens only when the value differs from the stored spread; the
						// field text is left as typed.
						if(length > obstacle.MaximumSpread) {
							length = obstacle.MaximumSpread;
						}
						else if(length < obstacle.MinimumSpread) {
							length = obstacle.MinimumSpread;
						}

						obstacle.obstacleSpread = length;
						obstacle.UpdateFencesPositions();
						UpdateSelectedWaypoint();
					}
				}
				GUI.Label(new Rect(buttonLeft + boxContentsWidth*0.8f, buttonTop + 2 * marginSize, boxContentsWidth, buttonHeight), "m", UIUtils.LabelStyle);
			}
			buttonTop += buttonHeight + marginSize;

			if(obstacle.obstacleType == ObstacleTypes.Liverpool) {
				GUI.Label(new Rect(buttonLeft + 2 * marginSize, buttonTop + 2 * marginSize, boxContentsWidth/2, buttonHeight), TextManager.GetText("Offset"), UIUtils.LabelStyle);
				liverpoolOffsetString1 = GUI.TextField(new Rect(buttonLeft + boxContentsWidth/2 + marginSize, buttonTop, boxContentsWidth/4, buttonHeight), liverpoolOffsetString1, UIUtils.TextFieldStyle);
				float offset;
				if(float.TryParse(liverpoolOffsetString1, out offset)) {
					Boolean changed = Mathf.Abs(obstacle.fences[0].relativeX - offset) > 0.001;
					if(changed) {
						// Offsets are kept within half the maximum spread either way, e.g. a
						// maximum of 3 allows -1.5 to 1.5.
						if(offset > obstacle.MaximumSpread/2) {
							offset = obstacle.MaximumSpread/2;
						}
						else if(offset < -obstacle.MaximumSpread/2) {
							offset = -obstacle.MaximumSpread/2;
						}
						obstacle.fences[0].relativeX = offset;
						obstacle.UpdateFencesPositions();
						UpdateSelectedWaypoint();
					}
				}
				GUI.Label(new Rect(buttonLeft + boxContentsWidth*0.8f, buttonTop + 2 * marginSize, boxContentsWidth, buttonHeight), "m", UIUtils.LabelStyle);
				buttonTop += buttonHeight + marginSize;

				// The second offset moves fences[2], so it is shown only with more than two
				// fences; otherwise the row offers "Make Oxer" instead.
				if(obstacle.fences.Length > 2) {
					GUI.Label(new Rect(buttonLeft + 2 * marginSize, buttonTop + 2 * marginSize, boxContentsWidth/2, buttonHeight), TextManager.GetText("Offset 2"), UIUtils.LabelStyle);
					liverpoolOffsetString2 = GUI.TextField(new Rect(buttonLeft + boxContentsWidth/2 + marginSize, buttonTop, boxContentsWidth/4, buttonHeight), liverpoolOffsetString2, UIUtils.TextFieldStyle);
					float offset2;
					if(float.TryParse(liverpoolOffsetString2, out offset2)) {
						Boolean changed = Mathf.Abs(obstacle.fences[2].relativeX - offset2) > 0.001;
						if(changed) {
							if(offset2 > obstacle.MaximumSpread/2) {
								offset2 = obstacle.MaximumSpread/2;
							}
							else if(offset2 < -obstacle.MaximumSpread/2) {
								offset2 = -obstacle.MaximumSpread/2;
							}
							obstacle.fences[2].relativeX = offset2;
							obstacle.UpdateFencesPositions();
							UpdateSelectedWaypoint();
						}
					}
					GUI.Label(new Rect(buttonLeft + boxContentsWidth*0.8f, buttonTop + 2 * marginSize, boxContentsWidth, buttonHeight), "m", UIUtils.LabelStyle);
				}
				else {
					if(GUI.Button(new Rect(buttonLeft, buttonTop, boxContentsWidth, buttonHeight), TextManager.GetText("Make Oxer"), UIUtils.ButtonStyle)) {
						obstacle.AddOxerToLiverpool();
					}
				}
			}
			// This row is reserved even when the obstacle is not a Liverpool.
			buttonTop += buttonHeight + marginSize;

			// Fences
			GUI.Label(new Rect(buttonLeft + 10, buttonTop + 10, boxContentsWidth, buttonHeight), TextManager.GetText("Edit fences:"), UIUtils.LabelStyle);
			buttonTop += buttonHeight + marginSize;

			// -1 means no fence editor is open, so no fence button is highlighted.
			int selectedFenceNumber = -1;
			FenceEditScript fenceEditor = gameObject.GetComponent<FenceEditScript>();
			if(fenceEditor != null) {
				selectedFenceNumber = fenceEditor.fenceNumber;
			}

			int i = 1;
			foreach (Fence fence in obstacle.fences) {
				String title = UIUtils.AddSpacesToSentence(UIUtils.RemoveCourseTypeFromString(fence.fenceType.ToString()), true) + " " + i;
				if(GUI.Button(new Rect(buttonLeft, buttonTop, boxContentsWidth, buttonHeight), title, selectedFenceNumber != i ? UIUtils.SegmentedControlStyle : UIUtils.SegmentedControlStyleSelected)) {
					UnityEngine.Object[] fenceEdits = FindObjectsOfType(typeof(FenceEditScript));
					foreach(UnityEngine.Object fenceEdit in fenceEdits) {
						DestroyImmediate(fenceEdit);
					}
					// The fields are set right after AddComponent, before the new component's
					// Start runs, so its Start sees this fence.
					FenceEditScript fenceEditScript = gameObject.AddComponent<FenceEditScript>();
					fenceEditScript.courseDesigner = courseDesigner;
					fenceEditScript.fence = fence;
					fenceEditScript.fenceNumber = i;
				}
				// The ">" marker is drawn only for the selected fence and only when its title has
				// fewer than 11 characters.
				if(title.Length < 11 && selectedFenceNumber == i) {
					GUIStyle triangleStyle = new GUIStyle(UIUtils.GameLabelStyle);
					triangleStyle.normal.textColor = new Color(0.1f, 0.1f, 0.25f, 0.5f);
					GUI.Label(new Rect(buttonLeft + boxContentsWidth * 0.82f, buttonTop + buttonHeight/8, boxContentsWidth * 0.5f, buttonHeight), ">", triangleStyle);
				}
				i++;
				buttonTop += buttonHeight + marginSize;
			}


			// Done
			buttonTop = top + dialogHeight - buttonHeight - marginSize;
			if(GUI.Button(new Rect(buttonLeft, buttonTop, boxContentsWidth, buttonHeight), TextManager.GetText("Done"), UIUtils.ButtonStyle)) {
				UIUtils.ClearKeyboardFocus();
				EndEditObstacle();
			}

		} catch(Exception e) {Debug.Log(e);}
	}

	
	void UpdateSelectedWaypoint() {
		CourseDesignerScript courseDesignerScript = (CourseDesignerScript)FindObjectsOfType(typeof(CourseDesignerScript))[0];
		courseDesignerScript.UpdateSelectedWaypointOrObstacle();
	}

	
	void EndEditObstacle() {
		CourseDesignerScript courseDesignerScript = (CourseDesignerScript)FindObjectsOfType(typeof(CourseDesignerScript))[0];
		courseDesignerScript.EndEditObstacle();
	}
}
