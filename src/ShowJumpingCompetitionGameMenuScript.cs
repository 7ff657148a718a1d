/*
 * Runs the end-of-game menu for a show jumping competition and submits the player's result to the
 * server through an ApiClient component. State moves from WaitingForScore to NoScore when there is
 * no score, or to Sending and then SendingSuccess or SendingFailed. The login and submit callbacks
 * arrive as ApiClient events that Start subscribes to and OnDestroy unsubscribes from. After a
 * failure a "Try Again" button reruns the submission. After a success an "Invite Players" button
 * opens the invitation menu on the same GameObject.
 */
using UnityEngine;
using System.Collections;
using System;

public class ShowJumpingCompetitionGameMenuScript : GameMenuScript
{
	public override bool BackButtonEnabled {
		get  {
			return true;
		}
	}

	public override int BackButtonGoBackNumNodes {
		get {
			return 4;
		}
	}

	private enum State
	{
		WaitingForScore,
		NoScore,
		Sending,
		SendingSuccess,
		SendingFailed
	}

	private ApiClient apiClient;
	private State state;
	/// <summary>
	/// Shown as the menu title. It holds progress text, the returned rank, or the server's error
	/// message.
	/// </summary>
	private string statusMessage = string.Empty;

	void Start ()
	{
		// Maps the competition's controls mode to GameControlsType by member name, so the names in
		// both enums must match or Enum.Parse throws. This runs before base.Start, so anything
		// base.Start reads already has the competition's mode.
		NavigationController.GameParams.SelectedGameControlsType =  (GameControlsType)Enum.Parse(typeof(GameControlsType), NavigationController.GameParams.SelectedCompetition.PlayControlsMode.ToString());

		base.Start ();

		// Reuses an ApiClient already on this GameObject instead of adding a second one.
		apiClient = gameObject.GetComponent<ApiClient> ();
		if (apiClient == null)
			apiClient = gameObject.AddComponent<ApiClient> ();
		apiClient.LoginEvent += HandleLoginEvent;
		apiClient.SubmitCompetitionResultEvent += HandleSubmitCompetitionResultEvent;

		state = State.WaitingForScore;
	}

	void OnDestroy ()
	{
		base.OnDestroy ();
		if (apiClient != null) {
			apiClient.LoginEvent -= HandleLoginEvent;
			apiClient.SubmitCompetitionResultEvent -= HandleSubmitCompetitionResultEvent;
		}
	}

	protected override void DrawGameMenuButtons ()
	{
		if (NavigationController.GameParams.SelectedCompetition != null)
			GUI.Label (new Rect (Screen.width / 2, 0, Screen.width / 2 - 2 * UIUtils.dialogMargin, UIUtils.dialogButtonHeight), NavigationController.GameParams.SelectedCompetition.Title, UIUtils.LabelStyleRightWhite);

		ShowTitleLabel (statusMessage);

		switch (state) {
		case State.WaitingForScore:
			break;
	
		case State.NoScore:
			break;

		case State.Sending:
			break;

		case State.SendingFailed:
			if (ShowMenuButton (top, MenuButtonWidthType.Short, TextManager.GetText ("Try Again"))) {
				SubmitResultLoggedIn ();
			}
			break;

		case State.SendingSuccess:
			if (ShowMenuButton (top, MenuButtonWidthType.Short, TextManager.GetText ("Invite Players"))) {
				DisableOtherGameControls ();

				// The invite menu gets this script as its parent, and game controls are disabled
				// just before it opens.
				ListPlayersToInviteToCompetitionMenuScript listPlayersToInviteToCompetitionMenuScript = gameObject.AddComponent<ListPlayersToInviteToCompetitionMenuScript> ();
				listPlayersToInviteToCompetitionMenuScript.parentScript = this;
			}
			break;
		}
	}

	public override void DoGameOverActions ()
	{
		if (NavigationController.GameParams.GameScore != null) {
			SubmitResultLoggedIn ();
		} else {
			state = State.NoScore;
		}
	}

