/*
 * Collects a new team's name and description over several screens, previews them and sends a
 * create request, with stage choosing what OnGUI draws. Each Next button advances only when the
 * current field is non-empty. The fields are cut to 100 and 250 characters as they are typed. The
 * API reply arrives in ApiClient_CreateTeamEvent, which moves to the success or error screen; from
 * the error screen, Edit returns to the name step with both texts kept. The back icon steps one
 * stage back through GoBack.
 */
using System;
using UnityEngine;
using EvviTor;

public class CreateTeamMenuScript : WebMenuScriptBase
{
	#region Types

	/// <summary>
	/// Ordered steps of the flow. CreatingTeam has no case in OnGUI, so while the request runs only
	/// the title and back icon are drawn.
	/// </summary>
	private enum CreateTeamStages
	{
		SetName,
		SetDescription,
		Preview,
		CreatingTeam,
		FinishedSuccess,
		FinishedError,
	}

	#endregion

	#region Fields

	private CreateTeamStages stage;
	private string teamName = string.Empty;
	private string teamDescription = string.Empty;
	/// <summary>
	/// Stays -1 until a successful reply supplies the created team's id.
	/// </summary>
	private long teamId = -1;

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

	protected void Start()
	{
		base.Start();
		apiClient.CreateTeamEvent += ApiClient_CreateTeamEvent;
		stage = CreateTeamStages.SetName;
	}

	protected override void WebStart()
	{
	}

