/*
 * Draws the controls settings page on every OnGUI pass as immediate-mode widgets, and writes each
 * widget's returned value back into Settings.ControlsSettings in the same pass. Start only loads
 * the optional background. The layout is rebuilt from screen size and UIUtils.GUIScale on each
 * pass. Rebinding a key takes two steps held in currentControlKey: a row's button marks that
 * binding as waiting, and the key-event check at the end of a later pass stores the pressed
 * KeyCode and clears the wait.
 */
using UnityEngine;

/// <summary>
/// Settings page for the on-screen control look and, on desktop devices only, the riding and
/// action key bindings. Every change is written to Settings.ControlsSettings straight away, and
/// saved to storage when the page is destroyed.
/// </summary>
public class ControlsSettingsScript : MenuScriptBase {
	
	public override TextAnchor TitleAlignment {
		get {
			return TextAnchor.MiddleCenter;
		}
	}

	/// <summary>
	/// Names the binding that is waiting for a key press. None is the first member, so it is the
	/// field's default and means no capture is in progress. Every other member maps to one KeyCode
	/// setting: the direction members to the same-named ...Key settings, and the Speed members to
	/// the same-named speed settings.
	/// </summary>
	enum ControlKeys {
		None,
		UpLeft,
		Up,
		UpRight,
		DownLeft,
		Down,
		DownRight,
		SpeedForward,
		SpeedLeft,
		SpeedRight
	}
	
	/// <summary>
	/// Carries the pending rebinding from one OnGUI pass to the next, because the key press arrives
	/// in a later event than the button click. Only one binding can wait at a time, and clicking
	/// another row's button replaces it.
	/// </summary>
	ControlKeys currentControlKey;

	Texture2D backgroundTexture;

	void Start () {
		base.Start ();

		// The background name is read from the current navigation node, so which image appears
		// depends on the menu entry that opened the page. If nothing loads, the field stays null
		// and OnGUI skips the draw.
		string backgroundImageName = MenuNavigationPath.NavigationPath.currentNode.Value.backgroundImageName;
		if (!string.IsNullOrEmpty (backgroundImageName)) {
			backgroundTexture = (Texture2D)Resources.Load (Paths.BuiltInGUITexturePath (backgroundImageName));
		}
	}

