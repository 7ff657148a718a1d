/*
 * Shows a team's hub screen: its name, its icon as a full-screen background, the manager's avatar,
 * and buttons that open sub-menus for changing the icon or manager and for deleting the team. The
 * owner-only buttons depend on isPlayerOwner, which the team-info handler recomputes by comparing
 * the team's owner id with the player info fetched at WebStart. Both textures are owned here:
 * OnDisable destroys them, and OnEnable requests them again once loading has finished. loading is
 * true from Start until the player info or team icon reply arrives.
 */
using System;
using UnityEngine;
using EvviTor;

public class ManageTeamMenuScript : WebMenuScriptBase
{
	#region Fields

	/// <summary>
	/// Set by the opening menu and replaced whenever a GetTeamInfo reply arrives.
	/// </summary>
	public TeamInfo team;
	/// <summary>
	/// Set from outside; here it is only updated when team info arrives after playerInfo is known.
	/// </summary>
	public bool isPlayerOwner;
	public bool isPlayerManager;

	private Texture2D teamIcon;
	private Texture2D teamManagerIcon;
	private PlayerInfo playerInfo;
	/// <summary>
	/// Also makes the icon button read "Change icon" while no icon has arrived yet.
	/// </summary>
	private bool loading;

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

	private void Start()
	{
		base.Start();
		apiClient.GetTeamInfoEvent += ApiClient_GetTeamInfoEvent;
		apiClient.GetPlayerInfoEvent += ApiClient_GetPlayerInfoEvent;
		loading = true;
	}

	protected override void WebStart()
	{
		// The player info asked for here is what ApiClient_GetTeamInfoEvent compares with the
		// team's owner and manager ids.
		apiClient.GetPlayerInfoAsync(0);
		GetTeamIcon(team.Id);
		GetPlayerAvatar(team.ManagerPlayerId);
	}

