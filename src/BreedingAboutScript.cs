using UnityEngine;

public class BreedingAboutScript : MenuScriptBase {
	public override TextAnchor TitleAlignment { get { return TextAnchor.MiddleCenter; } }
	
	void OnGUI() {
		if (ParentalControlMode) {
			ShowParentalControl();
			return;
		}
		
		// Despite its name this is the vertical gap added between rows, 2 units scaled by
		// GUIScale.
		float guiScale = 2.0f * UIUtils.GUIScale;
		float w = 380.0f * UIUtils.GUIScale;

		// Centers a column of width w; for example, a 1024-wide screen at GUIScale 1 gives w = 380
		// and x = 322.
		float x = (Screen.width - w) / 2;
		float y0 = Screen.height * 0.15f;
		float y = y0;
		float h = Screen.height * 0.065f;

		GUIStyle labelStyle = new GUIStyle(UIUtils.LabelStyle);
		labelStyle.alignment = TextAnchor.MiddleCenter;
		labelStyle.normal.textColor = UIUtils.BreedingBlueColor;
		
		GUIStyle labelStyleWhite = new GUIStyle( UIUtils.LabelStyle );
		labelStyleWhite.normal.textColor = Color.white;
		
		GUIStyle labelStyleCenteredWhite = new GUIStyle(UIUtils.LabelStyle);
		labelStyleCenteredWhite.alignment = TextAnchor.MiddleCenter;
		labelStyleCenteredWhite.fontStyle = FontStyle.Italic;
		labelStyleCenteredWhite.normal.textColor = UIUtils.BreedingBlueColor;
		
		string str = "Special thanks to Mr John Sample \n" +
					 "for giving us permission to use trees, \n" +
					 "flowers and plants 3D models created by him.";
		GUI.Label( new Rect( x, y, w, h * 3.0f ), str, labelStyleCenteredWhite );
		// The credits label is three rows tall, but y advances four rows plus gaps, which leaves
		// one empty row before the version line.
		y += 4.0f * (h + guiScale);

		GUI.Label( new Rect( x, y, w, h ), string.Format( "Jumpy Horse Breeding {0}", App.VersionString ), labelStyle );
		y += h + guiScale;
		
		GUI.Label( new Rect( x, y, w, h ), "(C) 2016 Example Games LLC", labelStyle );
		y += 2.0f * (h + guiScale);

		string url = "www.breeding-app.example";
		// The underscores are drawn in the same rect as the link button, which makes the button
		// text look underlined like a hyperlink.
		GUI.Label( new Rect( x, y, w, h ), "__________________", UIUtils.LabelStyleCenteredWhite );
		if (GUI.Button( new Rect( x, y, w, h ), url, UIUtils.LabelStyleCenteredWhite ))	{
			OpenURLwithParentalControls( "http://" + url );
		}
		
		y += h + guiScale;

		string email = "support@breeding-app.example";
		GUI.Label( new Rect( x, y, w, h ), "______________________", UIUtils.LabelStyleCenteredWhite );
		if (GUI.Button( new Rect( x, y, w, h ), email, UIUtils.LabelStyleCenteredWhite ))	{
			OpenURLwithParentalControls( "mailto:" + email );
		}
		
		// The button's right edge sits 0.3 button widths in from the screen edge, because x is the
		// width minus 1.3 button widths.
		if ( GUI.Button( new Rect( Screen.width - UIUtils.dialogButtonWidth * 1.3f, UIUtils.IconButtonWidthHeight * 0.6f, UIUtils.dialogButtonWidth, UIUtils.dialogButtonHeight), "Chat EULA", UIUtils.ButtonStyle ) ) {
			// The check stops repeated clicks from stacking more than one EULA window component on
			// the object.
			if ( gameObject.GetComponent<ChatEulaWindowScript>() == null )
				gameObject.AddComponent<ChatEulaWindowScript>();
		}
		
		if ( MenuScriptBase.ShowBackIconButton() ) {
			DefaultGoBack();
		}
	}
}
