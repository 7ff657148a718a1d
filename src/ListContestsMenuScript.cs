/*
 * Shows one page of contests as a three-row list with a trophy preview, the creator's avatar and
 * an optional chat button per row, and routes the selected contest to entering, voting or results.
 * Start subscribes to API client events and, one frame later, calls LoadListItems, which either
 * logs in first or asks for a page (or a single contest when selectedContestId is set). Responses
 * arrive through the event handlers, which rebuild contestItems, fill in avatars from cache or a
 * portrait request, and then fetch chat ids in one batch. OnGUI only reads contestItems and
 * selectedItem, and ClearListItems destroys every texture the items own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EvviTor;

public class ListContestsMenuScript : ListItemsScriptBase 
{
    /// <summary>
    /// One row of the list. Its three textures belong to the row and are destroyed in
    /// ClearListItems; a chatId of 0 means the contest has no attached chat and no chat button is
    /// drawn.
    /// </summary>
    private class ListItemWithPreview
    {
        public Texture2D previewTextureBackground;
        public Texture2D previewTexture;
        public Texture2D playerAvatarTexture;
        public ContestInfoExtended contestInfo;
        public long chatId = 0;

        public ListItemWithPreview()
        {
        }

        public ListItemWithPreview(Texture2D previewTexture, Texture2D previewTextureBackground, ContestInfoExtended contestInfo)
        {
            this.previewTexture = previewTexture;
            this.previewTextureBackground = previewTextureBackground;
            this.contestInfo = contestInfo;
        }
    }

    /// <summary>
    /// Rows of the current page in display order, at most WEB_NUM_ITEMS_PER_PAGE when filled from a
    /// contests page. Created in Start, so OnGUI checks it for null before drawing.
    /// </summary>
    List<ListItemWithPreview> contestItems = null;
    /// <summary>
    /// Always one of contestItems or null; ClearListItems and LoadListItems reset it so it never
    /// points at a row whose textures were destroyed.
    /// </summary>
    private ListItemWithPreview selectedItem = null;
    /// <summary>
    /// -1 means list mode (a filtered, paged contests request); any other value makes
    /// LoadWebListItems fetch just that contest.
    /// </summary>
    public long selectedContestId = -1;

    #region configurable part

    /// <summary>
    /// Three rows per page; OnGUI also divides ItemsRect height by 3, so the row height and the
    /// page size must change together.
    /// </summary>
    protected override int WEB_NUM_ITEMS_PER_PAGE { get { return 3; } }

    /// <summary>
    /// Centered dialog covering 92% by 82% of the screen, e.g. on 1000x800 it is w=920, h=656 at
    /// x=40, y=72.
    /// </summary>
    protected Rect DialogRect
    {
        get
        {
            float w = Screen.width * 0.92f;
            float h = Screen.height * 0.82f;
            float x = (Screen.width - w) / 2;
            float y = (Screen.height - h) / 2;
            Rect rect = new Rect(x, y, w, h);
            return rect;
        }
    }

    protected float ArrowWH
    {
        get
        {
            // Arrow size scales with dialog height, so all arrow and title column widths below
            // grow with the screen.
            return vStep * DialogRect.height;
        }
    }

    protected Rect ItemsRect
    {
        get
        {
            // Leaves two arrow widths on the left for the arrow and the title image and one on the
            // right, so the rows end at DialogRect.xMax - ArrowWH; the bottom strip is kept free
            // for the button row.
            Rect dlgRect = DialogRect;
            float h = dlgRect.height - UIUtils.dialogButtonHeight - UIUtils.dialogMargin;
            Rect rect = new Rect(dlgRect.x + 2 * ArrowWH, dlgRect.y, dlgRect.width - 3 * ArrowWH, h);
            return rect;
        }
    }

    protected override Rect LeftArrowRect
    {
        get
        {
            // Works out to DialogRect.x - 4 * dialogMargin horizontally, and both arrows sit at
            // 40% of the dialog height.
            Rect itemsRect = ItemsRect;
            Rect rect = new Rect(
                itemsRect.x - 2 * ArrowWH - 4 * UIUtils.dialogMargin,
                DialogRect.y + 0.4f * DialogRect.height,
                ArrowWH, ArrowWH);
            return rect;
        }
    }

    protected override Rect RightArrowRect
    {
        get
        {
            // Starts four margins right of the rows' right edge.
            Rect itemsRect = ItemsRect;
            Rect rect = new Rect(
                itemsRect.xMax + 4 * UIUtils.dialogMargin,
                DialogRect.y + 0.4f * DialogRect.height,
                ArrowWH, ArrowWH);
            return rect;
        }
    }

    #endregion

    #region Event handlers

    void Start()
    {
        // The base Start runs first, then the handlers are attached before any request is sent,
        // since the first request only goes out from the delayed coroutine.
        base.Start();
        apiClient.LoginEvent += this.HandleLoginEvent;
        apiClient.GetContestsEvent += this.HandleGetContestsEvent;
        apiClient.GetContestInfoEvent += this.HandleGetContestInfoEvent;
        apiClient.GetAttachedChatIdsEvent += this.HandleGetAttachedChatIdsEvent;
        apiClient.GetPlayerPortraitPictureEvent += this.HandleGetPlayerPortraitPictureEvent;
        // Vertical title image drawn to the left of the rows in OnGUI.
        titleTexture = (Texture2D)Resources.Load("GUI/CompetitionsTitle");
        contestItems = new List<ListItemWithPreview>();
        StartCoroutine(DelayedStartActionsCoroutine());
    }

    void OnDestroy()
    {
        // Stops any response-processing coroutine so it cannot add rows after the list has been
        // cleared below.
        StopAllCoroutines();
        // Handlers are detached so the API client no longer calls into this destroyed component.
        if (apiClient != null)
        {
            apiClient.LoginEvent -= this.HandleLoginEvent;
            apiClient.GetContestsEvent -= this.HandleGetContestsEvent;
            apiClient.GetContestInfoEvent -= this.HandleGetContestInfoEvent;
            apiClient.GetAttachedChatIdsEvent -= this.HandleGetAttachedChatIdsEvent;
            apiClient.GetPlayerPortraitPictureEvent -= this.HandleGetPlayerPortraitPictureEvent;
        }
        // Destroys the row textures; they are not freed otherwise.
        ClearListItems();
        base.OnDestroy();
    }

    IEnumerator DelayedStartActionsCoroutine()
    {
        // Waits one frame so loading starts after Start and the other components' Start calls have
        // run.
        yield return null;

        // Exceptions are only logged so a failed load does not end the coroutine with an unhandled
        // error.
        try
        {
            LoadListItems();
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }

        yield return null;
    }

    void OnGUI()
    {
        // The whole GUI pass is wrapped so an exception in one frame is logged and the next frame
        // draws again.
        try
        {
            ShowSearchTextField();

            // Row height: one third of the rows area, matching three items per page.
            float dh = ItemsRect.height / 3;
            float bnHeight = Screen.height * 0.065f;

            // Arrows are passed whether there are rows; the base presumably shows statusMessage
            // when there are none.
            DrawArrowsAndStatusMessage(contestItems != null && contestItems.Count > 0);

            #region draw title

            // Title column sits between the left arrow and the first row, one arrow width wide.
            Rect titleRect = new Rect(ItemsRect.x - ArrowWH, ItemsRect.y, ArrowWH, ItemsRect.height);
            GUI.DrawTexture(titleRect, titleTexture, ScaleMode.ScaleToFit);

            #endregion

            if (contestItems != null)
            {
                for (int iItem = 0; iItem < contestItems.Count; iItem++)
                {
                    ListItemWithPreview item = contestItems[iItem];

                    // Each row is stacked by index with a 1 pixel gap; e.g. with ItemsRect.height
                    // 600, row 2 starts 400 below the top and is 199 tall.
                    Rect itemRect = new Rect(
                        ItemsRect.x,
                        ItemsRect.y + dh * iItem,
                        ItemsRect.width,
                        dh - 1);
                    // Background textures and skins are created lazily on the first row drawn.
                    if (backgroundTexture == null)
                    {
                        UIUtils.LoadGUISkins("GUI/BreedingGUISkin/BreedingSkin");
                        backgroundTexture = UIUtils.TextureWithColor(new Color(0.95f, 0.95f, 0.95f));
                    }
                    if (selectedBackgroundTexture == null)
                    {
                        selectedBackgroundTexture = UIUtils.WhiteTexture;
                    }
                    // The selected row is drawn on white, the others on light grey.
                    GUI.DrawTexture(itemRect, item == selectedItem ? selectedBackgroundTexture : backgroundTexture);

                    bool chatPressed = false;
                    float bw = UIUtils.IconButtonWidthHeight * 0.5f;
                    // Chat button occupies a half-size icon square in the row's lower-left corner.
                    Rect btnRect = new Rect(itemRect.x + UIUtils.dialogMargin, itemRect.yMax - bw - UIUtils.dialogMargin, bw, bw);
                    // The chat button is tested before the whole-row button so a tap on it opens
                    // chat without also selecting the row.
                    if (item.chatId > 0 && GUI.Button(btnRect, "C", UIUtils.ButtonStyle))
                    {
                        chatPressed = true;
                        // Looks up the chat object by name each time the button is pressed.
                        ChatScript chat = GameObject.Find("Chat").GetComponent<ChatScript>();
                        if (chat != null)
                        {
                            chat.OpenPublicChatWindow(item.chatId, item.contestInfo.Title);
                        }
                    }

                    // First tap selects a row, a second tap on the already selected row acts like
                    // the main button (enter, vote or results).
                    if (!chatPressed && GUI.Button(itemRect, string.Empty, UIUtils.InvisibleButtonStyle))
                    {
                        if (selectedItem == item)
                        {
                            selectedItem = item;
                            OnEditButtonPressed();
                        }
                        else
                        {
                            selectedItem = item;
                        }
                    }

                    #region draw horse or trophy image

                    Rect aRect;
                    // Landscape screens get a preview 1.6 times as wide as the row is tall;
                    // portrait screens use a smaller one sized from the lesser of 38% of row width
                    // or height, e.g. a row 500x200 gives 76 high and about 123 wide.
                    if (Screen.width > Screen.height) 
                    {
                        aRect = new Rect 
                        (
                            itemRect.x,
                            itemRect.y,
                            itemRect.height * 1.6f,
                            itemRect.height
                        );
                    }
                    else 
                    {
                        float avatarWidth = Mathf.Min(itemRect.width * 0.38f, itemRect.height * 0.38f);

                        aRect = new Rect 
                        (
                            itemRect.x,
                            itemRect.y,
                            avatarWidth * 1.62f,
                            avatarWidth
                        );
                    }

                    if (item.previewTextureBackground != null)
                    {
                        // Solid contest colour is stretched first and the trophy image is drawn
                        // over it, cropped to fill the same rectangle.
                        GUI.DrawTexture(aRect, item.previewTextureBackground, ScaleMode.StretchToFill); 
                    }
                    if (item.previewTexture != null)
                    {
                        GUI.DrawTexture(aRect, item.previewTexture, ScaleMode.ScaleAndCrop);
                    }

                    if (item.playerAvatarTexture != null)
                    {
                        Rect playerAvatarRect;
                        // Avatar is a square 62% of row height: bottom-right in landscape,
                        // bottom-left and shrunk by two margins in portrait.
                        if (Screen.width > Screen.height)
                        {
                            var pw = itemRect.height * 0.62f;
                            playerAvatarRect = new Rect
                            (
                                itemRect.xMax - pw - UIUtils.dialogMargin,
                                itemRect.yMax - pw - UIUtils.dialogMargin,
                                pw,
                                pw
                            );
                        }
                        else
                        {
                            var pw = itemRect.height * 0.62f - 2 * UIUtils.dialogMargin;
                            playerAvatarRect = new Rect
                            (
                                itemRect.x + UIUtils.dialogMargin,
                                itemRect.yMax - pw - UIUtils.dialogMargin, 
                                pw,
                                pw
                            );
                        }

                        GUI.DrawTexture(playerAvatarRect, item.playerAvatarTexture, ScaleMode.ScaleToFit);
                    }

                    #endregion

                    float fontSizeCoeff = 0.8f;

                    #region draw title

                    // Text column starts where the preview ends and takes the rest of the row
                    // width; the title uses the top 1/2.7 of the row.
                    Rect titleTextRect = new Rect(
                        aRect.xMax,
                        itemRect.y,
                        itemRect.width - aRect.width,
                        itemRect.height / 2.7f);

                    // A new style is copied from the shared one each time so changing size and
                    // colour does not alter the shared style.
                    GUIStyle style = new GUIStyle(UIUtils.LabelStyleCentered);
                    style.normal.textColor = new Color(0.12156863f, 0.4745098f, 0.8235294f);
                    style.fontSize = Mathf.RoundToInt(style.fontSize * 1.12f);

                    GUI.Label(titleTextRect, item.contestInfo.Title, style);

                    #endregion

                    #region draw created by

                    // Creator line starts at 33% of row height and is 60% as tall as the title
                    // band.
                    Rect createdByRect = new Rect(
                        titleTextRect.x,
                        itemRect.y + itemRect.height * 0.33f,
                        titleTextRect.width,
                        titleTextRect.height * 0.6f);

                    style = new GUIStyle(UIUtils.LabelStyleCentered);
                    style.fontSize = Mathf.RoundToInt(style.fontSize * fontSizeCoeff);
                    style.normal.textColor = new Color(0.12156863f, 0.4745098f, 0.8235294f);

                    GUI.Label(createdByRect, string.Format("Created by {0}", item.contestInfo.CreatedByPlayerDisplayName), style);

                    #endregion

                    // Text inset grows with row width in GUI-scaled units; Mathf.Lerp clamps, so
                    // widths up to 300 give 0, 400 or more give ArrowWH, and 350 gives ArrowWH /
                    // 2.
                    float tm = Mathf.Lerp(0, ArrowWH, ((itemRect.width / UIUtils.GUIScale) - 300f) / 100f);

                    #region draw numAllowedControllers

                    // Horse count takes the left half of the inset text area at 58% of row height;
                    // the vote count, when there is one, takes the right half.
                    Rect numHorsesRect = new Rect(
                        titleTextRect.x + tm,
                        itemRect.y + itemRect.height * 0.58f,
                        (titleTextRect.width - 2 * tm) / 2,
                        titleTextRect.height * 0.6f);

                    style = new GUIStyle(UIUtils.LabelStyle);
                    style.fontSize = Mathf.RoundToInt(style.fontSize * fontSizeCoeff);
                    style.normal.textColor = new Color(1.0f, 0.0f, 1.0f);

                    GUI.Label(numHorsesRect, string.Format("Horses: {0} (Max {1})", item.contestInfo.NumPlayersEnteredContest, item.contestInfo.MaxPlayersAllowed), style);

                    // Votes are shown only once at least one player has voted.
                    if (item.contestInfo.NumPlayersVoted > 0)
                    {
                        Rect numVotesRect = new Rect(
                            numHorsesRect.xMax,
                            numHorsesRect.y,
                            numHorsesRect.width,
                            numHorsesRect.height);

                        style = new GUIStyle(UIUtils.LabelStyle);
                        style.alignment = TextAnchor.UpperLeft;
                        style.fontSize = Mathf.RoundToInt(style.fontSize * fontSizeCoeff);
                        style.normal.textColor = new Color(1.0f, 0.0f, 1.0f);

                        GUI.Label(numVotesRect, string.Format("Votes: {0}", item.contestInfo.NumPlayersVoted), style);
                    }

                    #endregion

                    #region draw dats

                    // Upper-case wording flags the phase that is open now: "ENTER before" while
                    // entries are open, otherwise "Event".
                    string enterDate = item.contestInfo.EnterAllowed ? TextManager.GetText("ENTER before ") : TextManager.GetText("Event ");
                    // The "f" format prints the long date with a short time, using the current
                    // culture.
                    string enterDateString = string.Format(TextManager.GetText("{0} {1}"), enterDate, item.contestInfo.EventDateTime.ToString("f"));

                    // Spans both halves plus one inset so it lines up with the horse and vote
                    // labels.
                    Rect enterDateRect = new Rect(
                        numHorsesRect.x,
                        itemRect.y + itemRect.height * 0.72f,
                        numHorsesRect.width * 2 + tm,
                        numHorsesRect.height);

                    style = new GUIStyle(UIUtils.LabelStyle);
                    style.fontSize = Mathf.RoundToInt(style.fontSize * fontSizeCoeff * 0.8f);
                    style.normal.textColor = new Color(0.0f, 0.2f, 0.6f);

                    GUI.Label(enterDateRect, enterDateString, style);

                    // Same pattern for voting: "VOTING" while voting is open, "Voting" otherwise,
                    // followed by the end of voting.
                    string voteDate = item.contestInfo.VoteAllowed ? TextManager.GetText("VOTING ") : TextManager.GetText("Voting ");
                    string voteDateString = string.Format(TextManager.GetText("{0} till {1}"), voteDate, item.contestInfo.EndVotingDateTime.ToString("f"));

                    Rect voteDateRect = new Rect(
                        enterDateRect.x,
                        itemRect.y + itemRect.height * 0.83f,
                        enterDateRect.width,
                        enterDateRect.height);

                    GUI.Label(voteDateRect, voteDateString, style);

                    #endregion

                    #region draw chat icon

                    // The chat icon is drawn after all the row's other content so it sits on top
                    // of the "C" button drawn earlier in the same rectangle.
                    if (item.chatId > 0)
                    {
                        GUI.DrawTexture(btnRect, Resources.Load(Paths.BuiltInGUITexturePath("Chat")) as Texture2D);
                    }

                    #endregion
                }

                #region draw buttons

                // Two buttons at 90% of screen height: the main one right-aligned in the rows
                // area, the middle one near its left edge with the same width.
                float btnMargin = 10 * UIUtils.GUIScale;
                float btnWidth = ItemsRect.width / 2 - btnMargin - UIUtils.dialogMargin;
                Rect editBnRect = new Rect(
                    ItemsRect.x + ItemsRect.width - btnWidth,
                    0.9f * Screen.height,
                    btnWidth,
                    bnHeight);
                Rect middleBnRect = new Rect(
                    ItemsRect.x + 2 * btnMargin,
                    0.9f * Screen.height,
                    editBnRect.width,
                    bnHeight);

                if (selectedItem != null)
                {
                    // Each button appears only when its title is non-null, i.e. when the selected
                    // contest is in a state that has that action.
                    if (!string.IsNullOrEmpty(EditButtonTitle) && GUI.Button(editBnRect, EditButtonTitle, UIUtils.BreedingButtonStyle))
                    {
                        OnEditButtonPressed();
                    }
                    if (!string.IsNullOrEmpty(MiddleButtonTitle) && GUI.Button(middleBnRect, MiddleButtonTitle, UIUtils.BreedingButtonStyle))
                    {
                        OnMiddleButtonPressed();
                    }
                }

                #endregion

                // While a page is loading, the text takes the main button's place.
                if (downloadInProgress && contestItems != null && contestItems.Count > 0)
                {
                    GUI.Label(editBnRect, TextManager.GetText("Loading..."), UIUtils.LabelStyleWhite);
                }

                if (!downloadInProgress && contestItems != null && contestItems.Count > 0)
                {
                    // Shows the 1-based range of the page, e.g. webPageIndex 2 with 2 rows gives
                    // "7 - 8".
                    GUI.Label(new Rect(ItemsRect.x, ItemsRect.yMax, ItemsRect.width, UIUtils.dialogButtonHeight), 
                        string.Format("{0} - {1}", 1 + webPageIndex * WEB_NUM_ITEMS_PER_PAGE, webPageIndex * WEB_NUM_ITEMS_PER_PAGE + contestItems.Count), 
                        UIUtils.LabelStyleRightWhite);
                }
            }

            // The back button is checked every frame regardless of loading state.
            if (MenuScriptBase.ShowBackIconButton())
            {
                DefaultGoBack();
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    protected override void LoadListItems()
    {
        // Marks loading and drops the selection before any request, so no button acts on a row
        // about to be replaced.
        downloadInProgress = true;
        selectedItem = null;

        if (string.IsNullOrEmpty(ApiClient.Token))
        {
            // Without a token it logs in first; the class name is passed as the user object so
            // HandleLoginEvent can recognise its own login and then request the list.
            apiClient.AuthenticateLocalUser(this.GetType().ToString());
        }
        else
        {
            LoadWebListItems();
        }
    }

    void LoadWebListItems()
    {
        // List mode asks for one page of contests filtered by the chosen contest state, the search
        // text and the sort order.
        if (selectedContestId == -1)
        {
            ResultSetFilter filter = new ResultSetFilter();
            filter.NumRowsPerPage = WEB_NUM_ITEMS_PER_PAGE;
            filter.PageIndex = webPageIndex;
            filter.SearchString = searchString;
            filter.SortType = (int)sortType;
            apiClient.GetContestsAsync(NavigationController.GameParams.SelectedContestStateFilter, false, false, false, false, filter);
            statusMessage = "Loading...";
        }
        else
        {
            apiClient.GetContestInfoAsync(selectedContestId);
            statusMessage = "Loading...";
        }
    }

    void HandleLoginEvent(object resp, string error, object userObject)
    {
        try
        {
            // Login results requested by other screens carry a different user object and are
            // ignored.
            if (!object.Equals(this.GetType().ToString(), userObject)) {
                return;
            }
            if (resp != null)
            {
                LoadWebListItems();
            }
            else
            {
                statusMessage = error;
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    void HandleGetContestsEvent(object resp, string error, object userObject)
    {
        try
        {
            // Processing runs as a coroutine so rows and textures are built a few per frame
            // instead of all in one GUI frame.
            StartCoroutine(HandleGetContestsEventCoroutine(resp, error, userObject));
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    IEnumerator HandleGetContestsEventCoroutine(object resp, string error, object userObject)
    {
        GetContestsResponse response = resp as GetContestsResponse;

        if (response != null)
        {
            // A short page is taken as the last one, so paging stops there; e.g. 2 contests with 3
            // per page sets maxPageIndex to the current page.
            if (response.ContestsInfo.Length < WEB_NUM_ITEMS_PER_PAGE)
            {
                maxPageIndex = webPageIndex;
            }

            // Old rows and their textures are freed before the new page is added.
            ClearListItems();

            yield return null;

            var contestIds = new List<long>();
            foreach (ContestInfoExtended contestInfo in response.ContestsInfo)
            {
                try
                {
                    // Builds the preview background from the contest's colour and the trophy image
                    // from its award numbers; each row is added even if its avatar later fails.
                    Color previewColor = new Color(
                        contestInfo.PreviewBackgroundColor.R,
                        contestInfo.PreviewBackgroundColor.G,
                        contestInfo.PreviewBackgroundColor.B);
                    Texture2D previewTextureBackground = UIUtils.TextureWithColor(previewColor);
                    Texture2D previewTexture = AwardFactory.CreateContestPreview(contestInfo.AwardTrophyNumber, contestInfo.AwardMedalNumber, contestInfo.AwardRosetteNumber, (RosetteCountries)contestInfo.AwardRosetteCountryId, true);
                    ListItemWithPreview item = new ListItemWithPreview(previewTexture, previewTextureBackground, contestInfo);
                    contestItems.Add(item);

                    contestIds.Add(contestInfo.Id);

                    try
                    {
                        // Avatar is looked up in the local cache by creator id; only on a miss is
                        // a portrait requested, with the row as user object so the response can
                        // find it.
                        item.playerAvatarTexture = LoadCachedImage(ListItemImageTypes.PlayerAvatar, contestInfo.CreatedByPlayerId.ToString());
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e);
                    }
                    if (item.playerAvatarTexture == null)
                    {
                        apiClient.GetPlayerPortraitPictureAsync(contestInfo.CreatedByPlayerId, 512, item);
                    }
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }
                // Two frames pass after each row, which spreads texture creation across frames.
                yield return null;
                yield return null;
            }
            statusMessage = string.Empty;

            // Only an empty first page gets a message; the wording depends on whether a search
            // string was used.
            if (webPageIndex == 0 && response.ContestsInfo.Length == 0)
            {
                if (string.IsNullOrEmpty(searchString))
                {
                    statusMessage = TextManager.GetText("There are no competitions to enter or vote at the moment.\nBe the first to create one and invite friends to play.");
                }
                else
                {
                    statusMessage = TextManager.GetText(string.Format("No results for '{0}'", searchString));
                }
            }

            yield return null;

            try
            {
                // One batched request fetches chat ids for every contest on the page, after all
                // rows exist so the handler can match them.
                GetAttachedChatIdsToContests(contestIds);
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }
        else
        {
            statusMessage = error;
        }

        // Loading ends on success and on error alike, which shows the range label again.
        downloadInProgress = false;

        yield return null;
    }

    /// <summary>
    /// Single-contest mode: the response is turned into one row, built the same way as a page row
    /// but without avatar or chat lookup.
    /// </summary>
    void HandleGetContestInfoEvent(object resp, string error, object userObject)
    {
        try
        {
            GetContestInfoResponse response = resp as GetContestInfoResponse;

            if (response != null)
            {
                ContestInfoExtended contestInfo = response.ContestInfo;
                Color previewColor = new Color(
                    contestInfo.PreviewBackgroundColor.R,
                    contestInfo.PreviewBackgroundColor.G,
                    contestInfo.PreviewBackgroundColor.B);
                Texture2D previewTextureBackground = UIUtils.TextureWithColor(previewColor);
                Texture2D previewTexture = AwardFactory.CreateContestPreview(contestInfo.AwardTrophyNumber, contestInfo.AwardMedalNumber, contestInfo.AwardRosetteNumber, (RosetteCountries)contestInfo.AwardRosetteCountryId, true);
                ListItemWithPreview item = new ListItemWithPreview(previewTexture, previewTextureBackground, contestInfo);
                contestItems.Add(item);

                statusMessage = string.Empty;
            }
            else
            {
                statusMessage = error;
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }

        // Set outside the try so a failed response still ends the loading state.
        downloadInProgress = false;
    }

    void ClearListItems()
    {
        try
        {
            // Selection is dropped first so OnGUI never keeps a reference to a row being emptied.
            selectedItem = null;
            if (contestItems != null)
            {
                foreach (ListItemWithPreview item in contestItems)
                {
                    try
                    {
                        // Each texture is destroyed and nulled; a failure on one row is logged and
                        // the loop goes on to the next.
                        if (item.previewTexture != null)
                        {
                            Destroy(item.previewTexture);
                            item.previewTexture = null;
                        }
                        if (item.previewTextureBackground != null)
                        {
                            Destroy(item.previewTextureBackground);
                            item.previewTextureBackground = null;
                        }
                        if (item.playerAvatarTexture != null)
                        {
                            Destroy(item.playerAvatarTexture);
                            item.playerAvatarTexture = null;
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e);
                    }
                }
                // The list object itself is kept and only emptied, so later handlers can add to
                // it.
                contestItems.Clear();
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    void OnItemSelected(ListItemWithPreview item)
    {
    }

    #endregion

    #region Edit, Use Buttons

    /// <summary>
    /// Requires selectedItem to be set; both callers check it. Enter takes precedence over vote,
    /// then results, in the same order as EditButtonTitle so the button label matches the action.
    /// </summary>
    protected void OnEditButtonPressed()
    {
        ContestInfoExtended contestInfo = selectedItem.contestInfo;
        // The selected contest is stored for the next screen and any previous result selection is
        // dropped.
        NavigationController.GameParams.SelectedContest = contestInfo;
        NavigationController.GameParams.SelectedContestResult = null;
        if (contestInfo != null)
        {
            if (contestInfo.EnterAllowed)
            {
                EnterContest(contestInfo);
            }
            else if (contestInfo.VoteAllowed)
            {
                VoteInContest(contestInfo);
            }
            else if (contestInfo.Finished)
            {
                ViewContestResults(contestInfo);
            }
        }
    }

    /// <summary>
    /// Null when the selected contest is neither open for entry, for voting nor finished, which
    /// hides the main button.
    /// </summary>
    string EditButtonTitle
    {
        get
        {
            if (selectedItem != null)
            {
                var item = selectedItem;
                if (item != null)
                {
                    if (item.contestInfo.EnterAllowed)
                    {
                        return TextManager.GetText("Enter");
                    }
                    else if (item.contestInfo.VoteAllowed)
                    {
                        return TextManager.GetText("Vote");
                    }
                    else if (item.contestInfo.Finished)
                    {
                        return TextManager.GetText("Results");
                    }
                }
            }
            return null;
        }
    }

    #endregion

    #region Select Button

    protected void OnMiddleButtonPressed()
    {
        // Stores the contest and moves to the next screen in the navigation flow; shown only for
        // contests in voting or finished.
        NavigationController.GameParams.SelectedContest = selectedItem.contestInfo;
        NavigationController.GoNext(0);
    }

    protected string MiddleButtonTitle
    {
        get
        {
            if (selectedItem != null)
            {
                ContestInfoExtended contestInfo = selectedItem.contestInfo;
                if (contestInfo != null)
                {
                    // "Watch Show" only makes sense once entries are in, so it is offered while
                    // voting or after the end.
                    if (contestInfo.VoteAllowed || contestInfo.Finished)
                    {
                        return TextManager.GetText("Watch Show");
                    }
                }
            }
            return null;
        }
    }

    #endregion

    /// <summary>
    /// Leaves this menu for the entry game: sets the game type, frees row textures, forces a
    /// garbage collection, resets the menu path and reloads the current scene.
    /// </summary>
    private void EnterContest(ContestInfoExtended contestInfo)
    {
        NavigationController.GameParams.SelectedContest = contestInfo;

        NavigationController.GameParams.SelectedGameType = GameTypes.EnterHorseShow;
        ClearListItems();
        System.GC.Collect();
        MenuNavigationPath.NavigationPath.Reset();
        NavigationController.LoadCurrentScene(true);
    }

    private void VoteInContest(ContestInfoExtended contestInfo)
    {
        NavigationController.GameParams.SelectedContest = contestInfo;

        // Voting and results both open the entries list on this same object; it reads the contest
        // from GameParams and keeps a link back to this menu.
        ListContestEntriesForVotingMenuScript vw = this.gameObject.AddComponent<ListContestEntriesForVotingMenuScript>();
        vw.parentScript = this;
    }

    private void ViewContestResults(ContestInfoExtended contestInfo)
    {
        NavigationController.GameParams.SelectedContest = contestInfo;

        ListContestEntriesForVotingMenuScript vw = this.gameObject.AddComponent<ListContestEntriesForVotingMenuScript>();
        vw.parentScript = this;
    }

    public override TextAnchor TitleAlignment { get { return TextAnchor.MiddleCenter; } }

    /// <summary>
    /// Every contest id is sent as a contest-comments chat request in one call.
    /// </summary>
    private void GetAttachedChatIdsToContests(List<long> contestIds)
    {
        List<AttachedChatIdInfo> infos = new List<AttachedChatIdInfo>();
        foreach (long id in contestIds)
        {
            AttachedChatIdInfo info = new AttachedChatIdInfo();
            info.ChatType = ChatTypes.ContestComments;
            info.LongId = id;
            infos.Add(info);
        }

        apiClient.GetAttachedChatIdsAsync(infos.ToArray());
    }

    void HandleGetAttachedChatIdsEvent(object resp, string error, object userObject)
    {
        try
        {
            var response = resp as GetAttachedChatIdsResponse;
            if (response != null)
            {
                // Matches each returned id against every row by contest id; rows without a match
                // keep chatId 0 and get no chat button.
                foreach (AttachedChatIdInfo info in response.Info)
                {
                    foreach (ListItemWithPreview item in contestItems)
                    {
                        if (item.contestInfo.Id == info.LongId)
                        {
                            item.chatId = info.ChatId;
                        }
                    }
                }
            }
            else
            {
                Debug.Log(error);
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    void HandleGetPlayerPortraitPictureEvent(object resp, string error, object userObject)
    {
        try
        {
            var response = resp as GetPlayerPortraitPictureResponse;
            if (response != null && response.PortraitPicture != null)
            {
                // The row comes back through the user object set when the portrait was requested.
                var item = userObject as ListItemWithPreview;
                if (item != null)
                {
                    // Texture is built from the returned bytes and the bytes are written to the
                    // cache under the creator id, so the next page load finds it locally.
                    item.playerAvatarTexture = TextureLoader.CreateLinearTexture(response.PortraitPicture, true);
                    try
                    {
                        SaveCachedImageAsync(ListItemImageTypes.PlayerAvatar, item.contestInfo.CreatedByPlayerId.ToString(), response.PortraitPicture);
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e);
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }
}
