/*
 * Draws the arena settings panel, the hub from which the type, scene, arena and terrain material
 * sub-dialogs are opened. The panel stays visible in those sub-modes but dimmed. Width, height and
 * default obstacle height are edited through string buffers, so partly typed text survives between
 * frames. Each frame the buffers are parsed, and the design is updated only when parsing succeeds.
 * Done clamps the size, converts obstacles and resets the speed if the competition type changed.
 * It then moves to image placement or to no mode, and ends arena editing. The two Update methods
 * refresh the buffers after the model is changed elsewhere.
 */
using UnityEngine;

public class CourseDesignerWidthHeightDialog : CourseDesignerDialog
{
	/// <summary>
	/// Applied only when Done is pressed, so out-of-range sizes can sit in the design while the
	/// user is still typing.
	/// </summary>
	const float MIN_WIDTH_HEIGHT = 20;
	const float MAX_WIDTH_HEIGHT = 1500;

	private string courseDesignWidthString;
	private string courseDesignHeightString;
	private string defaultObstacleHeightString;
	/// <summary>
	/// Type as of Start or the last Done. Done compares against it to detect a type change.
	/// </summary>
	private CourseDesignTypes lastCourseDesignType;


	void Start ()
	{				
		// The "0" format shows whole metres, so 85.6 appears as "86".
		courseDesignWidthString = CourseDesign.size.widthMeters.ToString ("0");
		courseDesignHeightString = CourseDesign.size.heightMeters.ToString ("0");
		defaultObstacleHeightString = string.Format ("{0:0.00}", courseDesigner.DefaultObstacleHeight);
		lastCourseDesignType = CourseDesign.type;
	}


