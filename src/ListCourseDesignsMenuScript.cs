/*
 * Lists course designs from local storage or from the web service, and lets the user play, edit,
 * create, delete or report one. Start picks the source (local or web) and the design-type filter
 * from the game type and saved settings. LoadListItems then either reads the designs on disk
 * itself, or asks apiClient for a page whose response event feeds
 * HandleGetCourseDesignsListResponseEventCoroutine. Pressing the edit button either loads a local
 * design into NavigationController.GameParams and moves on, or starts a download whose event
 * finishes the navigation. Preview textures are loaded or generated per visible item in
 * coroutines, sharing counters with the OnGUI notice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// List all switchable course designs
/// </summary>
public class ListCourseDesignsMenuScript : ListItemsMenuScript
{
	// MARK: - Constants
	
	public const string NEW_COURSE_DESIGN_STRING = "<New Design>";


	// MARK: - Variables

	private bool chooseCourseDesignForCompetition = false;
	/// <summary>
	/// Set when OnEditButtonPressed starts a web download and cleared by
	/// HandleDownloadCourseDesignEvent on any result; while set, EditButtonTitle reads
	/// "Downloading...".
	/// </summary>
	private bool downloadCourseDesignInProgress;
	/// <summary>
	/// Counts local preview coroutines that are rendering a preview from the course plan; OnGUI
	/// shows the "Preparing course design preview" notice while it is above zero.
	/// </summary>
	private int numCourseDesignPreviewGenerationsInProgress = 0;
	/// <summary>
	/// Filter used for both local and web lists; Start sets it from the game type and
	/// LeftChoiceButtonPressed changes it.
	/// </summary>
	private CourseDesignTypes selectedCourseDesignType = CourseDesignTypes.Any;

	/// <summary>
	/// Timed flag notice: HandleRateCourseDesignEvent shows flaggedString and stamps
	/// flaggedDateTime, and Update clears it three seconds later.
	/// </summary>
	private bool flaggedMessageOn = false;
	private string flaggedString = TextManager.GetText("Flagged as Inappropriate");
	private DateTime flaggedDateTime = DateTime.MinValue;
	
	
	// MARK: - MonoBehaviour functions

	void Start()
	{
		// Each apiClient handler registered below is removed again in OnDestroy; keep both lists
		// matched so no handler outlives this menu.
		base.Start();

		// Register event handlers
		apiClient.LoginEvent += HandleLoginEvent;
		apiClient.GetPublicCourseDesignsListEvent += HandleGetPublicCourseDesignsListEvent;
		apiClient.GetMyCourseDesignsListEvent += HandleGetMyCourseDesignsListEvent;
		apiClient.DownloadCourseDesignEvent += HandleDownloadCourseDesignEvent;
		apiClient.DeleteCourseDesignEvent += HandleDeleteCourseDesignEvent;
		
		apiClient.RateCourseDesignEvent += HandleRateCourseDesignEvent;
		
		// When list course desings is called from create competion/contest, we want only my web tab
		chooseCourseDesignForCompetition = (NavigationController.GameParams.SelectedGameType == GameTypes.CreateCompetition);

		// Competition mode has only a "My Web" button, so it always lists from the web; otherwise
		// any saved selection other than Local (My Web or Web) means web.
		if (chooseCourseDesignForCompetition)
		{
			webSelected = true;
		}
		else
		{
			// By default web selection is disabled
			webSelected = (Settings.AppSettings.ListCourseDesignsSelectionType != ListItemsSelectionType.Local);
		}

		// Update selected course design type
		selectedCourseDesignType = GameParameters.CourseDesignTypeForGame(NavigationController.GameParams.SelectedGameType);
	}
	
	/// <summary>
	/// Exceptions are only logged; if one is thrown while removing handlers, base.OnDestroy is
	/// skipped for that call.
	/// </summary>
	void OnDestroy()
	{
		try 
		{
			// Unregister event handlers
			if (apiClient != null)
			{
				apiClient.LoginEvent -= HandleLoginEvent;
				apiClient.GetPublicCourseDesignsListEvent -= HandleGetPublicCourseDesignsListEvent;
				apiClient.GetMyCourseDesignsListEvent -= HandleGetMyCourseDesignsListEvent;
				apiClient.DownloadCourseDesignEvent -= HandleDownloadCourseDesignEvent;
				apiClient.DeleteCourseDesignEvent -= HandleDeleteCourseDesignEvent;
				
				apiClient.RateCourseDesignEvent -= HandleRateCourseDesignEvent;
			}
			
			base.OnDestroy();
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}

	// MARK: - ListItemsMenuScript overrides
	
	protected override ListItemViewTypes DefaultViewType {
		get
		{
			return Settings.AppSettings.ListCourseDesignsViewType;
		}
	}

	public override TextAnchor TitleAlignment
	{
		get
		{
			return TextAnchor.MiddleCenter;
		}
	}

	/// <summary>
	/// In competition mode the title is the label of the current node of the menu navigation path;
	/// otherwise it is "Designs".
	/// </summary>
	protected override string Title
	{
		get {
			if (chooseCourseDesignForCompetition)
			{
				return MenuNavigationPath.NavigationPath.currentNode.Value.label;
			}
			else
			{
				return TextManager.GetText("Designs");
			}
		}
	}

	/// <summary>
	/// Only the course-design game type gets a "&lt;New Design&gt;" placeholder item; on the web
	/// tabs it carries a note that the new design is stored under 'Local'. Other game types get
	/// null.
	/// </summary>
	protected override ListItem NewItem
	{
		get {
			if (NavigationController.GameParams.SelectedGameType == GameTypes.CourseDesign)
			{
				ListItem item = new ListItem();
				item.name = NEW_COURSE_DESIGN_STRING;
				if (webSelected)
				{
					item.parameter1 = TextManager.GetText("Your new course design will appear in 'Local' tab.");
				}
				return item;
			}
			else
			{
				return null;
			}
		}
	}
	
	protected override string NoItemsMessage {
		get {
			// When listing course designs for competition, show a little note
			if (chooseCourseDesignForCompetition)
			{
				return TextManager.GetText("You can make competitions with your own course designs.\nCreate course design, publish it, and it will appear here.");
			}
			return base.NoItemsMessage;
		}
	}

	/// <summary>
	/// Title order is Local, My Web, Web, so the index of a button matches the numeric value that
	/// SelectedTopLeftChoiceButtonIndex and TopLeftChoiceButtonPressed use; index 1 is My Web in
	/// LoadWebListItems. Without apiClient the result is null.
	/// </summary>
	protected override List<string> TopLeftChoiceButtonTitles
	{
		get {
			if (chooseCourseDesignForCompetition)
			{
				// Only my web list for the create competition list
				return new List<string>( new string[] {
					"My Web", // Each course design won't be distinguishable from the other in 'public' tab
				} );
			}
			else if (apiClient != null)
			{
				return new List<string>( new string[] {
					"Local",
					"My Web",
					"Web",
				} );
			}
			return null;
		}
	}

	/// <summary>
	/// Competition mode reports index 1 (My Web) even though only one button is shown, so
	/// LoadWebListItems requests the user's own designs.
	/// </summary>
	protected override int SelectedTopLeftChoiceButtonIndex
	{
		get {
			return chooseCourseDesignForCompetition ? 1 : (int)Settings.AppSettings.ListCourseDesignsSelectionType;
		}
	}
	
	protected override void TopLeftChoiceButtonPressed(int index)
	{
		// The single competition button stands for "My Web", which SelectedTopLeftChoiceButtonIndex
		// already gives; the saved choice of the course list is left alone.
		if (chooseCourseDesignForCompetition)
		{
			ReloadListItemsAsync();
			return;
		}
		// The index becomes the enum through its string form: index 2 parses "2" and yields the
		// value numbered 2, so the button order has to follow the enum's numeric values.
		Settings.AppSettings.ListCourseDesignsSelectionType = (ListItemsSelectionType)(int)Enum.Parse(typeof(ListItemsSelectionType), index.ToString());
		Settings.AppSettings.Save();
		
		// Index 0 is Local; 1 and 2 are both web tabs.
		webSelected = (index > 0);
		
		ReloadListItemsAsync();
	}

	/// <summary>
	/// One button per CourseDesignTypes name, with spaces inserted by UIUtils, offered only when
	/// the game type allows any design type; otherwise null.
	/// </summary>
	protected override List<string> LeftChoiceButtonTitles
	{
		get {
			if (GameParameters.CourseDesignTypeForGame(NavigationController.GameParams.SelectedGameType) == CourseDesignTypes.Any)
			{
				List<string> names = new List<string>();
				foreach (var name in Enum.GetNames(typeof(CourseDesignTypes)))
				{
					names.Add(UIUtils.AddSpacesToSentence(name, true));
				}
				return names;
			}
			else
			{
				return null;
			}
		}
	}

	/// <summary>
	/// The returned index is the enum's numeric value, which matches the button position only while
	/// the names are declared in value order starting at zero.
	/// </summary>
	protected override int SelectedLeftChoiceButtonIndex
	{
		get {
			// First is assumed to have the value Any
			return (int)selectedCourseDesignType;
		}
	}

	protected override void LeftChoiceButtonPressed(int index)
	{
		List<string> names = new List<string>();
		foreach (var name in Enum.GetNames(typeof(CourseDesignTypes)))
		{
			names.Add(name);
		}

		// The index picks the enum name at that position, which is then parsed, so button 2
		// selects the third declared name.
		selectedCourseDesignType = (CourseDesignTypes)(int)Enum.Parse(typeof(CourseDesignTypes), names[index]);

		ReloadListItemsAsync();
	}

	protected override string EditButtonTitle
	{
		get {

			// Precedence: a running download wins, then competition mode ("Next" once an item is
			// selected, "Choose" before), then "Edit Selected" or "Play" by game type.
			if (downloadCourseDesignInProgress)
			{
				return TextManager.GetText("Downloading...");
			}
			else
			{
				if (chooseCourseDesignForCompetition)
				{
					return selectedListItem != null ? TextManager.GetText("Next") : TextManager.GetText("Choose");
				}
				else
				{
					if (NavigationController.GameParams.SelectedGameType == GameTypes.CourseDesign)
					{
						return TextManager.GetText("Edit Selected");
					}
					else
					{
						return TextManager.GetText("Play");
					}
				}
			}
		}
	}

	protected override string DeleteButtonTitle {
		get {
			// Decided by the saved selection type, not by webSelected: the public Web tab gets
			// null, and the middle flag button below takes its role.
			return Settings.AppSettings.ListCourseDesignsSelectionType == ListItemsSelectionType.Web ? null : TextManager.GetText("Delete");
		}
	}
	protected override string MiddleButtonTitle {
		get {
			// Note: this comes from a texture of a exclamation mark
			return Settings.AppSettings.ListCourseDesignsSelectionType == ListItemsSelectionType.Web ? TextManager.GetText("!") : null;
		}
	}

	protected override string MiddleButtonTextureName {
		get {
			// Texture for the middle button on the public Web tab; null on the other tabs, as with
			// its title.
			return Settings.AppSettings.ListCourseDesignsSelectionType == ListItemsSelectionType.Web ? "FlagAsInappropriate" : null;
		}
	}

	
	protected override bool ShowItemsDescription
	{
		get {
			return true;
		}
	}

	protected override bool ListViewTypeButtonEnabled
	{
		get {
			return true;
		}
	}

	protected override bool SortButtonEnabled
	{
		get {
			return true;
		}
	}

	protected override SortTypes DefaultSortType
	{
		get {
			return Settings.UISettings.ListCourseDesignsSortType;
		}
	}
	
	protected override string DefaultSearchString
	{
		get {
			return Settings.AppSettings.ListCourseDesignsSearchString;
		}
	}

	/// <summary>
	/// Rebuilds a lookup item from the previously chosen design's GUID and name so the list can
	/// preselect it; null when nothing was chosen.
	/// </summary>
	protected override ListItem DefaultSelectedListItem {
		get {
			if (NavigationController.GameParams.SelectedCourseDesign != null)
			{
				return new ListItem() { guid = NavigationController.GameParams.SelectedCourseDesign.GUID,
										name = NavigationController.GameParams.SelectedCourseDesign.name
				};
			}
			return null;
		}
	}
	

	/// <summary>
	/// Sort and view choices are saved at once, so DefaultSortType and DefaultViewType return them
	/// the next time.
	/// </summary>
	protected override void OnSortTypeChanged()
	{
		Settings.UISettings.ListCourseDesignsSortType = sortType;
		Settings.UISettings.Save();
	}

	protected override void OnViewTypeChanged()
	{
		Settings.AppSettings.ListCourseDesignsViewType = viewType;
		Settings.AppSettings.Save();
	}

	protected override bool HidesOtherScripts
	{
		get {
			return true;
		}
	}


	// MARK: - MonoBehaviour
	void Update()
	{
		// Three seconds after a flag, the status is cleared only if it still shows the flag text,
		// so a newer status message is left in place.
		if ((flaggedMessageOn == true) && (DateTime.Now > flaggedDateTime.AddSeconds(3)))
		{
			flaggedMessageOn = false;

			if (String.Equals(smallStatusMessage, flaggedString))
			{
				smallStatusMessage = string.Empty;
			}
		}
	}

	// MARK: - ListItemMenuScript overrides

	protected override IEnumerator LoadListItems()
	{
		// The web branch adds no items here: with no token it authenticates first, tagging the
		// request with this type's name so HandleLoginEvent can continue; otherwise it sends the
		// list request, and results arrive through apiClient events.
		if (webSelected)
		{
			if (string.IsNullOrEmpty(ApiClient.Token))
			{
				apiClient.AuthenticateLocalUser(GetType().ToString());
			}
			else
			{
				LoadWebListItems();
			}
			yield return null;
		}
		else
		{
			// The local branch lists the directories of saved designs; names that are null or
			// empty are skipped.
			var courseDesignNames = SpritePackages.CourseDesignNames;
			yield return null;
			
			// Previews are not read while listing; OnPreviewTextureRequested loads them later,
			// only for visible items.
			var includePreviewBytes = false;

			int i = 0;
			foreach (var name in courseDesignNames)
			{
				if (string.IsNullOrEmpty(name))
				{
					continue;
				}
				
				ListItem item = null;

				try
				{
					// Check if we have an autosave
					var path = Paths.PathToCourseDesignXML(name);
					// A design without its XML is restored from its autosave if one exists; with
					// neither file, its whole directory is deleted and the name is skipped.
					if (!SpritePackages.FileExists(path))
					{
						var autoSaveXmlPath = Paths.PathToCourseDesignAutoSaveXML(name);
						if (SpritePackages.FileExists(autoSaveXmlPath))
						{
							SpritePackages.FileCopy(autoSaveXmlPath, path);
						}
						else
						{
							// Delete course design without any design xml
							SpritePackages.DeleteDirectoryRecursive(Paths.PathToCourseDesign(name));
							continue;
						}
					}

					// Filter by course design type
					CourseDesign design = SpritePackages.LoadCourseDesign(name);
					// A design is shown when the filter is Any or its type matches; otherwise item
					// stays null and nothing is added.
					if ((selectedCourseDesignType == CourseDesignTypes.Any) ||
						(design.type == selectedCourseDesignType))
					{

						item = new ListItem();
						ListItemsMenuUtils.AddListItemPropertiesFromCourseDesign(item, design, includePreviewBytes);
						try {
							// Load best score for this course design
							ShowJumpingScore bestScore = (ShowJumpingScore)ScoreUtils.LoadBestScore(typeof(ShowJumpingScore), design.GUID.ToString());

							if (bestScore != null)
							{
								item.parameter2 = bestScore.ToString();
							}
						}
						catch (Exception e)
						{
							Debug.Log(e);
						}
					}
				}
				catch (Exception e)
				{
					// Any failure while checking or loading one design skips just that design and
					// the loop goes on.
					Debug.Log(e);
				}
				
				// i counts only added items, so skipped or filtered names leave it unchanged;
				// while it sits at zero or a multiple of six, each such name also yields a frame,
				// e.g. three filtered names after six items yield three times.
				if (item != null)
				{
					ListItemDidLoad(item);
					i++;
				}
				// Yield every sixth loaded item
				if (i % 6 == 0)
				{
					yield return null;
				}
			}
			
			// Local loading finishes in one pass; there is no paging as on the web.
			AllListItemsLoadFinshed();
			yield return null;
		}
	}


	/// <summary>
	/// Tab index 1 requests the user's own designs; the Web tab requests public designs, with
	/// featured ones always included and official ones only for the course-design game type. Paging
	/// uses webPageIndex and WEB_NUM_ROWS_PER_PAGE, and the response comes back through the
	/// matching list event.
	/// </summary>
	private void LoadWebListItems()
	{
		// Include preview image?
		bool includePreviewBytes = false;
		
		if (SelectedTopLeftChoiceButtonIndex == 1) // Show my course designs list
		{
			apiClient.GetMyCourseDesignsListAsync((int)selectedCourseDesignType,
												  searchString, 
												  (int)sortType,
												  webPageIndex, WEB_NUM_ROWS_PER_PAGE,
												  includePreviewBytes);
		}
		else
		{
			bool includeFeatured = true;
			bool includeOfficial = NavigationController.GameParams.SelectedGameType == GameTypes.CourseDesign;
			apiClient.GetPublicCourseDesignsListAsync((int)selectedCourseDesignType,
					                                  includeFeatured,
					                                  includeOfficial,
													  searchString, 
													  (int)sortType,
													  webPageIndex, WEB_NUM_ROWS_PER_PAGE,
													  includePreviewBytes);
		}
	}
	
	private void HandleLoginEvent(object resp, string error, object userObject)
	{
		try {
			// Other listeners share the login event; only logins started by LoadListItems, tagged
			// with this type's name, are handled here.
			if (userObject == null || !userObject.Equals(GetType().ToString()))
			{
				return;
			}
			
			if (resp != null)
			{
				// Local user is now authenticated
				LoadWebListItems();
			}
			else
			{
				// A failed login is reported as a failed page load.
				WebListItemsPageLoadError(error);
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}
	
	private void HandleGetPublicCourseDesignsListEvent(object resp, string error, object userObject)
	{
		// A response that isn't the expected type and has no error text is ignored; both list
		// events feed the same coroutine.
		EvviTor.GetPublicCourseDesignsListResponse2 response = resp as EvviTor.GetPublicCourseDesignsListResponse2;
		if (response != null)
		{
			StartCoroutineSafe(HandleGetCourseDesignsListResponseEventCoroutine(response.courseDesignsInfo));
		}
		else if (!String.IsNullOrEmpty(error))
		{
			Debug.Log(error);
			WebListItemsPageLoadError(error);
		}
	}
	
	private void HandleGetMyCourseDesignsListEvent(object resp, string error, object userObject)
	{
		EvviTor.GetMyCourseDesignsListResponse2 response = resp as EvviTor.GetMyCourseDesignsListResponse2;
		if (response != null)
		{
			StartCoroutineSafe(HandleGetCourseDesignsListResponseEventCoroutine(response.courseDesignsInfo));
		}
		else if (!String.IsNullOrEmpty(error))
		{
			Debug.Log(error);
			WebListItemsPageLoadError(error);
		}
	}
	
	/// <summary>
	/// Adds the items one per frame, waiting three more frames after any item that already has a
	/// preview texture, so a page is spread over many frames.
	/// </summary>
	private IEnumerator HandleGetCourseDesignsListResponseEventCoroutine(EvviTor.CourseDesignExtendedInfo2[] courseDesignsInfo)
	{
		
		foreach (EvviTor.CourseDesignExtendedInfo2 info in courseDesignsInfo)
		{
			var itemHasPreview = false;

			// A failing item is logged and skipped; the others on the page are still added.
			try
			{
				ListItem item = new ListItem();
				ListItemsMenuUtils.AddListItemPropertiesFromCourseDesignInfo(item, info);
				
				ListItemDidLoad(item);
				
				itemHasPreview = item.previewTexture != null;
			}
			catch (Exception e)
			{
				Debug.Log(e);
			}

			yield return null;

			if (itemHasPreview)
			{
				yield return null;
				yield return null;
				yield return null;
			}
		}
		
		// A short page ends the list, e.g. 13 designs when a full page would be 20; so does a
		// pending new load request. Otherwise the page is marked loaded so the next one can be
		// asked for.
		yield return null;

		// Are we done listing items?
		if ((courseDesignsInfo.Length < WEB_NUM_ROWS_PER_PAGE) || LoadListItemsRequestPending)
		{
			AllListItemsLoadFinshed();
		}
		else
		{
			WebListItemsPageLoaded();
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Expects a selected item. A web delete only sends the request, and
	/// HandleDeleteCourseDesignEvent finishes it; a local delete removes the design's directory by
	/// name and updates the list at once.
	/// </summary>
	protected override void DeleteSelectedItem()
	{
		if (webSelected)
		{
			apiClient.DeleteCourseDesignAsync(selectedListItem.guid, string.Empty);
		}
		else
		{
			SpritePackages.DeleteDirectoryRecursive(Paths.PathToCourseDesign(selectedListItem.name));
			
			OnSelectedItemDeleted();
		}
	}
	
	/// <summary>
	/// The search string is saved at once and comes back as DefaultSearchString.
	/// </summary>
	protected override void OnSearchStringChanged()
	{
		Settings.AppSettings.ListCourseDesignsSearchString = searchString;
		Settings.AppSettings.Save();
	}
	
	protected override void OnListItemSelected(ListItem listItem)
	{
		// Do nothing
	}
	
	/// <summary>
	/// Expects a selected item. For real designs, a playlist is built from the current filtered and
	/// sorted items around the selection before the design is opened.
	/// </summary>
	protected override void OnEditButtonPressed()
	{
		// The "<New Design>" placeholder opens the course plans, where a design starts blank or
		// from a plan, instead of loading one.
		if (selectedListItem.name == NEW_COURSE_DESIGN_STRING)
		{
			NavigationController.GameParams.SelectedCourseDesign = null;
			NavigationController.GoNext(GameMenuTypes.CreateCourse);
			
			// Navigation has already been asked for, so this menu component is removed at once.
			DestroyImmediate(this);
		}
		else
		{
			// Update playlist
			NavigationController.CurrentPlaylist = PlaylistFactory.CreatePlaylist(filteredAndSortedListItems, selectedListItem, webSelected);
			
			// For web items the previous selection is cleared and only a download starts;
			// HandleDownloadCourseDesignEvent does the navigation.
			if (webSelected)
			{
				// Clean up
				NavigationController.GameParams.SelectedCourseDesign = null;
				
				apiClient.DownloadCourseDesignAsync(selectedListItem.guid);
				
				// Disable input while downloading
				downloadCourseDesignInProgress = true;
			}
			else
			{
				// Get selected course design
				CourseDesign selectedDesign = SpritePackages.LoadCourseDesign(selectedListItem.name);
				
				// Update global parameters
				NavigationController.GameParams.SelectedCourseDesign = selectedDesign;

				// Store name for selected course design so that we can use it directly next time
				if (selectedDesign.type == CourseDesignTypes.CrossCountry)
				{
					// The chosen name is stored by design type; any type other than cross-country
					// or free jumping goes to the show jumping settings.
					Settings.CrossCountryGameSettings.SelectedCourseDesignName = selectedDesign.name;
					Settings.CrossCountryGameSettings.Save();
				}
				else if (selectedDesign.type == CourseDesignTypes.FreeJumping)
				{
					Settings.FreeJumpingGameSettings.SelectedCourseDesignName = selectedDesign.name;
					Settings.FreeJumpingGameSettings.Save();
				}
				else 
				{
					Settings.ShowJumpingSettings.SelectedCourseDesignName = selectedDesign.name;
					Settings.ShowJumpingSettings.Save();
				}
				
				NavigationController.GoNext();
				
				DestroyImmediate(this);
			}
		}
	}
	
	private void HandleDownloadCourseDesignEvent(object resp, string error, object userObject)
	{
		// The download flag is cleared on any result so the edit button title returns to normal.
		EvviTor.DownloadCourseDesignResponse downloadResponse = resp as EvviTor.DownloadCourseDesignResponse;
		
		downloadCourseDesignInProgress = false;
		
		if (downloadResponse != null)
		{
			// Save search results
			SaveCurrentWebSearchResults();
			
			// Create design of the downloaded xml
			NavigationController.GameParams.SelectedCourseDesign = SpritePackages.LoadCourseDesign(downloadResponse.CourseDesignXml);
			// The design is built from the downloaded XML and marked as downloaded before the next
			// menu opens.
			NavigationController.GameParams.SelectedCourseDesign.downloaded = true;
			
			NavigationController.GoNext();
			
			DestroyImmediate(this);
		}
		
		if (!String.IsNullOrEmpty(error))
		{
			Debug.Log(error);
			// An error is logged and stored in loadingErrorMessage.
			loadingErrorMessage = error;
		}
	}

	/// <summary>
	/// On success the item leaves the list and the cached web results are cleared; on failure the
	/// error text is shown.
	/// </summary>
	private void HandleDeleteCourseDesignEvent(object resp, string error, object userObject)
	{
		EvviTor.DeleteCourseDesignResponse deleteResp = resp as EvviTor.DeleteCourseDesignResponse;
		
		if (deleteResp != null)
		{
			OnSelectedItemDeleted();
			ClearCurrentWebSearchResults();  // List items with new delete count
		}
		else
		{
			loadingErrorMessage = error;
		}
	}
	
	/// <summary>
	/// Reports the selected design by sending a rating call with its GUID; the status reads
	/// "Reporting..." until HandleRateCourseDesignEvent replaces it with the flag notice.
	/// </summary>
	protected override void OnMiddleButtonPressed()
	{
		if (selectedListItem != null)
		{
			string guidString = courseDesignIdFromListItem(selectedListItem);

			if (!String.IsNullOrEmpty(guidString))
			{
				apiClient.RateCourseDesignAsync(new Guid(guidString), 0, string.Empty, true);

				smallStatusMessage = "Reporting...";
			}
		}
	}

	private void HandleRateCourseDesignEvent(object resp, string error, object userObject)
	{
		// A non-null response shows the flag text and stamps the time that Update uses to clear it
		// after three seconds.
		if (resp != null)
		{
			smallStatusMessage = flaggedString;
			flaggedDateTime = System.DateTime.Now;
			flaggedMessageOn = true;
		}

	}

	protected override void OnPreviewTextureRequested(ListItem item)
	{
		// Once active requests exceed MAX_ACTIVE_DOWNLOAD_PREVIEW_REQUESTS, the request is dropped
		// and its in-progress flag cleared.
		if (numActiveDownloadPreviewRequests > MAX_ACTIVE_DOWNLOAD_PREVIEW_REQUESTS)
		{
			item.textureRequestInProgress = false;
			return;
		}

		try {
			base.OnPreviewTextureRequested(item);
			
			// Only visible items get previews while the menu is not being destroyed. Web items
			// fetch both the preview and the avatar; local items need the design name in userInfo,
			// and the counter raised here is lowered at the end of LoadLocalCourseDesignPreview.
			if (item.visible && destroying == false)
			{
				item.textureRequestInProgress = true;
				
				if (webSelected)
				{
					GetCourseDesignPreview(item);
					GetAvatar(item);
				}
				else
				{
					string courseDesignName = item.userInfo as string;
					if (courseDesignName != null)
					{
						numActiveDownloadPreviewRequests++;
						StartCoroutine(LoadLocalCourseDesignPreview(item, courseDesignName));
					}
				}
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}
	
	/// <summary>
	/// Uses the preview saved on disk if there is one; otherwise renders the course plan at 1024,
	/// scales it to 512 by 512 and saves it as PNG so later loads find it. Yields between steps to
	/// spread the work over frames.
	/// </summary>
	IEnumerator LoadLocalCourseDesignPreview(ListItem item, string courseDesignName)
	{
		yield return null;
		
		Texture2D preview = SpritePackages.LoadCourseDesignPreview(courseDesignName, false);
		
		if (preview == null)
		{
			numCourseDesignPreviewGenerationsInProgress ++;
			
			// Create a small preview
			CourseDesign courseDesign = SpritePackages.LoadCourseDesign(courseDesignName);
			yield return null;
			
			Texture2D previewTexBig = CourseDesginExporter.ExportCoursePlan(courseDesign, 1024);
			yield return null;

			// If the menu is being destroyed mid-render, the big texture is freed and the
			// coroutine stops.
			if (destroying)
			{
				Destroy(previewTexBig);
				yield break;
			}
			
			preview = PaintUtils.BilinearScale(previewTexBig, 512, 512);
			yield return null;

			byte[] previewBytes = preview.EncodeToPNG();
			yield return null;

			SpritePackages.SaveCourseDesignPreview(courseDesignName, previewBytes);
			yield return null;
			
			Destroy(previewTexBig);
			yield return null;
			
			numCourseDesignPreviewGenerationsInProgress --;
		}
		
		yield return null;
		
		if (destroying)
		{
			yield break;
		}
		
		if (item != null)
		{
			item.previewTexture = preview;
			item.textureRequestInProgress = false;
		}
		
		yield return null;
		
		// Pairs with the increment in OnPreviewTextureRequested.
		numActiveDownloadPreviewRequests--;
	}
	
	protected override void OnPreviewTextureNotNeeded(ListItem item)
	{
		try {
			base.OnPreviewTextureNotNeeded(item);
			
			// Preview and avatar textures are freed once an item no longer needs them.
			item.DestroyPreviewAndAvatarTextures();
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}

	protected override void OnBackButtonPressed()
	{
		DefaultGoBack();
	}

	/// <summary>
	/// Nothing is drawn once destroying is set; exceptions are only logged.
	/// </summary>
	void OnGUI()
	{
		try {
			if (!destroying)
			{
				base.OnGUI();
				
				if (numCourseDesignPreviewGenerationsInProgress > 0)
				{
					float width = 2.0f * UIUtils.dialogButtonWidth;
					// The notice is two dialog buttons wide and two high, centred horizontally,
					// with its top one button height above 38% of the screen height; e.g. a 1000
					// px wide screen with 150 px buttons gives a 300 px wide box starting at x =
					// 350.
					Rect spinnerBounds = new Rect((Screen.width - width) / 2.0f, Screen.height * 0.38f - UIUtils.dialogButtonHeight, width, UIUtils.dialogButtonHeight * 2);
					GUI.Button(spinnerBounds, TextManager.GetText("Preparing course design preview\n for the first time,\n it may take a while..."), UIUtils.ButtonStyle);
				}
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}

}
