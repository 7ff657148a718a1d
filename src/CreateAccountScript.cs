/*
 * Lets the player enter a display name, email and PIN and store them in Settings.AppSettings, or
 * shows the stored values read-only once Win8PlayerAuthenticated is true. Everything is drawn in
 * OnGUI on each pass: the typed text lives in the fields between passes, and statusMessage keeps
 * the last result of the Create button on screen.
 */
using UnityEngine;

public class CreateAccountScript : MenuScriptBase {

	public override TextAnchor TitleAlignment {
		get {
			return TextAnchor.MiddleCenter;
		}
	}

	/// <summary>
	/// Immediate-mode text fields return the edited text on each pass, so these fields carry it
	/// between passes. They start empty rather than null, so the Trim calls in the validation have
	/// a string to work on.
	/// </summary>
	string win8PlayerDisplayName = string.Empty;
	string win8PlayerEmail = string.Empty;
	string win8PlayerPinCode = string.Empty;
	/// <summary>
	/// The last validation or save result, shown under the form until the next Create click
	/// replaces it.
	/// </summary>
	string statusMessage = string.Empty;

	void OnGUI () {

		ShowTitleLabel (
			Settings.AppSettings.Win8PlayerAuthenticated ? TextManager.GetText("Account") : TextManager.GetText("Create Account")
		);

		float yOrig = (SystemInfo.deviceType == DeviceType.Handheld) ? Screen.height * 0.25f : Screen.height * 0.30f;
		float buffer = 2f * UIUtils.GUIScale;
		float section = 260f * UIUtils.GUIScale;
		float halfSection = 0.5f * section;
		float x = (Screen.width - section) / 2f;
		float x2 = x + halfSection + buffer;

		GUI.Label (new Rect (x, yOrig + vStep * Screen.height, halfSection, UIUtils.dialogButtonHeight), TextManager.GetText ("Display Name"), UIUtils.LabelStyleWhite);
		GUI.Label (new Rect (x, yOrig + 0.16f * Screen.height, halfSection, UIUtils.dialogButtonHeight), TextManager.GetText ("Email"), UIUtils.LabelStyleWhite);
		GUI.Label (new Rect (x, yOrig + 0.24f * Screen.height, halfSection, UIUtils.dialogButtonHeight), TextManager.GetText (Settings.AppSettings.Win8PlayerAuthenticated ? "PIN" : "PIN (any 4 digits)"), UIUtils.LabelStyleWhite);


		// The form is editable only while the player is not authenticated. Otherwise the else
		// branch shows the stored values as plain labels in the same column.
		if (!Settings.AppSettings.Win8PlayerAuthenticated) {
			win8PlayerDisplayName = GUI.TextField (new Rect (x2, yOrig + 0.065f * Screen.height, halfSection, UIUtils.dialogButtonHeight), win8PlayerDisplayName, UIUtils.TextFieldStyle);
			win8PlayerEmail = GUI.TextField (new Rect (x2, yOrig + 0.145f * Screen.height, halfSection, UIUtils.dialogButtonHeight), win8PlayerEmail, UIUtils.TextFieldStyle);
			win8PlayerPinCode = GUI.TextField (new Rect (x2, yOrig + 0.225f * Screen.height, halfSection, UIUtils.dialogButtonHeight), win8PlayerPinCode, UIUtils.TextFieldStyle);

			if (GUI.Button (new Rect (x2, yOrig + 0.32f * Screen.height, halfSection, UIUtils.dialogButtonHeight), TextManager.GetText ("Create!"), UIUtils.ButtonStyle)) {
				// All three fields must be non-blank after trimming. The saved values are not
				// trimmed, only stripped of semicolons, so " Ann;B " is stored as " AnnB ".
				if (string.IsNullOrEmpty (win8PlayerDisplayName.Trim ()) || 
					string.IsNullOrEmpty (win8PlayerEmail.Trim ()) || 
					string.IsNullOrEmpty (win8PlayerPinCode.Trim ())) {
					statusMessage = TextManager.GetText ("All fields are required.");
				} else {
					Settings.AppSettings.Win8PlayerDisplayName = win8PlayerDisplayName.Replace (";", string.Empty);
					Settings.AppSettings.Win8PlayerEmail = win8PlayerEmail.Replace (";", string.Empty);
					Settings.AppSettings.Win8PlayerPinCode = win8PlayerPinCode.Replace (";", string.Empty);
					// Saving happens only after a successful check. The form keeps showing
					// afterwards, because only Win8PlayerAuthenticated switches the page to the
					// read-only view.
					Settings.AppSettings.Save ();
					statusMessage = TextManager.GetText ("Account created.");
				}
			}
		} else {
			GUI.Label (new Rect (x2, yOrig + vStep * Screen.height, halfSection, UIUtils.dialogButtonHeight), Settings.AppSettings.Win8PlayerDisplayName, UIUtils.LabelStyleWhite);
			GUI.Label (new Rect (x2, yOrig + 0.16f * Screen.height, halfSection, UIUtils.dialogButtonHeight), Settings.AppSettings.Win8PlayerEmail, UIUtils.LabelStyleWhite);
			GUI.Label (new Rect (x2, yOrig + 0.24f * Screen.height, halfSection, UIUtils.dialogButtonHeight), Settings.AppSettings.Win8PlayerPinCode, UIUtils.LabelStyleWhite);
		}

		// The status label spans both columns.
		GUI.Label (new Rect (x, yOrig + 0.4f * Screen.height, halfSection*2f, UIUtils.dialogButtonHeight), statusMessage, UIUtils.LabelStyleWhite);

		if (NavigationController.CanGoBack) {
			if (MenuScriptBase.ShowBackIconButton ()) {
				DefaultGoBack ();
			}
		}

	}


}
