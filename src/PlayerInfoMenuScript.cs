/*
 * Requests one player's info from the web API and shows their name, start month and team roles,
 * with buttons that open team menus on the same game object. Start subscribes to the API client's
 * player info event, and WebStart sends the first request. OnEnable sends the request again, but
 * only once an earlier reply has arrived and a token is held. The event handler either stores a
 * good response or puts the error in statusMessage, and then clears loading, which switches OnGUI
 * from the loading title to the details.
 */
using UnityEngine;
using System;

public class PlayerInfoMenuScript : WebMenuScriptBase {
	
	public long playerId = 0;

	public EvviTor.GetPlayerInfoResponse playerInfo = null;

	#region implemented abstract members of WebMenuScriptBase
	public override TextAnchor TitleAlignment {
		get {
			return TextAnchor.MiddleCenter;
		}
	}
	#endregion

	/// <summary>
	/// Starts true, so OnEnable does not send a request before the first reply. It is set to false
	/// after any reply, good or bad.
	/// </summary>
	private bool loading = true;

	protected void Start() {
		base.Start ();

		apiClient.GetPlayerInfoEvent += ApiClient_GetPlayerInfoEvent;
	}

	protected override void WebStart() {
		Debug.Log ("protected override void WebStart ()");
		apiClient.GetPlayerInfoAsync (playerId);
	}

	protected void OnDestroy() {
		try {
			if (apiClient != null) {
				apiClient.GetPlayerInfoEvent -= ApiClient_GetPlayerInfoEvent;
			}
			base.OnDestroy ();
		} catch (Exception e) {
			Debug.Log ("" + e);
		}
	}

	protected void OnEnable() {
		try {
			if (!loading && 
				apiClient != null && 
				!string.IsNullOrEmpty (ApiClient.Token)) {

				apiClient.GetPlayerInfoAsync (playerId);
			}
		} catch (Exception e) {
			Debug.Log ("" + e);
		}
	}		

	void ApiClient_GetPlayerInfoEvent (object resp, string error, object userObject) {
		try {
			Debug.Log ("" + "ApiClient_GetPlayerInfoEvent resp=" + resp + ", error = " + error);

			// A null reply, or a reply of another type, counts as a failure, and its error string
			// is shown instead.
			EvviTor.GetPlayerInfoResponse goodResp = resp as EvviTor.GetPlayerInfoResponse;
			if (goodResp != null) {
				playerInfo = goodResp;
				Debug.Log ("" + playerInfo);
			} else {
				statusMessage = error;
			}
		} catch (Exception e) {
			Debug.Log ("" + e);
		}
		// Runs even if the handler threw, so the screen leaves the loading state after any reply.
		loading = false;
	}

