/*
 * Shows the results of one competition as a paged list fetched from the web API. When no id was
 * set, Start takes the competition id, and whether the competition is finished, from the
 * navigation state. Start also subscribes to the login and results events that OnDestroy removes.
 * Loading first logs in when no token exists, and only the login answer tagged with this type's
 * name triggers the page request. Each returned page becomes list items, one per frame, and
 * previews fetch horse and avatar images, plus award images once the competition is finished.
 */
using System;
using System.Collections;
using EvviTor;
using UnityEngine;

public class ListCompetitionResultsMenuScript : ListItemsMenuScript {
	
	/// <summary>
	/// -1 means no competition has been chosen yet, and Start then fills it from the navigation
	/// state.
	/// </summary>
	public long competitionId = -1;
	/// <summary>
	/// True only when Start read the id from a finished SelectedCompetition. It stays false when
	/// the id came from a competition result or was set beforehand.
	/// </summary>
	bool finished;

	void Start() {
		base.Start();
		if (competitionId == -1) {
			if (NavigationController.GameParams.SelectedCompetition != null) {
				competitionId = NavigationController.GameParams.SelectedCompetition.Id;
				finished = NavigationController.GameParams.SelectedCompetition.Finished;
			} else if (NavigationController.GameParams.SelectedCompetitionResult != null) {
				competitionId = NavigationController.GameParams.SelectedCompetitionResult.CompetitionId;
			}
		}
		// Marks the list as web-backed. OnPreviewTextureRequested fetches horse previews and
		// avatars only while this is set.
		webSelected = true;
		apiClient.LoginEvent += HandleLoginEvent;
		apiClient.GetCompetitionResultsEvent += HandleGetCompetitionResultsEvent;
	}

	void OnDestroy() {
		try {
			base.OnDestroy();
			if (apiClient != null) {
				apiClient.LoginEvent -= HandleLoginEvent;
				apiClient.GetCompetitionResultsEvent -= HandleGetCompetitionResultsEvent;
			}
		}
		catch (Exception exc) {
			Debug.Log(exc);
		}
	}

	protected override ListItem DefaultSelectedListItem {
		get { return null; }
	}
	
	protected override SortTypes DefaultSortType {
		get { return SortTypes.Id; }
	}
	
	protected override ListItemViewTypes DefaultViewType {
		get { return ListItemViewTypes.Details; }
	}
	
	protected override string EditButtonTitle {
		get { return null; }
	}	
	
	protected override bool ListViewTypeButtonEnabled {
		get { return false; }
	}
	
	protected override bool ShowItemsDescription {
		get { return true; }
	}
	
	protected override bool SortButtonEnabled {
		get { return false; }
	}	

	protected override bool SearchButtonEnabled {
		get { return false; }
	}	
	
	protected override float ListItemHeight {
		get {
			switch (viewType) {
			case ListItemViewTypes.Details:
				// In the details view each row is 12% of the shorter screen side, for example 0.12
				// × 1080 = 129.6 on a 1920 by 1080 screen.
				return 0.12f * Mathf.Min(Screen.width, Screen.height);
			}
			return base.ListItemHeight;
		}
	}
	
	protected override string Title {
		get {
			var text = string.Empty;
			var inProgressString = " (in progress)";
			if (NavigationController.GameParams.SelectedCompetition != null) {
				text = NavigationController.GameParams.SelectedCompetition.Title;
				// The in-progress suffix is added only for a SelectedCompetition that Start did
				// not find finished.
				if (!finished) {
					text += inProgressString;
				}
			} else if (NavigationController.GameParams.SelectedCompetitionResult != null) {
				text = NavigationController.GameParams.SelectedCompetitionResult.Title;
			} else {
				text = TextManager.GetText("Results");
			}
			return text;
		}
	}
	
	public override TextAnchor TitleAlignment {
		get { return TextAnchor.MiddleCenter; }
	}
	
	protected override void DeleteSelectedItem() {
		// DO NOTHING
	}	
	