	void OnGUI () {
		
		if (backgroundTexture != null) {
			// The image is drawn Screen.height / 0.75 tall and centred vertically, so it overflows
			// the top and bottom. At 768 pixels high it is 1024 tall and starts at y = -128,
			// cropping 128 pixels off each edge, while its width is stretched to the screen width.
			float bgwidth = Screen.height / 0.75f;
			GUI.DrawTexture (new Rect (0f, (Screen.height-bgwidth) / 2f, Screen.width, bgwidth), backgroundTexture, ScaleMode.StretchToFill, true);
		}
		
		ShowTitleLabel (TextManager.GetText ("Controls Settings"));


		
		// All sizes scale with UIUtils.GUIScale. At a GUIScale of 2, section is 400, halfSection
		// 200, the key buttons (thirdSection, 0.4 of section) 160 wide, and buffer 4.
		float scale = UIUtils.GUIScale;
		float buffer = 2f * UIUtils.GUIScale;
		float section = 200f * UIUtils.GUIScale;
		float halfSection = 0.5f * section;
		float thirdSection = 0.4f * section;
		float x = (Screen.width - section) / 2f;
		float x2 = x + halfSection + buffer;

		// Handheld screens start the layout higher.
		float origY = (SystemInfo.deviceType == DeviceType.Handheld) ? Screen.height * 0.25f : Screen.height * 0.30f;
		float y = origY;


		float ySlider = Screen.height * 0.065f;
		int centerSliders = Mathf.RoundToInt ((Screen.width - section) / 2f);

		GUIStyle labelStyle = UIUtils.LabelStyleWhite;
		// Moving x left by half a section puts the opacity column at Screen.width/2 - section and
		// the scale column at Screen.width/2 + 6*buffer, so the two slider columns sit on either
		// side of the centre.
		x = x - section/2;
		x2 = x + halfSection * 0.75f;
		GUI.Label (new Rect (x, y+ySlider/8f, halfSection, ySlider), string.Format(TextManager.GetText("Opacity: {0}%"), (int)(Settings.ControlsSettings.Opacity * 100)), labelStyle);
		// The slider is drawn under a scaled GUI.matrix so its track and thumb grow with GUIScale,
		// and dividing the rect by scale cancels the matrix so the slider still lands at the
		// computed screen position. The matrix must return to identity right after, or every later
		// control would be scaled too.
		GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, Vector3.one * scale);
		// The slider keeps Opacity between 0.2 and 1. The label above truncates, so 0.456 shows as
		// 45%.
		Settings.ControlsSettings.Opacity = GUI.HorizontalSlider (new Rect(x2/scale, (y+buffer*2f)/scale, halfSection/scale, ySlider/scale), Settings.ControlsSettings.Opacity, 0.2f, 1f);
		GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, Vector3.one);

		x = x + section + 6f * buffer;
		x2 = x + halfSection * 0.75f;
		GUI.Label (new Rect (x, y+ySlider/8f, halfSection, ySlider), string.Format(TextManager.GetText("Scale: {0}%"), Mathf.RoundToInt(Settings.ControlsSettings.Scale * 100)), labelStyle);
		GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, Vector3.one * scale);
		// Scale is snapped to steps of 0.05 before the slider sees it: 1.13 * 20 = 22.6 rounds to
		// 23, which gives 1.15, shown as 115%. The slider range is 0.75 to 1.5.
		Settings.ControlsSettings.Scale = GUI.HorizontalSlider (new Rect(x2/scale, (y+buffer*2f)/scale, halfSection/scale, ySlider/scale), Mathf.RoundToInt(Settings.ControlsSettings.Scale*20f) / 20f, 0.75f, 1.5f);
		GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, Vector3.one);


		// Back to a single centred column for the side choice, one row plus a fifth of a row
		// further down.
		x = (Screen.width - section) / 2f;
		x2 = x + halfSection + buffer;
		y += buffer + 1.2f * ySlider;

		GUI.Label(new Rect(x, y + ySlider/4f, halfSection, ySlider), TextManager.GetText("Action Control Side:"), labelStyle );
		// A two-button segmented control. Left gets SegmentedControlStyleSelected while
		// SwitchActionAndDirectionControls is true, and Right while it is false. A click writes
		// the flag directly.
		if (GUI.Button(new Rect(x2, y, halfSection/2f, ySlider), TextManager.GetText("Left"), !Settings.ControlsSettings.SwitchActionAndDirectionControls ? UIUtils.SegmentedControlsRoundedLeftOnlyStyle : UIUtils.SegmentedControlStyleSelected)) {
			Settings.ControlsSettings.SwitchActionAndDirectionControls = true;
		}
		if (GUI.Button(new Rect(x2+halfSection/2f+buffer, y, halfSection/2f, ySlider), TextManager.GetText("Right"), Settings.ControlsSettings.SwitchActionAndDirectionControls ? UIUtils.SegmentedControlsRoundedRightOnlyStyle : UIUtils.SegmentedControlStyleSelected)) {
			Settings.ControlsSettings.SwitchActionAndDirectionControls = false;
		}

		// Key rebinding is only offered on desktop devices, where ControlsScript reads the keys.
		// Other devices see only the sliders and the side choice.
		if (SystemInfo.deviceType == DeviceType.Desktop) {

			// The binding area has two columns that start on the same row. origY records that row
			// so the right column can return to it, and x moves left so the left column starts at
			// Screen.width/2 - section.
			y += 2f * buffer;
			x -= section/2f;
			x2 = x + halfSection * 1.0f;
			origY = y;
			y += buffer + ySlider;
	
			GUI.Label(new Rect(x, y + ySlider/4f, halfSection, ySlider), TextManager.GetText ("Forward: ") + Settings.ControlsSettings.SpeedForward.ToString(), labelStyle);
			// Each row's label shows the current KeyCode by name. The button reads Press key, in
			// the selected style, while this binding is the one waiting, and a click makes it the
			// waiting binding.
			if (GUI.Button(new Rect(x2, y, thirdSection, ySlider), currentControlKey != ControlKeys.SpeedForward ? TextManager.GetText ("Click to change") : TextManager.GetText ("Press key"), currentControlKey != ControlKeys.SpeedForward ? UIUtils.ButtonStyle : UIUtils.ButtonStyleSelected)) {
				currentControlKey = ControlKeys.SpeedForward;
			}
			
			y += buffer + ySlider;
			GUI.Label(new Rect(x, y + ySlider/4f, halfSection, ySlider), TextManager.GetText ("Left: ") + Settings.ControlsSettings.SpeedLeft.ToString(), labelStyle);
			if (GUI.Button(new Rect(x2, y, thirdSection, ySlider), currentControlKey != ControlKeys.SpeedLeft ? TextManager.GetText ("Click to change") : TextManager.GetText ("Press key"), currentControlKey != ControlKeys.SpeedLeft ? UIUtils.ButtonStyle : UIUtils.ButtonStyleSelected)) {
				currentControlKey = ControlKeys.SpeedLeft;
			}
			
			y += buffer + ySlider;
			GUI.Label(new Rect(x, y + ySlider/4f, halfSection, ySlider), TextManager.GetText ("Right: ") + Settings.ControlsSettings.SpeedRight.ToString(), labelStyle);
			if (GUI.Button(new Rect(x2, y, thirdSection, ySlider), currentControlKey != ControlKeys.SpeedRight ? TextManager.GetText ("Click to change") : TextManager.GetText ("Press key"), currentControlKey != ControlKeys.SpeedRight ? UIUtils.ButtonStyle : UIUtils.ButtonStyleSelected)) {
				currentControlKey = ControlKeys.SpeedRight;
			}

			// Return to the saved row and move to the right column at Screen.width/2 + 6*buffer,
			// so the six action rows line up with the three speed rows.
			y = origY;
			x += section + 6f * buffer;
			x2 = x + halfSection;
			y += buffer + ySlider;
			
			// The labels differ from the enum names: Rear edits UpLeftKey, Jump edits UpKey, Kick
			// edits UpRightKey, Graze edits DownLeftKey, Roll edits DownKey and Look edits
			// DownRightKey.
			GUI.Label(new Rect(x, y + ySlider/4f, halfSection, ySlider), TextManager.GetText ("Rear: ") + Settings.ControlsSettings.UpLeftKey.ToString(), labelStyle);
			if (GUI.Button(new Rect(x2, y, thirdSection, ySlider), currentControlKey != ControlKeys.UpLeft ? TextManager.GetText ("Click to change") : TextManager.GetText ("Press key"), currentControlKey != ControlKeys.UpLeft ? UIUtils.ButtonStyle : UIUtils.ButtonStyleSelected)) {
				currentControlKey = ControlKeys.UpLeft;
			}
			
			y += buffer + ySlider;
			GUI.Label(new Rect(x, y + ySlider/4f, halfSection, ySlider), TextManager.GetText ("Jump: ") + Settings.ControlsSettings.UpKey.ToString(), labelStyle);
			if (GUI.Button(new Rect(x2, y, thirdSection, ySlider), currentControlKey != ControlKeys.Up ? TextManager.GetText ("Click to change") : TextManager.GetText ("Press key"), currentControlKey != ControlKeys.Up ? UIUtils.ButtonStyle : UIUtils.ButtonStyleSelected)) {
				currentControlKey = ControlKeys.Up;
			}
			
			y += buffer + ySlider;
			GUI.Label(new Rect(x, y + ySlider/4f, halfSection, ySlider), TextManager.GetText ("Kick: ") + Settings.ControlsSettings.UpRightKey.ToString(), labelStyle);
			if (GUI.Button(new Rect(x2, y, thirdSection, ySlider), currentControlKey != ControlKeys.UpRight ? TextManager.GetText ("Click to change") : TextManager.GetText ("Press key"), currentControlKey != ControlKeys.UpRight ? UIUtils.ButtonStyle : UIUtils.ButtonStyleSelected)) {
				currentControlKey = ControlKeys.UpRight;
			}
			
			y += buffer + ySlider;
			GUI.Label(new Rect(x, y + ySlider/4f, halfSection, ySlider), TextManager.GetText ("Graze: ") + Settings.ControlsSettings.DownLeftKey.ToString(), labelStyle);
			if (GUI.Button(new Rect(x2, y, thirdSection, ySlider), currentControlKey != ControlKeys.DownLeft ? TextManager.GetText ("Click to change") : TextManager.GetText ("Press key"), currentControlKey != ControlKeys.DownLeft ? UIUtils.ButtonStyle : UIUtils.ButtonStyleSelected)) {
				currentControlKey = ControlKeys.DownLeft;
			}
			
			y += buffer + ySlider;
			GUI.Label(new Rect(x, y + ySlider/4f, halfSection, ySlider), TextManager.GetText ("Roll: ") + Settings.ControlsSettings.DownKey.ToString(), labelStyle);
			if (GUI.Button(new Rect(x2, y, thirdSection, ySlider), currentControlKey != ControlKeys.Down ? TextManager.GetText ("Click to change") : TextManager.GetText ("Press key"), currentControlKey != ControlKeys.Down ? UIUtils.ButtonStyle : UIUtils.ButtonStyleSelected)) {
				currentControlKey = ControlKeys.Down;
			}
			
			y += buffer + ySlider;
			GUI.Label(new Rect(x, y + ySlider/4f, halfSection, ySlider), TextManager.GetText ("Look: ") + Settings.ControlsSettings.DownRightKey.ToString(), labelStyle);
			if (GUI.Button(new Rect(x2, y, thirdSection, ySlider), currentControlKey != ControlKeys.DownRight ? TextManager.GetText ("Click to change") : TextManager.GetText ("Press key"), currentControlKey != ControlKeys.DownRight ? UIUtils.ButtonStyle : UIUtils.ButtonStyleSelected)) {
				currentControlKey = ControlKeys.DownRight;
			}

		}
		
		if (NavigationController.CanGoBack) {
			if (MenuScriptBase.ShowBackIconButton ()) {
				DefaultGoBack ();
			}
		}

		// Event.current is the event this OnGUI pass is handling, and isKey is true for both
		// key-down and key-up events, so the first key event after a click is stored. Every branch
		// resets currentControlKey to None, so one click binds one key. While nothing is waiting,
		// key events change no setting.
		Event e = Event.current;
		if (e.isKey) {
			if (currentControlKey == ControlKeys.SpeedForward) {
				Settings.ControlsSettings.SpeedForward = e.keyCode;
				currentControlKey = ControlKeys.None;
			}
			else if (currentControlKey == ControlKeys.SpeedLeft) {
				Settings.ControlsSettings.SpeedLeft = e.keyCode;
				currentControlKey = ControlKeys.None;
			}
			else if (currentControlKey == ControlKeys.SpeedRight) {
				Settings.ControlsSettings.SpeedRight = e.keyCode;
				currentControlKey = ControlKeys.None;
			}
			else if (currentControlKey == ControlKeys.UpLeft) {
				Settings.ControlsSettings.UpLeftKey = e.keyCode;
				currentControlKey = ControlKeys.None;
			}
			else if (currentControlKey == ControlKeys.Up) {
				Settings.ControlsSettings.UpKey = e.keyCode;
				currentControlKey = ControlKeys.None;
			}
			else if (currentControlKey == ControlKeys.UpRight) {
				Settings.ControlsSettings.UpRightKey = e.keyCode;
				currentControlKey = ControlKeys.None;
			}
			else if (currentControlKey == ControlKeys.DownLeft) {
				Settings.ControlsSettings.DownLeftKey = e.keyCode;
				currentControlKey = ControlKeys.None;
			}
			else if (currentControlKey == ControlKeys.Down) {
				Settings.ControlsSettings.DownKey = e.keyCode;
				currentControlKey = ControlKeys.None;
			}
			else if (currentControlKey == ControlKeys.DownRight) {
				Settings.ControlsSettings.DownRightKey = e.keyCode;
				currentControlKey = ControlKeys.None;
			}
		}

	}

	void OnDestroy() {
		Settings.ControlsSettings.Save ();
		base.OnDestroy ();
	}
}
