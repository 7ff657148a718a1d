/*
 * Draws the on-screen camera controls with Unity's immediate-mode GUI and sends presses to the
 * ZoomAndPanScene it was built with. DrawGUI lays out a top-right column of zoom, lights and
 * camera-mode buttons. While camera mode is open, it calls DrawCameraModeControls for the preset
 * button or the preset chooser. DrawArrowsPanControlsBox places four hold-to-pan arrows near the
 * screen edges. Both must run inside OnGUI and return the screen areas they used, or empty results
 * when user interaction or zoom controls are off. State is shared through static flags on
 * ZoomAndPanScene, SkyboxManagerScript and ShowChoosePresetControls.
 */
using UnityEngine;

public class CameraGUI
{
	/// <summary>
	/// Static, so the chooser's open state is shared by every CameraGUI; each new instance resets
	/// it to false in its constructor.
	/// </summary>
	public static bool ShowChoosePresetControls = false;
	private ZoomAndPanScene c;
	private Texture2D cameraButtonTexture;
	private Texture2D zoomInButtonTexture;
	private Texture2D zoomOutButtonTexture;
	private Texture2D lightsButtonTexture;
    private Texture2D upArrowButtonTexture;
    private Texture2D downArrowButtonTexture;
    private Texture2D leftArrowButtonTexture;
    private Texture2D rightArrowButtonTexture;

    public CameraGUI(ZoomAndPanScene c)
    {
        this.c = c;
        cameraButtonTexture = (Texture2D)Resources.Load("GUI/Camera");
        zoomInButtonTexture = (Texture2D)Resources.Load("GUI/ZoomIn");
        zoomOutButtonTexture = (Texture2D)Resources.Load("GUI/ZoomOut");
        lightsButtonTexture = (Texture2D)Resources.Load("GUI/Lights");
        rightArrowButtonTexture = (Texture2D)Resources.Load("GUI/ArrowRight");
        upArrowButtonTexture = (Texture2D)Resources.Load("GUI/ArrowUp");
        leftArrowButtonTexture = (Texture2D)Resources.Load("GUI/ArrowLeft");
        downArrowButtonTexture = (Texture2D)Resources.Load("GUI/ArrowDown");

		ShowChoosePresetControls = false;
    }
	
	public Rect DrawGUI() {
		if (!c.UserInteractionEnabled) {
			return new Rect();
		}
		
		if (!ZoomAndPanScene.ShowZoomControls) {
			return new Rect();
		}
		
		// Saves the tint so it can be restored after drawing; controls are fully opaque while
		// camera mode is open, otherwise drawn at Settings.ControlsSettings.Opacity.
		var orig = GUI.color;
		GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, ZoomAndPanScene.ShowCameraModeControls ? 1 : Settings.ControlsSettings.Opacity);

		var smallMargin = 2 * UIUtils.GUIScale;
		var width = 32 * UIUtils.GUIScale;
		var controlsWidth = width;
		var posX = Screen.width - controlsWidth - (2 * smallMargin);
		var posY = smallMargin;
		Rect r;
		// Worked at GUIScale 1 (margin 2, button 32) with the chooser closed: controlsWidth is 44,
		// so the group is 56 wide and 172 tall (five 32 rows plus 12) at x = Screen.width - 48;
		// with the chooser open, controlsWidth becomes 194.
		if (ZoomAndPanScene.ShowCameraModeControls) {
			controlsWidth = ShowChoosePresetControls ? 194 * UIUtils.GUIScale : 44 * UIUtils.GUIScale;
			posX = Screen.width - controlsWidth - (2 * smallMargin);
			r = new Rect(posX, posY + smallMargin, controlsWidth + smallMargin * 6, (5 * width) + smallMargin * 6);
		} else {
			width = 32 * UIUtils.GUIScale;
			posX = Screen.width - width - (2 * smallMargin);
			r = new Rect(posX, posY + 4 * width + 5 * smallMargin, width + smallMargin * 6, width + smallMargin);
		}
		// Simple mode overrides both cases with a three-row group (zoom in, zoom out, lights)
		// starting at 2 + 6 + 64 = 72 at scale 1; the camera button is not drawn here.
		if (c.simpleMode) {
			width = 32 * UIUtils.GUIScale;
			posX = Screen.width - width - (2 * smallMargin);
			r = new Rect(posX, posY + 3 * smallMargin + 2 * width, width + smallMargin * 6, 3 * width + 3 * smallMargin);
		}
		// Everything until EndGroup is positioned relative to r's top-left corner, and the two
		// calls must stay paired, so no return may be added between them.
		GUI.BeginGroup(r);
		
