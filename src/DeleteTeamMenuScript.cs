/*
 * Asks the user to confirm deleting a team, with a short reason, sends an end-team request and
 * reports the outcome. stage starts at AskDelete, and OnGUI draws the screen for it. The Delete
 * button moves to Deleting, and ApiClient_EndTeamEvent sets FinishSuccess or FinishError when the
 * reply comes. Done on either result screen, or the back icon at any time, leaves through
 * DefaultGoBack.
 */
using System;
using UnityEngine;
using EvviTor;

public class DeleteTeamMenuScript : WebMenuScriptBase
{
	#region Types

	private enum DeleteTeamStages
	{
		AskDelete,
		Deleting,
		FinishError,
		FinishSuccess,
	}

	#endregion

	#region Fields

	/// <summary>
	/// Must be set before the first OnGUI; its Name goes into the title and its Id into the
	/// request.
	/// </summary>
	public TeamInfo team;
	private DeleteTeamStages stage;
	/// <summary>
	/// Initial text of the reason field; whatever the field holds is sent.
	/// </summary>
	private string teamDeleteReason = "Reason";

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
		apiClient.EndTeamEvent += ApiClient_EndTeamEvent;
		stage = DeleteTeamStages.AskDelete;
	}

	private void OnDestroy()
	{
		try
		{
			if (apiClient != null)
			{
				apiClient.EndTeamEvent -= ApiClient_EndTeamEvent;
			}
			base.OnDestroy();
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}

	protected override void WebStart()
	{
	}

	private void OnGUI()
	{
		try
		{
			// The back icon is drawn before the title, so it is available on every stage,
			// including Deleting.
			if (ShowBackIconButton())
			{
				DefaultGoBack();
			}
			ShowTitleLabelMultiline("Delete team " + team.Name + "?");
			float yFraction;
			yFraction = 0.05f;
			yFraction += 0.24f;
			// Controls are two dialog buttons wide and centred: with a dialogButtonWidth of 200 on
			// a 1000-pixel screen, the width is 400 and buttonX is 300.
			float buttonWidthDouble = 2 * UIUtils.dialogButtonWidth;
			float buttonX = (Screen.width - buttonWidthDouble) / 2f;
			float buttonHeight = UIUtils.dialogButtonHeight;
			switch (stage)
			{
				case DeleteTeamStages.AskDelete:
					GUI.Label(new Rect(buttonX, yFraction * Screen.height, buttonWidthDouble, buttonHeight), "Delete your team - are you sure?",
						UIUtils.LabelStyleCenteredWhite);
					// The 30 passed here caps the reason at 30 characters.
					teamDeleteReason = GUI.TextField(new Rect(buttonX, yFraction * Screen.height + UIUtils.dialogButtonHeight, buttonWidthDouble, buttonHeight),
						teamDeleteReason, 30, UIUtils.TextFieldStyle);
					// Placed buttonWidthDouble below the label's top, leaving room for the label
					// and the reason field.
					if (GUI.Button(new Rect(buttonX, yFraction * Screen.height + buttonWidthDouble + UIUtils.dialogMargin, buttonWidthDouble, buttonHeight), "Delete team",
						UIUtils.ButtonStyle))
					{
						apiClient.EndTeamAsync(team.Id, teamDeleteReason, true);
						// The Deleting screen has no button, so the request is not sent again from
						// there while waiting.
						stage = DeleteTeamStages.Deleting;
					}
					break;
				case DeleteTeamStages.Deleting:
					GUI.Label(new Rect(buttonX, yFraction * Screen.height, buttonWidthDouble, buttonHeight), "Deleting...",
						UIUtils.LabelStyleCenteredWhite);
					break;
				case DeleteTeamStages.FinishError:
					GUI.Label(new Rect(buttonX, yFraction * Screen.height, buttonWidthDouble, buttonHeight), "Error deleting team: " + statusMessage,
						UIUtils.LabelStyleCenteredWhite);
					if (GUI.Button(new Rect(buttonX, yFraction * Screen.height + buttonWidthDouble + UIUtils.dialogMargin, buttonWidthDouble, buttonHeight),
						"Done", UIUtils.ButtonStyle))
					{
						DefaultGoBack();
					}
					break;
				case DeleteTeamStages.FinishSuccess:
					GUI.Label(new Rect(buttonX, yFraction * Screen.height, buttonWidthDouble, buttonHeight),
						"Team deleted.", UIUtils.LabelStyleCenteredWhite);
					if (GUI.Button(new Rect(buttonX, yFraction * Screen.height + buttonWidthDouble + UIUtils.dialogMargin, buttonWidthDouble, buttonHeight),
						"Done", UIUtils.ButtonStyle))
					{
						DefaultGoBack();
					}
					break;
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}

	#endregion

	#region Api Client Event Handlers

	private void ApiClient_EndTeamEvent(object resp, string error, object userObject)
	{
		// Any reply that isn't an EndTeamResponse is a failure, and the error string is shown
		// after "Error deleting team:".
		EndTeamResponse end_team_response = resp as EndTeamResponse;
		Debug.Log("resp = " + resp + ", response = " + end_team_response);
		if (end_team_response != null)
		{
			stage = DeleteTeamStages.FinishSuccess;
		}
		else
		{
			stage = DeleteTeamStages.FinishError;
			statusMessage = error;
			Debug.Log(error);
		}
	}

	#endregion
}
