using UnityEngine;
using System;

public class ShowJumpingAboutScript : MenuScriptBase
{
		/// <summary>
		/// Loaded once in Start from the current navigation node; it stays null when the node names
		/// no image.
		/// </summary>
		Texture2D backgroundTexture;
	
		public override TextAnchor TitleAlignment {
				get {
			return TextAnchor.MiddleCenter;
		}
	}
	
	// Use this for initialization
	void Start ()
	{
				base.Start (); // let the base know that we're starting as well
				
				// load the background image
				var path = MenuNavigationPath.NavigationPath.currentNode.Value.backgroundImageName;
				if (!string.IsNullOrEmpty (path)) {
						backgroundTexture = Resources.Load (Paths.BuiltInGUITexturePath (path)) as Texture2D;
				}
	}

	void OnGUI()
	{
		try
		{
			// render the background image
			if (backgroundTexture!=null)
			{
				// The image is drawn at height/0.75 and centred vertically, so the same amount is
				// cropped top and bottom; at 768 px the height is 1024 and y is -128.
				var h=Screen.height/0.75f;			 
				GUI.DrawTexture(new Rect(0,(Screen.height-h)/2,Screen.width,h),backgroundTexture);
			}
		
			// The parental prompt takes over the whole frame; no credits, links or back button are
			// drawn.
			if(ParentalControlMode)
			{
				ShowParentalControl();
				return;
			}
		
			ShowTitleLabel(TextManager.GetText("About"));
		
			// Both fixed sizes scale with GUIScale; labelX centres the 380-unit column on the
			// screen.
			var margin=2f*UIUtils.GUIScale;
			var labelWidth=380f*UIUtils.GUIScale;
			var labelX=(Screen.width-labelWidth)/2;
		
			var y1=Screen.height*0.22f;
			var y=y1;
			var labelHeight=Screen.height*0.065f;
		
			var labelStyle= new GUIStyle(UIUtils.LabelStyle);
			labelStyle.alignment=TextAnchor.MiddleCenter;
			labelStyle.normal.textColor=Color.white;
		
			var linkLabelStyle= new GUIStyle(UIUtils.LabelStyle);
			linkLabelStyle.alignment=TextAnchor.MiddleCenter;
			linkLabelStyle.fontStyle=FontStyle.Italic;
			linkLabelStyle.normal.textColor=Color.white;
	
			// The first credit starts half a label above 22% of the screen height and gets a rect
			// three labels tall for its three lines.
			y=y1-labelHeight/2;
			GUI.Label(new Rect(labelX,y,labelWidth,labelHeight*3f),TextManager.GetText("Special thanks to Mr. Alex Sample\nfor giving us permission to include the course plans\nhe created for major competitions in Europe!"),linkLabelStyle);
			y+=2f*labelHeight+margin;
			var linkURL="www.course-plans.example";
			// A row of underscores drawn in the same rect as the transparent-styled button makes
			// the link text look underlined.
			GUI.Label(new Rect(labelX,y,labelWidth,labelHeight),"______________________",linkLabelStyle);
			if(GUI.Button(new Rect(labelX,y,labelWidth,labelHeight),linkURL,linkLabelStyle))
			{
				// The label shows no scheme, so one is prepended before opening.
				OpenURLwithParentalControls("http://"+linkURL);
			}
			y+=labelHeight;
			GUI.Label(new Rect(labelX,y,labelWidth,labelHeight*1.5f),TextManager.GetText("Special thanks to Mr. Pierre Exemple, for giving us permission\n to include some of his course plans for WEG 2014 in Normandy, France!"),linkLabelStyle);
			y+=labelHeight+margin;
			GUI.Label(new Rect(labelX,y,labelWidth,labelHeight*1.5f),TextManager.GetText("Thank you, Mr. Ivan Placeholder and Mr. Peter Demo, for your ideas and help!"),linkLabelStyle);
			y+=labelHeight+2f*margin;
			GUI.Label(new Rect(labelX,y,labelWidth,labelHeight*1.5f),TextManager.GetText("Thank you, Mr. Mark Testman, for giving us permission\n to include some of your course plans!"),linkLabelStyle);
			y+=labelHeight+2f*margin;
			linkURL="www.parcours-builder.example";
			GUI.Label(new Rect(labelX,y,labelWidth,labelHeight),"_________________",linkLabelStyle);
			if(GUI.Button(new Rect(labelX,y,labelWidth,labelHeight),linkURL,linkLabelStyle))
			{
				OpenURLwithParentalControls("http://"+linkURL);
			}
			y+=1.2f*(labelHeight+margin);


			// App.VersionString is inserted into the fixed title string.
			GUI.Label(new Rect (labelX, y, labelWidth, labelHeight), string.Format ("Jumpy Horse Show Jumping {0}", App.VersionString), labelStyle);
			
			// Facebook button
			if (ShowIconButton (Screen.width - UIUtils.dialogMargin * 5f - UIUtils.IconButtonWidthHeight, y, 0.5f, "facebook")) {
				OpenURLwithParentalControls ("https://www.facebook.com/ExampleGamePage/");
			}
			
			
			y += labelHeight / 1.5f + margin;
			GUI.Label (new Rect (labelX, y, labelWidth, labelHeight), "(C) 2016 Example Games LLC", labelStyle);
			y+=labelHeight/1.5f+2*margin;
			var jumpyHorseURL = "www.horsegame.example";
			GUI.Label (new Rect (labelX + 7f*margin, y, labelWidth / 2, labelHeight), "__________________", labelStyle);
			if (GUI.Button (new Rect (labelX + 7f*margin, y, labelWidth / 2, labelHeight), jumpyHorseURL, labelStyle)) {
				OpenURLwithParentalControls("http://" + jumpyHorseURL);
			}
			// Splits the last row into two half-width links; the +7 and -7 margin offsets pull the
			// two links towards the centre.
			labelX += labelWidth / 2 + margin;
			var supportEmail= "support@horsegame.example";
			GUI.Label (new Rect (labelX - 7f*margin, y, labelWidth / 2, labelHeight), "______________________", labelStyle);
			if (GUI.Button (new Rect (labelX - 7f*margin, y, labelWidth / 2, labelHeight), supportEmail, labelStyle)) {
				// The mailto scheme makes the platform open a mail composer for the address.
				OpenURLwithParentalControls("mailto:" + supportEmail);
			}
		
			
			
	
			// back button
			if (ShowBackIconButton ()) {
				DefaultGoBack ();
				
			}
		}
		catch(Exception ex)
		{
			// Any exception is logged, and the rest of this frame's GUI is skipped.
			Debug.Log(ex);
		}
	}	
}
