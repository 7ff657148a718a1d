/*
 * Shows one competition before the player enters it: a details card, a status line and, for
 * unfinished competitions, a Play button. The competition comes from the shared game parameters;
 * when it is absent or lacks preview bytes, Start requests it from the API client, logging in
 * first if no token exists. The client's login and info events call back into this script, and
 * OnGUI builds the card once preview bytes are present.
 */
using UnityEngine;
using EvviTor;

public class CompetitionPreviewMenuScript : MenuScriptBase {

	/// <summary>
	/// Used as the download id when no competition is preselected; otherwise Start overwrites it
	/// with the selected competition's id.
	/// </summary>
	public long competitionId = -1;

	private ApiClient apiClient;
	private EvviTor.CompetitionInfoExtended competition;
	private ListItem competitionInfoListItem;

	private float y0 = 0.4f;

	private string statusMessage = string.Empty;

	public CompetitionPreviewMenuScript () : base () { }

	public override TextAnchor TitleAlignment {
		get { return TextAnchor.MiddleCenter; }
	}

	// Use this for initialization
	void Start () {

		base.Start ();

		apiClient = gameObject.GetComponent<ApiClient> ();
		if (apiClient == null) {
			apiClient = gameObject.AddComponent<ApiClient> ();
		}

		apiClient.LoginEvent += new ApiClient.ApiEventHandler (HandleLoginEvent);
		apiClient.GetCompetitionInfoEvent += new ApiClient.ApiEventHandler (HandleGetCompetitionInfoEvent);

		competition = NavigationController.GameParams.SelectedCompetition;
		
		if(competition == null) {
			DownloadCompetitionInfoLoggedIn ();
		}
		else {
			competitionId = competition.Id;
			if(competition.CourseDesignInfo.PreviewBytes == null || 
			   competition.CourseDesignInfo.PreviewBytes.Length == 0) {
				DownloadCompetitionInfoLoggedIn ();
			}
		}
	}

	void OnDestroy() {
		try {
			// Unsubscribing matters because the API client is a component of the GameObject and
			// outlives this script when the script destroys only itself.
			if (apiClient != null) {
				apiClient.LoginEvent -= HandleLoginEvent;
				apiClient.GetCompetitionInfoEvent -= HandleGetCompetitionInfoEvent;
			}
			base.OnDestroy ();
		} catch(System.Exception exc) {
			Debug.Log(exc);
		}
	}
	
	private void DownloadCompetitionInfoLoggedIn() {

		statusMessage = TextManager.GetText ("Getting competition info...");

		if (string.IsNullOrEmpty (ApiClient.Token)) {
			// The type name is passed as the user object so HandleLoginEvent can ignore logins
			// started by other scripts sharing the client.
			apiClient.AuthenticateLocalUser (GetType ().ToString ());
		} else {
			DownloadCompetitionInfo ();
		}	
	}

	private void DownloadCompetitionInfo() {
		apiClient.GetCompetitionInfoAsync (competitionId, true);
	}

	private void HandleLoginEvent(object resp, string error, object userObject) {
		
		try {
			if (!object.Equals (GetType ().ToString (), userObject)) {
				return;
			}
			if (resp != null) {
				DownloadCompetitionInfo ();
			} else {
				statusMessage = error;
			}
		} catch(System.Exception exc) {
			Debug.Log(exc);
		}
	}

	private void HandleGetCompetitionInfoEvent(object resp, string error, object userObject) {
		EvviTor.GetCompetitionInfoResponse getCompetitionInfoResponse = resp as EvviTor.GetCompetitionInfoResponse;
		if (getCompetitionInfoResponse != null) {
			competition = getCompetitionInfoResponse.CompetitionInfo;
			// Storing the result in the shared parameters lets a later visit to this screen skip
			// the download when preview bytes arrived.
			NavigationController.GameParams.SelectedCompetition = competition;
			statusMessage = string.Empty;
		} else {
			statusMessage = error;
		}
	}

	private void OnGUI() {

		try
		{
			ShowTitleLabel (TextManager.GetText("Enter Competition"));

			GUI.Label (new Rect (.2f * Screen.width, Screen.height * y0 ,
			                     .6f * Screen.width, 2 * UIUtils.dialogButtonHeight), 
			           statusMessage, UIUtils.LabelStyleCenteredWhite);


			if (competition != null) {


				// The card's list item is built once, on the first frame the competition has
				// preview bytes, and kept afterwards.
				if (competition.CourseDesignInfo.PreviewBytes != null &&
						competition.CourseDesignInfo.PreviewBytes.Length > 0 &&
					    competitionInfoListItem == null) {
					competitionInfoListItem = new ListItem ();
					ListItemsMenuUtils.AddListItemPropertiesFromCompetitionInfoExtended (competitionInfoListItem, competition);
				}

				// The card is 0.32 of the screen high and centered on the status label's top at
				// 0.4; on a 1000-pixel-high screen it spans y 240 to 560.
				Rect ciRect = new Rect (Screen.width * hBase, (y0 - 0.16f) * Screen.height, 
				                        Screen.width * 0.8f, 0.32f * Screen.height);

				bool chatButtonClicked, deleteButtonClicked;

				// A click on the card enters the competition only while it is not finished; the
				// out flags report the chat and delete sub-buttons.
				if (ListItemView.DrawListItemButton (competitionInfoListItem, ciRect, ListItemViewTypes.Details,
				                                     false, false, false, true, out chatButtonClicked, 
				                                     UIUtils.ListButtonStyle, UIUtils.ListButtonStyleSelected, false,
				                                     out deleteButtonClicked) &&
					    !competition.Finished) {
					EnterCompetition ();
				}

				if (chatButtonClicked) {
					ChatScript chatScript = GameObject.Find ("Chat").GetComponent<ChatScript> ();
					if (chatScript != null) {
						chatScript.OpenPublicChatWindow (competitionInfoListItem.chatId, competitionInfoListItem.name);
					}
				}

				if (!competition.Finished) {
					string play = TextManager.GetText ("Play");
					if (ShowMenuButton (0.6f, 
					                    MenuButtonWidthType.Short, 
					                    play, 3, true)) {
						EnterCompetition();
					}
				}
			}
			
			if(NavigationController.CanGoBack) {
				if (ShowBackIconButton()) {
					DefaultGoBack ();
				}
			}
			
		}
		catch(System.Exception exc) {
			Debug.Log(exc);
		}
	}

	private void EnterCompetition() {

		NavigationController.GameParams.SelectedAnimalTypeForGame = AnimalTypes.Horse;

		NavigationController.GoNext (0);
		DestroyImmediate (this);
	}
}
