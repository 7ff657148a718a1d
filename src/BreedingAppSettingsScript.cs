/*
 * Shows a preferences screen whose controls appear only on handheld devices: a graphics quality
 * slider and a dark-scene fix toggle. Both controls write straight into Settings.AppSettings on
 * each GUI pass, and the settings are saved once when the component is destroyed.
 */
using UnityEngine;

public class BreedingAppSettingsScript : MenuScriptBase {
	public override TextAnchor TitleAlignment { get { return TextAnchor.MiddleCenter; } }
	
	private void OnDestroy() {
		// Saving happens once on teardown rather than after each edit; the base OnDestroy still
		// runs afterwards.
		Settings.AppSettings.Save();
		base.OnDestroy();
	}
	
	void OnGUI() {
		ShowTitleLabel( TextManager.GetText("Preferences") );
		
		float guiScale = UIUtils.GUIScale;
		float vspace = 2.0f * UIUtils.GUIScale;

		float areaW = 200.0f * UIUtils.GUIScale;
		float w = 0.5f * areaW;
		float x0 = (Screen.width - areaW) / 2;
		// The second column starts after the first half-width column plus the gap.
		float x1 = x0 + w + vspace;
		float y0 = Screen.height * 0.3f;
		float y = y0;
		float h = Screen.height * 0.065f;
		GUIStyle whiteLabelStyle = UIUtils.LabelStyleWhite;
		
		if (SystemInfo.deviceType == DeviceType.Handheld) {
			GUI.Label( new Rect( x0, y, w, h ), string.Format( TextManager.GetText( "Graphics Details:" ), Settings.AppSettings.UserQualityLeveliOS ), whiteLabelStyle );
			
			// The slider is drawn under a uniform scale matrix so its track and thumb grow with
			// GUIScale, and its rect is divided by guiScale so it lands at the intended screen
			// position; the matrix is then reset so later controls are unscaled.
			GUI.matrix = Matrix4x4.TRS( Vector3.zero, Quaternion.identity, Vector3.one * guiScale );
			// The range runs from 0 to the last quality level index and never goes below 0, and
			// rounding snaps the value to a whole level; with six levels the range is 0..5 and 2.6
			// becomes 3.
			Settings.AppSettings.UserQualityLeveliOS = Mathf.RoundToInt( GUI.HorizontalSlider( new Rect( x1/guiScale, (y+vspace*1.2f)/guiScale, w/guiScale, h/guiScale ), Settings.AppSettings.UserQualityLeveliOS, 0.0f, Mathf.Max(0, QualitySettings.names.Length-1) ) );
			GUI.matrix = Matrix4x4.TRS( Vector3.zero, Quaternion.identity, Vector3.one );
			
			y += h * 2;
			
			GUI.Label( new Rect( x0, y, w, h ), TextManager.GetText("Fix Dark Scenes:"), whiteLabelStyle );
			if (GUI.Button( new Rect( x1, y, w, h), Settings.AppSettings.DarkScenesFixRequired ? "Enabled" : "Disabled", UIUtils.ButtonStyle)) {
				Settings.AppSettings.DarkScenesFixRequired = !Settings.AppSettings.DarkScenesFixRequired;
			}
		}
		
		if ( NavigationController.CanGoBack && MenuScriptBase.ShowBackIconButton() ) {
			DefaultGoBack();
		}
	}
}
