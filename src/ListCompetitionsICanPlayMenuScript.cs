/*
 * Lists the competitions the player can join, fetched page by page from a web API and filtered by
 * the chosen course design type, the search string and the sort order, and lets the player open
 * one in a preview menu or flag it. LoadListItems either asks for a login, whose callback then
 * requests the page, or requests the page directly. A coroutine turns the list response into list
 * items one per frame. Start subscribes the three API callbacks and loads the pedigree whose guid
 * goes into every page request, and OnDestroy unsubscribes them. Flagging shows a status message
 * that Update clears after three seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class ListCompetitionsICanPlayMenuScript : ListItemsMenuScript {

	private Pedigree pedigree;
	private CourseDesignTypes selectedCourseDesignType;
	/// <summary>
	/// Used both as the shown text and as the value Update compares against, so Update clears only
	/// this exact message.
	/// </summary>
	private string flaggedString = TextManager.GetText("Flagged as Inappropriate");
	/// <summary>
	/// Set when a flag is confirmed; Update clears the message once three seconds have passed since
	/// this time.
	/// </summary>
	private DateTime flaggedDateTime = DateTime.MinValue;
	private bool flaggedMessageOn = false;
	
	public override TextAnchor TitleAlignment
	{
		get
		{
			return TextAnchor.MiddleCenter;
		}
	}

	protected override string Title
	{
		get
		{	
			return TextManager.GetText(MenuNavigationPath.NavigationPath.currentNode.Value.label);
		}
	}
	
	protected override string NoItemsMessage
	{
		get 
		{
			return TextManager.GetText("There are no competitions to participate at the moment.\nDesign a course, publish it, create competition and invite friends to play.");
		}
	}
	
	protected override List<string> LeftChoiceButtonTitles
	{
		get
		{
			// The choice buttons are offered only when the selected game type maps to the course
			// design type with value 0; otherwise null is returned instead of labels. Labels are
			// the enum names with spaces added, in declaration order.
			if((int)GameParameters.CourseDesignTypeForGame(NavigationController.GameParams.SelectedGameType) != 0) return null;
			List<string> names = new List<string>();
			string[] enums = Enum.GetNames(typeof(CourseDesignTypes));
			foreach(string enumName in enums)
			{
				names.Add(UIUtils.AddSpacesToSentence(enumName, true));
			}
			return names;
		}
	}
	protected override int SelectedLeftChoiceButtonIndex 
	{
		get
		{
			// The button index is the enum's integer value, which matches the label order only
			// while the values run 0, 1, 2… in declaration order.
			return (int)selectedCourseDesignType;
		}
	}
	protected override void LeftChoiceButtonPressed(int index)
	{
		List<string> names = new List<string>();
		string[] enums = Enum.GetNames(typeof(CourseDesignTypes));
		foreach(string enumName in enums)
		{
			names.Add(enumName);
		}
		// Maps the index back by position through the raw enum names (without the added spaces).
		// For example, index 2 parses the third declared name, and then the list is reloaded with
		// that filter.
		selectedCourseDesignType = (CourseDesignTypes) Enum.Parse(typeof(CourseDesignTypes), names[index]);
		ReloadListItemsAsync();
	}
	
	protected override string EditButtonTitle
	{
		get
		{
			return TextManager.GetText("Play!");
		}
	}
	protected override string MiddleButtonTitle
	{
		get
		{
			return TextManager.GetText("!");
		}
	}
	protected override string MiddleButtonTextureName
	{
		get
		{
			return "FlagAsInappropriate";
		}
	}
	protected override bool ShowItemsDescription
	{
		get
		{
			return true;
		}
	}
	protected override bool ListViewTypeButtonEnabled
	{
		get
		{
			return true;
		}
	}
	protected override bool SortButtonEnabled
	{
		get
		{
			return true;
		}
	}
	
	protected override SortTypes DefaultSortType
	{
		get
		{
			return Settings.UISettings.ListCompetitionsSortType;
		}
	}
	
	protected override ListItemViewTypes DefaultViewType
	{
		get
		{
			return Settings.AppSettings.ListCompetitionsViewType;
		}
	}
	
	protected override string DefaultSearchString
	{
		get
		{
			return Settings.AppSettings.ListCompetitionsSearchString;
		}
	}
	protected override ListItem DefaultSelectedListItem
	{
		get
		{
			// A stub carrying only the id and title of the competition already stored in the game
			// parameters. No other fields are filled.
			if(NavigationController.GameParams.SelectedCompetition != null)
			{
				ListItem item = new ListItem();
				item.id = NavigationController.GameParams.SelectedCompetition.Id;
				item.name = NavigationController.GameParams.SelectedCompetition.Title;
				return item;
			}
			return null;
		}
	}
	
	protected override void OnSortTypeChanged()
	{
		// Persisted so that DefaultSortType returns this choice the next time the menu opens.
		Settings.UISettings.ListCompetitionsSortType = sortType;
		Settings.UISettings.Save();
	}
	
	protected override void OnViewTypeChanged()
	{
		Settings.AppSettings.ListCompetitionsViewType = viewType;
		Settings.AppSettings.Save();
	}
	
	protected override IEnumerator LoadListItems()
	{
		// With no token, the code authenticates first and tags the request with this type's name.
		// HandleLoginEvent checks that tag before loading the page.
		if(String.IsNullOrEmpty(ApiClient.Token))
		{
			apiClient.AuthenticateLocalUser(this.GetType().ToString());
		}
		else
		{
			LoadWebListItems();
		}
		yield return null;
	}
	
	protected override void DeleteSelectedItem()
	{	
		bool success = false;
		if(success) OnSelectedItemDeleted();
	}
	
	protected override void OnSearchStringChanged()
	{
		Settings.AppSettings.ListCompetitionsSearchString = searchString;
		Settings.AppSettings.Save();
	}
	
	protected override void OnListItemSelected(ListItem listItem)
	{
	}
	
	protected override void OnEditButtonPressed()
	{
		// The previous course design, result and score are cleared before the new competition is
		// stored. The preview component is added only when the cast succeeded, and it gets this
		// menu as its parent.
		EvviTor.CompetitionInfoExtended compInfo = selectedListItem.userInfo as EvviTor.CompetitionInfoExtended;
		
		NavigationController.GameParams.SelectedCourseDesign = null;
		NavigationController.GameParams.SelectedCompetition = compInfo;
		NavigationController.GameParams.SelectedCompetitionResult = null;
		NavigationController.GameParams.GameScore = null;
		if(compInfo != null)
		{
			CompetitionPreviewMenuScript scr = gameObject.AddComponent<CompetitionPreviewMenuScript>();
			scr.parentScript = this;
		}
	}
	
	protected override void OnMiddleButtonPressed()
	{
		if(selectedListItem != null)
		{
			EvviTor.CompetitionInfoExtended compInfo = selectedListItem.userInfo as EvviTor.CompetitionInfoExtended;
			if(compInfo == null) return;
			
			// Sends a rating of 0 with empty text and the last argument true. The confirmation
			// arrives in HandleRateCompetitionEvent.
			apiClient.RateCompetitionAsync(compInfo.Id, 0, String.Empty, true);
			
			// Replaced by the flag text only when the response is non-null. Update clears only the
			// flag text, so this message stays if the response is null.
			smallStatusMessage = "Reporting...";
		}
	}
	
	protected override void OnBackButtonPressed()
	{
		DefaultGoBack();
	}

	void Start()
	{
		base.Start();
		// Makes OnPreviewTextureRequested fetch the course design preview and avatar from the web.
		webSelected = true;
		
		apiClient.LoginEvent += HandleLoginEvent;
		apiClient.GetCompetitionsICanPlayListEvent += HandleGetCompetitionsICanPlayListEvent;
		apiClient.RateCompetitionEvent += HandleRateCompetitionEvent;
		
		selectedCourseDesignType = CourseDesignTypes.All;
		pedigree = SpritePackages.LoadAnimalPedigree(NavigationController.GameParams.SelectedAnimalName);
	}
	
	void OnDestroy()
	{
		// Errors during teardown are logged, not thrown. If unsubscribing throws, base.OnDestroy
		// is skipped.
		try
		{
			if(apiClient != null)
			{
				apiClient.LoginEvent -= HandleLoginEvent;
				apiClient.GetCompetitionsICanPlayListEvent -= HandleGetCompetitionsICanPlayListEvent;
				apiClient.RateCompetitionEvent -= HandleRateCompetitionEvent;
			}
			base.OnDestroy();
		}
		catch(Exception exc)
		{
			Debug.Log(exc);
		}
	}
	
	void Update()
	{
		// Clears the message only if it still shows the flag text, so a newer message is kept. For
		// example, a flag confirmed at 10:00:00 is cleared on the first frame after 10:00:03.
		if(flaggedMessageOn && DateTime.Now > (flaggedDateTime.AddSeconds(3)))
		{
			flaggedMessageOn = false;
			if(string.Equals(smallStatusMessage, flaggedString))
			{
				smallStatusMessage = string.Empty;
			}
		}
	}
	
	private void HandleLoginEvent(object resp, string error, object userObject)
	{
		try
		{
			// Ignores login results started by other objects, matching the tag set in
			// LoadListItems.
			if(!object.Equals(this.GetType().ToString(), userObject)) return;
			
			if(resp != null)
			{
				LoadWebListItems();
			}
			else
			{
				WebListItemsPageLoadError(error);
			}
		}
		catch(Exception exc)
		{
			Debug.Log(exc);
		}
	}

	private void LoadWebListItems()
	{
		// Load Competitions
		
		EvviTor.ResultSetFilter filter = new EvviTor.ResultSetFilter();
		filter.NumRowsPerPage = WEB_NUM_ROWS_PER_PAGE;
		filter.PageIndex = (int)webPageIndex;
		filter.SearchString = searchString;
		filter.SortType = (int)sortType;
		
		// Private competitions are not requested.
		bool bringPrivate = false;
		
		apiClient.GetCompetitionsICanPlayListAsync(pedigree.guid, this.selectedCourseDesignType, filter, bringPrivate);		
	}
	
	private void HandleGetCompetitionsICanPlayListEvent(object resp, string error, object userObject)
	{
		EvviTor.GetCompetitionsICanPlayListResponse res = resp as EvviTor.GetCompetitionsICanPlayListResponse;
		
		if(res != null)
		{
			// Items are built in a coroutine so that the conversion spreads over frames.
			StartCoroutineSafe(HandleHandleGetCompetitionsICanPlayListEventCoroutine(res.CompetitionsInfo));
		}
		else if(!(String.IsNullOrEmpty(error)))
		{
			// A null response with empty error text is dropped without reporting anything.
			WebListItemsPageLoadError(error);
		}
	}
	
	private IEnumerator HandleHandleGetCompetitionsICanPlayListEventCoroutine(EvviTor.CompetitionInfoExtended[] competitionsInfo)
	{
		// One item per frame; an item that fails to convert is logged and skipped.
		foreach(EvviTor.CompetitionInfoExtended competitionInfo in competitionsInfo)
		{
			try
			{			
				ListItem item = new ListItem();
				ListItemsMenuUtils.AddListItemPropertiesFromCompetitionInfoExtended(item, competitionInfo);
				ListItemDidLoad(item);
			}
			catch(Exception exc)
			{
				Debug.Log(exc);
			}
			yield return null;
		}
		
		// A page shorter than WEB_NUM_ROWS_PER_PAGE is the last one. With 20 rows per page, a page
		// of 13 ends loading, while a page of 20 is reported as loaded so another page can follow.
		// A pending load request also ends this run.
		if(competitionsInfo.Length < WEB_NUM_ROWS_PER_PAGE || LoadListItemsRequestPending)
		{
			AllListItemsLoadFinshed();
		}
		else
		{
			WebListItemsPageLoaded();
		}
		
		yield return null;
		
		// Chat ids are fetched only after the list state has been updated for this page.
		GetAttachedChatIdsToCompetitions(competitionsInfo);
		
		yield return null;
	}
	
	private void HandleRateCompetitionEvent(object resp, string error, object userObject)
	{
		if(resp != null)
		{
			smallStatusMessage = flaggedString;
			flaggedDateTime = DateTime.Now;
			flaggedMessageOn = true;
		}
	}
	
	protected override void OnPreviewTextureRequested(ListItem item)
	{
		// Over the limit, the in-progress flag is cleared and no request is made.
		if (numActiveDownloadPreviewRequests > MAX_ACTIVE_DOWNLOAD_PREVIEW_REQUESTS) 
		{
			item.textureRequestInProgress = false;
			return;
		}
		
		try
		{
			base.OnPreviewTextureRequested(item);
			
			if(item.visible)
			{
				item.textureRequestInProgress = true;
	
				// The course design preview and avatar are fetched only for web lists, while the
				// awards preview is fetched for every visible item.
				if(webSelected)
				{
					GetCourseDesignPreview(item);
					GetAvatar(item);
				}
				GetAwardsPreview(item);
			}
		}
		catch(Exception exc)
		{
			Debug.Log(exc);
		}
		
	}
	
	protected override void OnPreviewTextureNotNeeded(ListItem item)
	{
		try
		{
			base.OnPreviewTextureNotNeeded(item);
			// Textures are released as soon as the item no longer needs a preview; award textures
			// are dropped by reference only.
			item.DestroyPreviewAndAvatarTextures();
			item.awardTextures = null;
		}
		catch(Exception exc)
		{
			Debug.Log(exc);
		}
	}
}
