/*
 * Lists the players who can be invited to one contest, fetched page by page from the web API, and
 * sends an invite for every checked player. The contest id comes from the inspector field, or from
 * the selected contest at Start if the field is left at -1. With no token, LoadListItems starts a
 * login tagged with the type name, and that login's LoginEvent reply triggers the page request.
 * Each page reply becomes list items one per frame. The invite button sends the checked ids and
 * shows an in-progress title until the invite reply arrives. The reply then either reloads the
 * list or stores the error. Rows use white button styles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvviTor;

public class ListPlayersToInviteToContestMenuScript : ListItemsMenuScript
{
	/// <summary>
	/// True from sending invites until the invite reply or a failed login; EditButtonTitle reads it
	/// to switch between the "Invite" and "Inviting..." text.
	/// </summary>
	private bool invitingPlayersInProgress;
	/// <summary>
	/// -1 means not set, and Start then reads SelectedContest.Id; any other value assigned before
	/// Start is kept.
	/// </summary>
	public long contestId = -1;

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
				// In Details view a row is 12% of the shorter screen side, so 1280x720 gives 0.12
				// * 720 = 86.4.
				return 0.12f * Mathf.Min(Screen.width, Screen.height);
			default:
				return base.ListItemHeight;
			}
		}
	}

	protected override GUIStyle ListButtonStyle
	{
		get
		{
			// Each read builds a new copy of ButtonStyleWhite, so setting white backgrounds for
			// normal, active and hover leaves the shared style unchanged.
			GUIStyle style = new GUIStyle(UIUtils.ButtonStyleWhite);
			style.normal.background = UIUtils.WhiteTexture;
			style.active.background = UIUtils.WhiteTexture;
			style.hover.background = UIUtils.WhiteTexture;
			return style;
		}
	}

	protected override GUIStyle ListButtonStyleSelected
	{
		get
		{
			// Selected rows use the shared style object itself, not a copy.
			return UIUtils.ListButtonStyleWhiteSelected;
		}
	}
	
	private void Start()
	{		
		base.Start();
		
		webSelected = true;
		apiClient.LoginEvent += HandleLoginEvent;
		apiClient.GetPlayersToInviteToContestEvent += HandleGetPlayersToInviteToContestEvent;
		apiClient.InvitePlayersToContestEvent += HandleInvitePlayersToContestEvent;

		if (contestId == -1)
		{
			contestId = NavigationController.GameParams.SelectedContest.Id;
		}
	}
	
	private void OnDestroy()
	{
		base.OnDestroy();
				
		if (apiClient != null)
		{
			apiClient.LoginEvent -= HandleLoginEvent;
			apiClient.GetPlayersToInviteToContestEvent -= HandleGetPlayersToInviteToContestEvent;
			apiClient.InvitePlayersToContestEvent -= HandleInvitePlayersToContestEvent;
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
			// The type name tags the login so HandleLoginEvent ignores logins started by other
			// scripts.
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
	
		// Requests only players for contestId, with the current page index, search text and sort
		// type.
		apiClient.GetPlayersToInviteToContestAsync(contestId, filter);
	}

	private void HandleGetPlayersToInviteToContestEvent(object resp, string error, object userObject)
	{		
		GetPlayersToInviteToContestResponse resp2 = resp as GetPlayersToInviteToContestResponse;
		
		if (resp2 != null)
		{
			StartCoroutineSafe(HandleGetPlayersToInviteToContestEventCoroutine(resp2.Players));
		}
		else if (!string.IsNullOrEmpty(error))
		{
			WebListItemsPageLoadError(error);
		}
	}
	
	private IEnumerator HandleGetPlayersToInviteToContestEventCoroutine(PlayerInfo[] playersInfo)
	{
		// Adds one list item per frame; a player whose conversion throws is logged and skipped.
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
		
		// Say the page size is 20: a full page asks for the next one, while a shorter page such as
		// 7 players, or a pending reload, ends loading.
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
		
		// With no checked rows no request is sent and the flag stays unchanged; ids are read from
		// each row's id field.
		if (checkedListItems.Count > 0)
		{
			List<long> playerIds = new List<long>();
			
			foreach (ListItem listItem in checkedListItems)
			{
				playerIds.Add(listItem.id);
			}
			
			invitingPlayersInProgress = true;

			apiClient.InvitePlayersToContestAsync(contestId, playerIds);
		}
	}
	
	/// <summary>
	/// The handler does not compare userObject, so any InvitePlayersToContestEvent from apiClient
	/// lands here.
	/// </summary>
	private void HandleInvitePlayersToContestEvent(object resp, string error, object userObject)
	{
		// Cleared first so the button text resets whatever the outcome; success reloads the list,
		// failure stores the error in loadingErrorMessage.
		invitingPlayersInProgress = false;
		
		if (resp != null)
		{
			ReloadListItemsAsync();
		}
		else
		{
			loadingErrorMessage = error;
		}
	}
		
	protected override void OnBackButtonPressed()
	{
		// Goes back through NavigationController.GoBack(true) instead of DefaultGoBack, unlike the
		// other player menus here.
		NavigationController.GoBack(true);
	}
				
	protected override void OnPreviewTextureRequested(ListItem item)
	{
		// A download is refused only when the active count exceeds the maximum; the refused row's
		// in-progress flag is cleared.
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
			// The avatar texture moves to the preview slot and the avatar field is cleared; a null
			// result sets doNotRequestTexture.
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
		
			// Destroys the row's textures once the base has handled the row, and drops its award
			// textures.
			item.DestroyPreviewAndAvatarTextures();
			item.awardTextures = null;
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}
}
