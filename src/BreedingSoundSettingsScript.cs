using UnityEngine;

public class BreedingSoundSettingsScript : MenuScriptBase {
	Vector2 scrollPosition = new Vector2( 0, 0 );

	public override TextAnchor TitleAlignment { get { return TextAnchor.MiddleCenter; } }
	
private void OnDestroy() {
		Settings.AppSettings.Save();
		base.OnDestroy();
	}
	
	void OnGUI() {
		GUI.Label( new Rect( Screen.width * hBase, Screen.height * 0.05f, Screen.width * 0.8f, Screen.height * 0.11f ), 
			TextManager.GetText("Sound"), TitleStyle );
			
		float guiScale = UIUtils.GUIScale;
		float vspace = 2.0f * UIUtils.GUIScale;
		
		float areaW = 200.0f * UIUtils.GUIScale;
		float w = 0.5f * areaW;
		float x0 = (Screen.width - 2 * areaW - 2 * vspace) / 2;
		float x1 = x0 + w + vspace;
		float y0 = Screen.height * 0.15f;
		float y = y0;
		float h = Screen.height * 0.065f;
		GUIStyle whiteLabelStyle = UIUtils.LabelStyleCenteredWhite;

		GUI.Label( new Rect( x0, y - 2 * vspace, w, h ), TextManager.GetText( "Effects Volume: " ), whiteLabelStyle );
	  	// This uses the same scale-matrix technique as the settings screen, dividing the rect by
	  	// guiScale and resetting the matrix afterwards.
	  	GUI.matrix = Matrix4x4.TRS( Vector3.zero, Quaternion.identity, Vector3.one * guiScale );
		// Volume is a float from 0 to 1, and the slider stores it without rounding.
		Settings.AppSettings.MasterSoundVolume = GUI.HorizontalSlider( new Rect( x1/guiScale, (y+vspace*1.2f)/guiScale, w/guiScale, h/guiScale ), Settings.AppSettings.MasterSoundVolume, 0.0f, 1.0f );
	  	GUI.matrix = Matrix4x4.TRS( Vector3.zero, Quaternion.identity, Vector3.one );
		x0 += areaW + 3 * vspace;
		x1 += areaW + 3 * vspace;

		GUI.Label( new Rect( x0, y - 2 * vspace, w, h ), TextManager.GetText( "Music Volume:" ), whiteLabelStyle );
	  	GUI.matrix = Matrix4x4.TRS( Vector3.zero, Quaternion.identity, Vector3.one * guiScale );
		Settings.AppSettings.MusicSoundVolume = GUI.HorizontalSlider( new Rect( x1/guiScale, (y+vspace*1.2f)/guiScale, w/guiScale, h/guiScale ), Settings.AppSettings.MusicSoundVolume, 0.0f, 1.0f );
	  	GUI.matrix = Matrix4x4.TRS( Vector3.zero, Quaternion.identity, Vector3.one );
		y += h;

		string fileName =  Paths.BuiltInTerrainSoundsPath + "/Music/License";
	    TextAsset bindata= Resources.Load(fileName, typeof(TextAsset)) as TextAsset;
		string[] lines = bindata.text.Split( new char[] { '\n' } );
		
		Rect scrollArea = new Rect( hBase * Screen.width, y, 0.85f * Screen.width, 0.92f * Screen.height - y );
		// Lines are spaced h/2 apart, so the content height is one half-row more than all the
		// lines; 20 lines give 10.5h.
		Rect  listRect = new Rect( 0, 0, scrollArea.width * 0.95f, (lines.Length + 1) * h / 2 );
		
		// The final argument forces the vertical scrollbar to always show.
		scrollPosition = GUI.BeginScrollView( scrollArea, scrollPosition, listRect, false, true );
		
		GUIStyle labelStyle = new GUIStyle( UIUtils.LabelStyleCenteredWhite );
		labelStyle.normal.textColor = UIUtils.BreedingBlueColor;

		for (int i = 0; i < lines.Length; i++) {
			string line = lines[ i ];

			// Each label is a full h tall but spaced only h/2 apart, so neighbouring rects overlap
			// by half.
			GUI.Label( new Rect( 0, i * h / 2, listRect.width, h ), line, (!line.StartsWith("http://")) ? labelStyle : UIUtils.LabelStyleCenteredWhite );
		}
		GUI.EndScrollView( true );

		if ( NavigationController.CanGoBack && MenuScriptBase.ShowBackIconButton() ) {
			DefaultGoBack();
		}
	}
}
