/*
 * Lists competitions from the web API in three modes chosen by the top-left buttons: the player's
 * scores, the player's competitions and public competitions. The list is filtered by course design
 * type and, outside the scores mode, by competition state. Each load first logs in when no token
 * exists, then requests one page with the current search string, sort type and filters. The
 * matching response handler turns the page into list items, one per frame, and decides whether
 * more pages follow. View Results stores the selected item in the navigation state and adds a
 * ListCompetitionResultsMenuScript on the same object, and the middle button reports the selected
 * competition and shows a status message for about three seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvviTor;
using UnityEngine;

public class ListCompetitionsForResultsMenuScript : ListItemsMenuScript {
	
	CourseDesignTypes selectedCourseDesignType;
	CompetitionStates selectedCompetitionState;
	/// <summary>
	/// The text is looked up once when the component is created, and Update compares the status
	/// message against this same string.
	/// </summary>
	string flaggedString = TextManager.GetText("Flagged as Inappropriate");
	/// <summary>
	/// Set when a report succeeds. Update clears it, and the message, three seconds after
	/// flaggedDateTime.
	/// </summary>
	bool flaggedMessageOn = false;
	DateTime flaggedDateTime = DateTime.MinValue;
	
	void Start() {
		base.Start();
		webSelected = true;
		// Each subscription made here has a matching removal in OnDestroy.
		apiClient.LoginEvent += HandleLoginEvent;
		apiClient.GetMyResultsInCompetitionsEvent += HandleGetMyResultsInCompetitionsEvent;
		apiClient.GetMyCompetitionsListEvent += HandleGetMyCompetitionsListEvent;
		apiClient.GetPublicCompetitionsListEvent += HandleGetPublicCompetitionsListEvent;
		apiClient.RateCompetitionEvent += HandleRateCompetitionEvent;
		// The design filter starts from the current game's design type, and the state filter
		// starts at All.
		selectedCourseDesignType = GameParameters.CourseDesignTypeForGame(NavigationController.GameParams.SelectedGameType);
		selectedCompetitionState = CompetitionStates.All;
	}
	
	void OnDestroy() {
		try {
			if (apiClient != null) {
				apiClient.LoginEvent -= HandleLoginEvent;
				apiClient.GetMyResultsInCompetitionsEvent -= HandleGetMyResultsInCompetitionsEvent;
				apiClient.GetMyCompetitionsListEvent -= HandleGetMyCompetitionsListEvent;
				apiClient.GetPublicCompetitionsListEvent -= HandleGetPublicCompetitionsListEvent;
				apiClient.RateCompetitionEvent -= HandleRateCompetitionEvent;
			}
			base.OnDestroy();
		}
		catch (Exception exc) {
			Debug.Log(exc);			
		}
	}
	
	void Update() {
		if (flaggedMessageOn && DateTime.Now > flaggedDateTime.AddSeconds(3)) {
			flaggedMessageOn = false;
			// The message is cleared only if it still reads as the flagged text, so a newer status
			// message set within the three seconds is kept.
			if (string.Equals(smallStatusMessage, flaggedString)) {
				smallStatusMessage = string.Empty;
			}
		}
	}
	
	public override TextAnchor TitleAlignment {
		get { return TextAnchor.MiddleCenter; }
	}
	
	protected override string Title {
		// Uses the translated label of the current navigation node.
		get { return TextManager.GetText(MenuNavigationPath.NavigationPath.currentNode.Value.label); }
	}

	protected override List<string> TopLeftChoiceButtonTitles {
		get {
			if (apiClient != null) {
				var titles = new List<string>();
				// Positions 0, 1 and 2 are stored as the ListItemsSelectionType values 0, 1 and 2,
				// so this order must follow that enum's numeric values.
				titles.Add("My Scores");
				titles.Add("My");
				titles.Add("Public");
				return titles;
			}
			return null;
		}
	}
	
	protected override int SelectedTopLeftChoiceButtonIndex {
		get {
			return (int)Settings.AppSettings.ListCompetitionsSelectionType;
		}
	}
	
	protected override void TopLeftChoiceButtonPressed(int index) {
		// Enum.Parse of the index as a numeric string gives the member with that value. The choice
		// is saved before the reload, so LoadWebListItems reads the new mode.
		Settings.AppSettings.ListCompetitionsSelectionType = (ListItemsSelectionType)((int)Enum.Parse(typeof(ListItemsSelectionType), index.ToString()));
		Settings.AppSettings.Save();
		ReloadListItemsAsync();
	}
	
	protected override List<string> LeftChoiceButtonTitles {
		get {
			// Design-type buttons appear only when the game's design type is All. Otherwise the
			// filter stays at the type set in Start.
			if (GameParameters.CourseDesignTypeForGame(NavigationController.GameParams.SelectedGameType) == CourseDesignTypes.All) {
				var designStylesNames = new List<string>();
				foreach (var name in Enum.GetNames(typeof(CourseDesignTypes))) {
					designStylesNames.Add(name.AddSpacesToSentence(true));
				}
				return designStylesNames;
			}
			return null;
		}
	}
	
	protected override int SelectedLeftChoiceButtonIndex {
		get {
			return (int)selectedCourseDesignType;
		}
	}
	
	protected override void LeftChoiceButtonPressed(int index) {
		var designStylesNames = new List<string>();
		foreach (var name in Enum.GetNames(typeof(CourseDesignTypes))) {
			designStylesNames.Add(name);
		}
		// The index maps back through the name at that position of Enum.GetNames, while
		// SelectedLeftChoiceButtonIndex returns the enum's integer value. The two agree only when
		// the values run 0, 1, 2 … in GetNames order.
		selectedCourseDesignType = (CourseDesignTypes)((int)Enum.Parse(typeof(CourseDesignTypes), designStylesNames[index]));
		ReloadListItemsAsync();
	}	
	
	protected override List<string> RightChoiceButtonTitles {
		get {
			// Index 0 is the My Scores mode, whose request takes no competition state, so the
			// state buttons are hidden there.
			if (SelectedTopLeftChoiceButtonIndex == 0) {
				return null;
			}
			var names = new List<string>();
			foreach (var name in Enum.GetNames(typeof(CompetitionStates))) {
				names.Add(name.AddSpacesToSentence(true));
			}
			return names;
		}
	}
	
	protected override int SelectedRightChoiceButtonIndex {
		get {
			return (int)selectedCompetitionState;
		}
	}
	
	protected override void RightChoiceButtonPressed(int index) {
		var competitionStates = new List<string>();
		foreach (var name in Enum.GetNames(typeof(CompetitionStates))) {
			competitionStates.Add(name);
		}
		// Uses the same name-by-position mapping as LeftChoiceButtonPressed, so CompetitionStates
		// values must also run from 0 in GetNames order for the selected index to match.
		selectedCompetitionState = (CompetitionStates)((int)Enum.Parse(typeof(CompetitionStates), competitionStates[index]));
		ReloadListItemsAsync();
	}	

	protected override string EditButtonTitle {
		get {
			return TextManager.GetText("View Results");
		}
	}	
	
	protected override string MiddleButtonTitle {
		get { return TextManager.GetText("!"); }
	}
	
	protected override string MiddleButtonTextureName {
		get { return "FlagAsInappropriate"; }
	}
	
	protected override bool ShowItemsDescription {
		get { return true; }
	}
	
	protected override bool ShowItemsScene {
		get { return true; }
	}
	protected override bool ListViewTypeButtonEnabled {
		get { return true; }
	}
	
	protected override bool SortButtonEnabled {
		get { return true; }
	}	
	
	protected override SortTypes DefaultSortType {
		get { return Settings.UISettings.ListCompetitionsSortType; }
	}
	
	protected override ListItemViewTypes DefaultViewType {
		get { return Settings.AppSettings.ListCompetitionsViewType; }
	} 
	
	protected override string DefaultSearchString {
		get { return Settings.AppSettings.ListCompetitionsSearchString; }
	}	
	
	protected override ListItem DefaultSelectedListItem {
		get {
			// Fills in only the id and title of the competition chosen earlier, and returns null
			// when none was chosen.
			if (NavigationController.GameParams.SelectedCompetition != null) {
				var item = new ListItem();
				item.id = NavigationController.GameParams.SelectedCompetition.Id;
				item.name = NavigationController.GameParams.SelectedCompetition.Title;
				return item;
			}
			return null;	
		}
	}
	
	protected override void OnSortTypeChanged() {
		// Sort type goes to the UI settings, while view type and search string go to the app
		// settings. The defaults above read back from the same places, so the choices persist.
		Settings.UISettings.ListCompetitionsSortType = sortType;
		Settings.UISettings.Save();
	}
	
	protected override void OnViewTypeChanged() {
		Settings.AppSettings.ListCompetitionsViewType = viewType;
		Settings.AppSettings.Save();
	}
	
	protected override IEnumerator LoadListItems() {
		if (string.IsNullOrEmpty(ApiClient.Token)) {
			// The type name travels as the user object so HandleLoginEvent reacts only to this
			// request's login.
			apiClient.AuthenticateLocalUser(GetType().ToString());
		}
		else {
			LoadWebListItems();
		}
		yield return null;
	}
	protected override void DeleteSelectedItem() {
		var deleted = false;
		if (deleted) {
			OnSelectedItemDeleted();
		}
	}	
	
	protected override void OnSearchStringChanged() {
		Settings.AppSettings.ListCompetitionsSearchString = searchString;
		Settings.AppSettings.Save();
	}	
	
	protected override void OnListItemSelected(ListItem listItem) {
		// DO NOTHING
	}
	
	protected override void OnEditButtonPressed() {
		NavigationController.GameParams.SelectedCourseDesign = null;
		// Each cast stores null when userInfo is not of its type. The results screen's Start then
		// takes its id from SelectedCompetition when that is set, and otherwise from
		// SelectedCompetitionResult.
		NavigationController.GameParams.SelectedCompetition = selectedListItem.userInfo as CompetitionInfoExtended;
		NavigationController.GameParams.SelectedCompetitionResult = selectedListItem.userInfo as CompetitionResult;
		// Show competition results
		var listCompetitionResultsMenuScript = gameObject.AddComponent<ListCompetitionResultsMenuScript>();
		listCompetitionResultsMenuScript.parentScript = this;
	}
	
	protected override void OnMiddleButtonPressed() {
		// WEB - flag/un-flag competition as inappropriate content
		if (selectedListItem != null) {
			// In My Scores mode userInfo is a CompetitionResult, which names its competition by id.
			var competitionInfo = selectedListItem.userInfo as CompetitionInfoExtended;
			var competitionResult = selectedListItem.userInfo as CompetitionResult;
			apiClient.RateCompetitionAsync(competitionInfo != null ? competitionInfo.Id : competitionResult.CompetitionId, 0, string.Empty, true);
			// This text stays until HandleRateCompetitionEvent replaces it after a non-null
			// answer.
			smallStatusMessage = "Reporting...";
		}
	}
	
	protected override void OnBackButtonPressed() {
		DefaultGoBack();
	}
	void HandleLoginEvent(object resp, string error, object userObject) {
		try {
			if (!object.Equals(GetType().ToString(), userObject)) {
				return;
			}
			if (resp != null) {
				// Login answers for other requesters are ignored by the user-object check. A null
				// response goes to the page-load error path.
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
		var filter = new ResultSetFilter();
		filter.NumRowsPerPage = WEB_NUM_ROWS_PER_PAGE;
		filter.PageIndex = webPageIndex;
		filter.SearchString = searchString;
		// Search string and sort type are sent with the page request along with the paging values.
		filter.SortType = (int)sortType;
		var addAllGameTypes = false;
		// The saved mode picks the request, and each request's answer arrives in its own handler
		// below. A mode outside these three sends nothing.
		switch (Settings.AppSettings.ListCompetitionsSelectionType) {
		case ListItemsSelectionType.Local:
			apiClient.GetMyResultsInCompetitionsAsync(selectedCourseDesignType, filter, addAllGameTypes);
			break;
		case ListItemsSelectionType.MyWeb:
			apiClient.GetMyCompetitionsAsync(selectedCourseDesignType, selectedCompetitionState, filter, addAllGameTypes);
			break;
		case ListItemsSelectionType.Web:
			apiClient.GetPublicCompetitionsListAsync(selectedCourseDesignType, selectedCompetitionState, filter, addAllGameTypes);
			break;
		}
	}
	
	void HandleGetMyResultsInCompetitionsEvent(object resp, string error, object userObject) {
		// Local & Web		
		var response = resp as GetMyResultsInCompetitionsResponse;
		// A missing response is reported only when it comes with error text. A null response with
		// no error changes nothing.
		if (response != null) {
			StartCoroutineSafe(HandleGetMyResultsInCompetitionsResponseEventCoroutine(response.Results));
		}
		else if (!string.IsNullOrEmpty(error)) {
			WebListItemsPageLoadError(error);
		}
	}
	
	void HandleGetMyCompetitionsListEvent(object resp, string error, object userObject) {
		// Local & RemoteWeb	
		var response = resp as GetMyCompetitionsListResponse;
		if (response != null) {
			// The My and Public answers share one coroutine, since both carry
			// CompetitionInfoExtended pages.
			StartCoroutineSafe(HandleHandleGetCompetitionsListEventCoroutine(response.CompetitionsInfo));
		}
		else if (!string.IsNullOrEmpty(error)) {
			WebListItemsPageLoadError(error);
		}
	}
	
	void HandleGetPublicCompetitionsListEvent(object resp, string error, object userObject) {
		// Local & RemoteWeb		
		var response = resp as GetPublicCompetitionsListResponse;
		if (response != null) {
			StartCoroutineSafe(HandleHandleGetCompetitionsListEventCoroutine(response.CompetitionsInfo));
		}
		else if (!string.IsNullOrEmpty(error)) {
			WebListItemsPageLoadError(error);
		}
	}
	
	IEnumerator HandleGetMyResultsInCompetitionsResponseEventCoroutine(CompetitionResultExtended[] results) {
		// Adds one item per result per frame. A result that throws is logged and skipped.
		foreach (var result in results) {
			try {
				// Create list item
				var item = new ListItem();
				// Local & Web
				ListItemsMenuUtils.AddListItemPropertiesFromCompetitionResultExtended(item, result);
				// Add it to the list box
				ListItemDidLoad(item);
			}
			catch (Exception exc) {
				Debug.Log(exc);
			}
			yield return null;
		}
		// Local & Web
		if (results.Length < WEB_NUM_ROWS_PER_PAGE || LoadListItemsRequestPending) {
			// A page shorter than WEB_NUM_ROWS_PER_PAGE, or a pending new load request, ends
			// loading. Otherwise the full page is reported as loaded.
			AllListItemsLoadFinshed();
		}
		else {
			WebListItemsPageLoaded();			
		}
		yield return null;
	}
	
	IEnumerator HandleHandleGetCompetitionsListEventCoroutine(CompetitionInfoExtended[] competitionsInfo) {
		// Local
		foreach (var competitionInfo in competitionsInfo) {
			try {
				// Create list item
				var item = new ListItem();
				// Local
				ListItemsMenuUtils.AddListItemPropertiesFromCompetitionInfoExtended(item, competitionInfo);
				// Add it to the list box
				ListItemDidLoad(item);
			}
			catch (Exception exc) {
				Debug.Log(exc);
			}
			yield return null;
		}
		// Local
		if (competitionsInfo.Length < WEB_NUM_ROWS_PER_PAGE || LoadListItemsRequestPending) {
			AllListItemsLoadFinshed();
		}
		else {
			WebListItemsPageLoaded();			
		}
		yield return null;
		// After the paging decision and one more frame, the chat ids attached to this page's
		// competitions are requested.
		GetAttachedChatIdsToCompetitions(competitionsInfo);		
		yield return null;
	}
	
	void HandleRateCompetitionEvent(object resp, string error, object userObject) {
		// Only a non-null answer shows the flagged text and starts the three-second timer that
		// Update checks.
		if (resp != null) {
			smallStatusMessage = flaggedString;
			flaggedDateTime = DateTime.Now;
			flaggedMessageOn = true;
		}
	}
	
	protected override void OnPreviewTextureRequested(ListItem item) {
		// Requests are dropped, with the in-progress flag cleared, only while active downloads are
		// strictly above the limit.
		if (numActiveDownloadPreviewRequests > MAX_ACTIVE_DOWNLOAD_PREVIEW_REQUESTS) {
			item.textureRequestInProgress = false;
			return;
		}
		try {
			base.OnPreviewTextureRequested(item);
			if (item.visible) {
				item.textureRequestInProgress = true;
				if (webSelected) {
					// webSelected is set in Start, so course design previews and avatars are
					// fetched here. Award images are fetched in every mode.
					GetCourseDesignPreview(item);
					GetAvatar(item);
				}
				// Local & Web
				GetAwardsPreview(item);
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
