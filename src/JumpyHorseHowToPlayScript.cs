using UnityEngine;

/// <summary>
/// Show the how to play.
/// </summary>
public class JumpyHorseHowToPlayScript : MenuScriptBase {

		Texture2D backgroundTexture;
		TextAsset helpTextAsset;
		ScrollView scrollView = new ScrollView ();

		public override TextAnchor TitleAlignment {
				get {
						return TextAnchor.MiddleCenter;
				}
		}
	
		// Use this for initialization
		void Start ()
		{
				base.Start (); // let the base know that we're starting as well
				useGUILayout = true;
	
				// load the background image
				var path = MenuNavigationPath.NavigationPath.currentNode.Value.backgroundImageName;
				if (!string.IsNullOrEmpty (path)) {
						backgroundTexture = Resources.Load (Paths.BuiltInGUITexturePath (path)) as Texture2D;
				}
		}

	void OnGUI()
	{
		// render the background image
		if (backgroundTexture!=null)
		{
			// The texture is stretched to a 4:3 height and centred vertically, so top and bottom
			// are cropped. For a 768 px screen, h = 1024 and it starts at y = -128.
			var h=Screen.height/0.75f;			 
			GUI.DrawTexture(new Rect(0,(Screen.height-h)/2,Screen.width,h),backgroundTexture);
		}
		
		ShowTitleLabel (TextManager.GetText ("How To Play"));	
				
				float margin = UIUtils.dialogMargin;
				// The text area is 82% of the width and 65% of the height, less the margins. For
				// 1024 px wide and a margin of 10, it is 819.68 px wide.
				float textAreaWidth = ((float)Screen.width * 0.82f) - (2f * margin);
				float textAreaHeight = ((float)Screen.height * 0.65f) - (2f * margin);

				float textAreaX = (Screen.width - textAreaWidth) / 2f;
				// Dividing by 1.7 instead of 2 moves the area below centre, which leaves room for
				// the title.
				float textAreaY = (Screen.height - textAreaHeight) / 1.7f;

				Rect textAreaRect = new Rect (textAreaX, textAreaY, textAreaWidth, textAreaHeight);

				DrawYellowBackground ();

				// how to play 
				GUILayout.BeginArea (textAreaRect);
				scrollView.BeginLayout (textAreaRect, textAreaHeight, scrollView.scrollPosition);					
		
				// The help text is loaded on the first OnGUI call and then cached for later
				// frames.
				if (helpTextAsset == null) {
						helpTextAsset = Resources.Load (Paths.BuiltInAppHelpPath) as TextAsset;						
				}
		
				GUIStyle helpTextStyle = new GUIStyle(UIUtils.LabelStyle);
				int horzMargin = (int)(margin * 17);
				int vertMargin = (int)(horzMargin / 1.7f);
				// The margins are recomputed every frame on a copy of UIUtils.LabelStyle. The
				// vertical margin is the horizontal one divided by 1.7.
				helpTextStyle.margin = new RectOffset (horzMargin, horzMargin, vertMargin, vertMargin);					
				helpTextStyle.normal.textColor = new Color (0f, 0f, 0.2f, 1f);

				GUILayout.Label (helpTextAsset.text, helpTextStyle, GUILayout.ExpandHeight (true));
				GUILayout.EndScrollView ();
				GUILayout.EndArea ();
		
				// back button
				if (ShowBackIconButton ()) {
						DefaultGoBack ();						
				}
				
	}	 
 
}
