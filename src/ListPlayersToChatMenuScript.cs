/*
 * Lists players from the web API in a details view for choosing someone to chat with.
 * LoadListItems first authenticates when no token is stored, and the login handler then requests a
 * page. Each page response turns the players into list items and either ends loading or marks the
 * page as loaded. The edit button hands off to a private-chat or add-to-chat script and removes
 * this one. The two middle buttons toggle friend and block state on the server and locally, and
 * while the list is visible with nothing selected, Update reloads it every five minutes.
 */
using UnityEngine;
using System.Collections;
using EvviTor;
using System;

public class ListPlayersToChatMenuScript : ListItemsMenuScript {

    /// <summary>
    /// Passed on to the chat script that the edit button creates.
    /// </summary>
    public string chatTitle;
    /// <summary>
    /// -1 means no existing chat, so edit creates a private chat; any other value adds the player
    /// to that chat.
    /// </summary>
    public long chatId = -1;
    /// <summary>
    /// Time of the last automatic reload; Start resets it, so the first reload comes five minutes
    /// after start.
    /// </summary>
    DateTime lastUpdateDateTime = DateTime.Now;
	
	void Start () {
		base.Start();
		webSelected = true;
		// The handlers added here are removed in OnDestroy, so a destroyed list gets no more API
		// callbacks.
		apiClient.LoginEvent += HandleLoginEvent;
		apiClient.GetPlayersToChatEvent += HandleGetPlayersToChatEvent;
        lastUpdateDateTime = DateTime.Now;
        scrollView.checkIfCoveredByChatWindow = false;
	}
	
    new void OnDestroy () {
        try
        {
            base.OnDestroy();
            if (apiClient != null)
            {
                apiClient.LoginEvent -= HandleLoginEvent;
                apiClient.GetPlayersToChatEvent -= HandleGetPlayersToChatEvent;
            }
            // The parent script is enabled again when this list goes away.
            if (parentScript!=null)
            {
                parentScript.enabled = true;
            }
        }
        catch (Exception e)
        {
            Debug.Log (e);
        }
    }

    protected override bool HidesOtherScripts
    {
        get
        {
            return false;
        }
    }

    new protected void OnGUI () {
        try
        {
			// A lower GUI.depth is drawn on top, so depth 0 places the list above GUI drawn at a
			// greater depth.
			GUI.depth = 0;
            base.OnGUI();
        }
        catch (Exception e)
        {
            Debug.Log (e);
        }
	}
	
	new protected void Update () {
		
		if (hidden)
			return;

        // Reloads only when no item is selected; after an update at time t, the next reload runs
        // on the first Update after t plus five minutes.
        if (selectedListItem == null && lastUpdateDateTime.AddMinutes(5) < DateTime.Now)
        {
            lastUpdateDateTime = DateTime.Now;
            ReloadListItemsAsync();
        }
	}

