/*
 * Walks the user through replacing a team's manager as a small state machine held in stage: show
 * the current manager, pick a replacement from a player list, preview it, confirm, then show the
 * outcome. OnGUI draws the screen for the current stage and moves it forward on button presses.
 * OnEnable picks up the player chosen in the list through NavigationController.TempParams.
 * Confirming sends a change request, and its success handler then asks for fresh team info; only
 * that second reply moves to FinishedSuccess, so the new manager's name can be shown. The single
 * portrait texture is owned here and destroyed whenever it is replaced or the component goes away.
 */
using System;
using EvviTor;
using UnityEngine;

public class ChangeTeamManagerMenuScript : WebMenuScriptBase
{
	#region Types

	/// <summary>
	/// Screens of the flow. ManagerChosen means the player list has been opened and a choice is
	/// awaited; Preview means a replacement is picked but not yet sent.
	/// </summary>
	private enum Stages
	{
		ChooseManager,
		ManagerChosen,
		Preview,
		FinishedSuccess,
		FinishedError,
	}

	#endregion

	#region Fields

	private Stages stage;
	/// <summary>
	/// Set by the opening menu before Start, and replaced by the server's copy after a successful
	/// change.
	/// </summary>
	public TeamInfo team;
	/// <summary>
	/// Holds whichever portrait was handed in last: the current manager's or the chosen player's,
	/// depending on the stage.
	/// </summary>
	public Texture2D managerPortraitTexture;
	/// <summary>
	/// First player taken from the list in OnEnable, used by the Preview labels and by Confirm.
	/// </summary>
	private PlayerInfo selectedPlayerForManagerInfo;

	#endregion

	#region Properties

	public override TextAnchor TitleAlignment
	{
		get
		{
			return TextAnchor.MiddleCenter;
		}
	}

	#endregion

	#region Standard Messages

	// Use this for initialization
	private void Start()
	{
		base.Start();
		// Both handlers are removed again in OnDestroy, so the API client doesn't call into this
		// component after it is gone.
		apiClient.ChangeTeamManagerEvent += ApiClient_ChangeTeamManagerEvent;
		apiClient.GetTeamInfoEvent += ApiClient_GetTeamInfoEvent;
		stage = Stages.ChooseManager;
	}

	protected override void WebStart()
	{
		Debug.Log("GetAvatar team.ManagerPlayerId = " + team.ManagerPlayerId);
		// Fetches the current manager's portrait for the ChooseManager screen.
		GetPlayerAvatar(team.ManagerPlayerId);
	}

