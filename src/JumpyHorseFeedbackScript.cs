/*
 * Shows a feedback page with a question and three buttons: one opens a rating page and two open a
 * support mail with different subject lines, all through OpenURLwithParentalControls. As on the
 * about page, ParentalControlMode replaces everything after the background with
 * ShowParentalControl.
 */
using UnityEngine;

public class JumpyHorseFeedbackScript : MenuScriptBase {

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

		if(ParentalControlMode) {
			ShowParentalControl();
			return;
		}

		ShowTitleLabel (TextManager.GetText ("Feedback"));

		float section = 240f * UIUtils.GUIScale;
		float x = (Screen.width - section) / 2f;
		// The first row is placed from the screen width and then raised by half a row. Each button
		// sits two rows below the item before it.
		float y = Screen.width * 0.2f;
		float origY = y;
		float ySlider = Screen.height * 0.065f;
		
		DrawYellowBackground ();
		
		// A copy of UIUtils.LabelStyle, so recolouring the question text leaves the shared style
		// unchanged.
		GUIStyle st = new GUIStyle(UIUtils.LabelStyle);
		st.alignment = TextAnchor.MiddleCenter;
		st.normal.textColor = new Color(0, 0.4f, 0.2f, 1);

		y-=ySlider/2;
		GUI.Label(new Rect(x, y, section, ySlider), TextManager.GetText("Do you like Jumpy Horse 3D?"), st);

		y+=2f*ySlider;
		if(GUI.Button(new Rect(x, y, section, ySlider), TextManager.GetText("Yes, it is great! I will rate it on the App Store!"), UIUtils.ButtonStyle)){
			OpenURLwithParentalControls("http://appstore.com/jumpyhorse3d");
		}
		
		
		y+=2f*ySlider;
		if(GUI.Button(new Rect(x, y, section, ySlider), TextManager.GetText("I have a suggestion!"), UIUtils.ButtonStyle)){
			// Spaces in the mail subject are written as %20 so the mailto link stays well formed.
			OpenURLwithParentalControls("mailto:support@game.example?subject=Jumpy%20Horse%203D%20Suggestion");
		}

		y+=2f*ySlider;
		if(GUI.Button(new Rect(x, y, section, ySlider), TextManager.GetText("I want to complain!"), UIUtils.ButtonStyle)){
			OpenURLwithParentalControls("mailto:support@game.example?subject=Jumpy%20Horse%203D%20Bugs");
		}

		// The back button is shown without a CanGoBack check.
		if (ShowBackIconButton ()) {
			DefaultGoBack ();
		}

	}
	

}