    void HandleLoginEvent(object resp, string error, object userObject)
    {
        try
        {
            // Login callbacks are shared, so only the one tagged with this type's name, as passed
            // to AuthenticateLocalUser, is handled.
            if (!GetType().ToString().Equals(userObject))
                return;
			
			if (resp!=null)
			{
				LoadWebListItems();
			}
			else
			{
				WebListItemsPageLoadError(error);
			}
        }
        catch (Exception e) { Debug.Log(e); }
    }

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
            return string.Empty;
        }
    }

    /// <summary>
    /// No edit button without a selection; its label depends on whether chatId points to an
    /// existing chat.
    /// </summary>
    protected override string EditButtonTitle {
		get {
            if (selectedListItem != null)
			{
			    if (chatId == -1)
                {
                    return "Chat";
                }
                else
                {
                    return "Add to Chat";
                }
			}
            return null;
        }
    }
	
	protected override string MiddleButtonTitle {
		get {
			if (selectedListItem!=null)
			{
				PlayerInfo playerInfo = selectedListItem.userInfo as PlayerInfo;
				if (playerInfo!=null)
				{
					// The Played flag decides the Friend/Unfriend label, and OnMiddleButtonPressed
					// follows the same flag.
					if (playerInfo.Played)
					{
						return "Unfriend";
					}
					else
					{
						return "Friend";
					}
				}
			}
			return null;
		}
	}

    protected override string MiddleButtonTitle2
    {
        get
        {
            if (selectedListItem != null)
            {
                PlayerInfo playerInfo = selectedListItem.userInfo as PlayerInfo;
                if (playerInfo != null)
                {
                    // The Invited flag decides the Block/Unblock label, and OnMiddle2ButtonPressed
                    // follows the same flag.
                    if (playerInfo.Invited)
                    {
						return "Unblock";
                    }
                    else
                    {
						return "Block";
                    }
                }
            }
            return null;
        }
    }

	protected override bool ShowItemsDescription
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
            return SortTypes.Id;
        }
    }
    
    protected override bool SortButtonEnabled
    {
        get
        {
            return false;
        }
    }

    protected override ListItemViewTypes DefaultViewType
    {
        get
        {
            return ListItemViewTypes.Details;
        }
    }

    protected override float ScrollViewWidth
    {
        get
        {
            // Chat-area share of the screen width, minus 11 margins, minus 5 more in landscape.
            // Width 1000, coefficient 0.5, margin 10, landscape: 500-110-50 = 340.
            return Screen.width*ChatScript.HorizontalSizeCoeff - 11*UIUtils.dialogMargin - (Screen.height > Screen.width? 0: 5*UIUtils.dialogMargin);
        }
    }

	protected override float LeftX
	{
		get
		{
			// Places the list against the right side with the same margins: with the numbers
			// above, 1000-340-110-50 = 500.
			return Screen.width - ScrollViewWidth - 11*UIUtils.dialogMargin - (Screen.height > Screen.width? 0: 5*UIUtils.dialogMargin);
		}
	}

    protected override float ListItemHeight
    {
        get
        {
            switch (viewType)
            {
                case ListItemViewTypes.Details:
                    // Detail rows are 12% of the shorter screen side, for example 86.4 at
                    // 1280x720.
                    return 0.12f*Mathf.Min(Screen.width, Screen.height);
                default: return base.ListItemHeight;
            }
        }
    }
    
    protected override float MarginBottom
    {
        get
        {
            // Leaves the screen below the chat height as margin: a coefficient of 0.7 on a height
            // of 1000 gives 300.
            return Screen.height*(1-ChatScript.VerticalSizeCoeff);
        }
    }

    protected override float DistanceBetwenScrollViewAndBottomButtons
    {
		get
		{
            return UIUtils.dialogButtonHeight*0.3f;
        }
    }
	
	protected override GUIStyle ButtonStyle
	{
		get
		{
			// Every style getter builds a new GUIStyle copy, so MakeTextBlue leaves the shared
			// UIUtils styles unchanged.
			var style = new GUIStyle(UIUtils.ButtonStyleWhite);
			UIUtils.MakeTextBlue(style);
			return style;
		}
	}
	
	protected override GUIStyle ButtonStyleSelected
	{
		get
		{
			var style = new GUIStyle(UIUtils.ButtonStyleWhiteSelected);
			UIUtils.MakeTextBlue(style);
			return style;
		}
	}
	
	protected override GUIStyle ListButtonStyle
	{
		get
		{
            var style = new GUIStyle(UIUtils.ButtonStyleWhite);
			UIUtils.MakeTextBlue(style);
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
			var style = new GUIStyle(UIUtils.ListButtonStyleWhiteSelected);
			UIUtils.MakeTextBlue(style);
			return style;
		}
	}
	
	protected override GUIStyle TextFieldStyle
	{
		get
		{
			var style = new GUIStyle(UIUtils.TextFieldStyleWhite);
			UIUtils.MakeTextBlue(style);
			return style;
		}
	}
	
	protected override IEnumerator LoadListItems () {

        // Without a token it authenticates first, tagged with this type's name, and
        // HandleLoginEvent then loads the page.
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
	
	void LoadWebListItems()
	{
		// The request uses the current page index, search string and sort type; the reply arrives
		// in HandleGetPlayersToChatEvent.
		var filter = new ResultSetFilter();
		filter.NumRowsPerPage = WEB_NUM_ROWS_PER_PAGE;
		filter.PageIndex = webPageIndex;
		filter.SearchString = searchString;
		filter.SortType = (int)sortType;
		apiClient.GetPlayersToChatAsync(filter);
	}

    void HandleGetPlayersToChatEvent(object resp, string error, object userObject)
    {
        var response = resp as GetPlayersToChatResponse;
        if (response!=null)
        {
            // Each player is converted on its own, so a failure is logged and skips only that
            // item.
            foreach (var playerInfo in response.Players)
            {
                try
                {
                    ListItem listItem = new ListItem();
                    ListItemsMenuUtils.AddListItemPropertiesFromChatPlayerInfo(listItem, playerInfo);

                    ListItemDidLoad(listItem);
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }
            }

            // A short page ends loading: with a page size of 20, a reply of 13 players finishes. A
            // pending load request also ends it; otherwise the page counts as loaded.
            if (response.Players.Length < WEB_NUM_ROWS_PER_PAGE || LoadListItemsRequestPending)
            {
                AllListItemsLoadFinshed();
            }
            else
            {
                WebListItemsPageLoaded();
            }
        }
        else
        {
            // A null reply, or one of another type, reports the error string.
            WebListItemsPageLoadError(error);
        }
    }

    protected override void OnListItemSelected (ListItem listItem)
    {
    }
    
    protected override void OnEditButtonPressed () {
        if (selectedListItem != null)
		{
			if (selectedListItem.userInfo is PlayerInfo)
			{
				var playerInfo = selectedListItem.userInfo as PlayerInfo;
                // The new script gets the player id and the chat title; this component is then
                // destroyed, handing the screen over.
                if (chatId == -1)
                {
                    var script = gameObject.AddComponent<CreatePrivateChatScript>();
                    script.playerIdsToAdd = new long[]{playerInfo.Id};
                    script.chatTitle = chatTitle;
                    Component.Destroy(this);
                }
                else
                {
                    AddPlayersToChatMenuScript script = gameObject.AddComponent<AddPlayersToChatMenuScript>();
                    script.chatId = chatId;
                    script.chatTitle = chatTitle;
                    script.playerIdsToAdd = new long[]{playerInfo.Id};
                    Component.Destroy(this);
                }
			}
		}
    }
	
	protected override void OnMiddleButtonPressed () {
        if (selectedListItem != null)
        {
            if (selectedListItem.userInfo is PlayerInfo)
            {
                var playerInfo = selectedListItem.userInfo as PlayerInfo;
                if (playerInfo.Played)
                {
                    // The flags and item properties change straight away without waiting for the
                    // server's reply.
                    apiClient.UnfriendPlayersAsync(new long[]{playerInfo.Id});
                    playerInfo.Played = false;
                    ListItemsMenuUtils.AddListItemPropertiesFromChatPlayerInfo(selectedListItem, playerInfo);
                }
                else
                {
                    apiClient.FriendPlayersAsync(new long[]{playerInfo.Id});
                    playerInfo.Played = true;
                    // Friending also clears Invited, so the second button reads Block again.
                    playerInfo.Invited = false;
                    ListItemsMenuUtils.AddListItemPropertiesFromChatPlayerInfo(selectedListItem, playerInfo);
                }
            }
        }
    }

    protected override void OnMiddle2ButtonPressed()
    {
        if (selectedListItem != null)
        {
            if (selectedListItem.userInfo is PlayerInfo)
            {
                var playerInfo = selectedListItem.userInfo as PlayerInfo;
                if (playerInfo.Invited)
                {
                    apiClient.UnblockPlayerAsync(playerInfo.Id);
                    playerInfo.Invited = false;
                    ListItemsMenuUtils.AddListItemPropertiesFromChatPlayerInfo(selectedListItem, playerInfo);
                }
                else
                {
                    apiClient.BlockPlayerAsync(playerInfo.Id, false);
                    // Blocking also clears Played, so a blocked player shows as not friended.
                    playerInfo.Played = false;
                    playerInfo.Invited = true;
                    ListItemsMenuUtils.AddListItemPropertiesFromChatPlayerInfo(selectedListItem, playerInfo);
                }
            }
        }
    }

    protected override bool BackButtonEnabled
    {
        get
        {
            return false;
        }
    }

    protected override void OnBackButtonPressed () {
		DefaultGoBack();
	}
	
	protected override void OnPreviewTextureRequested (ListItem item)
    {
		// Above the download cap, the in-progress flag is cleared and no request is started.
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
				// A white placeholder shows until the avatar arrives; avatars are fetched only
				// when web is selected.
				item.previewTexture = CreateNewWhiteTexture();
				if (webSelected)
					GetAvatar(item);
			}
		}
		catch (Exception e)
        {
			Debug.Log (e);
		}
	}
	
	Texture2D CreateNewWhiteTexture()
	{
        // A 4x4 RGBA texture without mipmaps, filled white.
        var texture = new Texture2D (4, 4, TextureFormat.RGBA32, false);
		PaintUtils.Paint (texture, Color.white);
		return texture;
	}
	
	protected override void PlayerAvatarLoaded(ListItem item)
	{
		if (item!=null)
		{
			item.previewTextureScaleMode = ScaleMode.ScaleToFit;
			// Falls back to a white texture when no avatar arrived; the avatar reference is
			// cleared once it becomes the preview.
			item.previewTexture = item.avatarTexture!=null ? item.avatarTexture : CreateNewWhiteTexture();
			item.avatarTexture = null;
			item.textureRequestInProgress = false;
			if (item.previewTexture==null)
			{
				item.doNotRequestTexture = true;
			}
		}
	}
	
	protected override void OnPreviewTextureNotNeeded (ListItem item) {
		try
        {
			base.OnPreviewTextureNotNeeded(item);
			// Releases the preview and avatar textures and drops the award textures once the item
			// no longer needs a preview.
			item.DestroyPreviewAndAvatarTextures();
            item.awardTextures = null;
		}
		catch (Exception e)
        {
			Debug.Log (e);
		}
	}
}