	private void SubmitResultLoggedIn ()
	{
		state = State.Sending;
		statusMessage = TextManager.GetText ("Getting ready to submit your score...");

		// With no stored token the score is sent only after HandleLoginEvent reports a successful
		// login.
		if (string.IsNullOrEmpty (ApiClient.Token)) {
			// Passes this type's name as the request tag so HandleLoginEvent can ignore logins
			// started by other components.
			apiClient.AuthenticateLocalUser (GetType ().ToString ());
		} else {
			SubmitResult ();
		}
	}

	private void HandleLoginEvent (object resp, string error, object userObject)
	{
		try {
			// Ignores login results from requests that another component started.
			if (!Equals (GetType ().ToString (), userObject))
				return;
			if (resp != null) {
				SubmitResult ();
			} else {
				state = State.SendingFailed;
				statusMessage = error;
			}
		} catch (Exception ex) {
			UnityEngine.Debug.Log (ex);
		}
	}

	private void SubmitResult ()
	{
		statusMessage = TextManager.GetText ("Submitting your score,\nplease wait...");

		// The result is submitted against the selected animal's pedigree guid.
		Pedigree pedigree = SpritePackages.LoadAnimalPedigree (NavigationController.GameParams.SelectedAnimalName);
			
		EvviTor.CompetitionPerformance competitionPerformance = new EvviTor.CompetitionPerformance ();
		// Time is always sent. Penalty breakdowns are added only when the score is a
		// ShowJumpingScore.
		competitionPerformance.TimeAchievedSeconds = Convert.ToDecimal (NavigationController.GameParams.GameScore.timeSeconds);
		ShowJumpingScore showJumpingScore = NavigationController.GameParams.GameScore as ShowJumpingScore;
		if (showJumpingScore != null) {
			competitionPerformance.PenaltyPointsForObstacles = showJumpingScore.penaltyPointsForHitObstacles;
			competitionPerformance.PenaltyPointsForTime = showJumpingScore.penaltyPointsForTime;
			competitionPerformance.OtherPenaltyPoints = showJumpingScore.penaltyPointsForDisobedience;
		}

		apiClient.SubmitCompetitionResultAsync (NavigationController.GameParams.SelectedCompetition.Id, pedigree.guid, competitionPerformance);
	}

	private void HandleSubmitCompetitionResultEvent (object resp, string error, object userObject)
	{
		EvviTor.SubmitCompetitionResultResponse submitCompetitionResultResponse = resp as EvviTor.SubmitCompetitionResultResponse;
		if (submitCompetitionResultResponse != null) {
			// For example, an unfinished competition with rank 3 of 10 reads "Your current rank is
			// 3 of 10. ".
			statusMessage = string.Format ("Your {0} rank is {1} of {2}. {3}",
				!submitCompetitionResultResponse.CompetitionIsFinished ? "current" : string.Empty,
				submitCompetitionResultResponse.CurrentRank,
				submitCompetitionResultResponse.TotalNumberOfParticipants,
				!submitCompetitionResultResponse.CompetitionIsFinished ? string.Empty : "Competition finished!");
			state = State.SendingSuccess;
		} else {
			state = State.SendingFailed;
			statusMessage = error;
		}
	}

	/// <summary>
	/// Adds a ShowJumpingGameController to "Game" only when none exists, then yields a frame before
	/// the default enable logic runs.
	/// </summary>
	public override IEnumerator EnableOtherGameControls ()
	{
		yield return null;
		
		if (GameObject.Find ("Game").GetComponent<ShowJumpingGameController> () == null) {
			GameObject.Find ("Game").AddComponent<ShowJumpingGameController> ();
		}

		yield return null;
		
		DefaultEnableOtherGameControls ();

		yield return null;
	}
	
	public override void DisableOtherGameControls ()
	{
		DefaultDisableOtherGameControls ();
	}
}
