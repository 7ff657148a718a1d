/*
 * Lets the player rate the selected course design from 1 to 5 or flag it as inappropriate, sending
 * the choice through ApiClient. A press stores selectedRating and either rates at once or logs in
 * first, with HandleLoginEvent resuming the rating. A successful response leaves the menu through
 * GoBack, and an error replaces the status text.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class RateCourseDesignMenuScript : MenuScriptBase {
		
		private ApiClient apiClient;
		
		/// <summary>
		/// -1 means nothing chosen yet, so no button is highlighted; 0 is the flag and 1 to 5 are
		/// ratings.
		/// </summary>
		private int selectedRating = -1;
		
		private string statusMessage = TextManager.GetText("Tap to rate");
		
		private bool back = true;
	
		public RateCourseDesignMenuScript() {
				
		}
		
		public override TextAnchor TitleAlignment {
			get {
				return TextAnchor.MiddleCenter;
			}
		}
		

		private void Start()
		{
				base.Start();
				
				apiClient = this.gameObject.GetComponent<ApiClient>();
				if (apiClient == null) {
						apiClient = this.gameObject.AddComponent<ApiClient>();
				}
				apiClient.LoginEvent += HandleLoginEvent;
				apiClient.RateCourseDesignEvent += HandleRateCourseDesignEvent;
		}

		private void OnDestroy()
		{
				try {
						if (apiClient != null) {
								apiClient.LoginEvent -= HandleLoginEvent;
								apiClient.RateCourseDesignEvent -= HandleRateCourseDesignEvent;
						}
						base.OnDestroy();
				} catch (Exception ex) {
						Debug.Log(ex);
				}
		}

		private void HandleLoginEvent(System.Object resp, string error, System.Object userObject)
		{
				try {
						// Only a login tagged with this type's name sends the rating.
						if (!this.GetType().ToString().Equals(userObject)) {
								return;
						}
						if (resp != null) {
								Rate();
						} else {
								statusMessage = error;
						}
				} catch (Exception ex) {
						Debug.Log(ex);
				}
		}
		
		private void HandleRateCourseDesignEvent(System.Object resp, string error, System.Object userObject)
		{
				if (resp != null) {
						// Success returns to the previous menu through the same guarded GoBack as
						// the back button.
						GoBack();
				} else {
						statusMessage = error;
				}
		}
		
		private void RateLoggedIn() {
				statusMessage = TextManager.GetText("Please wait...");
				if (string.IsNullOrEmpty(ApiClient.Token)) {
						apiClient.AuthenticateLocalUser(this.GetType().ToString());
				} else {
						Rate();
				}
		}
		
		private void Rate() {
				statusMessage = TextManager.GetText("Thank you!");
				// The last argument is true only for the flag button's rating of 0, and no comment
				// text is sent.
				apiClient.RateCourseDesignAsync(NavigationController.GameParams.SelectedCourseDesign.GUID, selectedRating, null, selectedRating == 0);
		}
		

		private void OnGUI() {
				try {
						ShowTitleLabel(TextManager.GetText("Rate Course Design"));
						
						var rowY = 0.65f;
						var iconY = 0.5f;
						
						//Inappropriate button
						if (ShowMenuButton(0.01f, rowY, MenuButtonWidthType.Mini, TextManager.GetText("Flag As Inappropriate"), selectedRating == 0)) {
								selectedRating = 0;
								RateLoggedIn();
						}
						
						// Width of one Micro button as a fraction of screen width, used as the
						// spacing between rating buttons.
						var stepIconX = MenuScriptBase.PointsForWidth(MenuButtonWidthType.Micro) / (1f * Screen.width);
						
						//Ratings 1..5
						for (int r = 1; r <= 5; r++) {
								// Buttons are offset r - 3 steps from 0.5, so rating 1 sits two
								// steps left, 3 at 0.5 and 5 two steps right; the chosen rating is
								// drawn highlighted.
								if (ShowMenuButton(iconY + stepIconX * (r - 3), rowY, MenuButtonWidthType.Micro, r.ToString(), selectedRating == r)) {
										selectedRating = r;
										RateLoggedIn();
								}
						}
						
						var w = 200f * UIUtils.GUIScale;
						GUI.Label(new Rect((Screen.width - w) / 2, 0.55f * Screen.height, w, UIUtils.dialogButtonHeight), statusMessage, UIUtils.LabelStyleCenteredWhite);
		
						//Back button
						if (NavigationController.CanGoBack && ShowBackIconButton()) {
								GoBack();
						}
				} catch (Exception ex) {
						Debug.Log(ex);
				}
		}
		
		/// <summary>
		/// back guards DefaultGoBack so a success response and a back press cannot both navigate
		/// back.
		/// </summary>
		private void GoBack() {
				if (back) {
						back = false;
						DefaultGoBack();
				}
		}
}