	protected void OnEnable()
	{
		try
		{
			// Skipped while loading or without an API token; otherwise it reloads the textures
			// that OnDisable destroyed.
			if (!loading && apiClient != null && !string.IsNullOrEmpty(ApiClient.Token))
			{
				GetTeamIcon(team.Id);
				GetPlayerAvatar(team.ManagerPlayerId);
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}

	protected void OnDisable()
	{
		try
		{
			if (teamIcon != null)
			{
				Destroy(teamIcon);
				teamIcon = null;
			}
			if (teamManagerIcon != null)
			{
				Destroy(teamManagerIcon);
				teamManagerIcon = null;
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}

	private void OnDestroy()
	{
		try
		{
			if (apiClient != null)
			{
				apiClient.GetTeamInfoEvent -= ApiClient_GetTeamInfoEvent;
				apiClient.GetPlayerInfoEvent -= ApiClient_GetPlayerInfoEvent;
			}
			if (teamIcon != null)
			{
				Destroy(teamIcon);
			}
			base.OnDestroy();
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}

	#endregion

	#region Api Client Event Handlers

	private void ApiClient_GetTeamInfoEvent(object resp, string error, object userObject)
	{
		GetTeamInfoResponse get_team_info_response = resp as GetTeamInfoResponse;
		if (get_team_info_response != null)
		{
			team = get_team_info_response.Team;
			// Without playerInfo, the new team is stored but the ownership flags and the manager
			// avatar are left as they are.
			if (playerInfo != null)
			{
				isPlayerOwner = team.OwnerPlayerId == playerInfo.Id;
				isPlayerManager = team.ManagerPlayerId == playerInfo.Id;
				// The manager may have changed, so the avatar is requested again.
				GetPlayerAvatar(team.ManagerPlayerId);
			}
		}
		else
		{
			statusMessage = error;
		}
	}

	private void ApiClient_GetPlayerInfoEvent(object resp, string error, object userObject)
	{
		try
		{
			Debug.Log("ApiClient_GetPlayerInfoEvent resp="+resp+", error = " + error);
			GetPlayerInfoResponse get_player_info_response = resp as GetPlayerInfoResponse;
			if (get_player_info_response != null)
			{
				playerInfo = get_player_info_response.Player;
				Debug.Log(playerInfo);
			}
			else
			{
				statusMessage = error;
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
		// Runs after success, failure or an exception, so this reply always ends loading.
		loading = false;
	}

	protected override void PlayerAvatarLoaded(long playerId, Texture2D t)
	{
		try
		{
			// Avatars for other players are ignored; the manager's replaces the previous one,
			// which is destroyed first.
			if (playerId == team.ManagerPlayerId)
			{
				if (teamManagerIcon != null)
				{
					Destroy(teamManagerIcon);
					teamManagerIcon = null;
				}
				teamManagerIcon = t;
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}

	protected override void TeamIconLoaded(long teamId, Texture2D t)
	{
		// The old icon is destroyed before the id check, so a reply for another team clears the
		// icon.
		if (teamIcon != null)
		{
			Destroy(teamIcon);
			teamIcon = null;
		}
		if (team.Id == teamId)
		{
			teamIcon = t;
		}
		loading = false;
	}

	#endregion

	#region Private Functions

	private void OnGUI()
	{
		try
		{
			float yFraction;
			yFraction = 0.05f;
			yFraction += 0.24f;

			float buttonWidthDouble = 2 * UIUtils.dialogButtonWidth;
			float buttonX = (Screen.width - buttonWidthDouble) / 2f;
			float buttonHeight = UIUtils.dialogButtonHeight;
			// Title
			ShowTitleLabel(team.Name);
			yFraction += vStep;
			// Icon
			if (teamIcon != null)
			{
				// Drawn over the whole screen before any buttons, so it serves as the background.
				GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), teamIcon, ScaleMode.ScaleAndCrop);
			}
			// Manager Icon
			if (teamManagerIcon != null)
			{
				// A right-aligned square in the same row as the first owner button.
				GUI.DrawTexture(new Rect(Screen.width - UIUtils.IconButtonWidthHeight, yFraction * Screen.height, UIUtils.IconButtonWidthHeight, UIUtils.IconButtonWidthHeight), teamManagerIcon);
			}
			if (isPlayerOwner)
			{
				// Icon
				string iconButtonLabel = loading || teamIcon != null ? "Change icon" : "Add icon";
				if (GUI.Button(new Rect(buttonX, yFraction * Screen.height, buttonWidthDouble, buttonHeight), iconButtonLabel, UIUtils.ButtonStyle))
				{
					// Each sub-menu is added to this same object, given the current team, with
					// parentScript pointing back here.
					UploadTeamIconMenuScript module = gameObject.AddComponent<UploadTeamIconMenuScript>();
					module.team = team;
					module.parentScript = this;
				}
				yFraction += vStep;
				// Manager
				if (GUI.Button(new Rect(buttonX, yFraction * Screen.height, buttonWidthDouble, buttonHeight), "Change manager (" + team.ManagerPlayerDisplayName + ")", UIUtils.ButtonStyle))
				{
					ChangeTeamManagerMenuScript module = gameObject.AddComponent<ChangeTeamManagerMenuScript>();
					module.team = team;
					module.parentScript = this;
				}
				yFraction += vStep;
			}
			if (GUI.Button(new Rect(buttonX, yFraction * Screen.height, buttonWidthDouble, buttonHeight),
				"Players", UIUtils.ButtonStyle))
			{
			}
			yFraction += vStep;
			if (GUI.Button(new Rect(buttonX, yFraction * Screen.height, buttonWidthDouble, buttonHeight),
				"Results", UIUtils.ButtonStyle))
			{
			}
			yFraction += vStep;
			if (isPlayerOwner)
			{
				// Delete
				yFraction += vStep;
				if (GUI.Button(new Rect(buttonX, yFraction * Screen.height, buttonWidthDouble, buttonHeight),
					"Delete Team", UIUtils.ButtonStyle))
				{
					DeleteTeamMenuScript module = gameObject.AddComponent<DeleteTeamMenuScript>();
					module.team = team;
					module.parentScript = this;
				}
				yFraction += vStep;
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
}