	protected override IEnumerator LoadListItems() {
		if (string.IsNullOrEmpty(ApiClient.Token)) {
			// The type name is sent as the user object so HandleLoginEvent can pick out the answer
			// to this request.
			apiClient.AuthenticateLocalUser(GetType().ToString());
		}
		else {
			LoadWebListItems();
		}
		yield return null;
	}
	void HandleLoginEvent(object resp, string error, object userObject) {
		try {
			// Login answers for other requesters carry a different user object and are ignored. A
			// null response means the login failed, and its error goes to the page-load error
			// path.
			if (!object.Equals(GetType().ToString(), userObject)) {
				return;
			}
			if (resp != null) {
				LoadWebListItems();
			}
			else {
				WebListItemsPageLoadError(error);
			}
		}
		catch (Exception exc) {
			Debug.Log(exc);
		}
	}
	
	void LoadWebListItems() {
		// Web
		var filter = new ResultSetFilter();
		filter.NumRowsPerPage = WEB_NUM_ROWS_PER_PAGE;
		filter.PageIndex = webPageIndex;
		// Requests the page at webPageIndex, and the answer arrives through
		// HandleGetCompetitionResultsEvent.
		apiClient.GetCompetitionResultsAsync(competitionId, filter);
	}
	
	void HandleGetCompetitionResultsEvent(object resp, string error, object userObject) {
		// Web		
var response = resp as GetCompetitionResultsResponse;
		// Any answer that is not a GetCompetitionResultsResponse, including null, is reported as a
		// page-load error with the given text. This handler does not check the user object.
		if (response != null) {
			StartCoroutineSafe(HandleHandleGetCompetitionResultsEventCoroutine(response.Results));
		}
		else {
			WebListItemsPageLoadError(error);
		}
	}
	
	IEnumerator HandleHandleGetCompetitionResultsEventCoroutine(CompetitionResult[] results) {
		// Web
		foreach (var result in results) {
			try {
				// Create list item
				var item = new ListItem();
				// Web
				ListItemsMenuUtils.AddListItemPropertiesFromCompetitionResult(item, result);
				// Add it to the list box
				ListItemDidLoad(item);
			}
			catch (Exception exc) {
				Debug.Log(exc);
			}
			yield return null;
		}
		// Web
		if (results.Length < WEB_NUM_ROWS_PER_PAGE || LoadListItemsRequestPending) {
			// A page shorter than WEB_NUM_ROWS_PER_PAGE is the last one, and loading also ends
			// while another load request is pending. If the page size were 20, 7 results would end
			// the list, while 20 would mark the page loaded.
			AllListItemsLoadFinshed();
		}
		else {
			WebListItemsPageLoaded();			
		}
		yield return null;
	}
	
	protected override void OnBackButtonPressed() {
		DefaultGoBack();
	}
	
	protected override void OnEditButtonPressed() {
		// DO NOTHING
	}
	
	protected override void OnListItemSelected(ListItem listItem) {
		// DO NOTHING
	}
	
	protected override void OnSearchStringChanged() {
		// DO NOTHING
	}	
	
	protected override void OnSortTypeChanged() {
		// DO NOTHING
	}
	
	protected override void OnViewTypeChanged() {
		// DO NOTHING
	}	
	
	protected override void OnPreviewTextureRequested(ListItem item) {
		// The request is dropped, with textureRequestInProgress cleared, only when the active
		// download count is strictly above the limit.
		if (numActiveDownloadPreviewRequests > MAX_ACTIVE_DOWNLOAD_PREVIEW_REQUESTS) {
			item.textureRequestInProgress = false;
			return;
		}
		try {
			base.OnPreviewTextureRequested(item);
			if (item.visible) {
				item.textureRequestInProgress = true;
				if (webSelected) {
					GetHorsePreview(item);
					GetAvatar(item);
				}
				// Award images are fetched only for competitions that Start found finished.
				if (finished) {
					GetAwardsPreview(item);
				}
			}
		}
		catch (Exception exc) {
			Debug.Log(exc);		
		}
	}
	
	protected override void OnPreviewTextureNotNeeded(ListItem item) { 
		try {
			base.OnPreviewTextureNotNeeded(item);
			item.DestroyPreviewAndAvatarTextures();
			// Award textures are dropped along with the preview and avatar textures.
			item.awardTextures = null;
		}
		catch (Exception exc) {
			Debug.Log(exc);		
		}
	}
}