	protected void OnDestroy()
	{
		try
		{
			if (apiClient != null)
			{
				apiClient.CreateTeamEvent -= ApiClient_CreateTeamEvent;
			}
			base.OnDestroy();
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}

	#endregion

	#region Private Functions

	private void CreateTeam()
	{
		apiClient.CreateTeamAsync(teamName, teamDescription);
	}

	private void ApiClient_CreateTeamEvent(object resp, string error, object userObject)
	{
		try
		{
			CreateTeamResponse create_team_response = resp as CreateTeamResponse;
			// On success the id is copied and the congratulation screen is shown; otherwise the
			// error text is kept for the error screen.
			if (resp != null)
			{
				teamId = create_team_response.TeamId;
				stage = CreateTeamStages.FinishedSuccess;
			}
			else
			{
				statusMessage = error;
				stage = CreateTeamStages.FinishedError;
			}
		}
		catch (Exception e)
		{
			// An exception here is logged and its text put in statusMessage, but the stage is left
			// unchanged.
			Debug.Log(e);
			statusMessage = e.ToString();
		}
	}

	private void OnGUI()
	{
		try
		{
			float yFraction;
			yFraction = 0.05f;
			ShowTitleLabel("Create Team");
			// ShowMenuButton is given 0.73 here, the same value for every stage.
			float buttonY = yFraction + 0.68f;
			float normalButtonWidth = PointsForWidth(MenuButtonWidthType.Normal);
			float wideButtonWidth = PointsForWidth(MenuButtonWidthType.Wide);
			// Built before yFraction moves on, so the heading sits at 0.05 + vStep of the screen
			// height while the fields below use 0.21.
			Rect labelRect = new Rect((Screen.width - wideButtonWidth) / 2.0f, Screen.height * (yFraction + vStep), wideButtonWidth, UIUtils.dialogButtonHeight * 3.0f);
			yFraction += 0.16f;
			switch (stage)
			{
				case CreateTeamStages.SetName:
					GUI.Label(labelRect, TextManager.GetText("Team Name"), UIUtils.LabelStyleCenteredWhite);
					GUIStyle style = new GUIStyle(UIUtils.TextFieldStyle);
					style.wordWrap = true;
					// Naming the field and focusing it on every frame sends keyboard input to it
					// without a click.
					GUI.SetNextControlName("Focus");
					teamName = GUI.TextField(new Rect((Screen.width - normalButtonWidth) / 2, Screen.height * yFraction + UIUtils.dialogButtonHeight, normalButtonWidth, UIUtils.dialogButtonHeight * 2),
						teamName, style);
					GUI.FocusControl("Focus");

					// Input beyond 100 characters is cut off in the same frame, so the name sent
					// is at most 100 characters.
					if (teamName.Length > 100)
					{
						teamName = teamName.Substring(0, 100);
					}
					if (ShowMenuButton(buttonY, MenuButtonWidthType.Short, TextManager.GetText("Next")) && !string.IsNullOrEmpty(teamName))
					{
						stage = CreateTeamStages.SetDescription;
					}
					break;
				case CreateTeamStages.SetDescription:
					GUI.Label(labelRect, TextManager.GetText("Description"), UIUtils.LabelStyleCenteredWhite);
					GUIStyle style2 = new GUIStyle(UIUtils.TextFieldStyle);
					style2.wordWrap = true;
					GUI.SetNextControlName("Focus");
					teamDescription = GUI.TextField(new Rect((Screen.width - normalButtonWidth) / 2, Screen.height * yFraction + UIUtils.dialogButtonHeight, normalButtonWidth, UIUtils.dialogButtonHeight * 5),
						teamDescription, style2);
					GUI.FocusControl("Focus");

					if (teamDescription.Length > 250)
					{
						teamDescription = teamDescription.Substring(0, 250);
					}
					// An empty description keeps the user on this step even after Next is pressed.
					if (ShowMenuButton(buttonY, MenuButtonWidthType.Short, TextManager.GetText("Next")) && !string.IsNullOrEmpty(teamDescription))
					{
						stage = CreateTeamStages.Preview;
					}
					break;
				case CreateTeamStages.Preview:
					GUI.Label(new Rect((Screen.width - normalButtonWidth) / 2, Screen.height * yFraction + UIUtils.dialogButtonHeight, normalButtonWidth, UIUtils.dialogButtonHeight * 2),
						teamName, UIUtils.LabelStyleCenteredWhite);
					yFraction += 0.16f;
					GUI.Label(new Rect((Screen.width - wideButtonWidth) / 2, Screen.height * yFraction + UIUtils.dialogButtonHeight, wideButtonWidth, UIUtils.dialogButtonHeight * 5),
						teamDescription, UIUtils.LabelStyleCenteredWhite);
					if (ShowMenuButton(buttonY, MenuButtonWidthType.Short, TextManager.GetText("Create Team!")))
					{
						// The request is sent first, the stage becomes CreatingTeam in the same
						// frame, and the reply handler moves it on.
						CreateTeam();
						stage = CreateTeamStages.CreatingTeam;
					}
					break;
				case CreateTeamStages.FinishedSuccess:
					GUI.Label(labelRect, TextManager.GetText("Congratulations!\nYou created team ") + teamName,
						UIUtils.LabelStyleCenteredWhite);
					if (ShowMenuButton(buttonY, MenuButtonWidthType.Short, TextManager.GetText("Done")))
					{
						DefaultGoBack();
					}
					break;
				case CreateTeamStages.FinishedError:
					GUI.Label(labelRect, "Team " + teamName + "\ncannot be created.",
						UIUtils.LabelStyleCenteredWhite);
					yFraction += 0.16f;
					GUI.Label(new Rect((Screen.width - normalButtonWidth) / 2, Screen.height * yFraction + UIUtils.dialogButtonHeight, normalButtonWidth, UIUtils.dialogButtonHeight * 2),
						statusMessage, UIUtils.LabelStyleCenteredWhite);
					if (ShowMenuButton(buttonY, MenuButtonWidthType.Short, TextManager.GetText("Edit")))
					{
						// Returns to the first step, keeping the typed name and description.
						stage = CreateTeamStages.SetName;
					}
					break;
			}
			if (ShowBackIconButton())
			{
				GoBack();
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}

	/// <summary>
	/// Maps the back icon to the previous step; from SetName or either finished screen it leaves
	/// through DefaultGoBack. From CreatingTeam it returns to Preview without cancelling the
	/// request, so a later reply can still move the stage.
	/// </summary>
	private void GoBack()
	{
		switch (stage)
		{
			case CreateTeamStages.SetName:
				DefaultGoBack();
				break;
			case CreateTeamStages.SetDescription:
				stage = CreateTeamStages.SetName;
				break;
			case CreateTeamStages.Preview:
				stage = CreateTeamStages.SetDescription;
				break;
			case CreateTeamStages.CreatingTeam:
				stage = CreateTeamStages.Preview;
				break;
			case CreateTeamStages.FinishedSuccess:
			case CreateTeamStages.FinishedError:
				DefaultGoBack();
				break;
		}
	}

	#endregion
}
