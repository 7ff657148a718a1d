/*
 * Runs a two-state feedback screen. Start loads an optional background texture named by the
 * current navigation node and enters the Main state. OnGUI loads the GUI skin once, draws the
 * background, then shows either the parental control prompt or the current state's buttons. Main
 * offers a store rating link chosen by platform, a suggestion email and a switch to Complain,
 * which lists topics that each open a prefilled support email. The back button loads the previous
 * menu scene.
 */
using UnityEngine;
using System;

public class BreedingFeedbackScript : MenuScriptBase {
	enum FeedbackStates {
		Main,
		Complain
	};

	private Texture2D backgroundTexture;
	FeedbackStates feedbackState;
	bool skinLoaded;

	public override TextAnchor TitleAlignment { get { return TextAnchor.MiddleCenter; } }
	
	// Use this for initialization
	protected void Start () {
		base.Start();
		
		// When the node has no image name, backgroundTexture stays null and OnGUI skips the
		// background.
		string texturePath = MenuNavigationPath.NavigationPath.currentNode.Value.backgroundImageName;
		
		if (!String.IsNullOrEmpty( texturePath )) {
			backgroundTexture = Resources.Load( Paths.BuiltInGUITexturePath( texturePath ) ) as Texture2D;
		}
		
		feedbackState = FeedbackStates.Main;
	}
	
	void OnGUI() {
		// The skin is loaded lazily on the first GUI pass, and the flag keeps it from being
		// reloaded every frame.
		if (!skinLoaded) {
			UIUtils.LoadGUISkins( "GUI/BreedingGUISkin/BreedingSkin" );
			skinLoaded = true;
		}

		if (backgroundTexture != null) {
			// The background is drawn a third taller than the screen and centered vertically, so
			// it overflows top and bottom equally; a 768-high screen gives a height of 1024 and a
			// top of -128.
			float scaledHeight = Screen.height / 0.75f;
			
			GUI.DrawTexture( new Rect( 0, (Screen.height-scaledHeight) / 2, Screen.width, scaledHeight ), backgroundTexture, ScaleMode.StretchToFill );
		}
		
		// The background is drawn before this check, so it stays visible behind the parental
		// control prompt.
		if (ParentalControlMode) {
			ShowParentalControl();
			return;
		}

		float w = 240.0f  * UIUtils.GUIScale;
		float x = (Screen.width - w) / 2;
		float y0 = Screen.height * 0.2f;
		float y = y0;
		float h = Screen.height * 0.065f;
		
		switch ( feedbackState ) {
			case FeedbackStates.Main:
				ShowTitleLabel( TextManager.GetText("Feedback") );
				
				y = y0 - h/2;
				GUI.Label( new Rect( x, y, w, h * 2.0f ), TextManager.GetText( "Do you like Jumpy Horse Breeding?"), UIUtils.LabelStyleCenteredWhite );
				y += 2.5f * h;
				
				bool windowsPlatform = PlatformUtils.WindowsPlatform;
				bool androidPlatform = PlatformUtils.AndroidPlatform;
				
				string storeName = String.Empty;
				// Any platform that is neither Windows nor Android gets the App Store wording.
				if ( windowsPlatform ) {
					storeName = "Yes, it is great! I will rate it on the Windows Store!";
				} else if ( androidPlatform ) {
					storeName = "Yes, it is great! I will rate it on Google Play!";
				} else {
					storeName = "Yes, it is great! I will rate it on the App Store!";
				}
				
				if (GUI.Button( new Rect( x, y, w, h ), TextManager.GetText( storeName ), UIUtils.ButtonStyle )) {
					if ( windowsPlatform ) {
						OpenURLwithParentalControls( "https://www.microsoft.com/store/apps/YOUR_WINDOWS_STORE_APP_ID" );
					} else if ( androidPlatform ) {
						OpenURLwithParentalControls( "market://details?id=YOUR_ANDROID_PACKAGE_ID" );
					} else if ( SystemInfo.deviceType == DeviceType.Desktop ) {
						OpenURLwithParentalControls( "https://itunes.apple.com/app/jumpy-horse-breeding/idYOUR_MAC_APP_ID" );
					} else {
						OpenURLwithParentalControls( "https://itunes.apple.com/app/jumpy-horse-breeding/idYOUR_IOS_APP_ID" );
					}
				}
				y += 2 * h;
				
				if (GUI.Button( new Rect( x, y, w, h ), TextManager.GetText( "I have a suggestion!" ), UIUtils.ButtonStyle )) {
					// Spaces in the mailto subject are written as %20 so the URI carries them.
					OpenURLwithParentalControls( String.Format( "mailto:support@breeding-app.example?subject=Jumpy%20Horse%20Breeding%20{0}%20Suggestion", App.VersionString ) );
				}
				y += 2 * h;
				
				if (GUI.Button( new Rect( x, y, w, h ), TextManager.GetText( "I want to complain!" ), UIUtils.ButtonStyle )) {
					// The new state shows from the next GUI pass; the back button leaves the scene
					// rather than returning to Main.
					feedbackState = FeedbackStates.Complain;
				}
				break;
				
			case FeedbackStates.Complain:
				y = y0 - h;
				GUI.Label( new Rect( x, y, w, h * 2.0f ), TextManager.GetText("What to improve for the next release?"), UIUtils.LabelStyleCenteredWhite );
				y += 2.5f * h;
				
				string[] messages = {
					TextManager.GetText("Graphics details"),
					TextManager.GetText("Graphics speed"),
					TextManager.GetText("Camera"),
					TextManager.GetText("Controls"),
					TextManager.GetText("Horse behavior"),
					TextManager.GetText("I will explain")
				};
				
				foreach ( string message in messages ) {
					// The subject combines version, device model and topic, with spaces replaced
					// by %20 for the mailto URI.
					string subject = String.Format( "Jumpy Horse Breeding {0} on {1} Bugs {2}", App.VersionString, SystemInfo.deviceModel, message ).Replace( " ", "%20" );
					string body = "(please describe the problem and when it happens here....      thanks!)   ".Replace( " ", "%20" );

					if ( GUI.Button( new Rect( x, y, w, h ), message, UIUtils.ButtonStyle ) ) {
						OpenURLwithParentalControls( String.Format( "mailto:support@breeding-app.example?subject={0}&body={1}", subject, body ) );
					}

					// A pitch of 1.5 rows leaves half-row gaps, so the six buttons span nine rows.
					y += 1.5f * h;
				}
				break;
		}
		
		if ( MenuScriptBase.ShowBackIconButton() ) {
			LoadPreviousMenuScene();
		}
	}
}
