/*
 * Shows the help text from a built-in text asset inside a scrollable area over the menu
 * background, with a title and a back button. The text asset is loaded lazily on the first frame
 * and then kept.
 */
using UnityEngine;

/// <summary>
/// Show how to play window
/// </summary>
public class ShowJumpingHowToPlayScript : MenuScriptBase
{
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
			// Drawn at height/0.75 and centred vertically, so the same amount is cropped top and
			// bottom.
			var h=Screen.height/0.75f;			 
			GUI.DrawTexture(new Rect(0,(Screen.height-h)/2,Screen.width,h),backgroundTexture);
		}
		
				ShowTitleLabel (TextManager.GetText ("How To Play"));	
				
				float margin = UIUtils.dialogMargin;
				// The text area covers 82% by 65% of the screen minus margins; with a 1000 px
				// height and a 10 px margin it is 630 tall at y = 370/1.7 ≈ 218, which is below
				// centre.
				float textAreaWidth = ((float)Screen.width * 0.82f) - (2f * margin);
				float textAreaHeight = ((float)Screen.height * 0.65f) - (2f * margin);
				
				float textAreaX = (Screen.width - textAreaWidth) / 2f;
				float textAreaY = (Screen.height - textAreaHeight) / 1.7f;

				Rect textAreaRect = new Rect (textAreaX, textAreaY, textAreaWidth, textAreaHeight);
		
				// how to play 
				GUILayout.BeginArea (textAreaRect);
				scrollView.BeginLayout (textAreaRect, textAreaHeight, scrollView.scrollPosition);					
		
				if (helpTextAsset == null) {
						helpTextAsset = Resources.Load (Paths.BuiltInAppHelpPath) as TextAsset;						
				}
		
				GUIStyle helpTextStyle = new GUIStyle(UIUtils.LabelStyleWhite);
				// The padding is 17 dialog margins on each side and 1/1.7 of that above and below.
				int horzMargin = (int)(margin * 17);
				int vertMargin = (int)(horzMargin / 1.7f);
				helpTextStyle.margin = new RectOffset (horzMargin, horzMargin, vertMargin, vertMargin);					
				
				GUILayout.Label (helpTextAsset.text, helpTextStyle, GUILayout.ExpandHeight (true));
				// The scroll view closes before the area, mirroring the order in which they were
				// opened.
				GUILayout.EndScrollView ();
				GUILayout.EndArea ();
		
				// back button
				if (ShowBackIconButton ()) {
						DefaultGoBack ();						
				}
				
	}	 
 
}
