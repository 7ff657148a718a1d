/*
 * Shows the player's chats of one chatType as a list built on ListItemsMenuScript, loading pages
 * from the server and opening the chosen chat. When there is no token, LoadListItems authenticates
 * first and tags the login with this type's name; HandleLoginEvent then loads a page through
 * LoadWebListItems. HandleGetPlayerChatsEvent turns each returned chat into a ListItem and tells
 * the base class whether more pages follow. Update reloads every three minutes while nothing is
 * selected. Picking the id -1 entry from NewItem opens a player picker or the public discussion
 * creator, and picking a real chat opens ChatWindowScript; either way the list component removes
 * itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;




public class ListChatsMenuScript : ListItemsMenuScript
{            
    /// <summary>
    /// Chooses which chats are requested, and what NewItem and a selection of it do.
    /// </summary>
    public EvviTor.ChatTypes chatType = EvviTor.ChatTypes.PrivateConversation;
    /// <summary>
    /// Start of the current three-minute reload interval checked in Update.
    /// </summary>
    private DateTime lastUpdateDateTime = DateTime.Now;
    
    
    
    
    void Start()
    {
        base.Start();
        
        webSelected = true;
        
        apiClient.LoginEvent += HandleLoginEvent;
        
        apiClient.GetPlayerChatsEvent += HandleGetPlayerChatsEvent;
        apiClient.RemoveChatFromPlayerUIEvent += HandleRemoveChatFromPlayerUIEvent;
        
        scrollView.checkIfCoveredByChatWindow = false;
    }



    void OnDestroy()
    {
        try
        {
            base.OnDestroy();
            
            StopAllCoroutines();

            if (apiClient != null)
            {
                apiClient.LoginEvent -= HandleLoginEvent;
                
                apiClient.GetPlayerChatsEvent -= HandleGetPlayerChatsEvent;
                apiClient.RemoveChatFromPlayerUIEvent -= HandleRemoveChatFromPlayerUIEvent;
            }

            // parentScript is not declared here. It is re-enabled when this list goes away.
            if (parentScript != null)
            {
                parentScript.enabled = true;
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
        }
    }

    void HandleLoginEvent(object resp, string error, object userObject)
    {
        try
        {
            // Only logins tagged with this type's name are handled, so logins started by other
            // components sharing the ApiClient are ignored.
            if (!object.Equals(GetType().ToString(), userObject))
            {
                return;
            }
            
            
            // Any non-null response counts as success here, with no type check.
            if (resp != null)
            {
                LoadWebListItems();
            }
            else
            {
                WebListItemsPageLoadError(error);
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
        }
    } 
    
    
    
    public override TextAnchor TitleAlignment
    {
        get
        {
            return TextAnchor.MiddleCenter;
        }
    }    
    
    override protected string Title
    {
        get
        {
            return string.Empty;
        }
    }
    
    override protected string EditButtonTitle
    {
        get
        {
            return null;
        }
    }
    
    override protected bool ShowItemsDescription
    {
        get
        {
            return true;
        }
    }
    
    override protected bool ShowsDeleteButtonOnItem
    {
       get
        {
            return true;
        }
    }

    override protected SortTypes DefaultSortType
    {
        get
        {
            return SortTypes.Date;
        }
    }
    
    override protected bool SortButtonEnabled
    {
        get
        {
            return false;
        }
    }
    
    override protected ListItemViewTypes DefaultViewType
    {
        get
        {
            return ListItemViewTypes.Details;
        }
    }

    
    override protected float ScrollViewWidth
    {        
        get 
        {
            // The width is the ChatScript fraction of the screen minus 11 dialog margins, and 5
            // more in portrait, where height exceeds width.
            return Screen.width * ChatScript.HorizontalSizeCoeff - 11 * UIUtils.dialogMargin - (Screen.height <= Screen.width? 0f : 5 * UIUtils.dialogMargin);
        }
    }
    
    override protected float LeftX
    {        
        get 
        {
            // The same margins are subtracted again from the right edge, so the list sits
            // right-aligned with that gap.
            return Screen.width - ScrollViewWidth - 11 * UIUtils.dialogMargin - (Screen.height <= Screen.width? 0f : 5 * UIUtils.dialogMargin);
        }
    }
    
    override protected float MarginBottom
    {        
        get 
        {
            // The bottom margin equals the part of the screen height not covered by
            // ChatScript.VerticalSizeCoeff.
            return Screen.height * (1 - ChatScript.VerticalSizeCoeff);
        }
    }

    
    override protected float ListItemHeight
    {
        get
        {
            switch (viewType)
            {
            case ListItemViewTypes.Details:
                // Details rows are 12% of the shorter screen side, for example 0.12 × 1080 = 129.6
                // px on a 1920×1080 screen.
                return 0.12f * Mathf.Min(Screen.width, Screen.height);
            default:
                return base.ListItemHeight;
            }
        }
    }
    
    override protected GUIStyle ButtonStyle
    {
        get
        {
            // Each getter builds a new GUIStyle copy, so MakeTextBlue does not alter the shared
            // UIUtils style.
            var style = new GUIStyle(UIUtils.ButtonStyleWhite);
            UIUtils.MakeTextBlue(style);
            return style;
        }
    }
    
    override protected GUIStyle ButtonStyleSelected
    {
        get
        {
            var style = new GUIStyle(UIUtils.ButtonStyleWhiteSelected);
            UIUtils.MakeTextBlue(style);
            return style;
        }
    }
    
    override protected GUIStyle ListButtonStyle
    {
        get
        {
            GUIStyle style = new GUIStyle(UIUtils.ButtonStyleWhite);
            UIUtils.MakeTextBlue(style);
            style.normal.background = UIUtils.WhiteTexture;
            style.active.background = UIUtils.WhiteTexture;
            style.hover.background = UIUtils.WhiteTexture;
            return style;
        }
    }
    
    override protected GUIStyle ListButtonStyleSelected
    {
        get
        {
            var style = new GUIStyle(UIUtils.ListButtonStyleWhiteSelected);
            return style;
        }
    }
    
    override protected GUIStyle TextFieldStyle
    {
        get
        {
            var style = new GUIStyle(UIUtils.TextFieldStyleWhite);
            UIUtils.MakeTextBlue(style);
            return style;
        }
    }
    
    override protected bool BackButtonEnabled
    {
        get
        {
            return false;
        }
    }

    override protected ListItem NewItem
    {
        get 
        {
            // Id -1 marks the placeholder entry that OnListItemSelected checks for. Chat types
            // other than these two get no new-item entry.
            if (chatType == EvviTor.ChatTypes.PrivateConversation)
            {
                return new ListItem
                {
                    id = -1,
                    name = "New Chat",
                    dateModified = DateTime.Now,
                };
            }
            else if (chatType == EvviTor.ChatTypes.PublicDiscussion)
            {
                return new ListItem
                {
                    id = -1,
                    name = "New Discussion",
                    dateModified = DateTime.Now,
                };
            }
            return null;
        }
    }







    protected void OnGUI()
    {
        try
        {
            GUI.depth = 0;
            
            base.OnGUI();
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
        }
    }
            
    protected void Update()
    {
        if (hidden)
        {
            return;
        }
        
        // Reloads at most once every three minutes and not while an item is selected. Hidden lists
        // skip the check without resetting the timer.
        if (selectedListItem == null && lastUpdateDateTime.AddMinutes(3) < DateTime.Now)
        {
            lastUpdateDateTime = DateTime.Now;
            ReloadListItemsAsync();
        }
    }



    protected override IEnumerator LoadListItems()
    {
        // Without a token, loading waits for HandleLoginEvent, which requests the page on success.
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
    
    
    private void LoadWebListItems()
    {
        var filter = new EvviTor.ResultSetFilter();
        filter.NumRowsPerPage = WEB_NUM_ROWS_PER_PAGE;
        filter.PageIndex = webPageIndex;
        filter.SearchString = searchString;
        // The request carries the paging, search and sort state inherited from the base class;
        // sortType is sent as its integer value.
        filter.SortType = (int)sortType;

        apiClient.GetPlayerChatsAsync(
            chatType,
            filter);        
    }

    void HandleGetPlayerChatsEvent (object resp, string error, object userObject)
    {        
        var r = resp as EvviTor.GetPlayerChatsResponse;
        
        if (r != null)
        {
            foreach (var friend in r.Chats)
            {
                // Each chat is converted in its own try block, so one bad entry is logged and
                // skipped without stopping the rest of the page.
                try
                {
                    var item = new ListItem();
                    ListItemsMenuUtils.AddListItemPropertiesFromChatInfo(item, friend);
                    item.chatId = -1;
                    
                    ListItemDidLoad(item);
                }
                catch (System.Exception e)
                {
                    Debug.Log(e);
                }
            }
                        
            // A short page means the last page has been reached, and a pending load request also
            // ends paging here. With a page size of 20, 20 chats returned asks for another page,
            // while 7 finishes.
            if (r.Chats.Length < WEB_NUM_ROWS_PER_PAGE || LoadListItemsRequestPending)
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
            WebListItemsPageLoadError(error);
        }
    }       
    
    
    

    
    protected override void DeleteItem(ListItem item)
    {
        Debug.Log("Delete item " + item);
        
        if (item != null)
        {
            // The item itself is passed as userObject so that the response handler knows which
            // entry to remove.
            apiClient.RemoveChatFromPlayerUIAsync(item.id, item);
        }
    }    
    
    void HandleRemoveChatFromPlayerUIEvent(object resp, string error, object userObject)
    {
        if (resp != null)
        {
            // userObject is cast back to the ListItem passed in by DeleteItem.
            OnItemDeleted(userObject as ListItem);
        }        
        else
        {
            statusMessage = error;
            Debug.Log(error);
        }
    }
            
    protected override void OnListItemSelected(ListItem listItem)
    {
        // Id -1 is the NewItem placeholder. Private conversations open ListPlayersToChatMenuScript
        // with the placeholder's name as title; other types open CreatePublicDiscussionScript.
        if (listItem.id == -1)
        {
            if (chatType == EvviTor.ChatTypes.PrivateConversation)
            {
                // An existing instance is destroyed and replaced, so the new screen starts as a
                // fresh component.
                var script = gameObject.GetComponent <ListPlayersToChatMenuScript>();
                if (script != null)
                {
                    Destroy(script);
                    script = null;
                }
                
                script = gameObject.AddComponent<ListPlayersToChatMenuScript>();
                script.chatTitle = listItem.name;
                Destroy(this);
            }
            else
            {
                var script = gameObject.GetComponent <CreatePublicDiscussionScript>();
                if (script != null)
                {
                    Destroy(script);
                    script = null;
                }
                
                script = gameObject.AddComponent<CreatePublicDiscussionScript>();
                Destroy(this);
            }
        }
        else
        {
            var script = gameObject.GetComponent<ChatScript>();
            int count;
            if (script != null)
            {
                // Counts bold items, subtracts one for the chat being opened and clamps at zero: 3
                // bold items give 2, and none gives 0.
                count = Mathf.Max(0, GetUnreadChatsCount() - 1);
                script.SetUnreadChatsCount(this.chatType, count);
            }
            
            // Unlike the new-chat path, an existing ChatWindowScript is reused here and only
            // retargeted.
            var scriptWindow = gameObject.GetComponent<ChatWindowScript>();
            if (scriptWindow == null)
            {                            
                scriptWindow = gameObject.AddComponent<ChatWindowScript>();
            }                            
            scriptWindow.chatId = listItem.id;
            scriptWindow.chatTitle = listItem.name;
            // Add-players is offered only for private conversations.
            scriptWindow.showsAddPlayersButton = this.chatType == EvviTor.ChatTypes.PrivateConversation;
            
            Destroy(this);
        }
    }

    
    /// <summary>
    /// Bold items in the filtered and sorted list are counted as unread chats.
    /// </summary>
    private int GetUnreadChatsCount()
    {
        int count = 0;
        foreach (var item in filteredAndSortedListItems)
        {
            if (item.bold)
            {
                count++;
            }
        }
        return count;
    }

    protected override void OnEditButtonPressed()
    {
    }

    protected override void OnMiddleButtonPressed()
    {
        if (selectedListItem != null)
        {
        }
    }

    protected override void OnMiddle2ButtonPressed()
    {
        if (selectedListItem != null)
        {
        }
    }

    protected override void OnBackButtonPressed()
    {
        DefaultGoBack();        
    }
    
    protected override void OnPreviewTextureRequested (ListItem item)
    {   
        // Over the limit, the request flag is cleared and nothing is fetched. The comparison is
        // strict, so a request still starts when exactly the maximum number of downloads is
        // active.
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
                
                // Avatars are fetched only while webSelected is set, which Start sets to true.
                if (webSelected)
                {                                            
                    GetAvatar(item);                 
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
        }
    }    
    
    protected override void PlayerAvatarLoaded (ListItem item)
    {        
        if (item != null)
        {
            // The avatar becomes the preview texture and avatarTexture is cleared, so one texture
            // is not referenced from both fields. A null avatar marks the item with
            // doNotRequestTexture.
            item.previewTextureScaleMode = ScaleMode.ScaleToFit; 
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
            
            // Frees the item's preview and avatar textures once they are no longer needed, and
            // drops its award textures.
            item.DestroyPreviewAndAvatarTextures();
            item.awardTextures = null;
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
        }
    }       
}
