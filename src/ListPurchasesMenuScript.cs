/*
 * Shows one page of the player's sale records as rows with a preview picture, name, price,
 * counterparty and time, plus a chat button when the horse has a comment chat. Loading starts one
 * frame after Start. LoadListItems either authenticates, tagging the request with the type name
 * that HandleLoginEvent checks, or calls LoadWebListItems, which requests the page and sets
 * downloadInProgress. The sales reply is processed in a coroutine that rebuilds the items and
 * their textures and then asks for chat ids; that reply fills chatId on matching items. OnGUI
 * draws from the items list on each pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ListPurchasesMenuScript : ListItemsScriptBase
{
    /// <summary>
    /// One displayed row: the decoded preview texture, which this class owns and destroys, the sale
    /// record it came from, and a chat id that stays 0 until the chat-id reply matches its horse.
    /// </summary>
    private class ListItemWithPreview
    {
        public Texture2D previewTexture;
        public EvviTor.SaleInfo saleInfo;
        public long chatId;

        public ListItemWithPreview()
        {
        }

        public ListItemWithPreview(Texture2D previewTexture, EvviTor.SaleInfo saleInfo)
        {
            this.previewTexture = previewTexture;
            this.saleInfo = saleInfo;
        }
    }

    private List<ListItemWithPreview> items;
    private ListItemWithPreview selectedItem;
    private string smallStatusMessage = string.Empty;
    /// <summary>
    /// Record kind sent with every request; it is protected so a subclass can switch it before the
    /// first load.
    /// </summary>
    protected EvviTor.SaleInfoTypes saleInfoType = EvviTor.SaleInfoTypes.MyPurchases;

    protected override int WEB_NUM_ITEMS_PER_PAGE
    {
        get { return NumRows*NumColumns; }
    }

    /// <summary>
    /// Three rows when the screen is less than 1.45 times as wide as it is tall, otherwise two:
    /// 1024x768 (1.33) gives 3 and 1920x1080 (1.78) gives 2. With one column this is also the page
    /// size.
    /// </summary>
    private int NumRows
    {
        get
        {
            if (Screen.width/(1.0f*Screen.height) < 1.45f)
            {
                return 3;
            }
            return 2;
        }
    }

    private int NumColumns
    {
        get { return 1; }
    }


    /// <summary>
    /// 88% of screen height by 82% of screen width, centred: a 1000x800 screen gives an 820x704
    /// rect at (90, 48).
    /// </summary>
    protected Rect DialogRect
    {
        get
        {
            float dialogHeight = Screen.height*0.88f;
            float dialogWidth = Screen.width*0.82f;
            float dialogX = (Screen.width - dialogWidth)/2.0f;
            float dialogY = (Screen.height - dialogHeight)/2.0f;

            Rect dialogRect = new Rect(dialogX, dialogY, dialogWidth, dialogHeight);

            return dialogRect;
        }
    }

    protected float ArrowWH
    {
        get { return vStep*DialogRect.height; }
    }

    /// <summary>
    /// The dialog area minus one arrow width on each side, with room left at the bottom for one
    /// button height and a margin.
    /// </summary>
    protected Rect ItemsRect
    {
        get
        {
            var dialogRect = DialogRect;
            var itemsH = dialogRect.height - UIUtils.dialogButtonHeight - UIUtils.dialogMargin;

            var mainRect = new Rect(dialogRect.x + ArrowWH, dialogRect.y, dialogRect.width - 2*ArrowWH, itemsH);
            return mainRect;
        }
    }

    /// <summary>
    /// Placed outside the item area by its own width plus four margins, 40% of the way down the
    /// dialog; RightArrowRect mirrors it. Up and down arrows are not overridden, so they stay
    /// zero-width and hidden in this list.
    /// </summary>
    protected override Rect LeftArrowRect
    {
        get
        {
            var itemsRect = ItemsRect;
            return
                new Rect(itemsRect.x - ArrowWH - 4*UIUtils.dialogMargin, DialogRect.y + 0.4f*DialogRect.height, ArrowWH,
                    ArrowWH);
        }
    }

    protected override Rect RightArrowRect
    {
        get
        {
            var itemsRect = ItemsRect;
            return
                new Rect(itemsRect.xMax + 4*UIUtils.dialogMargin, DialogRect.y + 0.4f*DialogRect.height, ArrowWH, ArrowWH);
        }
    }

    private int NumListItems
    {
        get
        {
            if (items == null)
            {
                return 0;
            }
            return items.Count;
        }
    }

    /// <summary>
    /// The handlers and the list are set up before any request is made, so every reply finds both
    /// in place.
    /// </summary>
    protected void Start()
    {
        base.Start();

        apiClient.LoginEvent += HandleLoginEvent;
        apiClient.GetSalesInfoEvent += HandleGetSalesInfoEvent;
        apiClient.GetAttachedChatIdsEvent += HandleGetAttachedChatIdsEvent;

        items = new List<ListItemWithPreview>();

        // The first load waits one frame, which lets a subclass finish its own Start, for example
        // by changing saleInfoType, before the request is built.
        StartCoroutine(DelayedStartActionsCoroutine());
    }

    private System.Collections.IEnumerator DelayedStartActionsCoroutine()
    {
        yield return null; // wait 1 frame
        // Do actions here
        try
        {
            LoadListItems();
        }
        catch (Exception exc)
        {
            Debug.Log(exc);
        }
        yield return null; // wait 1 frame
    }

    /// <summary>
    /// Coroutines are stopped first so a pending reply coroutine cannot add textures after
    /// ClearListItems has destroyed the current ones; base.OnDestroy runs last.
    /// </summary>
    private void OnDestroy()
    {
        StopAllCoroutines();
        if (apiClient != null)
        {
            apiClient.LoginEvent -= HandleLoginEvent;
            apiClient.GetSalesInfoEvent -= HandleGetSalesInfoEvent;
            apiClient.GetAttachedChatIdsEvent -= HandleGetAttachedChatIdsEvent;
        }
        ClearListItems();
        base.OnDestroy();
    }

    private void HandleLoginEvent(object resp, string error, object userObject)
    {
        try
        {
            // Acts only on logins this object asked for. LoadListItems tags its request with the
            // runtime type name, so a ListSalesMenuScript ignores a login started by a
            // ListPurchasesMenuScript, and the reverse.
            if (!Equals(GetType().ToString(), userObject))
            {
                return;
            }
            if (resp != null)
            {
                LoadWebListItems();
            }
            else
            {
                // A failed login leaves the error as the status text, which shows while the list
                // is empty.
                statusMessage = error;
            }
        }
        catch (Exception exc)
        {
            Debug.Log(exc);
        }
    }

    protected override void LoadListItems()
    {
        try
        {
            // Without a token the page is not requested yet; the login reply continues to
            // LoadWebListItems through HandleLoginEvent.
            if (string.IsNullOrEmpty(ApiClient.Token))
            {
                apiClient.AuthenticateLocalUser(GetType().ToString());
            }
            else
            {
                LoadWebListItems();
            }
        }
        catch (Exception exc)
        {
            Debug.Log(exc);
        }
    }

    protected virtual void LoadWebListItems()
    {
        // The filter carries the page size, the current page, the search text and the sort order:
        // for page index 2 with 3 items per page, the server is asked for items 7 to 9.
        EvviTor.ResultSetFilter resultSetFilter = new EvviTor.ResultSetFilter();
        resultSetFilter.NumRowsPerPage = WEB_NUM_ITEMS_PER_PAGE;
        resultSetFilter.PageIndex = webPageIndex;
        resultSetFilter.SearchString = searchString;
        resultSetFilter.SortType = (int) sortType;

        apiClient.GetSalesInfoAsync(
            saleInfoType,
            true, // only previews is true
            null,
            resultSetFilter);
        // Visible only while the list is empty, and replaced when the reply is handled.
        statusMessage = TextManager.GetText("Loading...");

        downloadInProgress = true;
    }

    private void HandleGetSalesInfoEvent(object resp, string error, object userObject)
    {
        try
        {
            // The coroutine clears the old items at once and builds the new ones a frame later.
            StartCoroutine(HandleGetSalesInfoCoroutine(resp, error, userObject));
        }
        catch (Exception exc)
        {
            Debug.Log(exc);
        }
    }

    private System.Collections.IEnumerator HandleGetSalesInfoCoroutine(object resp, string error, object userObject)
    {
        ClearListItems();

        yield return null;

        EvviTor.GetSalesInfoResponse response = resp as EvviTor.GetSalesInfoResponse;
        if (response != null)
        {
            // A page shorter than the page size is the last one, so forward paging stops there:
            // with 3 per page, 2 results on page index 4 set maxPageIndex to 4. A full last page
            // is only detected when the next request returns nothing.
            if (response.SalesInfo.Length < WEB_NUM_ITEMS_PER_PAGE)
            {
                maxPageIndex = webPageIndex;
            }

            List<string> horseIds = new List<string>();

            foreach (EvviTor.SaleInfo saleInfo in response.SalesInfo)
            {
                try
                {
                    // The 4x4 size is a placeholder, since LoadImage resizes the texture to the
                    // decoded picture. It is then compressed and applied with its CPU copy
                    // released, so it can be drawn but not read back.
                    Texture2D previewTexture = new Texture2D(4, 4, TextureFormat.RGB24, false, true);
                    previewTexture.LoadImage(saleInfo.Horse.PreviewPicture);
                    previewTexture.Compress(true);
                    previewTexture.Apply(true, true);

                    var itemWithPreview = new ListItemWithPreview(previewTexture, saleInfo);
                    items.Add(itemWithPreview);

                    // Ids are collected only for items that were added, because a failing preview
                    // skips the rest of this iteration.
                    horseIds.Add(saleInfo.HorseId);
                }
                catch (Exception exc)
                {
                    Debug.Log(exc);
                }
            }

            statusMessage = string.Empty;
            // An empty page shows "End of results" below the list; any other page clears that
            // note.
            smallStatusMessage = response.SalesInfo.Length != 0 ? string.Empty : "End of results";

            try
            {
                GetAttachedChatIdsToHorses(horseIds);
            }
            catch (Exception exc)
            {
                Debug.Log(exc);
            }
        }
        else
        {
            statusMessage = error;
        }

        // Cleared in both branches, which brings back the arrows and search reloads.
        downloadInProgress = false;
        yield return null;
    }

    /// <summary>
    /// Each texture is destroyed inside its own try so one failure does not stop the rest.
    /// selectedItem is dropped because it points into the list being emptied.
    /// </summary>
    private void ClearListItems()
    {
        try
        {
            selectedItem = null;
            if (items != null)
            {
                foreach (var li in items)
                {
                    try
                    {
                        if (li.previewTexture != null)
                        {
                            Destroy(li.previewTexture);
                            li.previewTexture = null;
                        }
                    }
                    catch (Exception exc)
                    {
                        Debug.Log(exc);
                    }
                }
                items.Clear();
            }
        }
        catch (Exception exc)
        {
            Debug.Log(exc);
        }
    }

    private void OnListItemSelected(ListItemWithPreview listItem)
    {
    }

    private void OnGUI()
    {
        try
        {
            var smallFontSize = Screen.height*0.065f;

            DrawArrowsAndStatusMessage(items != null && items.Count > 0);

            var gridX = NumColumns;
            var itemWidth = ItemsRect.width/gridX;
            var itemHeight = ItemsRect.height/NumRows;
            // Display items
            for (int i = 0; i < WEB_NUM_ITEMS_PER_PAGE/gridX; i++)
            {
                for (int j = 0; j < gridX; j++)
                {
                    int itemIndex = i*gridX + j;
                    // Rows run up to the page size, but this break stops at the number of items
                    // actually held, so a short page draws fewer rows.
                    if (itemIndex >= NumListItems)
                    {
                        break;
                    }

                    ListItemWithPreview item = items[itemIndex];

                    var itemRect = new Rect(ItemsRect.x + j*itemWidth, ItemsRect.y + itemHeight*(i), itemWidth, itemHeight);

                    // The skin and background textures are made lazily when the first item is
                    // drawn; the base OnDestroy releases them.
                    if (backgroundTexture == null)
                    {   
                        UIUtils.LoadGUISkins("GUI/BreedingGUISkin/BreedingSkin");
                        backgroundTexture = UIUtils.TextureWithColor(new Color(0.95f, 0.95f, 0.95f));
                    }
                    if (selectedBackgroundTexture == null)
                    {   
                        selectedBackgroundTexture = UIUtils.WhiteTexture;
                    }
                    GUI.DrawTexture(itemRect, (item != selectedItem ? backgroundTexture : selectedBackgroundTexture));

                    // The preview is 1/0.62 times as wide as the row is tall: a 124-pixel row
                    // gives a 200-pixel preview.
                    var previewTextureRect = new Rect(itemRect.x, itemRect.y, itemRect.height*1.0f/0.62f, itemRect.height);
                    if (item.previewTexture != null)
                    {
                        GUI.DrawTexture(previewTextureRect, item.previewTexture, ScaleMode.ScaleAndCrop);
                    }

                    const float fontsMultiplierBig2x = 1.3f;
                    const float fontsMultiplierMed1x = 1.12f;
                    const float fontsMultiplierMed2x = 1.12f;
                    const float fontsMultiplierSmall2x = 0.7f;

                    bool doReturn = false;

                    var chatButtonWH = UIUtils.IconButtonWidthHeight*0.5f;
                    var chatButtonRect = new Rect(itemRect.x + UIUtils.dialogMargin,
                        itemRect.yMax - chatButtonWH - UIUtils.dialogMargin,
                        chatButtonWH, chatButtonWH);
                    // The chat button is handled before the row-wide invisible button. In a pass
                    // where the chat button fired, doReturn skips the row button, so opening a
                    // chat does not also select the row.
                    if (item.chatId>0 && GUI.Button(chatButtonRect, "C", UIUtils.ButtonStyle))
                    {
                        doReturn = true;
                        var cs = GameObject.Find("Chat").GetComponent<ChatScript>();
                        if (cs != null)
                        {
                            cs.OpenPublicChatWindow(item.chatId, item.saleInfo.HorseName);
                        }
                    }

                    // A click anywhere else on the row marks it selected, which swaps its
                    // background to selectedBackgroundTexture.
                    if (!doReturn && GUI.Button(itemRect, string.Empty, UIUtils.InvisibleButtonStyle))
                    {
                        selectedItem = item;
                        OnListItemSelected(item);
                    }

                    // The name, price, counterparty and time labels are drawn only in landscape;
                    // in portrait a row shows just its preview and chat button.
                    if (Screen.width > Screen.height)
                    {
                        // Horse name
                        var horseNameRect = new Rect(previewTextureRect.xMax, itemRect.y, itemRect.width - previewTextureRect.width,
                            itemRect.height/2.2f);
                        var nameLabelStyle = new GUIStyle(UIUtils.LabelStyleCentered);
                        nameLabelStyle.normal.textColor = new Color(31/255.0f, 121/255.0f, 210/255.0f);
                        nameLabelStyle.fontSize = Mathf.RoundToInt(nameLabelStyle.fontSize*fontsMultiplierBig2x);
                        GUI.Label(horseNameRect, item.saleInfo.HorseName, nameLabelStyle);

                        // price
                        var priceLabelRect = new Rect(previewTextureRect.xMax, horseNameRect.y + horseNameRect.height*0.8f,
                            itemRect.width - previewTextureRect.width, (horseNameRect.height*0.6f)
                            );
                        // Zero-price records get no price label, and the same zero test marks them
                        // as gifts below.
                        if (item.saleInfo.Price > 0)
                        {
                            var priceLabelStyle = new GUIStyle(UIUtils.LabelStyleCentered);
                            priceLabelStyle.normal.textColor = new Color(1, 0, 1);
                            priceLabelStyle.fontSize = Mathf.RoundToInt(priceLabelStyle.fontSize*fontsMultiplierMed1x);
                            GUI.Label(priceLabelRect, String.Format("{0:n0}", item.saleInfo.Price), priceLabelStyle);
                        }

                        // Purchased from
                        var toPlayerLabelRect = new Rect(previewTextureRect.xMax, priceLabelRect.y + priceLabelRect.height*0.5f,
                            itemRect.width - previewTextureRect.width, horseNameRect.height
                            );
                        var labelStyle = new GUIStyle(UIUtils.LabelStyleCentered);
                        labelStyle.normal.textColor = new Color(31/255.0f, 121/255.0f, 210/255.0f);
                        labelStyle.fontSize = Mathf.RoundToInt(labelStyle.fontSize*fontsMultiplierMed2x);
                        var purchasedFromText = String.Empty;
                        // Direction comes from SoldByMe and kind from Price: a zero-price record
                        // not sold by me reads "Gift from" plus FromPlayer, and a priced record
                        // sold by me reads "Sold", then " to " and ToPlayer.
                        if (item.saleInfo.SoldByMe)
                        {
                            if (item.saleInfo.Price > 0)
                            {
                                purchasedFromText += "Sold ";
                            }
                            else
                            {
                                purchasedFromText += "Gift ";
                            }
                            purchasedFromText += " to " + item.saleInfo.ToPlayer;
                        }
                        else
                        {
                            if (item.saleInfo.Price > 0)
                            {
                                purchasedFromText += "Purchased from ";
                            }
                            else
                            {
                                purchasedFromText += "Gift from ";
                            }
                            purchasedFromText += item.saleInfo.FromPlayer;
                        }
                        GUI.Label(toPlayerLabelRect, purchasedFromText, labelStyle);

                        // date and time
                        var dateAndTimeLabelRect = new Rect(previewTextureRect.xMax,
                            toPlayerLabelRect.y + toPlayerLabelRect.height*0.6f,
                            itemRect.width - previewTextureRect.width, (horseNameRect.height*0.6f)
                            );
                        var dateAndTimeLabelStyle = new GUIStyle(UIUtils.LabelStyleCentered);
                        dateAndTimeLabelStyle.fontSize =
                            Mathf.RoundToInt(dateAndTimeLabelStyle.fontSize*fontsMultiplierSmall2x);
                        dateAndTimeLabelStyle.normal.textColor = new Color(0.0f, 0.20f, 0.60f);
                        GUI.Label(dateAndTimeLabelRect, item.saleInfo.DateAndTime.ToString("f"), dateAndTimeLabelStyle);
                    }

                    // The chat icon is drawn last so it appears on top of the row background and
                    // the preview.
                    if (item.chatId>0)
                    {
                        GUI.DrawTexture(chatButtonRect,
                            (Texture2D) Resources.Load(Paths.BuiltInGUITexturePath("Chat")));
                    }
                }
            }

            // Barely visible number of results
            var dialogWidth = ItemsRect.width/2.0f - UIUtils.dialogMargin;
            // The end-of-results note sits at 90% of screen height, centred over half the width of
            // the item area.
            var statusLabelRect = new Rect(ItemsRect.x + (ItemsRect.width - dialogWidth)/2.0f, 0.9F*Screen.height,
                dialogWidth, smallFontSize);
            GUI.Label(statusLabelRect, smallStatusMessage, UIUtils.LabelStyleCenteredWhite);
            // Range of the items shown, counted from 1: page index 2 with 3 per page and 2 items
            // reads "7 - 8".
            if (!downloadInProgress && items != null && items.Count > 0)
            {
                GUI.Label(
                    new Rect(ItemsRect.x, statusLabelRect.y + UIUtils.dialogMargin, ItemsRect.width,
                        UIUtils.dialogButtonHeight),
                    String.Format("{0} - {1}", webPageIndex*WEB_NUM_ITEMS_PER_PAGE + 1,
                        webPageIndex*WEB_NUM_ITEMS_PER_PAGE + items.Count), UIUtils.LabelStyleRightWhite);
            }

            if (ShowBackIconButton())
            {
                DefaultGoBack();
            }
        }
        catch (Exception exc)
        {
            Debug.Log(exc);
        }
    }

    private void GetAttachedChatIdsToHorses(List<string> horseIds)
    {
        // One request entry per horse id, each of the HorseComments chat type, all sent in a
        // single call.
        List<EvviTor.AttachedChatIdInfo> attachedGuidInfo = new List<EvviTor.AttachedChatIdInfo>();
        foreach (var horseId in horseIds)
        {
            EvviTor.AttachedChatIdInfo item=new EvviTor.AttachedChatIdInfo();
            item.ChatType = EvviTor.ChatTypes.HorseComments;
            item.GuidId = horseId;
            attachedGuidInfo.Add(item);
        }

        apiClient.GetAttachedChatIdsAsync(attachedGuidInfo.ToArray());
    }

    void HandleGetAttachedChatIdsEvent(object resp, string error, object userObject)
    {
        try
        {
            var response = resp as EvviTor.GetAttachedChatIdsResponse;
            if (response != null)
            {
                // Every item whose HorseId matches gets the chat id, so duplicate rows of one
                // horse all show the button. A reply that arrives after the list was rebuilt only
                // affects items for the same horses.
                foreach (var info in response.Info)
                {
                    foreach (var item in items)
                    {
                        if (string.Equals(item.saleInfo.HorseId, info.GuidId))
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
        catch (Exception exc)
        {
            Debug.Log(exc);
        }
    }
}
