/*
 * Shows a sortable, searchable list of players fetched page by page from the web API. The user
 * picks one player, or several when AllowMultipleSelection is set, and the picks are handed back
 * through NavigationController.TempParams.SelectedPlayers before the menu goes back. LoadListItems
 * either requests a page at once or starts a tagged login, and that login's LoginEvent reply
 * triggers the same request. Each page reply is turned into list items by a coroutine, one item
 * per frame, and the coroutine then tells the base list whether more pages remain. Avatars are
 * downloaded for visible rows and freed when a row no longer needs them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvviTor;

public class ListPlayersMenuScript : ListItemsMenuScript
{
	/// <summary>
	/// When true the rows get check boxes and OnEditButtonPressed reads the checked items; when
	/// false it reads the single selected item.
	/// </summary>
	public bool AllowMultipleSelection;
	/// <summary>
	/// Used as the title when not null or empty; otherwise Title picks the singular or plural
	/// localized text from AllowMultipleSelection.
	/// </summary>
	public string ListPlayersTitle;

	protected override int AvatarRequestWidthHeight
	{
		get
		{
			return 1024;
		}
	}

	protected override bool CheckBox
	{
		get
		{
			return AllowMultipleSelection;
		}
	}
	
	protected override string Title 
	{
		get 
		{
			if (string.IsNullOrEmpty(ListPlayersTitle))
			{
				return !AllowMultipleSelection ? TextManager.GetText("Choose Player") : TextManager.GetText("Choose Players");
			}
			else
			{
				return ListPlayersTitle;
			}
		}
	}
	
	protected override string EditButtonTitle
	{
		get
		{
			return TextManager.GetText("Choose");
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
			return false;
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
			return SortTypes.Date;
		}
	}
	
	protected override ListItemViewTypes DefaultViewType
	{
		get
		{
			return ListItemViewTypes.Details;
		}
	}
	
	protected override ListItem DefaultSelectedListItem
	{
		get
		{
			return null;
		}
	}

	public override TextAnchor TitleAlignment
	{
		get
		{
			return TextAnchor.MiddleCenter;
		}
	}

	protected override float ListItemHeight
	{
		get
		{
			// Details rows are 12% of the shorter screen side, so a 1920x1080 screen gives 0.12 *
			// 1080 = 129.6; other view types keep the base height.
			switch (viewType)
			{
			case ListItemViewTypes.Details:
				return 0.12f * Mathf.Min(Screen.width, Screen.height);
			default:
				return base.ListItemHeight;
			}
		}
	}
	
	private void Start()
	{		
		base.Start();

		webSelected = true;
		// These handlers are removed in OnDestroy, so a destroyed menu stops receiving API
		// replies.
		apiClient.LoginEvent += HandleLoginEvent;
		apiClient.GetPlayersToChatEvent += ApiClient_GetPlayersToChatEvent;
	}
	
	private void OnDestroy()
	{
		base.OnDestroy();
				
		if (apiClient != null)
		{
			apiClient.LoginEvent -= HandleLoginEvent;
			apiClient.GetPlayersToChatEvent -= ApiClient_GetPlayersToChatEvent;
		}
		
		if (parentScript != null)
		{
			parentScript.enabled = true;
		}
	}
	
	protected void OnGUI()
	{
		// A lower GUI.depth draws over OnGUI scripts with a higher depth, so this menu is drawn on
		// top; the depth is set before the base draws.
		GUI.depth = -100;
		
		base.OnGUI();
	}

	protected override IEnumerator LoadListItems()
	{
		// The login is tagged with this type's name, and HandleLoginEvent ignores logins with any
		// other tag, so only a login started here leads to a page request.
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
	
	private void HandleLoginEvent(object resp, string error, object userObject)
	{
		try
		{
			if (!object.Equals(GetType().ToString(), userObject))
			{
				return;
			}
	
			if (resp != null)
			{
				LoadWebListItems();
			}	
			else
			{
				WebListItemsPageLoadError(error);
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}

	private void LoadWebListItems()
	{
		ResultSetFilter filter = new ResultSetFilter();
		filter.NumRowsPerPage = WEB_NUM_ROWS_PER_PAGE;
		filter.PageIndex = webPageIndex;
		filter.SearchString = searchString;
		filter.SortType = (int)sortType;

		apiClient.GetPlayersToChatAsync(filter);
	}

	private void ApiClient_GetPlayersToChatEvent(object resp, string error, object userObject)
	{		
		// A reply that is not a GetPlayersToChatResponse and carries an empty error is dropped
		// without telling the base list.
		GetPlayersToChatResponse resp2 = resp as GetPlayersToChatResponse;
		
		if (resp2 != null)
		{
			StartCoroutineSafe(HandleGetPlayersToChatEventCoroutine(resp2.Players));
		}
		else if (!string.IsNullOrEmpty(error))
		{
			WebListItemsPageLoadError(error);
		}
	}
	
	/// <summary>
	/// Adds one list item per frame; a player whose conversion throws is logged and skipped.
	/// </summary>
	private IEnumerator HandleGetPlayersToChatEventCoroutine(PlayerInfo[] playersInfo)
	{
		foreach (PlayerInfo playerInfo in playersInfo)
		{
			try
			{
				ListItem item = new ListItem();
				
				ListItemsMenuUtils.AddListItemPropertiesFromPlayerInfo(item, playerInfo);
				
				ListItemDidLoad(item);
			}
			catch (Exception e)
			{
				Debug.Log(e);
			}
			
			yield return null;
		}
		
		// Say the page size is 20: a full page of 20 players calls WebListItemsPageLoaded, while 7
		// players, or a pending reload request, end loading.
		if (playersInfo.Length < WEB_NUM_ROWS_PER_PAGE || LoadListItemsRequestPending)
		{
			AllListItemsLoadFinshed();
		}
		else
		{
			WebListItemsPageLoaded();
		}		

		yield return null;
	}
	
	protected override void DeleteSelectedItem()
	{
	}
	
	protected override void OnSearchStringChanged()
	{
	}
	
	protected override void OnSortTypeChanged()
	{
	}
		
	protected override void OnViewTypeChanged()
	{
	}
	
	protected override void OnListItemSelected(ListItem listItem)
	{
	}
				
	protected override void OnEditButtonPressed()
	{
		Debug.Log("ListPlayersMenuScript OnEditButtonPressed CheckedListItems=" + CheckedListItems + " selectedListItem=" + selectedListItem + " AllowMultipleSelection=" + AllowMultipleSelection);
		
		// This list is always assigned, so when nothing is chosen the caller gets an empty list
		// and not null; a row whose userInfo is not a PlayerInfo adds a null entry.
		List<PlayerInfo> selectedPlayers = new List<PlayerInfo>();
		
		if (AllowMultipleSelection)
		{
			List<ListItem> checkedListItems = CheckedListItems;
			
			if (checkedListItems.Count > 0)
			{
				foreach (ListItem listItem in checkedListItems)
				{
					selectedPlayers.Add(listItem.userInfo as PlayerInfo);
				}
			}
		}
		else if (selectedListItem != null)
		{
			selectedPlayers.Add(selectedListItem.userInfo as PlayerInfo);
		}

		NavigationController.TempParams.SelectedPlayers = selectedPlayers;
		
		Debug.Log("ListPlayersMenuScript NavigationController.TempParams.SelectedPlayerIds=" + NavigationController.TempParams.SelectedPlayers.Count);

		DefaultGoBack();
	}
	
	protected override void OnBackButtonPressed()
	{
		DefaultGoBack();
	}
				
	protected override void OnPreviewTextureRequested(ListItem item)
	{
		// Requests are turned away only once the active count exceeds the maximum, and a
		// turned-away row has its in-progress flag cleared.
		if (numActiveDownloadPreviewRequests > MAX_ACTIVE_DOWNLOAD_PREVIEW_REQUESTS)
		{
			item.textureRequestInProgress = false;
			return;
		}
		
		try
		{
			base.OnPreviewTextureRequested(item);
	
			if (item.visible)
			{
				item.textureRequestInProgress = true;
				
				if (webSelected)
				{
					GetAvatar(item);
				}
			}		
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}

	protected override void PlayerAvatarLoaded(ListItem item)
	{
		if (item != null)
		{
			item.previewTextureScaleMode = ScaleMode.ScaleToFit;
			// The avatar becomes the preview and the avatar field is cleared so only one field
			// holds the texture; a null result sets doNotRequestTexture on the row.
			item.previewTexture = item.avatarTexture;
			item.avatarTexture = null;
			item.textureRequestInProgress = false;

			if (item.previewTexture == null)
			{
				item.doNotRequestTexture = true;
			}
		}
	}

	protected override void OnPreviewTextureNotNeeded(ListItem item)
	{		
		try
		{
			base.OnPreviewTextureNotNeeded(item);
		
			item.DestroyPreviewAndAvatarTextures();
			item.awardTextures = null;
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}
}
