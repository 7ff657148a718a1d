using UnityEngine;

using KeyCode = UnityEngine.KeyCode;

public class JumpyHorseAboutScript : MenuScriptBase {

	public override TextAnchor TitleAlignment {
		get {
			return TextAnchor.MiddleCenter;
		}
	}

	Texture2D backgroundTexture;

	void Start() {
		base.Start ();

		string backgroundImageName = MenuNavigationPath.NavigationPath.currentNode.Value.backgroundImageName;
		if (!string.IsNullOrEmpty (backgroundImageName)) {
			backgroundTexture = (Texture2D)Resources.Load (Paths.BuiltInGUITexturePath (backgroundImageName));
		}
	}

	void OnGUI () {
		
		if (backgroundTexture != null) {
			float bgwidth = Screen.height / 0.75f;
			GUI.DrawTexture (new Rect (0f, (Screen.height-bgwidth) / 2f, Screen.width, bgwidth), backgroundTexture, ScaleMode.StretchToFill, true);
		}

		// Returning here skips the title, the text, the links and the back button for this pass.
		if(ParentalControlMode) {
			ShowParentalControl();
			return;
		}

		ShowTitleLabel (TextManager.GetText ("About"));

		float buffer = 2f * UIUtils.GUIScale;
		float section = 320f * UIUtils.GUIScale;
		float x = (Screen.width - section) / 2f;
		// The first row is placed from the screen width, not the height, and then moved down three
		// rows plus three buffers.
		float y = Screen.width * 0.2f;
		float origY = y;
		float ySlider = Screen.height * 0.065f;
		
		DrawYellowBackground ();

		// The styles are copies of UIUtils.LabelStyle made on each pass, so changing their
		// alignment and colour leaves the shared style untouched.
		GUIStyle st = new GUIStyle(UIUtils.LabelStyle);
		st.alignment = TextAnchor.MiddleCenter;
		st.normal.textColor = new Color(0, 0, 0.2f, 1);
		GUIStyle underSt = new GUIStyle(UIUtils.LabelStyle);
		underSt.alignment = TextAnchor.MiddleCenter;
		underSt.fontStyle = FontStyle.Italic;
		underSt.normal.textColor = new Color(0, 0, 0.2f, 1);
		
		y+=3f*ySlider+3f*buffer;
		GUI.Label (new Rect (x, y, section, ySlider), string.Format("Jumpy Horse 3D {0}","1.0"), st);
		y+=ySlider/1.5f+buffer;
		GUI.Label (new Rect (x, y, section, ySlider), "(C) 2016 Internet Quabetro LLC", st);

		y+=ySlider/1.5f+2f*buffer;
		string site = "www.game.example";
		// The underscore label is drawn first and a button with the same rect and label style on
		// top of it, so the text looks like an underlined link while the whole rect stays
		// clickable.
		GUI.Label (new Rect (x + 7f * buffer, y, section/2f, ySlider), "__________________", st);
		if(GUI.Button(new Rect (x + 7f * buffer, y, section/2f, ySlider), site, st)) {
			OpenURLwithParentalControls("http://" + site);
		}
		
		// x moves to the right half. The left link is shifted 7 buffers right and the right one 7
		// buffers left, which pulls both toward the centre.
		x+=section/2f+buffer;
		string mail = "support@game.example";
		GUI.Label (new Rect (x - 7f * buffer, y, section/2f, ySlider), "______________________", st);
		if(GUI.Button(new Rect (x - 7f * buffer, y, section/2f, ySlider), mail, st)) {
			OpenURLwithParentalControls("mailto:" + mail);
		}

		// Unlike the settings pages, this page shows the back button without checking
		// NavigationController.CanGoBack.
		if (ShowBackIconButton ()) {
			DefaultGoBack ();
		}

	}
	

}