	void OnGUI () {	
		try {
			
			float top = 0.05f;
			
			// A failed first request leaves playerInfo null, so the loading title stays up while
			// the status line shows the error.
			if (playerInfo == null || loading) {
				ShowTitleLabel ("Loading player info...");	
			} else {
				ShowTitleLabelMultiline (playerInfo.Player.DisplayName);
				// Vertical positions are fractions of screen height that start at 0.29. Each row
				// adds vStep, and each rectangle multiplies by Screen.height.
				float y = top + 0.24f;

				float buttonWidth = UIUtils.dialogButtonWidth;
				float buttonX = (Screen.width - buttonWidth) / 2;
				float labelWidth = 400 * UIUtils.GUIScale;
				float labelX = (Screen.width - labelWidth) / 2;

				// The format gives the abbreviated month name followed by the four-digit year.
				GUI.Label (new Rect (labelX, y * Screen.height, labelWidth, UIUtils.dialogButtonHeight), "Playing since " + playerInfo.FirstLoginDate.ToString ("MMM yyyy"), UIUtils.LabelStyleCenteredWhite);
				y += vStep;
				GUI.Label (new Rect (labelX, y * Screen.height, labelWidth, UIUtils.dialogButtonHeight), "Your team", UIUtils.LabelStyleCenteredWhite);
				y += vStep;

				// Only the first team in each role is shown. Each role shown adds a label row and
				// a button row.
				if (playerInfo.TeamsOfWhichPlayerIsOwner.Length > 0) {
					GUI.Label (new Rect (labelX, y * Screen.height, labelWidth, UIUtils.dialogButtonHeight), "You are owner of " + playerInfo.TeamsOfWhichPlayerIsOwner[0].Name, UIUtils.LabelStyleCenteredWhite);
					y += vStep;
					if (GUI.Button (new Rect (buttonX, y * Screen.height, buttonWidth, UIUtils.dialogButtonHeight), "Manage (owner)", UIUtils.ButtonStyle)) {
						// Each press adds a new ManageTeamMenuScript to this object, linked back
						// to this menu. Owner and manager set their own flag, and the member view
						// sets neither flag.
						ManageTeamMenuScript newComponent = this.gameObject.AddComponent<ManageTeamMenuScript>();
						newComponent.team = playerInfo.TeamsOfWhichPlayerIsOwner[0];
						newComponent.isPlayerOwner = true;
						newComponent.parentScript = this;
					}
					y += vStep;
				} 

				if (playerInfo.TeamsOfWhichPlayerIsManager.Length > 0) {
					GUI.Label (new Rect (labelX, y * Screen.height, labelWidth, UIUtils.dialogButtonHeight), "You are manager of " + playerInfo.TeamsOfWhichPlayerIsManager[0].Name, UIUtils.LabelStyleCenteredWhite);
					y += vStep;
					if (GUI.Button (new Rect (buttonX, y * Screen.height, buttonWidth, UIUtils.dialogButtonHeight), "Manage", UIUtils.ButtonStyle)) {
						ManageTeamMenuScript newComponent = this.gameObject.AddComponent<ManageTeamMenuScript>();
						newComponent.team = playerInfo.TeamsOfWhichPlayerIsManager[0];
						newComponent.isPlayerManager = true;
						newComponent.parentScript = this;
					}
					y += vStep;
				} 

				if (playerInfo.TeamsOfWhichPlayerIsMember.Length > 0) {
					GUI.Label (new Rect (labelX, y * Screen.height, labelWidth, UIUtils.dialogButtonHeight), "You are member of " + playerInfo.TeamsOfWhichPlayerIsMember[0].Name, UIUtils.LabelStyleCenteredWhite);
					y += vStep;
					if (GUI.Button (new Rect (buttonX, y * Screen.height, buttonWidth, UIUtils.dialogButtonHeight), "View", UIUtils.ButtonStyle)) {
						ManageTeamMenuScript newComponent = this.gameObject.AddComponent<ManageTeamMenuScript>();
						newComponent.team = playerInfo.TeamsOfWhichPlayerIsMember[0];
						newComponent.parentScript = this;
					}
					y += vStep;
				} 

				// The create and join buttons appear only when the player has no team in any of
				// the three roles.
				if (playerInfo.TeamsOfWhichPlayerIsOwner.Length == 0 && 
					playerInfo.TeamsOfWhichPlayerIsManager.Length == 0 && 
					playerInfo.TeamsOfWhichPlayerIsMember.Length == 0) {

					GUI.Label (new Rect (labelX, y * Screen.height, labelWidth, UIUtils.dialogButtonHeight), "You are not member of any team", UIUtils.LabelStyleCenteredWhite);
					y += vStep;
					if (GUI.Button (new Rect (buttonX, y * Screen.height, buttonWidth, UIUtils.dialogButtonHeight), "Create Team", UIUtils.ButtonStyle)) {
						CreateTeamMenuScript newComponent = this.gameObject.AddComponent<CreateTeamMenuScript>();
						newComponent.parentScript = this;
					}
					y += vStep;
					if (GUI.Button (new Rect (buttonX, y * Screen.height, buttonWidth, UIUtils.dialogButtonHeight), "Join Team", UIUtils.ButtonStyle)) {
					}
					y += vStep;
				} 
			}
		
			// The status line sits two button heights above the bottom of the screen.
			if (!string.IsNullOrEmpty (statusMessage)) {
				GUI.Label (new Rect(0, Screen.height - UIUtils.dialogButtonHeight * 2, Screen.width, UIUtils.dialogButtonHeight), statusMessage, UIUtils.LabelStyleCenteredWhite);
			}

			if (MenuScriptBase.ShowBackIconButton ()) {
				DefaultGoBack ();
			}

		} catch (Exception e) {
			Debug.Log ("" + e);
		}
	}
}