		// Copy of the game label style at three quarters of its font size, with no background so
		// the textures drawn under each button stay visible.
		GUIStyle buttonStyle = new GUIStyle(UIUtils.GameLabelStyle);
		buttonStyle.fontSize = (int)(buttonStyle.fontSize * 0.75f);
		buttonStyle.alignment = TextAnchor.MiddleCenter;
		buttonStyle.normal.textColor = new Color(1, 1, 1, 1);
		buttonStyle.normal.background = null;

		// Buttons sit at x = controlsWidth - width, so they align to the group's right edge: 12
		// when controlsWidth is 44, 0 when it equals the button size. RepeatButton reports true on
		// every GUI pass while held, so zooming continues as long as it is pressed.
		if (ZoomAndPanScene.ShowCameraModeControls || c.simpleMode) {
			var zoomInButtonRect = new Rect(controlsWidth - width, posY, width, width);
			GUI.DrawTexture(zoomInButtonRect, zoomInButtonTexture);
			if (GUI.RepeatButton(zoomInButtonRect, string.Empty, buttonStyle)) {
				c.ZoomIn();
			}
			var zoomOutButtonRect = new Rect(controlsWidth - width, posY + width + smallMargin, width, width);
			GUI.DrawTexture(zoomOutButtonRect, zoomOutButtonTexture);
			if (GUI.RepeatButton(zoomOutButtonRect, string.Empty, buttonStyle)) {
				c.ZoomOut();
			}
			var lightsButtonRect = new Rect(controlsWidth - width, posY + 2 * (width + smallMargin), width, width);
			// The lights button enables the skybox controls and closes camera mode; the camera
			// button below disables the skybox controls, so pressing either switches the other
			// off.
			if (GUI.Button(lightsButtonRect, lightsButtonTexture, buttonStyle)) {
				SkyboxManagerScript.controlsEnabled = true;
				ZoomAndPanScene.ShowCameraModeControls = false;
			}
		}

		if (ZoomAndPanScene.ShowCameraModeControls) {
			DrawCameraModeControls(controlsWidth, width, smallMargin, buttonStyle);
		}

		if (!c.simpleMode) {
			// Fifth row (y = 4 * 34 = 136 at scale 1) while camera mode is open, the only row
			// otherwise; toggling it also closes the preset chooser.
			var cameraButtonRect = new Rect(controlsWidth - width, posY + (ZoomAndPanScene.ShowCameraModeControls ? 4 * (width + smallMargin) : 0), width, width);
			GUI.DrawTexture(cameraButtonRect, cameraButtonTexture);
			if (GUI.Button(cameraButtonRect, string.Empty, buttonStyle)) {
				ZoomAndPanScene.ShowCameraModeControls = !ZoomAndPanScene.ShowCameraModeControls;
				SkyboxManagerScript.controlsEnabled = false;
				ShowChoosePresetControls = false;
			}
		}
		GUI.EndGroup();
		
		GUI.color = orig;
		
