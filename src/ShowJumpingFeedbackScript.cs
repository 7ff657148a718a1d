/*
 * Draws a two-state feedback page. The Main state offers a store rating link chosen by platform, a
 * suggestion e-mail and a "complain" button that switches to the Complain state. The Complain
 * state lists complaint categories, each opening an e-mail whose subject carries the version, the
 * device model and the category. When parental control mode is on, only the parental control
 * prompt is drawn. The back button leaves the page from either state: it either resets navigation
 * to the home scene or loads the previous menu scene.
 */
using UnityEngine;
using System;

public class ShowJumpingFeedbackScript : MenuScriptBase
{
		/// <summary>
		/// Chooses between the two back behaviours at the end of OnGUI.
		/// </summary>
		public bool returnToHomeScreen;
		Texture2D backgroundTexture;
		FeedbackStates feedbackState = FeedbackStates.Main;
		enum FeedbackStates{
				Main,
				Complain
		}
		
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
				
				// Start resets the state, so the page always opens on Main.
				feedbackState = FeedbackStates.Main;
	}

	void OnGUI()
	{
		// render the background image
		if (backgroundTexture!=null)
		{
			var h=Screen.height/0.75f;			 
			GUI.DrawTexture(new Rect(0,(Screen.height-h)/2,Screen.width,h),backgroundTexture);
		}
		
		if(ParentalControlMode)
		{
			ShowParentalControl();
			return;
		}
		// Sizes scale with GUIScale, and labelX centres the column on the screen.
		float labelWidth = 240f * UIUtils.GUIScale;
		float labelX = (Screen.width - labelWidth) / 2;		
		
		float y1 = Screen.height * 0.2f; 
		var y = y1;
		var labelHeight = Screen.height * 0.065f;
		
		// main menu
		switch (feedbackState) {
		case FeedbackStates.Main:
				
			ShowTitleLabel (TextManager.GetText ("Feedback"));			
			y = y1 - labelHeight / 2;
			
			GUI.Label (new Rect (labelX, y, labelWidth, labelHeight*2), TextManager.GetText ("Do you like Jumpy Horse Show Jumping?"), UIUtils.LabelStyleCenteredWhite);			
			y += 2.5f * labelHeight;
			// The platform picks both the button text and the link it opens; the check order is
			// Windows, then Android, then everything else.
			bool isWindows=PlatformUtils.WindowsPlatform;
			bool isAndroid=PlatformUtils.AndroidPlatform;
			var strLabel=string.Empty;
			if(isWindows)
			{
				strLabel="Yes, it is great! I will rate it on the Windows Store!";
			}
			else if(isAndroid)
			{
				strLabel="Yes, it is great! I will rate it on Google Play!";
			}
			else
			{
				strLabel="Yes, it is great! I will rate it on the App Store!";
			}
			if (GUI.Button (new Rect (labelX, y, labelWidth, labelHeight), TextManager.GetText (strLabel), UIUtils.ButtonStyle)) {
				if (isWindows) {
					OpenURLwithParentalControls ("http://apps.microsoft.com/windows/app/jumpy-horse-show-jumping/WINDOWS_STORE_APP_ID");
				} else if (isAndroid) {
					OpenURLwithParentalControls ("market://details?id=ANDROID_APP_ID");
				} else if (SystemInfo.deviceType == DeviceType.Desktop) {
					OpenURLwithParentalControls("http://appstore.com/mac/APP_STORE_APP_NAME");
				} else {
					OpenURLwithParentalControls("http://appstore.com/APP_STORE_APP_NAME");
				}
			}
			y += 2 * labelHeight;
			if (GUI.Button (new Rect (labelX, y, labelWidth, labelHeight), TextManager.GetText ("I have a suggestion!"), UIUtils.ButtonStyle)) {
				// The spaces in the subject are already written as %20, so the mailto URL needs no
				// further encoding.
				OpenURLwithParentalControls(string.Format("mailto:support@horsegame.example?subject=Jumpy%20Horse%20Show%20Jumping%20{0}%20Suggestion",App.VersionString));
			}
			y += 2 * labelHeight;
			if (GUI.Button (new Rect (labelX, y, labelWidth, labelHeight), TextManager.GetText ("I want to complain!"), UIUtils.ButtonStyle)) {
				// Takes effect from the next OnGUI call, when the switch draws the Complain list.
				feedbackState = FeedbackStates.Complain;
			}
			
			break;
			
			// submenu
		case FeedbackStates.Complain:
				// Starts a full label above y1, compared with half a label in Main, to fit the
				// longer list.
				y = y1 - labelHeight;
				GUI.Label (new Rect (labelX, y, labelWidth, labelHeight * 2), TextManager.GetText ("What to improve for the next release?"), UIUtils.LabelStyleCenteredWhite);				
				y += 2.5f * labelHeight;
				var complaints = new string[] {
														TextManager.GetText ("Graphics details"), 
														TextManager.GetText ("Graphics speed"),
														TextManager.GetText ("Camera"),
														TextManager.GetText ("Controls"), 
														TextManager.GetText ("Horse behavior"),
														TextManager.GetText ("I will explain")
												};
			
				foreach (var complaint in complaints) {
						// Spaces are replaced with %20 for the mailto URL, so "Horse behavior"
						// becomes "Horse%20behavior".
						var complaintSubject = string.Format("Jumpy Horse Show Jumping {0} on {1} Bugs {2}", App.VersionString, SystemInfo.deviceModel, complaint).Replace(" ","%20");
						var complaintBody = "(please describe the problem and when it happens here....      thanks!)   ".Replace(" ","%20");
					
						if (GUI.Button (new Rect (labelX, y, labelWidth, labelHeight), complaint, UIUtils.ButtonStyle)) {
								OpenURLwithParentalControls (string.Format ("mailto:support@horsegame.example?subject={0}&body={1}", complaintSubject, complaintBody));
						}		
						// Rows are 1.5 labels apart; all six buttons fit only if the screen leaves
						// room for them.
						y += 1.5f * labelHeight;											
				}

				break;		
		}
		
		
		// back button
		if (ShowBackIconButton ()) {
				if (returnToHomeScreen) {
						// Navigation is reset before the scene load, so the load uses the reset
						// state.
						NavigationController.Reset();
						NavigationController.LoadCurrentScene(true);						
				} else {
						LoadPreviousMenuScene ();
				}				
		}
		
		
	}	
}