	private void OnEnable()
	{
		try
		{
			Debug.Log("ChangeTeamManagerMenuScript OnEnable()");
			// Check if module finished
			if (stage == Stages.ManagerChosen)
			{
				// Change selected manager
				Debug.Log("NavigationController.TempParams.SelectedPlayerIds = " + NavigationController.TempParams.SelectedPlayers);
				// Only reached when the component is enabled again while waiting on the list. A
				// missing or empty selection leaves the stage at ManagerChosen, which shows only
				// the status message.
				if (NavigationController.TempParams.SelectedPlayers != null)
				{
					try
					{
						if (NavigationController.TempParams.SelectedPlayers.Count > 0)
						{
							selectedPlayerForManagerInfo = NavigationController.TempParams.SelectedPlayers[0];
							GetPlayerAvatar(selectedPlayerForManagerInfo.Id);
							// The portrait request above replaces the manager's picture with the
							// chosen player's, so Preview draws the candidate.
							stage = Stages.Preview;
						}
					}
					catch (Exception e)
					{
						Debug.Log(e);
					}
				}
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
		// Cleared on every enable, whatever the stage, so a later enable does not reuse this
		// selection.
		NavigationController.TempParams.SelectedPlayers = null;
	}

	private void OnDestroy()
	{
		try
		{
			if (apiClient != null)
			{
				apiClient.ChangeTeamManagerEvent -= ApiClient_ChangeTeamManagerEvent;
				apiClient.GetTeamInfoEvent -= ApiClient_GetTeamInfoEvent;
			}
			if (managerPortraitTexture != null)
			{
				Destroy(managerPortraitTexture);
			}
			base.OnDestroy();
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}

	private void OnGUI()
	{
		try
		{
			// If team is null this throws; the catch below logs it and nothing more is drawn that
			// frame.
			ShowTitleLabelMultiline("Change Team Manager of " + team.Name);
			float yFraction;
			// Content starts at 0.29 of the screen height; on an 800-pixel-high screen that is y =
			// 232.
			yFraction = 0.05f;
			yFraction += 0.24f;
			float buttonWidth = UIUtils.dialogButtonWidth;
			// Labels are 400 points scaled by GUIScale and centred: on a 1000-pixel-wide screen at
			// scale 1 a label starts at x = 300.
			float labelWidth = 400f * UIUtils.GUIScale;

			float buttonX = (Screen.width - buttonWidth) / 2f;
			float buttonHeight = UIUtils.dialogButtonHeight;
			switch (stage)
			{
				case Stages.ChooseManager:
					GUI.Label(new Rect((Screen.width - labelWidth) / 2f, yFraction * Screen.height, labelWidth, UIUtils.dialogButtonHeight), "Team manager is " + team.ManagerPlayerDisplayName,
						UIUtils.LabelStyleCenteredWhite);
					yFraction += vStep;
					if (managerPortraitTexture != null)
					{
						GUI.DrawTexture(new Rect(buttonX, yFraction * Screen.height, buttonWidth, buttonWidth / 2f), managerPortraitTexture, ScaleMode.ScaleAndCrop);
					}
					// Placed one buttonWidth plus a margin below the portrait's top, clear of the
					// half-width-high portrait.
					if (GUI.Button(new Rect(buttonX, yFraction * Screen.height + buttonWidth + UIUtils.dialogMargin, buttonWidth, buttonHeight), "Change", UIUtils.ButtonStyle))
					{
						// The list is added as a component on this same object with parentScript
						// pointing back here. The ManagerChosen stage makes the next OnEnable read
						// its result.
						ListPlayersMenuScript module = gameObject.AddComponent<ListPlayersMenuScript>();
						module.AllowMultipleSelection = false;
						module.ListPlayersTitle = "Choose Player for Manager";
						module.parentScript = this;
						stage = Stages.ManagerChosen;
					}

					break;
				case Stages.ManagerChosen:
					GUI.Label(new Rect((Screen.width - labelWidth) / 2f, yFraction * Screen.height, labelWidth, UIUtils.dialogButtonHeight), statusMessage, UIUtils.LabelStyleCenteredWhite);
					break;
				case Stages.Preview:
					GUI.Label(new Rect((Screen.width - labelWidth) / 2f, yFraction * Screen.height + buttonWidth - buttonHeight, labelWidth, UIUtils.dialogButtonHeight),
						"You choose " + selectedPlayerForManagerInfo.DisplayName + " for manager",
						UIUtils.LabelStyleCenteredWhite);
					if (managerPortraitTexture != null)
					{
						GUI.DrawTexture(new Rect(buttonX, yFraction * Screen.height, buttonWidth, buttonWidth / 2f), managerPortraitTexture, ScaleMode.ScaleAndCrop);
					}
					// The two Preview buttons sit on either side of centre with a gap of exactly
					// dialogMargin: the left one ends at buttonX + buttonWidth/2 - margin/2, and
					// the right one starts at buttonX + buttonWidth/2 + margin/2.
					if (GUI.Button(new Rect(buttonX - buttonWidth / 2f - UIUtils.dialogMargin / 2f, yFraction * Screen.height + buttonWidth + UIUtils.dialogMargin, buttonWidth, buttonHeight),
						"Choose other", UIUtils.ButtonStyle))
					{
						stage = Stages.ChooseManager;
						// Drops the candidate's portrait and fetches the current manager's again
						// for the ChooseManager screen.
						if (managerPortraitTexture != null)
						{
							Destroy(managerPortraitTexture);
							managerPortraitTexture = null;
						}
						GetPlayerAvatar(team.ManagerPlayerId);
					}
					if (GUI.Button(new Rect(buttonX + buttonWidth / 2f + UIUtils.dialogMargin / 2f, yFraction * Screen.height + buttonWidth + UIUtils.dialogMargin, buttonWidth, buttonHeight),
						"Confirm", UIUtils.ButtonStyle))
					{
						long newTeamManagerId = selectedPlayerForManagerInfo.Id;
						Debug.Log("selectedPlayerId = " + newTeamManagerId);
						statusMessage = "Changing Team Manager...";
						// The stage stays Preview while the request runs; the outcome arrives in
						// ApiClient_ChangeTeamManagerEvent.
						apiClient.ChangeTeamManagerAsync(team.Id, newTeamManagerId);
					}
					break;
				case Stages.FinishedSuccess:
					GUI.Label(new Rect((Screen.width - labelWidth) / 2f, yFraction * Screen.height, labelWidth, UIUtils.dialogButtonHeight), "Success", UIUtils.LabelStyleCenteredWhite);
					if (managerPortraitTexture != null)
					{
						GUI.DrawTexture(new Rect(buttonX, yFraction * Screen.height, buttonWidth, buttonWidth / 2f), managerPortraitTexture, ScaleMode.ScaleAndCrop);
					}
					yFraction += 0.16f;
					// By now team has been replaced by the refreshed copy, so this name is the new
					// manager's.
					GUI.Label(new Rect((Screen.width - labelWidth) / 2f, yFraction * Screen.height, labelWidth, UIUtils.dialogButtonHeight), "The new Team manager is " + team.ManagerPlayerDisplayName,
						UIUtils.LabelStyleCenteredWhite);
					if (GUI.Button(new Rect(buttonX, yFraction * Screen.height + buttonWidth * 0.8f + UIUtils.dialogMargin, buttonWidth, buttonHeight), "Done", UIUtils.ButtonStyle))
					{
						DefaultGoBack();
					}
					break;
				case Stages.FinishedError:
					GUI.Label(new Rect((Screen.width - labelWidth) / 2f, yFraction * Screen.height, labelWidth, UIUtils.dialogButtonHeight), "Error", UIUtils.LabelStyleCenteredWhite);
					yFraction += vStep;
					GUI.Label(new Rect((Screen.width - labelWidth) / 2f, yFraction * Screen.height, labelWidth, UIUtils.dialogButtonHeight), statusMessage,
						UIUtils.LabelStyleCenteredWhite);
					yFraction += vStep;
					if (GUI.Button(new Rect(buttonX, yFraction * Screen.height + buttonWidth + UIUtils.dialogMargin, buttonWidth, buttonHeight), "Try Again", UIUtils.ButtonStyle))
					{
						// Returns to the start screen, leaving the portrait field as it is.
						stage = Stages.ChooseManager;
					}
					break;
			}
			if (ShowBackIconButton())
			{
				DefaultGoBack();
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}

	#endregion

	#region Api Client Event Handlers

	void ApiClient_ChangeTeamManagerEvent(object resp, string error, object userObject)
	{
		// Any reply that is not a ChangeTeamManagerResponse, including null, counts as failure,
		// and its error text is shown.
		ChangeTeamManagerResponse change_team_manager_response = resp as ChangeTeamManagerResponse;
		Debug.Log("ApiClient_ChangeTeamManagerEvent response = " + change_team_manager_response);
		if (change_team_manager_response != null)
		{
			// Success is not shown yet; the refreshed team info decides the final stage.
			apiClient.GetTeamInfoAsync(team.Id, false);
		}
		else
		{
			statusMessage = error;
			stage = Stages.FinishedError;
		}
	}

	void ApiClient_GetTeamInfoEvent(object resp, string error, object userObject)
	{
		GetTeamInfoResponse get_team_info_response = resp as GetTeamInfoResponse;
		if (get_team_info_response != null)
		{
			team = get_team_info_response.Team;
			stage = Stages.FinishedSuccess;
		}
		else
		{
			statusMessage = error;
			stage = Stages.FinishedError;
		}
	}

	protected override void PlayerAvatarLoaded(long playerId, Texture2D t)
	{
		if (managerPortraitTexture != null)
		{
			Destroy(managerPortraitTexture);
		}
		// Accepts the texture whatever the player id, destroying the previous one first so only
		// one portrait is held.
		managerPortraitTexture = t;
	}

	#endregion
}
