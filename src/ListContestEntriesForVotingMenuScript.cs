/*
 * Shows a paged grid of entries for the selected contest and lets the user open an entry's
 * pedigree, vote for it, buy it when it is for sale, or open its comment chat. Start subscribes to
 * the api client's events and defers LoadListItems by one frame. If there is no token yet,
 * LoadListItems logs in first, and the login handler then requests the page. The contest results
 * handler rebuilds the item list, asks for each entry's preview picture, then sends one batch
 * request for sale data and one for chat ids; those responses are matched back onto items by horse
 * id. OnGUI redraws every frame from the shared fields (items, selectedItem, pedigreeGUI, voting
 * and the status texts), and a vote response reloads the whole page.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
public class ListContestEntriesForVotingMenuScript : ListItemsScriptBase
{
    /// <summary>
    /// Component added to this game object while a pedigree is shown. While it is non-null, the
    /// Vote button can appear and Back closes the dialog instead of leaving the menu.
    /// </summary>
    private PedigreeGUI pedigreeGUI = null;
    /// <summary>
    /// True from vote submission until the next results response or a failed vote response; while
    /// it is true EditButtonTitle returns null.
    /// </summary>
    private bool voting = false;
    /// <summary>
    /// Blocks a second portrait request while one is pending; ShowPedigree and the portrait handler
    /// clear it.
    /// </summary>
    private bool showPedigreeInProgress = false;
    /// <summary>
    /// -1 means no vote has been cast while the current dialog was open. It holds the voted
    /// result's Id until the pedigree dialog reports HideDialog, and it picks between "Tap to vote"
    /// and "Thanks for voting!".
    /// </summary>
    private long votedListItemId = -1;
    /// <summary>
    /// Entries of the current page only, in server order; a cell at row r and column c shows
    /// items[r * NumColumns + c].
    /// </summary>
    private List<ListItemWithPreview> items;
    /// <summary>
    /// Last tapped cell; while it is set, the bottom row shows the Vote and Buy buttons instead of
    /// smallStatusMessage.
    /// </summary>
    private ListItemWithPreview selectedItem = null;
    /// <summary>
    /// Centered text under the grid, drawn only when no cell is selected.
    /// </summary>
    private string smallStatusMessage = string.Empty;

    /// <summary>
    /// If not assigned, it is loaded from the built-in "Voted" GUI texture the first time a voted
    /// entry is drawn.
    /// </summary>
    public Texture2D votedByMeTexture;


    /// <summary>
    /// One grid cell: a contest result plus the textures and data that separate asynchronous
    /// responses fill in later. ClearListItems destroys previewTexture and portraitTexture.
    /// </summary>
    private class ListItemWithPreview
    {
        public Texture2D previewTexture;
        public Texture2D portraitTexture;
        public Texture2D medalTexture;
        public Texture2D rosetteTexture;
        public Texture2D trophyTexture;
        public EvviTor.ContestResult contestResult;
        public EvviTor.HorseSaleData saleData;
        /// <summary>
        /// Stays 0 until the attached chat ids response matches this horse; only values above zero
        /// show the chat button.
        /// </summary>
        public long chatId;

        public ListItemWithPreview()
        {
        }

        public ListItemWithPreview(Texture2D previewTexture, EvviTor.ContestResult contestResult)
        {
            this.previewTexture = previewTexture;
            this.contestResult = contestResult;
        }
    }

    /// <summary>
    /// Page size for requests equals the number of visible cells, so it is 4 or 6 and follows the
    /// current screen shape.
    /// </summary>
    protected override int WEB_NUM_ITEMS_PER_PAGE
    {
        get
        {
            return NumRows * NumColumns; 
        }
    }

    private int NumRows
    {
        get
        {
            // Aspect ratio picks the rows: 1024x768 gives 1.33, which is below 1.45, so 3 rows and
            // 6 items per page; 1920x1080 gives 1.78, so 2 rows and 4 items per page.
            if (Screen.width / (1.0f * Screen.height) < 1.45f)
            {
                return 3;
            }
            return 2;
        }
    }

    private int NumColumns
    {
        get
        {
            return 2; 
        }
    }

    protected Rect DialogRect
    {
        get
        {
            // Centered dialog at 82% of the width and 88% of the height; a 1000x800 screen gives
            // an 820x704 rect at (90, 48).
            float dlgHeight = Screen.height * 0.88f;
            float dlgWidth = Screen.width * 0.82f;
            float left = (Screen.width - dlgWidth) / 2.0f;
            float top = (Screen.height - dlgHeight) / 2.0f;
            Rect r = new Rect(left, top, dlgWidth, dlgHeight);
            return r;
        }
    }

    protected float ArrowWH
    {
        get
        {
            // Arrow size scales with the dialog height through the base class factor vStep.
            return vStep * DialogRect.height; 
        }
    }
                    
    protected Rect ItemsRect
    {
        get
        {
            Rect r = DialogRect;
            // Reserves a strip at the bottom for a dialog button plus a margin, and insets the
            // grid by one arrow width on each side.
            float itemsHeight = r.height - UIUtils.dialogButtonHeight - UIUtils.dialogMargin;
            Rect rItems = new Rect(r.x + ArrowWH, r.y, r.width - 2.0f * ArrowWH, itemsHeight);
            return rItems;
        }
    }

    protected override Rect LeftArrowRect 
    {
	    get 
        {
            Rect rItems = ItemsRect; 
            // Places the arrow outside the grid by its own width plus four margins, at 40% of the
            // dialog height.
            Rect r = new Rect(rItems.x - ArrowWH - 4.0f * UIUtils.dialogMargin, DialogRect.y + 0.4f * DialogRect.height, ArrowWH, ArrowWH);
            return r;
	    }
    }

    protected override Rect RightArrowRect 
    {
	    get 
        {
            Rect rItems = ItemsRect; 
            // Mirrors the left arrow, starting four margins past the grid's right edge.
            Rect r = new Rect(rItems.xMax + 4.0f * UIUtils.dialogMargin, DialogRect.y + 0.4f * DialogRect.height, ArrowWH, ArrowWH);
            return r;
	    }
    }

    private int NumListItems
    {
        get
        {
            // items is null before Start has run.
            if (items == null)
            {
                return 0;
            }
            return items.Count; 
        }
    }

    private void Start()
    {
        base.Start();

        // Each handler added here is removed again in OnDestroy, which checks that apiClient is
        // not null.
        apiClient.LoginEvent += HandleLoginEvent;
        apiClient.GetContestResultsEvent += HandleGetContestResultsEvent;
        apiClient.GetHorsesSaleDataEvent += HandleGetHorsesSaleDataEvent;
        apiClient.SubmitContestVoteEvent += HandleSubmitContestVoteEvent;
        apiClient.GetAttachedChatIdsEvent += HandleGetAttachedChatIdsEvent;
        apiClient.GetHorsePortraitPictureEvent += HandleGetHorsePortraitPictureEvent;
        apiClient.GetHorsePreviewPictureEvent += HandleGetHorsePreviewPictureEvent;

        // The list exists before the first load so the response handlers can add to it.
        items = new List<ListItemWithPreview>();

        TakeSnapshotScript snapshotScript = Camera.main.transform.GetComponent<TakeSnapshotScript>();
        if (snapshotScript != null)
        {
            snapshotScript.verticalPosition = 2.0f;
            snapshotScript.enabled = true;
        }

        // Results are requested sorted by id.
        sortType = SortTypes.Id;

        // The first load runs in a coroutine one frame later.
        StartCoroutine(DelayedStartActionsCoroutine());


    }

    private void OnDestroy()
    {
        // Stopping coroutines first prevents the results coroutine from adding items after the
        // list has been cleared below.
        StopAllCoroutines();

        if (apiClient != null)
        {
            apiClient.LoginEvent -= HandleLoginEvent;
            apiClient.GetContestResultsEvent -= HandleGetContestResultsEvent;
            apiClient.GetHorsesSaleDataEvent -= HandleGetHorsesSaleDataEvent;
            apiClient.SubmitContestVoteEvent -= HandleSubmitContestVoteEvent;
            apiClient.GetAttachedChatIdsEvent -= HandleGetAttachedChatIdsEvent;
            apiClient.GetHorsePortraitPictureEvent -= HandleGetHorsePortraitPictureEvent;
            apiClient.GetHorsePreviewPictureEvent -= HandleGetHorsePreviewPictureEvent;
        }
        if (pedigreeGUI != null)
        {
            // PedigreeGUI is told not to destroy the shared textures (see ShowPedigree), so
            // ClearListItems releases them here.
            Destroy(pedigreeGUI);
        }
        ClearListItems();
        base.OnDestroy();
    }

    private System.Collections.IEnumerator DelayedStartActionsCoroutine()
    {
        // Defers LoadListItems to the frame after Start returns.
        yield return null;
        try
        {
            // Errors during loading are logged and not rethrown.
            LoadListItems();
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
        yield return null;
    }

    private void ClearListItems()
    {
        try
        {
            // Selection is dropped because it would point to an item being removed.
            selectedItem = null;
            if (items != null)
            {
                foreach (ListItemWithPreview item in items)
                {
                    // Per-item try block: a failure on one item still lets the others be released.
                    try
                    {
                        if (item.previewTexture != null)
                        {
                            Destroy(item.previewTexture);
                            item.previewTexture = null;
                        }
                        if (item.portraitTexture != null)
                        {
                            Destroy(item.portraitTexture);
                            item.portraitTexture = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.Log(ex);
                    }
                }
                // The same list instance is emptied and reused.
                items.Clear();
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }


    private void OnGUI()
    {
        try
        {
            // Height of the bottom button and label row, 6.5% of the screen height.
            float ysize = Screen.height * 0.065f;


            // Page arrows are drawn only when the page has entries.
            DrawArrowsAndStatusMessage(items != null && items.Count > 0);

            int colsCount = NumColumns;
            float itemWidth = ItemsRect.width / colsCount;
            float itemHeight = ItemsRect.height / (NumRows);

            // Row count is the page size divided by columns. The break only leaves the column
            // loop, so every later row breaks at once too.
            for (int r = 0; r < (WEB_NUM_ITEMS_PER_PAGE / colsCount); r++)
            {
                for (int c = 0; c < colsCount; c++)
                {
                    // With 2 columns, row 1 column 0 maps to index 2.
                    int itemIndex = r * colsCount + c;
                    if (itemIndex >= NumListItems)
                    {
                        break;
                    }
                    ListItemWithPreview listItem = items[itemIndex];

                    Rect cellRect = new Rect(ItemsRect.x + c * itemWidth, ItemsRect.y + itemHeight * r, itemWidth, itemHeight);
                    if (listItem.previewTexture != null)
                    {
                        GUI.DrawTexture(cellRect, listItem.previewTexture, ScaleMode.ScaleAndCrop);
                    }

                    // Overlays scale with cell height: the medal is 45% at the top left; the
                    // rosette is 50% at the top right with a fifth of it past the right edge; the
                    // trophy is 70% at the bottom right, its left edge 1.2 sizes from the right
                    // edge.
                    float medalImageWH = cellRect.height * 0.45f;
                    if (listItem.medalTexture != null)
                    {
                        GUI.DrawTexture(new Rect(cellRect.x, cellRect.y, medalImageWH, medalImageWH), listItem.medalTexture, ScaleMode.ScaleToFit);
                    }

                    float rosetteImageWH = cellRect.height * 0.5f;
                    if (listItem.rosetteTexture != null)
                    {
                        GUI.DrawTexture(new Rect(cellRect.xMax - rosetteImageWH * 0.8f, cellRect.y, rosetteImageWH, rosetteImageWH), 
                            listItem.rosetteTexture, ScaleMode.ScaleToFit);
                    }

                    float trophyImageWH = cellRect.height * 0.7f;
                    if (listItem.trophyTexture != null)
                    {
                        GUI.DrawTexture(new Rect(cellRect.xMax - trophyImageWH * 1.2f, cellRect.yMax - trophyImageWH, trophyImageWH, trophyImageWH), 
                            listItem.trophyTexture, ScaleMode.ScaleToFit);
                    }

                    bool currentCellSelected = false;
                    float btnImageWH = UIUtils.IconButtonWidthHeight * 0.5f;
                    Rect buttonRect = new Rect(cellRect.x + UIUtils.dialogMargin, cellRect.yMax - btnImageWH - UIUtils.dialogMargin, btnImageWH, btnImageWH);
                    // The chat button is handled before the full-cell invisible button, and the
                    // flag keeps the same click from also selecting the cell. Its icon is drawn
                    // later so it sits on top.
                    if (listItem.chatId > 0 && GUI.Button(buttonRect, "C", UIUtils.ButtonStyle))
                    {
                        currentCellSelected = true;
                        ChatScript chatScript = GameObject.Find("Chat").GetComponent<ChatScript>();
                        if (chatScript != null)
                        {
                            chatScript.OpenPublicChatWindow(listItem.chatId, listItem.contestResult.HorseName);
                        }
                    }

                    // Tapping anywhere else in the cell selects it and starts loading its
                    // pedigree.
                    if (!currentCellSelected && GUI.Button(cellRect, string.Empty, UIUtils.InvisibleButtonStyle))
                    {
                        selectedItem = listItem;
                        OnListItemSelected(listItem);
                    }

                    // The voted marker is a fixed 96 pixels whatever the screen size.
                    float btnSize = 96;

                    string title = string.Empty;
                    // Rank is shown only from 1 to int.MaxValue - 1, giving for example "3. Name
                    // (12 votes)"; a zero vote count is omitted.
                    if (listItem.contestResult.Rank > 0 && listItem.contestResult.Rank < int.MaxValue)
                    {
                        title += string.Format("{0}. ", listItem.contestResult.Rank);
                    }
                    title += listItem.contestResult.HorseName;
                    if (listItem.contestResult.NumVotes > 0)
                    {
                        title += string.Format(" ({0} votes)", listItem.contestResult.NumVotes);
                    }
                    if (!String.IsNullOrEmpty(title))
                    {
                        GUI.Label(new Rect(cellRect.x + 2 * UIUtils.dialogMargin, cellRect.y + UIUtils.dialogMargin, 
                            cellRect.width - 4 * UIUtils.dialogMargin, UIUtils.dialogButtonHeight), title, UIUtils.LabelStyleWhite);
                    }

                    if (listItem.contestResult.VotedByMe)
                    {
                        if (votedByMeTexture == null)
                        {
                            votedByMeTexture = (Texture2D)Resources.Load(Paths.BuiltInGUITexturePath("Voted"));
                        }
                        GUI.DrawTexture(new Rect(cellRect.xMax - btnSize - UIUtils.dialogMargin, 
                            cellRect.yMax - btnSize - UIUtils.dialogMargin, btnSize, btnSize),
                            votedByMeTexture, ScaleMode.ScaleToFit);
                    }

                    if (listItem.saleData != null && listItem.saleData.ForSale)
                    {
                        // Price uses group separators, so 12500 becomes "Coins 12,500" in cultures
                        // that use commas; zero or less shows "Free".
                        string saleText = listItem.saleData.Price > 0 ? string.Format("Coins {0:n0}", listItem.saleData.Price) : "Free";
                        GUI.Label(new Rect(cellRect.x + 2 * UIUtils.dialogMargin, cellRect.yMax - UIUtils.dialogMargin - UIUtils.dialogButtonHeight, 
                            UIUtils.dialogButtonWidth, UIUtils.dialogButtonHeight), saleText, UIUtils.LabelStyleWhite);
                    }

                    if (listItem.chatId > 0)
                    {
                        // Drawn after the button so the icon appears over it.
                        GUI.DrawTexture(buttonRect, (Texture2D)Resources.Load(Paths.BuiltInGUITexturePath("Chat")));
                    }
                }
            }

            // Voting...
            if (voting)
            {
                // Later assignments in the same frame win: if no pedigree is open and the contest
                // is running, this text is replaced by the tap or thanks message.
                smallStatusMessage = "Voting...";

            }


            List<Rect> resRects; 

            if (pedigreeGUI == null)
            {
                if (!NavigationController.GameParams.SelectedContest.Finished && NumListItems > 0)
                {
                    if (votedListItemId == -1)
                    {
                        smallStatusMessage = "Tap to vote";
                    }
                    else
                    {
                        smallStatusMessage = "Thanks for voting!";
                    }
                }

            }
            else
            {
                // Draws the open dialog. HideDialog closes it and resets votedListItemId so "Tap
                // to vote" shows again.
                BreedingMenuCommand listMenuCommand = pedigreeGUI.Draw(out resRects);
                if (listMenuCommand == BreedingMenuCommand.HideDialog) 
                {
                    votedListItemId = -1;
                    Destroy(pedigreeGUI);
                    pedigreeGUI = null;
                    selectedItem = null;
                }
            }

            // Bottom row is half the grid width, centered under it, at 90% of the screen height.
            float dlgButtonWidth = ItemsRect.width / 2 - UIUtils.dialogMargin;
            Rect rDlg = new Rect(ItemsRect.x + (ItemsRect.width - dlgButtonWidth) / 2, 0.9f * Screen.height, dlgButtonWidth, ysize);

            if (selectedItem != null)
            {
                // The Vote button appears only when EditButtonTitle returns text.
                if (!string.IsNullOrEmpty(EditButtonTitle) && GUI.Button(rDlg, EditButtonTitle, UIUtils.BreedingButtonStyle))
                {
                    OnEditButtonPressed();
                }

                if (selectedItem.saleData != null && selectedItem.saleData.ForSale)
                {

                    float breedingIconSize = UIUtils.IconButtonWidthHeight;
                    string buyLabel = selectedItem.saleData.Price > 0 ? string.Format("Buy!\nCoins\n{0:n0}", selectedItem.saleData.Price) : "Get for free!";
                    // The Buy button is two icons wide and starts one icon before the grid's right
                    // edge, at 84% of the screen height.
                    Rect rBuy = new Rect(ItemsRect.xMax - breedingIconSize, 0.84f * Screen.height, breedingIconSize * 2, breedingIconSize);

                    if (GUI.Button(rBuy, buyLabel, UIUtils.BreedingButtonStyle))
                    {
                        // The stored pedigree supplies gender and growth for the purchase menu.
                        Pedigree pedigree = (Pedigree)SerializationUtils.Deserialize(typeof(Pedigree), selectedItem.contestResult.Horse.Pedigree);
                        // The purchase menu is added as a component on this object and receives a
                        // back-reference through parentScript.
                        BreedingPurchaseHorseMenuScript bps = gameObject.AddComponent<BreedingPurchaseHorseMenuScript>();
                        bps.horseId = new Guid(selectedItem.contestResult.HorseId);
                        bps.horseName = selectedItem.contestResult.HorseName;
                        bps.gender = pedigree.gender;
                        bps.growth = pedigree.growth;
                        bps.price = selectedItem.saleData.Price;
                        bps.contestId = selectedItem.contestResult.ContestId;
                        bps.parentScript = this;

                        // Closes any open pedigree and drops the selection so the purchase menu is
                        // not covered.
                        if (pedigreeGUI != null)
                        {
                            Destroy(pedigreeGUI);
                            pedigreeGUI = null;
                            selectedItem = null;
                        }
                    }
                }
            }
            else
            {
                GUI.Label(rDlg, smallStatusMessage, UIUtils.LabelStyleCenteredWhite);
            }

            // Range label for the page: page index 2 with page size 6 and 4 items shows "13 - 16".
            if (!downloadInProgress && items != null && items.Count > 0)
            {
                GUI.Label(new Rect(ItemsRect.x, rDlg.y + UIUtils.dialogMargin, ItemsRect.width, UIUtils.dialogButtonHeight), 
                    String.Format("{0} - {1}", webPageIndex * WEB_NUM_ITEMS_PER_PAGE + 1, webPageIndex * WEB_NUM_ITEMS_PER_PAGE + items.Count), UIUtils.LabelStyleRightWhite);
            }

            // Back closes an open pedigree first; only a press with no pedigree open leaves the
            // menu.
            if (ShowBackIconButton())
            {
                if (pedigreeGUI != null)
                {
                    Destroy(pedigreeGUI);
                    pedigreeGUI = null;
                    selectedItem = null;
                }
                else
                {
                    DefaultGoBack();
                }
            }
        }
        catch (Exception ex)
        {
            // Drawing errors are logged, and the next frame draws again.
            Debug.Log(ex);
        }

    }

    protected override void LoadListItems()
    {
        try
        {
            // Without a token, it logs in with this type's name as userObject; HandleLoginEvent
            // checks that name and then calls LoadWebListItems.
            if (string.IsNullOrEmpty(ApiClient.Token))
            {
                apiClient.AuthenticateLocalUser(this.GetType().ToString());
            }
            else
            {
                LoadWebListItems();
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }


    }

    private void LoadWebListItems()
    {



        EvviTor.ResultSetFilter filter = new EvviTor.ResultSetFilter();
        // Filter uses the base class paging, search and sort state; page size equals the visible
        // cell count.
        filter.NumRowsPerPage = (int)WEB_NUM_ITEMS_PER_PAGE;
        filter.PageIndex = webPageIndex;
        filter.SearchString = this.searchString;
        filter.SortType = (int)(this.sortType);
        // Requests results for the contest held in
        // NavigationController.GameParams.SelectedContest.
        apiClient.GetContestResultsAsync(NavigationController.GameParams.SelectedContest.Id, true, false, false, filter);

        statusMessage = TextManager.GetText("Loading...");
        smallStatusMessage = statusMessage;

        // While this is true the range label is hidden; the results coroutine clears it.
        downloadInProgress = true;
    }

    void HandleLoginEvent(object resp, string error, object userObject)
    {
        try
        {
            if (resp != null)
            {
                // Ignores login responses whose userObject is not this type's name.
                if (!object.Equals(this.GetType().ToString(), userObject))
                {
                    return;
                }
                LoadWebListItems();
            }
            else
            {
                statusMessage = error;
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }

    }

    void HandleGetContestResultsEvent(object resp, string error, object userObject)
    {
        try
        {
            // The response is handled in a coroutine so entry setup is spread over several frames.
            StartCoroutine(HandleGetContestResultsEventCoroutine(resp, error, userObject));
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }

    }

    System.Collections.IEnumerator HandleGetContestResultsEventCoroutine(object resp, string error, object userObject)
    {
        // Resets the vote state and empties the page before the first yield, so the grid is blank
        // while the new entries are added.
        voting = false;
        statusMessage = string.Empty;
        smallStatusMessage = string.Empty;
        ClearListItems();
        yield return null;

        EvviTor.GetContestResultsResponse response = resp as EvviTor.GetContestResultsResponse;
        if (response != null)
        {
            // A page shorter than the page size marks the current index as maxPageIndex; for
            // example, 4 results with a page size of 6.
            if (response.Results.Length < WEB_NUM_ITEMS_PER_PAGE)
            {
                maxPageIndex = webPageIndex;
            }

            var horseIds = new List<Guid>();

            foreach (var result in response.Results)
            {
                try
                {
                    // Each entry starts without a preview; GetHorsePreview fills it at once from
                    // the cache or requests it.
                    ListItemWithPreview cell = new ListItemWithPreview(null, result);
                    GetHorsePreview(cell);
                    items.Add(cell);

                    horseIds.Add(new Guid(result.HorseId));

                }
                catch (Exception ex)
                {
                    Debug.Log(ex);
                }
                // Two frames pass between entries, spreading cache reads and texture creation.
                yield return null;
                yield return null;
            }
            try
            {
                if (horseIds.Count > 0) 
                {
                    // One sale data request covers the whole page; an empty page sends none.
                    apiClient.GetHorsesSaleDataAsync(horseIds.ToArray());
                }
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
            }
            yield return null;

            try
            {
                // Chat ids for all horses on the page are requested together.
                GetAttachedChatIdsToHorses(horseIds);
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
            }
            if (pedigreeGUI != null)
            {
                // Removes any pedigree dialog left over from before the reload, such as the one
                // open while voting.
                DestroyImmediate(pedigreeGUI);
                pedigreeGUI = null;
            }

            if (response.Results.Length == 0)
            {
                // An empty page shows "End of results" in place of the loading text.
                smallStatusMessage = "End of results";
            }


        }
        else
        {
            statusMessage = error;
        }


        // Reached on success and on error, so the range label comes back in either case.
        downloadInProgress = false;

    }

    void HandleGetHorsesSaleDataEvent(object resp, string error, object userObject)
    {
        // Matches sale data to items by horse id text; when several entries match, the last one
        // wins.
        EvviTor.GetHorsesSaleDataResponse response = resp as EvviTor.GetHorsesSaleDataResponse;
        if (response != null)
        {
            foreach (var listItem in items) 
            {
                foreach (var saleData in response.SaleData) 
                {
                    // String.Equals is ordinal and case-sensitive, so only identical id text
                    // matches.
                    if (String.Equals(listItem.contestResult.HorseId, saleData.HorseId)) 
                    {
                        listItem.saleData = saleData;
                    }
                }
            }
        }
        else
        {
            statusMessage = error;
        }

    }

    void HandleSubmitContestVoteEvent(object resp, string error, object userObject)
    {
        try
        {
            // A successful vote reloads the page, which refreshes vote counts and VotedByMe; a
            // failure shows the error and re-enables voting.
            EvviTor.SubmitContestVoteResponse response = resp as EvviTor.SubmitContestVoteResponse;
            if (response != null)
            {
                try
                {
                    if (pedigreeGUI != null)
                    {
                        Destroy(pedigreeGUI);
                        pedigreeGUI = null;
                    }
                }
                catch (Exception ex)
                {
                    Debug.Log(ex);
                }

                LoadListItems();

            }
            else
            {
                statusMessage = error;
                voting = false;
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }


    }

    protected string Title 
	{
		get 
        {
            return NavigationController.GameParams.SelectedContest.Title;
		}
	}

    protected string EditButtonTitle
    {
        get 
        {
            // An entry the user already voted for gets no Vote button.
            if (selectedItem != null)
            {
                EvviTor.ContestResult result = selectedItem.contestResult;
                if (result != null && result.VotedByMe)
                {
                    return null;
                }
            }
            // Vote is offered only for an unfinished contest, with a pedigree open, entries
            // present and no vote pending.
            if (!NavigationController.GameParams.SelectedContest.Finished && pedigreeGUI != null && NumListItems > 0 && !voting)
            {
                return TextManager.GetText("Vote");
            }
            return null;
        }
    }

    protected void OnEditButtonPressed() 
    {
        // Clearing selectedItem swaps the bottom row back to the status label, which then reads
        // "Voting...".
        voting = true;
        EvviTor.ContestResult result = selectedItem.contestResult;
        votedListItemId = result.Id;
        apiClient.SubmitContestVoteAsync(NavigationController.GameParams.SelectedContest.Id, new Guid(result.HorseId));
        selectedItem = null;
    }

    /// <summary>
    /// Same choice as the back icon in OnGUI, but the selection is left as it is.
    /// </summary>
    protected void OnBackButtonPressed() 
    {
        if (pedigreeGUI != null)
        {
            Destroy(pedigreeGUI);
            pedigreeGUI = null;
        }
        else
        {
            DefaultGoBack();
        }
	}

    private void OnListItemSelected(ListItemWithPreview listItem)
    {
        // Taps are ignored while a portrait is still loading.
        if (!showPedigreeInProgress)
        {
            showPedigreeInProgress = true;
            GetHorsePortraitAndShowPedigree(listItem);
        }
    }

    private void ShowPedigree(EvviTor.ContestResult entry, Texture2D portraitPicture, Texture2D previewPicture)
    {
        Pedigree pedigree = (Pedigree)SerializationUtils.Deserialize(typeof(Pedigree), entry.Horse.Pedigree);

        // Removes any PedigreeGUI already on this object before adding a new one.
        pedigreeGUI = gameObject.GetComponent<PedigreeGUI>();
        if (pedigreeGUI != null)
        {
            Destroy(pedigreeGUI);
        }
        pedigreeGUI = gameObject.AddComponent<PedigreeGUI>();

        pedigreeGUI.pedigree = pedigree;
        pedigreeGUI.currentAnimalPortraitPhoto = portraitPicture;
        pedigreeGUI.currentAnimalPreviewPhoto = previewPicture;

        // Textures remain owned by the list item, and ClearListItems destroys them.
        pedigreeGUI.destroyPortraitAndPreviewTexturesOnDestroy = false;
        pedigreeGUI.solidBackground = true; 
        showPedigreeInProgress = false;
    }

    private void GetAttachedChatIdsToHorses(List<Guid> horseIds)
    {
        // Sends one info per horse, using the Guid's default string form and the HorseComments
        // chat type.
        EvviTor.AttachedChatIdInfo[] infos = (from h in horseIds select new EvviTor.AttachedChatIdInfo 
            { GuidId = h.ToString(), ChatType = EvviTor.ChatTypes.HorseComments }).ToArray();
        apiClient.GetAttachedChatIdsAsync(infos);
    }

    private void HandleGetAttachedChatIdsEvent(object resp, string error, object userObject)
    {
        try
        {
            EvviTor.GetAttachedChatIdsResponse response = resp as EvviTor.GetAttachedChatIdsResponse;

            if (response != null)
            {
                foreach (var info in response.Info)
                {
                    foreach (var listItem in items)
                    {
                        // Sets chatId on every item whose HorseId text matches the returned GuidId
                        // exactly.
                        if (string.Equals(listItem.contestResult.HorseId, info.GuidId))
                        {
                            listItem.chatId = info.ChatId;
                        }
                    }
                }
            }
            else
            {
                Debug.Log(error);
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }


    }

    private void GetHorsePortraitAndShowPedigree(ListItemWithPreview item)
    {
        showPedigreeInProgress = true;
        Guid horseId = new Guid(item.contestResult.HorseId);
        // An empty id sends no request and shows no pedigree.
        if (horseId != Guid.Empty)
        {
            Texture2D cachedPicture = null; 
            try
            {
                // A cache read error is treated as a miss and leads to a server request.
                cachedPicture = LoadCachedImage(ListItemImageTypes.HorsePortraitPicture, horseId.ToString());
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
            }
            if (cachedPicture == null)
            {
                // The item is passed as userObject so the response handler knows which cell to
                // update.
                apiClient.GetHorsePortraitPictureAsync(horseId, item);
            }
            else
            {
                item.portraitTexture = cachedPicture;
                ShowPedigree(item.contestResult, item.portraitTexture, item.previewTexture);
                showPedigreeInProgress = false;
            }
        }

    }

    private void HandleGetHorsePortraitPictureEvent(object resp, string error, object userObject)
    {
        try
        {
            EvviTor.GetHorsePortraitPictureResponse response = resp as EvviTor.GetHorsePortraitPictureResponse;
            ListItemWithPreview listItem = userObject as ListItemWithPreview;

            if (listItem != null)
            {
                if (response != null)
                {
                    // Any previous portrait is destroyed before it is replaced.
                    if (listItem.portraitTexture != null)
                    {
                        Destroy(listItem.portraitTexture);
                        listItem.portraitTexture = null;
                    }

                    if (response.PortraitPicture != null)
                    {
                        listItem.portraitTexture = ListItemsMenuUtils.CreatePreviewTexture(response.PortraitPicture);
                        try
                        {
                            // Saves the raw picture bytes under the horse id so the next selection
                            // reads them from the cache.
                            SaveCachedImageAsync(ListItemImageTypes.HorsePortraitPicture, listItem.contestResult.HorseId, response.PortraitPicture);
                        }
                        catch (Exception ex)
                        {
                            Debug.Log(ex);
                        }
                    }
                }
                else
                {
                    Debug.Log(error);
                }
            }
            // The pedigree opens even if the picture was missing or the request failed, using
            // whatever textures the item has.
            ShowPedigree(listItem.contestResult, listItem.portraitTexture, listItem.previewTexture);
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
        // Cleared after exceptions too, so later taps still work.
        showPedigreeInProgress = false;
    }

    private void GetHorsePreview(ListItemWithPreview item)
    {
        // Same cache-or-request pattern as the portrait, but a found preview also loads the award
        // overlays.
        Guid horseId = new Guid(item.contestResult.HorseId);
        if (horseId != Guid.Empty)
        {
            Texture2D cachedPicture = null; 
            try
            {
                cachedPicture = LoadCachedImage(ListItemImageTypes.HorsePreviewPicture, horseId.ToString());
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
            }
            if (cachedPicture == null)
            {
                apiClient.GetHorsePreviewPictureAsync(horseId, item);
            }
            else
            {
                item.previewTexture = cachedPicture;
                AddResultsToPreview(item);
            }
        }
    }

    private void HandleGetHorsePreviewPictureEvent(object resp, string error, object userObject)
    {
        try
        {
            EvviTor.GetHorsePreviewPictureResponse response = resp as EvviTor.GetHorsePreviewPictureResponse;
            ListItemWithPreview listItem = userObject as ListItemWithPreview;

            if (listItem != null)
            {
                if (response != null)
                {
                    if (listItem.previewTexture != null)
                    {
                        Destroy(listItem.previewTexture);
                        listItem.previewTexture = null;
                    }

                    if (response.PreviewPicture != null)
                    {
                        listItem.previewTexture = ListItemsMenuUtils.CreatePreviewTexture(response.PreviewPicture);
                        try
                        {
                            SaveCachedImageAsync(ListItemImageTypes.HorsePreviewPicture, listItem.contestResult.HorseId, response.PreviewPicture);
                        }
                        catch (Exception ex)
                        {
                            Debug.Log(ex);
                        }
                        // Awards are added only when a picture arrived, matching the cache path in
                        // GetHorsePreview.
                        AddResultsToPreview(listItem);
                    }
                }
                else
                {
                    Debug.Log(error);
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    private void AddResultsToPreview(ListItemWithPreview item)
    {
        // Awards appear only on finished contests with a rank from 1 to int.MaxValue - 1. Medal,
        // rosette and trophy each use their own award number with the entry's rank, and all three
        // use the rosette country id.
        if (NavigationController.GameParams.SelectedContest.Finished && item.contestResult.Rank > 0 && item.contestResult.Rank < int.MaxValue)
        {
            item.medalTexture = AwardFactory.LoadAwardPreviewImage(AwardTypes.Medal,
                item.contestResult.AwardMedalNumber, item.contestResult.Rank, (RosetteCountries)item.contestResult.AwardRosetteCountryId);

            item.rosetteTexture = AwardFactory.LoadAwardPreviewImage(AwardTypes.Rosette,
                item.contestResult.AwardRosetteNumber, item.contestResult.Rank, (RosetteCountries)item.contestResult.AwardRosetteCountryId);

            item.trophyTexture = AwardFactory.LoadAwardPreviewImage(AwardTypes.Trophy,
                item.contestResult.AwardTrophyNumber, item.contestResult.Rank, (RosetteCountries)item.contestResult.AwardRosetteCountryId);
        }

    }


}
