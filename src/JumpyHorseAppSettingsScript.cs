/*
 * Edits app-wide settings (master sound volume, waypoint colour and whether waypoints are shown)
 * and writes each widget's result into Settings.AppSettings on every OnGUI pass. Start builds a
 * 64×64 swatch texture filled with the stored waypoint colour, and loads the colour picker image
 * if none was assigned. OnGUI repaints the swatch whenever ColorPicker.PickColor reports a pick.
 * OnDestroy saves the settings and frees the swatch.
 */
using UnityEngine;

public class JumpyHorseAppSettingsScript : MenuScriptBase {

	public override TextAnchor TitleAlignment {
		get {
			return TextAnchor.MiddleCenter;
		}
	}

	/// <summary>
	/// Public so it can be assigned from outside. If it is still null at Start, it is loaded from
	/// the built-in GUI textures.
	/// </summary>
	public Texture2D colorPickerTexture;
	/// <summary>
	/// Created in Start and owned by this script, so OnDestroy must destroy it.
	/// </summary>
	Texture2D waypointsColorTexture;

	Texture2D backgroundTexture;

	void Start() {
		base.Start ();

		// The swatch is filled here because OnGUI repaints it only after a new pick.
		waypointsColorTexture = new Texture2D (64, 64);
		PaintTexture (waypointsColorTexture, Settings.AppSettings.WaypointColor);

		string backgroundImageName = MenuNavigationPath.NavigationPath.currentNode.Value.backgroundImageName;
		if (!string.IsNullOrEmpty (backgroundImageName)) {
			backgroundTexture = (Texture2D)Resources.Load (Paths.BuiltInGUITexturePath (backgroundImageName));
		}

		if (colorPickerTexture == null) {
			colorPickerTexture = (Texture2D)Resources.Load (Paths.BuiltInGUITexturePath ("ColorPicker"));
		}

	}

	void OnGUI () {
		
		if (backgroundTexture != null) {
			float bgwidth = Screen.height / 0.75f;
			GUI.DrawTexture (new Rect (0f, (Screen.height-bgwidth)/2f, Screen.width, bgwidth), backgroundTexture, ScaleMode.StretchToFill, true);
		}

		ShowTitleLabel (TextManager.GetText ("Settings"));

		float scale = UIUtils.GUIScale;
		float buffer = 2f * UIUtils.GUIScale;
		float section = 200f * UIUtils.GUIScale;
		float halfSection = 0.5f * section;
		float x = (Screen.width - section) / 2f;
		float x2 = x + halfSection + buffer;

		float y = Screen.height * 0.30f;
		float ySlider = Screen.height * 0.065f;

		GUIStyle labelStyle = new GUIStyle(UIUtils.LabelStyle);
		labelStyle.normal.textColor = new Color(0, 0, 0.2f, 1);

		DrawYellowBackground ();
		
		GUI.Label (new Rect (x, y, halfSection, ySlider), string.Format (TextManager.GetText ("Sound Volume: {0}%"), (int)(Settings.AppSettings.MasterSoundVolume * 100)), labelStyle);
		GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, Vector3.one * scale);
		// Volume runs from 0 to 1. The label truncates, so 0.999 shows as 99%.
		Settings.AppSettings.MasterSoundVolume = GUI.HorizontalSlider (new Rect (x2/scale, (y + buffer)/scale, halfSection/scale, ySlider/scale), Settings.AppSettings.MasterSoundVolume, 0.0f, 1f);
		GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, Vector3.one);
		y+=ySlider+buffer;
		
		GUI.Label (new Rect (x, y, halfSection, ySlider), TextManager.GetText ("Waypoints Color: "), labelStyle);
		// The swatch box is a fixed 64 by 64 pixels and does not scale with GUIScale.
		GUI.Box (new Rect (x2, y, 64, 64), waypointsColorTexture, UIUtils.BoxStyle);
		Color pickedColor;
		// PickColor returns true only when a colour was chosen on this pass. The setting and the
		// swatch are then updated together, so they stay in step.
		if (ColorPicker.PickColor (new Rect (x2 + halfSection/2f, y, halfSection, halfSection), colorPickerTexture, out pickedColor)) {
			Settings.AppSettings.WaypointColor = pickedColor;
			PaintTexture (waypointsColorTexture, pickedColor);
		}
		// The extra halfSection skips past the square picker's height before the next row.
		y+=ySlider+buffer + halfSection;
		
		GUI.Label (new Rect (x, y, halfSection, ySlider), TextManager.GetText ("Show Waypoints:"), labelStyle);
		if (GUI.Button (new Rect (x2, y, halfSection / 2f, ySlider), TextManager.GetText ("Yes"), !Settings.AppSettings.ShowWaypoints ? UIUtils.SegmentedControlsRoundedLeftOnlyStyle : UIUtils.SegmentedControlStyleSelected)) {
			Settings.AppSettings.ShowWaypoints = true;
		}
		if (GUI.Button (new Rect (x2 + halfSection / 2f + buffer, y, halfSection / 2f, ySlider), TextManager.GetText ("No"), Settings.AppSettings.ShowWaypoints ? UIUtils.SegmentedControlsRoundedRightOnlyStyle : UIUtils.SegmentedControlStyleSelected)) {
			Settings.AppSettings.ShowWaypoints = false;
		}
		
		if (NavigationController.CanGoBack) {
			if (MenuScriptBase.ShowBackIconButton ()) {
				DefaultGoBack ();
			}
		}

	}

	/// <summary>
	/// Sets every pixel one at a time (4096 calls for the 64×64 swatch), then Apply uploads the
	/// change. Without Apply, the swatch would keep showing its old colour.
	/// </summary>
	void PaintTexture(Texture2D tex, Color color) {
		int width = tex.width;
		int height = tex.height;
		for (int x = 0; x < width; x++) {
			for (int y = 0; y < height; y++) {
				tex.SetPixel (x, y, color);
			}
		}
		tex.Apply ();
	}

	/// <summary>
	/// A texture made with new Texture2D is not freed along with the component, so the swatch is
	/// destroyed here and the field cleared. The settings are saved before that.
	/// </summary>
	void OnDestroy () {
		Settings.AppSettings.Save ();
		if (waypointsColorTexture != null) {
			Destroy (waypointsColorTexture);
			waypointsColorTexture = null;
		}
		base.OnDestroy ();
	}
}