	public void OnGUI ()
	{
		try {
			if ((courseDesigner.CourseDesignMode == CourseDesignModes.SetCourseWidthHeight) ||
				(courseDesigner.CourseDesignMode == CourseDesignModes.SetCourseType) ||
				(courseDesigner.CourseDesignMode == CourseDesignModes.SetCourseScene) ||
				(courseDesigner.CourseDesignMode == CourseDesignModes.SetCourseArena) ||
				(courseDesigner.CourseDesignMode == CourseDesignModes.SetTerrainMaterial)) {
				// While a sub-dialog mode is active, content is drawn at 75% alpha so the
				// sub-dialog stands out.
				GUI.contentColor = courseDesigner.CourseDesignMode != CourseDesignModes.SetCourseWidthHeight ?
					new Color (1f, 1f, 1f, 0.75f) : Color.white;
				float margin = UIUtils.dialogMargin;
				float buttonWidth = UIUtils.dialogButtonWidth;
				float buttonHeight = UIUtils.dialogButtonHeight;
				float left = margin;
				float top = margin;
				float dialogWidth = buttonWidth * 2 + margin * 10;
				float dialogHeight = 10 * (buttonHeight + margin) + 7 * (2 * margin);	    
				CourseDesign.heightMeters = CourseDesign.MaxObstacleHeight;
				dialogRect = new Rect (left, top, dialogWidth, dialogHeight);
				courseDesigner.ControlsBoxRects.Add (dialogRect);
				GUI.Box (dialogRect, TextManager.GetText ("Arena"), UIUtils.BoxStyle);
		
				left += 3 * margin;
				// Leaves fourteen margins below the box top for its title.
				top += 7 * 2 * margin;
				GUIStyle courseTypeArrowStyle = new GUIStyle(UIUtils.GameLabelStyle);
				courseTypeArrowStyle.normal.textColor = new Color (1f, 1f, 1f, 0.2f);
				         

				if (GUI.Button (new Rect (left, top, buttonWidth * 2 + 3 * margin, buttonHeight), TextManager.GetText ("Competition Type:") + " " +
				                UIUtils.AddSpacesToSentence (CourseDesign.type.ToString (), true), UIUtils.ButtonStyle)) {
					// The competition type can only be changed while the design has no obstacles;
					// otherwise the click has no effect.
					if (courseDesigner.CourseDesign.NumObstacles == 0) {
						courseDesigner.CourseDesignMode = CourseDesignModes.SetCourseType;
					}
                    GUI.Label (new Rect (left + buttonWidth * 2 - buttonWidth / 15, top + buttonHeight / 7, buttonWidth / 10, buttonHeight),
						">", courseTypeArrowStyle);
				}                        
		
				// Cross-country designs hide the width and height fields and only advance the
				// layout.
				if (CourseDesign.type == CourseDesignTypes.CrossCountry) {
					top += 1.5f * buttonHeight;
					top += buttonHeight + margin;
				} else {				
					top += 1.5f * buttonHeight;

					if (!string.IsNullOrEmpty (courseDesigner.CourseDesign.imageName)) {
						GUI.Label (new Rect (left + buttonWidth * 1.2f + margin, top - margin, 
							dialogWidth - (buttonWidth * 1.2f + 4 * margin), 6 * buttonHeight + 5 * margin),
							TextManager.GetText ("Make sure the size of your design matches the numbers on the plan."), UIUtils.LabelStyle);                
					}

					GUI.Label (new Rect (left, top + 2 * margin, buttonWidth * 0.5f, buttonHeight), TextManager.GetText ("Width:"), UIUtils.LabelStyle);

					// The field accepts at most four characters, so the largest size that can be
					// typed is 9999.
					courseDesignWidthString = GUI.TextField (new Rect (left + buttonWidth * 0.5f + margin, top, buttonWidth * 0.5f, buttonHeight), 
						courseDesignWidthString, 4, UIUtils.TextFieldStyle);

					float courseDesignWidth;
					// Unparseable text, such as an empty field or "12a", leaves the stored width
					// unchanged. If the stored width ends up more than 1 m away from the parsed
					// value, the buffer is rewritten from it so the field shows what was kept.
					if (float.TryParse (courseDesignWidthString, out courseDesignWidth)) {
						CourseDesign.size.widthMeters = courseDesignWidth; 
						if (Mathf.Abs (CourseDesign.size.widthMeters - courseDesignWidth) > 1) {  
							courseDesignWidthString = CourseDesign.size.widthMeters.ToString ("0");
						}
					}
	            
					GUI.Label (new Rect (left + buttonWidth + margin * 2, top + 2 * margin, buttonWidth / 4, buttonHeight), "m", UIUtils.LabelStyle);
	            
					top += buttonHeight + margin;
					GUI.Label (new Rect (left, top + 2 * margin, buttonWidth * 0.5f, buttonHeight), TextManager.GetText ("Height:"), UIUtils.LabelStyle);
	            
					courseDesignHeightString = GUI.TextField (new Rect (left + buttonWidth * 0.5f + margin, top, buttonWidth * 0.5f, buttonHeight), 
						courseDesignHeightString, 4, UIUtils.TextFieldStyle);
	            
					float courseDesignHeight;
					// Same rule as width: text that fails to parse is ignored, and the buffer is
					// rewritten when the stored height drifts by more than 1 m.
					if (float.TryParse (courseDesignHeightString, out courseDesignHeight)) {
						CourseDesign.size.heightMeters = courseDesignHeight; 
						if (Mathf.Abs (CourseDesign.size.heightMeters - courseDesignHeight) > 1) {  
							courseDesignHeightString = CourseDesign.size.heightMeters.ToString ("0");
						}
					}
	            
					GUI.Label (new Rect (left + buttonWidth + margin * 2, top + 2 * margin, buttonWidth / 4, buttonHeight), "m", UIUtils.LabelStyle);
				}

				top += 1.5f * (buttonHeight) + margin;
				GUI.Label (new Rect (left, top + 2 * margin, buttonWidth * 1.35f, buttonHeight + margin), TextManager.GetText ("Default Obstacle Height:"), UIUtils.LabelStyle);

				defaultObstacleHeightString = GUI.TextField (new Rect (left + buttonWidth * 1.35f + margin, top, buttonWidth * 0.5f, buttonHeight), 
					defaultObstacleHeightString, 4, UIUtils.TextFieldStyle);

				float defaultObstacleHeight;
				// Unlike the size, this value is written whenever it parses, and this class does
				// not clamp it.
				if (float.TryParse (defaultObstacleHeightString, out defaultObstacleHeight)) {
					courseDesigner.DefaultObstacleHeight = defaultObstacleHeight; 
				}

				GUI.Label (new Rect (left + buttonWidth * 1.9f, top + 2 * margin, buttonWidth / 4, buttonHeight), "m", UIUtils.LabelStyle);

				top += 1.5f * (buttonHeight);

				// Opens the scene picker. Its caption shows the current scene name when one is
				// set.
				if (GUI.Button (new Rect (left, top, buttonWidth * 2 + 3 * margin, buttonHeight), TextManager.GetText ("Scene") +
				                (!string.IsNullOrEmpty (CourseDesign.sceneName) ? ": " + CourseDesign.sceneName : string.Empty), 
					UIUtils.ButtonStyle)) {
					courseDesigner.CourseDesignMode = CourseDesignModes.SetCourseScene;
				}         
				GUI.Label (new Rect (left + buttonWidth * 2 - buttonWidth / 15, top + buttonHeight / 7, buttonWidth / 10, buttonHeight),
					">", courseTypeArrowStyle);
                
				top += (buttonHeight + margin);
				// Arena and terrain material rows are offered only for non-cross-country designs.
				if (courseDesigner.CourseDesign.type != CourseDesignTypes.CrossCountry) {	        
					if (GUI.Button (new Rect (left, top, buttonWidth * 2 + 3 * margin, buttonHeight), TextManager.GetText ("Arena") +
					                (!string.IsNullOrEmpty (CourseDesign.ArenaName) ? ": " + CourseDesign.ArenaName : string.Empty), 
						UIUtils.ButtonStyle)) {
						courseDesigner.CourseDesignMode = CourseDesignModes.SetCourseArena;
					}     
					GUI.Label (new Rect (left + buttonWidth * 2 - buttonWidth / 15, top + buttonHeight / 7, buttonWidth / 10, buttonHeight),
						">", courseTypeArrowStyle);
		        
					top += (buttonHeight + margin);
					if (GUI.Button (new Rect (left, top, buttonWidth * 2 + 3 * margin, buttonHeight), TextManager.GetText ("Terrain Material") +
					                (!string.IsNullOrEmpty (CourseDesign.terrainTextureName) ? ": " + CourseDesign.terrainTextureName : string.Empty), 
						UIUtils.ButtonStyle)) {
						courseDesigner.CourseDesignMode = CourseDesignModes.SetTerrainMaterial;
					}     
					GUI.Label (new Rect (left + buttonWidth * 2 - buttonWidth / 15, top + buttonHeight / 7, buttonWidth / 10, buttonHeight),
						">", courseTypeArrowStyle);                
				}
        
				if (GUI.Button (new Rect (dialogWidth - buttonWidth - margin, dialogHeight - buttonHeight - margin, buttonWidth, buttonHeight), 
					TextManager.GetText ("Done"), UIUtils.ButtonStyle)) {                    
					UIUtils.ClearKeyboardFocus ();
		            
					// For example, a typed width of 10 becomes 20 and a width of 2000 becomes
					// 1500.
					CourseDesign.size.widthMeters = Mathf.Clamp (CourseDesign.size.widthMeters, MIN_WIDTH_HEIGHT, MAX_WIDTH_HEIGHT);
					CourseDesign.size.heightMeters = Mathf.Clamp (CourseDesign.size.heightMeters, MIN_WIDTH_HEIGHT, MAX_WIDTH_HEIGHT);
                    
					// After a type change, all obstacles become waypoints and the speed is reset
					// to the new type's default. The new type is then remembered, so a second Done
					// does not repeat this.
					if (CourseDesign.type != lastCourseDesignType) {
						CourseDesign.ConvertAllObstaclesToWaypoints ();
						float defaultSpeedMetersPerMinute = CourseDesign.DefaultSpeedForCourseDesign (CourseDesign.type);
						CourseDesign.speedMetersPerMinute = defaultSpeedMetersPerMinute;
						lastCourseDesignType = CourseDesign.type;
					}
		            
					// When a plan image is loaded, the next step is placing and scaling it.
					// Otherwise no design mode is active.
					if (string.IsNullOrEmpty (courseDesigner.CourseDesign.imageName)) {			
						courseDesigner.CourseDesignMode = CourseDesignModes.None;
					} else {
						courseDesigner.CourseDesignMode = CourseDesignModes.SetCourseImagePositionAndScale;
					}

					courseDesigner.EndEditArena ();
				}
			}
		} catch (System.Exception ex) {
			Debug.Log (ex);
		}
	}
    
	/// <summary>
	/// Needed after DefaultObstacleHeight is changed elsewhere, because otherwise the buffer is
	/// only seeded in Start and keeps its stale text.
	/// </summary>
	public void UpdateDefaultObstacleHeight ()
	{		
		defaultObstacleHeightString = string.Format ("{0:0.00}", courseDesigner.DefaultObstacleHeight);
	}
    
	/// <summary>
	/// Re-seeds the size buffers from the design, rounded to whole metres, after an external size
	/// change.
	/// </summary>
	public void UpdateDefaultCourseDesignSize ()
	{	
		courseDesignWidthString = CourseDesign.size.widthMeters.ToString ("0");
		courseDesignHeightString = CourseDesign.size.heightMeters.ToString ("0");
	}
}
