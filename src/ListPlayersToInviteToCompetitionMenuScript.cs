/*
 * Lists the players who can be invited to one competition, fetched page by page from the web API,
 * and sends an invite for every checked player. The competition id comes from the inspector field,
 * or from the selected competition at Start if the field is left at -1. Loading works in two
 * steps. With no token, a tagged login starts and its LoginEvent reply triggers the page request,
 * and each page reply is turned into list items one per frame. The invite button sends the ids and
 * marks the invite as in progress until the reply arrives. On success the list reloads, and on
 * failure the error is stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvviTor;

public class ListPlayersToInviteToCompetitionMenuScript : ListItemsMenuScript
{
	/// <summary>
	/// Set when invites are sent and cleared by the invite reply or a failed login; while set,
	/// EditButtonTitle shows the "Inviting..." text.
	/// </summary>
	private bool invitingPlayersInProgress;
	/// <summary>
	/// -1 means not set, and Start then reads SelectedCompetition.Id; any other value assigned
	/// before Start is kept.
	/// </summary>
	public long competitionId = -1;

	protected override int AvatarRequestWidthHeight
	{
		get
		{
			return 512;
		}
	}

	protected override bool CheckBox
	{
		get
		{
			return true;
		}
	}

	protected override string Title 
	{
		get 
		{
			return TextManager.GetText("Invite Players To Competition");
		}
	}
	
	protected override string EditButtonTitle
	{
		get
		{
			return !invitingPlayersInProgress ? TextManager.GetText("Invite") : TextManager.GetText("Inviting...");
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
		apiClient.LoginEvent += HandleLoginEvent;
		apiClient.GetPlayersToInviteToCompetitionEvent += HandleGetPlayersToInviteToCompetitionEvent;
		apiClient.InvitePlayersToCompetitionEvent += HandleInvitePlayersToCompetitionEvent;

		if (competitionId == -1)
		{
			competitionId = NavigationController.GameParams.SelectedCompetition.Id;
		}
	}
	
	private void OnDestroy()
	{
		base.OnDestroy();
				
		if (apiClient != null)
		{
			apiClient.LoginEvent -= HandleLoginEvent;
			apiClient.GetPlayersToInviteToCompetitionEvent -= HandleGetPlayersToInviteToCompetitionEvent;
			apiClient.InvitePlayersToCompetitionEvent -= HandleInvitePlayersToCompetitionEvent;
		}
		
		if (parentScript != null)
		{
			parentScript.enabled = true;
		}
	}

	protected override IEnumerator LoadListItems()
	{
		if (string.IsNullOrEmpty(ApiClient.Token))
		{
			// The type name tags this login so HandleLoginEvent reacts only to the login this menu
			// started.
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
				
				invitingPlayersInProgress = false;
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

		// Only players for competitionId are requested, using the current page index, search text
		// and sort type as an int.
		apiClient.GetPlayersToInviteToCompetitionAsync(competitionId, filter);
	}

	private void HandleGetPlayersToInviteToCompetitionEvent(object resp, string error, object userObject)
	{		
		GetPlayersToInviteToCompetitionResponse resp2 = resp as GetPlayersToInviteToCompetitionResponse;
		
		if (resp2 != null)
		{
			StartCoroutineSafe(HandleGetPlayersToInviteToCompetitionEventCoroutine(resp2.Players));
		}
		else if (!string.IsNullOrEmpty(error))
		{
			WebListItemsPageLoadError(error);
		}
	}
	
	private IEnumerator HandleGetPlayersToInviteToCompetitionEventCoroutine(PlayerInfo[] playersInfo)
	{
		// Adds one list item per frame; a player whose conversion throws is logged and the loop
		// goes on.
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
		
		// Say the page size is 20: 20 players ask for the next page through
		// WebListItemsPageLoaded, while 7 players or a pending reload call
		// AllListItemsLoadFinshed.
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
		List<ListItem> checkedListItems = CheckedListItems;
		
		// Nothing is sent when no player is checked; the ids come from each row's id, not from its
		// userInfo.
		if (checkedListItems.Count > 0)
		{
			List<long> playerIds = new List<long>();
			
			foreach (ListItem listItem in checkedListItems)
			{
				playerIds.Add(listItem.id);
			}

			invitingPlayersInProgress = true;
			
			apiClient.InvitePlayersToCompetitionAsync(competitionId, playerIds);
		}
	}
			
	/// <summary>
	/// This handler does not check userObject, so it reacts to every
	/// InvitePlayersToCompetitionEvent that apiClient raises.
	/// </summary>
	private void HandleInvitePlayersToCompetitionEvent(object resp, string error, object userObject)
	{
		// Cleared before the result is checked, so the button text returns to "Invite" after
		// success and failure alike.
		invitingPlayersInProgress = false;
		
		if (resp != null)
		{
			ReloadListItemsAsync();
		}
		else
		{
			// On failure the list is not reloaded, and the error is kept in loadingErrorMessage.
			loadingErrorMessage = error;
		}
	}
		
	protected override void OnBackButtonPressed()
	{
		DefaultGoBack();
	}
				
	protected override void OnPreviewTextureRequested(ListItem item)
	{
		// Downloads are refused only when the active count is above the maximum, and the refused
		// row has its in-progress flag cleared.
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
			// The downloaded avatar moves to the preview slot; a null result sets
			// doNotRequestTexture on the row.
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
		
			// After the base handles the row, its preview and avatar textures are destroyed and
			// its award textures dropped.
			item.DestroyPreviewAndAvatarTextures();
			item.awardTextures = null;
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}
}