		return r;
	}
	
	/// <summary>
	/// DrawGUI passes its panel width first and its button size second, so here width is the panel
	/// width and controlsWidth the button side. Nothing is drawn without a current target.
	/// </summary>
	private void DrawCameraModeControls(float width, float controlsWidth, float margin, GUIStyle buttonStyle) {
		if (c.currentTarget != null) {
			// vertical position for the first button
			var posY = margin;
			
			// HACK: if we're in the middle of a smooth transition, don't display the button
			if (c.smoothTranslation == null) {
				if (ShowChoosePresetControls) {
					// With the chooser open at scale 1, x = 194 - 32 - 2 = 160 is the panel width
					// and w = 32 + 18 = 50 one grid column; h is 5.5% of the smaller screen side,
					// e.g. 59.4 on a 1080-high screen.
					var x = width - controlsWidth - margin;
					var w = controlsWidth + 9 * margin;
					var h = 0.055f * Mathf.Min(Screen.width, Screen.height);
					
					// background box
					GUI.Box(new Rect(0, 0, x, c.currentCameraPreset.type != CameraPresetTypes.Custom ? 5.5f * h : 6f * h), string.Empty, UIUtils.ButtonStyle);
					
					// Custom layout in rows of h: title, a two-row hint, a two-row follow/rotate
					// toggle whose highlighted half follows rotateWithTarget, then Auto and Done
					// sharing the last row at 67% and 33% width.
					if (c.currentCameraPreset.type == CameraPresetTypes.Custom) {
						UIUtils.ButtonWithShadow(new Rect(0, posY, x, h), TextManager.GetText("Custom Camera"), UIUtils.LabelStyleCenteredWhite);
						UIUtils.ButtonWithShadow(new Rect(0, posY + h, x, 2 * h), TextManager.GetText("Tap the terrain and slide\nto adjust camera angle"), UIUtils.LabelStyleCenteredWhite);
						GUIStyle subButtonStyle = new GUIStyle(buttonStyle);
						subButtonStyle.fontSize = UIUtils.LabelStyleCenteredWhite.fontSize;
						GUIStyle s = new GUIStyle(subButtonStyle);
						s.fontSize += 1;
						s.fontStyle = FontStyle.Bold;
						if (GUI.Button(new Rect(margin, posY + 3 * h, x / 2 - margin, 2 * h), TextManager.GetText("Follow horse\n(show all sides)"), !c.currentCameraPreset.rotateWithTarget ? UIUtils.SegmentedControlStyleSelected : UIUtils.SegmentedControlsRoundedLeftOnlyStyle)) {
							c.ToggleFollowOrLockMode(false);
						}
						if (GUI.Button(new Rect(x / 2, posY + 3 * h, x / 2 - margin, 2 * h), TextManager.GetText("Rotate\nwith horse"), !c.currentCameraPreset.rotateWithTarget ? UIUtils.SegmentedControlsRoundedRightOnlyStyle : UIUtils.SegmentedControlStyleSelected)) {
							c.ToggleFollowOrLockMode(true);
						}
						// switch to auto camera button
						if (UIUtils.ButtonWithShadow(new Rect(0, posY + 5 * h, x * .67f, h), TextManager.GetText("Switch to " + CameraPresetTypes.Auto.ToString()), subButtonStyle)) {
							var preset = new CameraPreset(CameraPresetTypes.Auto);
							c.ApplyCameraPreset(preset, 1.35f);
							c.FireCameraPresetChangedEvent(preset); // we have to do the event handling manually in this case
							ShowChoosePresetControls = true;
						}
						// done button
						if (UIUtils.ButtonWithShadow(new Rect(x * .67f, posY + 5 * h, x * .33f, h), TextManager.GetText("Done"), subButtonStyle)) {
							ShowChoosePresetControls = false;
						}
					} else {
						// preset choice controls
						var completeList = new CameraPresetTypes[] {
							CameraPresetTypes.Auto,
							CameraPresetTypes.Custom,
							CameraPresetTypes.Rider,
							CameraPresetTypes.Game,
							CameraPresetTypes.Route,
							CameraPresetTypes.FrontUp,
							CameraPresetTypes.SideUp,
							CameraPresetTypes.BackUp,
							CameraPresetTypes.Front,
							CameraPresetTypes.Side,
							CameraPresetTypes.Back,
							CameraPresetTypes.FrontDn,
							CameraPresetTypes.SideDn,
							CameraPresetTypes.BackDn
							};
						// Parallel to completeList: entry i gives preset i's column and row in
						// units of w and h, so both arrays must keep the same length and order.
						// Game and Route sit at columns 0.5 and 1.5, centred under row 0's three
						// buttons.
						var buttonCoords = new float[,] {
							{ 0, 0 },
							{ 1, 0 },
							{ 2, 0 },
							{ 0.5f, 1 },
							{ 1.5f, 1 },
							{ 0, 2 },
							{ 1, 2 },
							{ 2, 2 },
							{ 0, 3 },
							{ 1, 3 },
							{ 2, 3 },
							{ 0, 4 },
							{ 1, 4 },
							{ 2, 4 },
						};
						var yellowButtonStyle = new GUIStyle(buttonStyle);
						yellowButtonStyle.normal.textColor = Color.yellow;
						
						posY = (0.065f * Screen.height) / 3.0f;
						for (var i = 0; i < completeList.Length; i++) {
							var p = completeList[i];
							var isCurrent = p == c.currentCameraPreset.type;
							// The current preset is drawn in yellow, every label at 80% size, and
							// the first five (rows 0 and 1) in bold.
							var style = new GUIStyle(!isCurrent ? buttonStyle : yellowButtonStyle);
							style.fontSize = Mathf.RoundToInt(style.fontSize * 0.8f);
							if (i < 5) {
								style = new GUIStyle(style);
								style.fontStyle = FontStyle.Bold;
							}
							if (UIUtils.ButtonWithShadow(new Rect(0 + w * buttonCoords[i, 0], posY + h * buttonCoords[i, 1], w, h), TextManager.GetText(p.ToString()), style)) {
								var preset = new CameraPreset(p);
								c.ApplyCameraPreset(preset, 1.35f);
								c.FireCameraPresetChangedEvent(preset); // we have to do the event handling manually in this case
								// Choosing Custom keeps the chooser open; any other choice closes
								// it.
								if (preset.type != CameraPresetTypes.Custom) {
									ShowChoosePresetControls = false;
								}
							}
						}
					}
				} else {
					// With the chooser closed, one button labelled with the current preset type
					// toggles it; at scale 1 it sits at x = 44 - 32 - 10 = 2, y = 2 + 3 * 34 =
					// 104, 46 wide, between the lights and camera buttons.
					if (UIUtils.ButtonWithShadow(new Rect(width - controlsWidth - 5 * margin, posY + 3 * (controlsWidth + margin), controlsWidth + 7 * margin, controlsWidth), c.currentCameraPreset.type.ToString(), buttonStyle)) {
						ShowChoosePresetControls = !ShowChoosePresetControls;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Uses screen coordinates with no group. Left and right arrows sit at 62.5% of the free
	/// height, e.g. (1080 - 24) / 1.6 = 660. Each arrow is a textured box under an invisible
	/// RepeatButton, so panning repeats while held. The rects come back in up, down, left, right
	/// order.
	/// </summary>
	public Rect[] DrawArrowsPanControlsBox() {
		if (!c.UserInteractionEnabled) {
			return new Rect[0];
		}
		
		if (!ZoomAndPanScene.ShowZoomControls) {
			return new Rect[0];
		}

		var orig = GUI.color;
		GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, ZoomAndPanScene.ShowCameraModeControls ? 1 : Settings.ControlsSettings.Opacity);

		var width = 24 * UIUtils.GUIScale;
		var height = width;

		var rUp = new Rect((Screen.width - width) / 2, UIUtils.dialogMargin * 4 + UIUtils.dialogButtonHeight * 2, width, height);
		var rDown = new Rect((Screen.width - width) / 2, Screen.height - height - UIUtils.dialogMargin, width, height);
		var rLeft = new Rect(UIUtils.dialogMargin * 4, (Screen.height - height) / 1.6f, width, height);
		var rRight = new Rect(Screen.width - width - UIUtils.dialogMargin * 4, (Screen.height - height) / 1.6f, width, height);

		var buttonStyle = UIUtils.InvisibleButtonStyle;
		GUI.Box(rUp, upArrowButtonTexture, buttonStyle);
		if (GUI.RepeatButton(rUp, string.Empty, buttonStyle)) {
			c.MoveCameraUp();
		}
		GUI.Box(rDown, downArrowButtonTexture, buttonStyle);
		if (GUI.RepeatButton(rDown, string.Empty, buttonStyle)) {
			c.MoveCameraDown();
		}
		GUI.Box(rLeft, leftArrowButtonTexture, buttonStyle);
		if (GUI.RepeatButton(rLeft, string.Empty, buttonStyle)) {
			c.MoveCameraLeft();
		}
		GUI.Box(rRight, rightArrowButtonTexture, buttonStyle);
		if (GUI.RepeatButton(rRight, string.Empty, buttonStyle)) {
			c.MoveCameraRight();
		}

		GUI.color = orig;

		return new Rect[] {rUp, rDown, rLeft, rRight};
	}

}
