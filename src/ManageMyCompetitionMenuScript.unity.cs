/*
 * Shows the actions for a competition the player manages, namely inviting players, viewing
 * results, closing and deleting, each drawn by OnGUI only while the competition's state allows it.
 * Close and delete first record the pending action in competitionAction, then either send the
 * request directly or, with no token, log in and let HandleLoginEvent resume the recorded action.
 * The completion handlers update the local competition object instead of reloading it: closing
 * sets Finished, deleting drops the reference, and OnGUI hides buttons to match. An error from any
 * request replaces statusMessage.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class ManageMyCompetitionMenuScript : MenuScriptBase {
		
		private ApiClient apiClient;
		
		private EvviTor.CompetitionInfoExtended competition;
		
		/// <summary>
		/// Remembers which request to send once a login completes; None, the default, makes a login
		/// result send nothing.
		/// </summary>
		private enum CompetitionAction {
				None = 0,
				Close = 1,
				Delete = 2
		}
		
		private CompetitionAction competitionAction;
		
		private float y0 = 0.4f;
		
		private string statusMessage = string.Empty;
	
		public ManageMyCompetitionMenuScript() {
				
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
				apiClient.CloseCompetitionEvent += HandleCloseCompetitionEvent;
				apiClient.DeleteCompetitionEvent += HandleDeleteCompetitionEvent;
				
				// Taken from GameParams as set by the previous menu; from here on OnGUI treats
				// null as a deleted competition.
				competition = NavigationController.GameParams.SelectedCompetition;
		}

		private void OnDestroy()
		{
				try {
						if (apiClient != null) {
								apiClient.LoginEvent -= HandleLoginEvent;
								apiClient.CloseCompetitionEvent -= HandleCloseCompetitionEvent;
								apiClient.DeleteCompetitionEvent -= HandleDeleteCompetitionEvent;
						}
						base.OnDestroy();
				} catch (Exception ex) {
						Debug.Log(ex);
				}
		}
		
		/// <summary>
		/// The action is recorded before the token check because the login path continues later in
		/// HandleLoginEvent, which reads it.
		/// </summary>
		private void CloseCompetitionLoggedIn() {
				competitionAction = CompetitionAction.Close;
				statusMessage = TextManager.GetText("Closing competition...");
				if (string.IsNullOrEmpty(ApiClient.Token)) {
						apiClient.AuthenticateLocalUser(this.GetType().ToString());
				} else {
						CloseCompetition();
				}
		}

		private void DeleteCompetitionLoggedIn() {
				competitionAction = CompetitionAction.Delete;
				statusMessage = TextManager.GetText("Deleting competition...");
				if (string.IsNullOrEmpty(ApiClient.Token)) {
						apiClient.AuthenticateLocalUser(this.GetType().ToString());
				} else {
						DeleteCompetition();
				}
		}

		private void CloseCompetition() {
				apiClient.CloseCompetitionAsync(competition.Id);
		}

		private void DeleteCompetition() {
				apiClient.DeleteCompetitionAsync(competition.Id);
		}


		/// <summary>
		/// Only a login tagged with this type's name continues, and a successful one sends
		/// whichever request competitionAction holds.
		/// </summary>
		private void HandleLoginEvent(System.Object resp, string error, System.Object userObject)
		{
				try {
						if (!this.GetType().ToString().Equals(userObject)) {
								return;
						}
						if (resp != null) {
								switch (competitionAction) {
								case CompetitionAction.Close:
										CloseCompetition();
										break;
								case CompetitionAction.Delete:
										DeleteCompetition();
										break;
								}
						} else {
								statusMessage = error;
						}
				} catch (Exception ex) {
						Debug.Log(ex);
				}
		}
		
		private void HandleCloseCompetitionEvent(System.Object resp, string error, System.Object userObject)
		{
				if (resp != null) {
						// Marked finished locally so the invite and close buttons disappear on the
						// next OnGUI pass without fetching the competition again.
						competition.Finished = true;
						statusMessage = TextManager.GetText("Competition Closed");
				} else {
						statusMessage = error;
				}
		}

		private void HandleDeleteCompetitionEvent(System.Object resp, string error, System.Object userObject)
		{
				if (resp != null) {
						// With the reference gone, OnGUI shows the Deleted Competition title and
						// draws only the status and the back button.
						competition = null;
						statusMessage = TextManager.GetText("Competition Deleted");
				} else {
						statusMessage = error;
				}
		}

		private void OnGUI() {
				try {
						ShowTitleLabel(competition == null ? "Deleted Competition" : competition.Title);
						// The status sits 0.12 of screen height below y0, and is two dialog button
						// heights tall.
						GUI.Label(new Rect(0.2f * Screen.width, Screen.height * (y0 + 0.12f), 0.6f * Screen.width, 2.0f * UIUtils.dialogButtonHeight), statusMessage, UIUtils.LabelStyleCenteredWhite);
						
						if (competition != null) {
								//Participants invite button
								if (!competition.Finished && ShowMenuButton(y0, MenuButtonWidthType.Short, "Invite Players")) {
										NavigationController.GoNext();
										
										//this component should be destroyed as soon as next scene is loaded
										//but destroy this component anyway
										DestroyImmediate(this);
								}
								
								//Review Results button
								if (ShowMenuButton(y0 + vStep, MenuButtonWidthType.Short, "Results")) {
										// Results open as a second menu component added to this
										// same GameObject, given a reference back to this script.
										var resultsScript = this.gameObject.AddComponent<ListCompetitionResultsMenuScript>();
										resultsScript.parentScript = this;
								}
								
								//Close competition button
								if (competition.PrivateCompetition && !competition.Finished && ShowMenuButton(y0 + 0.24f, MenuButtonWidthType.Short, "Close Competition")) {
										CloseCompetitionLoggedIn();
								}
								
								//Delete competition button
								if (ShowMenuButton(y0 + 0.32f, MenuButtonWidthType.Short, "Delete Competition")) {
										DeleteCompetitionLoggedIn();
								}
						}
						
						//Back button
						if (NavigationController.CanGoBack && ShowBackIconButton()) {
								DefaultGoBack();
						}
				} catch (Exception ex) {
						Debug.Log(ex);
				}
		}

}
