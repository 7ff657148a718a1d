/*
 * Edits one fence of an obstacle through an immediate-mode dialog: its sprite set, model number,
 * pole heights, a cross-country height and its colors. Start fills text buffers from the fence and
 * reads the current colors. OnGUI then redraws every frame and writes each parsed change straight
 * onto the Fence. After any change, UpdateSelectedObstacle has the course designer rebuild the
 * selection, and UpdateColorButtons re-reads colors from the rebuilt fence. A swatch click adds a
 * ColorPickerScript to the same GameObject, and its event writes into the shared colors array. The
 * "..." button opens a schemes dialog whose event replaces fence.colors as a whole.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FenceEditScript : CourseDesignerDialog
{
	/// <summary>
	/// Position of this fence inside its obstacle, 1-based, used by ObstacleFactory.GetFence to
	/// find the built fence; it is separate from fence.fenceNumber, which the dialog treats as the
	/// model number.
	/// </summary>
	public int fenceNumber = 1;
	public Fence fence;
	private GameObject fenceGameObject;
	/// <summary>
	/// Text buffers for the pole height fields, indexed like fence.bars, kept apart from the floats
	/// so input that does not yet parse, such as "1.", survives between frames.
	/// </summary>
	private String[] barHeightStrings;
	private String crossCountryHeightString;

	public List<String> fenceSetsNames;
	public Color[] colors = new Color[0];
	/// <summary>
	/// 1-based index into colors of the swatch whose picker is open; 0 means none, which
	/// HandleColorPickedEvent rejects.
	/// </summary>
	private int selectedColorNumber;

	void Start () {
		fenceSetsNames = BuiltInSpritePackages.FencesSetsList(courseDesigner.CourseDesign.type);

		barHeightStrings = new String[fence.bars.Length];
		int i = 0;
		foreach (Bar bar in fence.bars) {
			barHeightStrings[i] = bar.height.ToString("0.00");
			i++;
		}

		crossCountryHeightString = fence.crossCountryHeight.ToString("0.00");

        UpdateColorButtons();
        
        UIUtils.ClearKeyboardFocus();
	}

	void OnDestroy() {
		DestroyColorPicker();
		// Resets the inherited dialogRect to an empty rect so the last drawn bounds are not kept
		// once the dialog is gone.
		dialogRect = new Rect(0f, 0f, 0f, 0f);
	}

	void OnGUI () {		
		// An exception is logged and ends drawing for that frame only; the next OnGUI call starts
		// over.
		try {
			float marginSize = 2 * UIUtils.GUIScale;
			float boxContentsWidth = 100 * UIUtils.GUIScale;
			float buttonHeight = UIUtils.dialogButtonHeight;

			float left = 177 * UIUtils.GUIScale;
			float top = 59 * UIUtils.GUIScale;
			float dialogWidth = boxContentsWidth + marginSize * 5;
			float dialogHeight = 10 * (buttonHeight + marginSize);
			dialogRect = new Rect(left, top, dialogWidth, dialogHeight);
			String fenceTypeString = fence.fenceType != FenceTypes.Pole ? fence.fenceType.ToString() : TextManager.GetText("Poles");
			GUI.Box(dialogRect, TextManager.GetText("Fence ") + fenceNumber + " " + UIUtils.RemoveCourseTypeFromString(fenceTypeString), UIUtils.BoxStyle);


			float buttonLeft = left + marginSize;
			float buttonTop = top + 12 * marginSize;

			// Sprite picker

			for (int i = 0; i < fenceSetsNames.Count; i++) {
				String fenceSetsName = fenceSetsNames[i];
				GUIStyle style;
				if(String.Equals(fenceSetsName, fence.fencesSetName)) {
					style = UIUtils.SegmentedControlStyleSelected;
				}
				else if(i == 0) {
					style = UIUtils.SegmentedControlsRoundedLeftOnlyStyle;
				}
				else if(i == fenceSetsNames.Count - 1) {
					style = UIUtils.SegmentedControlsRoundedRightOnlyStyle;
				}
				else {
					style = UIUtils.SegmentedControlsSquareStyle;
				}
				// The row is split evenly, e.g. 3 sets in a 100-wide box give 33.3 each, with the
				// marginSize gaps added on top.
				float width = boxContentsWidth/fenceSetsNames.Count;
				if(GUI.Button(new Rect(buttonLeft + i*(width + marginSize), buttonTop, width, buttonHeight), fenceSetsName, style)) {
					fence.fencesSetName = fenceSetsName;
					fence.colors = null; // Reset colors for this sprite
					// UpdateSelectedObstacle runs first so UpdateColorButtons reads colors from
					// the rebuilt fence rather than the old one.
					UpdateSelectedObstacle();
					UpdateColorButtons();
				}
			}
			buttonTop += buttonHeight + 2 * marginSize;

			// Model number tabs
			GUI.Label(new Rect(buttonLeft, buttonTop + 2 * marginSize, boxContentsWidth, buttonHeight), TextManager.GetText("Model number:"), UIUtils.LabelStyle);
			buttonTop += buttonHeight;

			// Water fences offer models 1 and 2, all others 1 to 4; each button is a quarter of
			// the row wide, so water uses half of it.
			int maxModelNumber = fence.fenceType == FenceTypes.Water ? 2 : 4;
			for (int i = 1; i <= maxModelNumber; i++) {
				GUIStyle style;
				if(i == fence.fenceNumber) {
					style = UIUtils.SegmentedControlStyleSelected;
				}
				else if(i == 1) {
					style = UIUtils.SegmentedControlsRoundedLeftOnlyStyle;
				}
				else if(i == maxModelNumber) {
					style = UIUtils.ButtonRoundedRightOnlyStyle;
				}
				else {
					style = UIUtils.SegmentedControlsSquareStyle;
				}
				float width = boxContentsWidth/4;
				if(GUI.Button(new Rect(buttonLeft + (i-1) * (width + marginSize), buttonTop, width, buttonHeight), i.ToString(), style)) {
					int number = i;
					Boolean changed = fence.fenceNumber != number;
					fence.fenceNumber = number;
					if(changed) {
						fence.colors = null; // Reset colors for this sprite model
						UpdateSelectedObstacle();
						UpdateColorButtons();
					}
				}
			}
			buttonTop += buttonHeight + marginSize;

			// Bar heights

			for (int i = fence.bars.Length - 1; i >= 0 ; i--) {
				Bar bar = fence.bars[i];
				int number = i + 1;

				GUI.Label(new Rect(buttonLeft, buttonTop + 2 * marginSize, boxContentsWidth/1.4f, buttonHeight), TextManager.GetText("Pole ") + number + TextManager.GetText(" height:"), UIUtils.LabelStyle);
				GUI.Label(new Rect(buttonLeft + boxContentsWidth - 10, buttonTop + 2 * marginSize, boxContentsWidth/6, buttonHeight), "m", UIUtils.LabelStyle);
				barHeightStrings[number - 1] = GUI.TextField(new Rect(buttonLeft + boxContentsWidth/1.5f, buttonTop, boxContentsWidth/4, buttonHeight), barHeightStrings[number - 1], UIUtils.TextFieldStyle);
				float height;
				if(float.TryParse(barHeightStrings[number - 1], out height)) {
					Boolean changed = Mathf.Abs(bar.height - height) > 0.001;
					// Stored to two decimals: 1.234 gives RoundToInt(123.4) = 123, i.e. 1.23,
					// while the field text keeps what was typed.
					bar.height = Mathf.RoundToInt(height * 100)/100.0f;
					if(changed) {
						UpdateSelectedObstacle();
						UpdateColorButtons();
					}
				}

				buttonTop += buttonHeight + marginSize;
			}

			if(CourseDesign.type == CourseDesignTypes.CrossCountry) {
				GUI.Label(new Rect(buttonLeft, buttonTop + 2 * marginSize, boxContentsWidth/1.4f, buttonHeight), TextManager.GetText("Height:"), UIUtils.LabelStyle);
				GUI.Label(new Rect(buttonLeft + boxContentsWidth - 10, buttonTop + 2 * marginSize, boxContentsWidth/6, buttonHeight), "m", UIUtils.LabelStyle);
				crossCountryHeightString = GUI.TextField(new Rect(buttonLeft + boxContentsWidth/1.5f, buttonTop, boxContentsWidth/4, buttonHeight), crossCountryHeightString, UIUtils.TextFieldStyle);
				float crossCountryHeight;
				if(float.TryParse(crossCountryHeightString, out crossCountryHeight)) {
					// Clamped before rounding, e.g. "2" stores 1.4 and "0.5" stores 0.6.
					crossCountryHeight = Mathf.Clamp(crossCountryHeight, 0.6f, 1.4f);
					Boolean changed = Mathf.Abs(fence.crossCountryHeight - crossCountryHeight) > 0.001;
					fence.crossCountryHeight = Mathf.RoundToInt(crossCountryHeight * 100)/100.0f;
					if(changed) {
						UpdateSelectedObstacle();
						UpdateColorButtons();
					}
				}
			}

			// Color pickers
			float colorButtonSize = Mathf.Min(UIUtils.dialogButtonHeight, dialogWidth / (colors.Length + 1) - UIUtils.dialogMargin);
			float colorButtonsTotalWidth = colors.Length * colorButtonSize;
			for(int i = 0; i < colors.Length; i++) {
				Color color = colors[i];
				Rect colorButtonRect = new Rect(dialogRect.xMax - colorButtonsTotalWidth + i*colorButtonSize - UIUtils.dialogMargin, dialogRect.yMax - UIUtils.dialogButtonHeight - UIUtils.dialogMargin, colorButtonSize, UIUtils.dialogButtonHeight);

				if(GUI.Button(colorButtonRect, String.Empty, UIUtils.ButtonStyle)) {
					// Removing any open picker first leaves at most one ColorPickerScript and one
					// subscription on this GameObject.
					DestroyColorPicker();

					selectedColorNumber = i+1;
					ColorPickerScript colorPicker = gameObject.AddComponent<ColorPickerScript>();
					colorPicker.pickerWidth = 150;
					colorPicker.pickerHeight = 200;
					colorPicker.pickerRightMargin = 40;
					colorPicker.pickedColor = color;
					colorPicker.AddPickedColorToTopList(color);
					colorPicker.ColorPickedEvent += HandleColorPickedEvent;
				}

				GUIStyle colorViewerStyle = new GUIStyle(UIUtils.InvisibleButtonStyle);
				colorViewerStyle.normal.background = UIUtils.TextureWithColor(color);
				colorViewerStyle.hover.background = colorViewerStyle.normal.background;
				colorViewerStyle.active.background = colorViewerStyle.normal.background;
				colorViewerStyle.focused.background = colorViewerStyle.normal.background;

				Boolean isColorPickerForButton = gameObject.GetComponent<ColorPickerScript>() != null;
				// The swatch whose picker is open fills its button; the others are inset by 4 *
				// GUIScale on every side.
				float buttonMargin = !isColorPickerForButton || selectedColorNumber != i+1 ? 4 * UIUtils.GUIScale : 0;
				Rect colorRect = new Rect(colorButtonRect.x + buttonMargin, colorButtonRect.y + buttonMargin, colorButtonRect.width - 2 * buttonMargin, colorButtonRect.height - 2 * buttonMargin);
				GUI.Box(colorRect, String.Empty, colorViewerStyle);
			}


			List<String[]> colorSchemes = CourseDesign.GetAllFenceColorSchemes();
			if(colorSchemes.Count > 0) {
				Rect saveButtonRect = new Rect(dialogRect.x + UIUtils.dialogMargin, dialogRect.yMax - UIUtils.dialogButtonHeight - UIUtils.dialogMargin, colorButtonSize, UIUtils.dialogButtonHeight);

				if(GUI.Button(saveButtonRect, "...", UIUtils.ButtonStyle)) {
                    CourseDesignerColorSchemesDialog colorSchemesDialog = gameObject.GetComponent<CourseDesignerColorSchemesDialog>();
                    if(colorSchemesDialog == null) {
                        colorSchemesDialog = gameObject.AddComponent<CourseDesignerColorSchemesDialog>();
                    }
                    colorSchemesDialog.fenceColorSchemes = colorSchemes;
                    colorSchemesDialog.courseDesigner = courseDesigner;
                    colorSchemesDialog.ColorSchemePickedEvent += new CourseDesignerColorSchemesDialog.ColorSchemePickedEventHandler(HandleColorSchemePickedEvent);
				}
			}
		} catch(Exception e) {Debug.Log(e);}
	}

	void DestroyColorPicker() {
        Debug.Log("DestroyColorPicker");
		ColorPickerScript colorPicker = gameObject.GetComponent<ColorPickerScript>();
		if(colorPicker != null) {
			colorPicker.ColorPickedEvent -= HandleColorPickedEvent;
			Destroy(colorPicker);
		}
	}


	void HandleColorPickedEvent (Color color, ColorPickerScript picker) {
		// The range check drops a pick whose index no longer fits, e.g. after a rebuild replaced
		// colors with a shorter array.
		if(selectedColorNumber > 0 && selectedColorNumber <= colors.Length) {
			colors[selectedColorNumber-1] = color;
						
			ObstacleFactory.SetColors(fence, colors);
			
			UpdateSelectedObstacle();
			UpdateColorButtons();
		}
	}

	void HandleColorSchemePickedEvent (string[] colors, CourseDesignerColorSchemesDialog colorSchemesDialog) {
		fence.colors = colors;
		UpdateSelectedObstacle();
		UpdateColorButtons();

		Destroy(colorSchemesDialog);
	}

	void UpdateColorButtons() {
		// If the built fence is not found, the previous colors stay.
		fenceGameObject = ObstacleFactory.GetFence(transform.gameObject, fenceNumber);
		if(fenceGameObject != null) {
			colors = ObstacleFactory.GetColors(fenceGameObject);
		}
	}

	void UpdateSelectedObstacle() {
		CourseDesignerScript courseDesignerScript = (CourseDesignerScript)FindObjectsOfType(typeof(CourseDesignerScript))[0];
		courseDesignerScript.UpdateSelectedWaypointOrObstacle();
		fenceGameObject = ObstacleFactory.GetFence(transform.gameObject, fenceNumber);
		colors = ObstacleFactory.GetColors(fenceGameObject);
	}
}
