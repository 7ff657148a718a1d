/*
 * Shows a scrollable, searchable and sortable list or icon grid of ListItem entries with Unity's
 * immediate-mode GUI. It loads items either locally or page by page from the web, and fetches
 * preview, avatar and award images for the rows near the viewport. Derived classes supply items
 * through the LoadListItems coroutine and report progress through ListItemDidLoad,
 * WebListItemsPageLoaded, WebListItemsPageLoadError and AllListItemsLoadFinshed. Each of those
 * paths rebuilds filteredAndSortedListItems, which OnGUI draws every frame under a lock it shares
 * with the reload coroutine. OnGUI starts the first load, asks for further web pages as the scroll
 * nears the bottom, and passes clicks to overridable hooks and to ListItemSelectedEvent. Image
 * fetches try an on-disk cache first and then ApiClient requests, whose handlers are subscribed in
 * Start and removed in OnDestroy.
 */
using EvviTor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Signature of ListItemSelectedEvent. It receives the item that was clicked, or the item that was
/// auto-selected after a load, together with the menu that raised it.
/// </summary>
public delegate void ListItemSelectedDelegate(ListItem selectedItem, ListItemsMenuScript sender);

/// <summary>
/// Abstract base menu. Subclasses provide the title, the edit button title, the default sort and
/// view, and the LoadListItems coroutine, and they must handle selection, the edit button and the
/// back button.
/// </summary>
public abstract class ListItemsMenuScript : MenuScriptBase
{
    // The number of rows per page for the local view.  For now there is no need
    // to make this type-dependent, but the name is vague so that it's easy to
    // refactor it to be so.
    protected const int LOCAL_NUM_ROWS_PER_PAGE = 6;

    /// <summary>
    /// Shared ApiClient found on, or added to, this GameObject in Start. Its four response events
    /// are wired to this menu's handlers for as long as the menu lives.
    /// </summary>
    protected ApiClient apiClient;

    /// <summary>
    /// While true, OnGUI returns at once, so nothing is drawn and the first load, which OnGUI
    /// starts, is also held back.
    /// </summary>
    public bool hidden;

    /// <summary>
    /// Set on the first drawn frame, so the breeding skin is loaded at most once per instance.
    /// </summary>
    private bool guiSkinLoaded;

    /// <summary>
    /// Stays false until the first unhidden OnGUI frame. That frame either restores stashed web
    /// results or starts a reload, and then sets this flag.
    /// </summary>
    private bool loaded;

    /// <summary>
    /// When true, items come from web pages. The server order is kept because local sorting is
    /// skipped, sort and search changes trigger a reload, and an item already present is ignored in
    /// ListItemDidLoad.
    /// </summary>
    protected bool webSelected;
    /// <summary>
    /// Zero-based index of the web page that LoadListItems should fetch next. It is reset to 0 by
    /// ReloadListItemsAsync and incremented before each further page request.
    /// </summary>
    protected int webPageIndex;

    /// <summary>
    /// With the default of true, the next web page is requested only when the scroll nears the
    /// bottom. With false, WebListItemsPageLoaded chains the next page immediately.
    /// </summary>
    private bool loadNextWebPagesOnScrollOnly = true;

    /// <summary>
    /// Large, faded, centred text shown over the list, such as "Loading...", a load error or
    /// NoItemsMessage; null hides it.
    /// </summary>
    protected string statusMessage;
    /// <summary>
    /// The last page load error. While it is set, UpdateFilteredAndSortedListItems does not insert
    /// NewItem. It becomes statusMessage if the load ends with an empty list.
    /// </summary>
    protected string loadingErrorMessage;
    /// <summary>
    /// Small "Loading..." label drawn below the list while a single page request is in flight.
    /// </summary>
    protected string smallStatusMessage;

    /// <summary>
    /// Lock taken by ReloadListItems, UpdateFilteredAndSortedListItems and the whole of OnGUI's
    /// drawing, so the two item lists are swapped and read under the same monitor.
    /// </summary>
    object filteredAndSortedListItemsSyncObject = new object();

    /// <summary>
    /// Every loaded item before filtering. ReloadListItems destroys these items' textures and then
    /// replaces the list.
    /// </summary>
    private List<ListItem> listItems;
    /// <summary>
    /// The list that is actually drawn. It is rebuilt from listItems by the search filter, sorted
    /// unless web mode is on, and prefixed with NewItem and nullItem when they apply.
    /// </summary>
    protected List<ListItem> filteredAndSortedListItems;

    /// <summary>
    /// Created lazily the first time NullItemTitle is non-empty. It is a placeholder that carries
    /// only a name, is inserted at the front of the drawn list, and is returned by
    /// GetDefaultSelectedListItem when there is no default.
    /// </summary>
    private ListItem nullItem;

    protected ListItem selectedListItem;
    /// <summary>
    /// The item clicked on the previous click. Clicking the same item again is treated as an edit
    /// press.
    /// </summary>
    private ListItem lastSelectedListItem;

    protected ListItemViewTypes viewType;

    /// <summary>
    /// Name is only the field initialiser; Start overwrites it with DefaultSortType.
    /// </summary>
    protected SortTypes sortType = SortTypes.Name;
    protected string searchString = string.Empty;
    /// <summary>
    /// The search text as it stood at the end of the previous OnGUI frame. A difference from the
    /// TextField result marks a change.
    /// </summary>
    private string lastSearchString = string.Empty;

    // All PC platforms can handle 8, other platforms we stay on the traditional 4
    protected int MAX_ACTIVE_DOWNLOAD_PREVIEW_REQUESTS = (PlatformUtils.MacOSXPlatform || PlatformUtils.WindowsPlatform) ? 8 : 4;
    /// <summary>
    /// Incremented when a preview or avatar fetch starts. It is decremented on a cache hit or when
    /// the matching response handler runs, and reset to 0 when stashed results are restored.
    /// </summary>
    protected int numActiveDownloadPreviewRequests = 0;

    /// <summary>
    /// Taken from MenuEditMode once in Start. While true, OnEditGUI is called every frame and
    /// NewItem is left out of the list.
    /// </summary>
    protected bool editing;

    /// <summary>
    /// Two-step delete. The first press arms this flag, a second press deletes the item, and Cancel
    /// or clicking any item disarms it.
    /// </summary>
    protected bool confirmDeleteMode;

    private Texture2D backgroundTexture;

    private Texture2D middleButtonTexture;

    protected ScrollView scrollView = new ScrollView();
    /// <summary>
    /// Recomputed every OnGUI frame; it is also the reference for placing the side choice buttons.
    /// </summary>
    private Rect scrollViewRect = new Rect(0, 0, 0, 0);
    /// <summary>
    /// The deepest scroll position seen since the last reset. The bottom check runs only when the
    /// scroll moves more than 1 point past it, so each new depth triggers at most one page request.
    /// It is reset to 0 on search, sort and view changes, on choice-button presses and on reloads.
    /// </summary>
    private float lastMaxScrollViewPositionY = 0;

    // This is needed to accommodate the stupid hidden menus in the Tablet screens
    // which hang off the edge, entirely disrupting smooth operation.
    protected virtual bool MenuOnLeft
    {
        get
        {
            return (NavigationController.MenuEditMode == MenuEditModes.EditOnly);
        }
    }

    /// <summary>
    /// X of the list's left edge. Normally the scroll view is centred: for example, with
    /// Screen.width 1000 and a width of 600 it starts at 200. When MenuOnLeft, the start is centred
    /// on the Wide button width instead, so the narrower view sits at the left of that band. With
    /// Right alignment it is pushed against the right edge, minus MarginLeft, the scrollbar and two
    /// dialog margins.
    /// </summary>
    protected virtual float LeftX
    {
        get
        {
            float scrollViewWidth = ScrollViewWidth;
            float startingX = MenuOnLeft ?
                                ((Screen.width - PointsForWidth(MenuButtonWidthType.Wide)) / 2)
                                : (Screen.width - scrollViewWidth) / 2;
            if (Alignment == TextAlignment.Right)
            {
                startingX = Screen.width - scrollViewWidth - MarginLeft - GUI.skin.verticalScrollbar.fixedWidth - (2 * UIUtils.dialogMargin);
            }
            return startingX;
        }
    }

    /// <summary>
    /// Raised after OnListItemSelected. Every coroutine of this menu, including a running load, is
    /// stopped just before it fires.
    /// </summary>
    public event ListItemSelectedDelegate ListItemSelectedEvent;

    /// <summary>
    /// Wires the ApiClient events, loads the optional background and middle-button textures, and
    /// applies the subclass defaults. The edit flag is read here once.
    /// </summary>
    protected void Start()
    {
        base.Start();
        useGUILayout = true;

        // Reuses an ApiClient already on this GameObject, or adds one. Each subscription below
        // must be matched by the removal in OnDestroy.
        apiClient = gameObject.GetComponent<ApiClient>();
        if (apiClient == null)
        {
            apiClient = gameObject.AddComponent<ApiClient>();
        }
        apiClient.GetCourseDesignPreviewEvent += HandleGetCourseDesignPreviewEvent;
        apiClient.GetPlayerPortraitPictureEvent += HandleGetPlayerPortraitPictureEvent;
        apiClient.GetHorsePreviewPictureEvent += HandleGetHorsePreviewPictureEvent;
        apiClient.GetAttachedChatIdsEvent += HandleGetAttachedChatIdsEvent;

        editing = NavigationController.MenuEditMode == MenuEditModes.EditOnly;

        // The background image name comes from the current navigation node; an empty name means no
        // background is drawn.
        String backgroundImageName = MenuNavigationPath.NavigationPath.currentNode.Value.backgroundImageName;
        if (!String.IsNullOrEmpty(backgroundImageName))
        {
            backgroundTexture = Resources.Load(Paths.BuiltInGUITexturePath(backgroundImageName)) as Texture2D;
        }

        if (!String.IsNullOrEmpty(MiddleButtonTextureName))
        {
            middleButtonTexture = Resources.Load(Paths.BuiltInGUITexturePath(MiddleButtonTextureName)) as Texture2D;
        }

        // DefaultSearchString may be null. OnGUI turns null into an empty string before using it.
        sortType = DefaultSortType;
        viewType = DefaultViewType;
        searchString = DefaultSearchString;

        // Clears the hot and keyboard control ids, so no IMGUI control starts out holding the
        // mouse or keyboard focus.
        GUIUtility.hotControl = 0;
        GUIUtility.keyboardControl = 0;

        if (HidesOtherScripts)
        {
            HideZoomAndSnapshotScripts();
        }
    }

    /// <summary>
    /// Stops coroutines and sets destroying so that any later OnGUI call bails out. It then
    /// unsubscribes and frees every item texture. The inner try lets base.OnDestroy still run if
    /// texture cleanup throws, and the outer try logs anything else.
    /// </summary>
    protected void OnDestroy()
    {
        try
        {
            base.StopAllCoroutines();
            destroying = true;
            if (apiClient != null)
            {
                apiClient.GetCourseDesignPreviewEvent -= HandleGetCourseDesignPreviewEvent;
                apiClient.GetPlayerPortraitPictureEvent -= HandleGetPlayerPortraitPictureEvent;
                apiClient.GetHorsePreviewPictureEvent -= HandleGetHorsePreviewPictureEvent;
                apiClient.GetAttachedChatIdsEvent -= HandleGetAttachedChatIdsEvent;
            }

            try
            {
                if (listItems != null)
                {
                    foreach (ListItem listItem in listItems)
                    {
                        listItem.DestroyPreviewAndAvatarTextures();
                        listItem.awardTextures = null;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }

            base.OnDestroy();
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }
    
    /// <summary>
    /// 40 rows in List view and 20 in every other view. It is used when trimming old pages and when
    /// working out the page index of restored results.
    /// </summary>
    protected int WEB_NUM_ROWS_PER_PAGE
    {
        get
        {
            return (viewType == ListItemViewTypes.List ? 40 : 20);
        }
    }

    /// <summary>
    /// Once webPageIndex exceeds this, each newly loaded page drops that many rows from the front
    /// of the displayed list.
    /// </summary>
    protected int MAX_WEB_PAGES
    {
        get
        {
            return 10000;
        }
    }

    protected abstract string Title { get; }
    protected abstract string EditButtonTitle { get; }
    protected abstract bool ShowItemsDescription { get; }

    protected abstract SortTypes DefaultSortType { get; }
    protected abstract ListItemViewTypes DefaultViewType { get; }

    /// <summary>
    /// Started by ReloadListItems for the first page, and again by ScrollViewDidScrollToBottom or
    /// WebListItemsPageLoaded for later pages, each time with webPageIndex already set.
    /// </summary>
    protected abstract IEnumerator LoadListItems();

    protected virtual bool HidesOtherScripts
    {
        get
        {
            return false; 
        }
    }

    #region Task manager

    /// <summary>
    /// Items whose checkbox is on, in display order, built into a new list on each read.
    /// </summary>
    protected List<ListItem> CheckedListItems
    {
        get
        {
            var checkedListItems = new List<ListItem>();
            foreach (ListItem item in filteredAndSortedListItems)
            {
                if (item.checkOn)
                {
                    checkedListItems.Add(item);
                }
            }
            return checkedListItems;
        }
    }


    /// <summary>
    /// Returns 0 before the first reload has created the displayed list.
    /// </summary>
    public int NumListItems
    {
        get
        {
            if (filteredAndSortedListItems != null)
            {
                return filteredAndSortedListItems.Count;
            }
            return 0;
        }
    }

    #endregion

    #region Customization for derived classes

    /// <summary>
    /// Edge size, in pixels, that GetAvatar asks for when requesting portrait pictures.
    /// </summary>
    protected virtual int AvatarRequestWidthHeight { get { return 512; } }

    protected virtual bool CheckBox
    {
        get
        {
            // override in derived classes
            return false;
        }
    }
    
    /// <summary>
    /// Fraction of the screen width used as MarginLeft. At 0, MarginLeft is 0 and the list starts
    /// exactly at LeftX.
    /// </summary>
    protected float MarginLeftCoeff
    {
        get
        {
            return 0;
        }
    }

    protected float MarginLeft
    {
        get
        {
            return Screen.width * MarginLeftCoeff;
        }
    }

    protected virtual float TotalWidth
    {
        get
        {
            return PointsForWidth(MenuButtonWidthType.Wide);
        }
    }

    protected virtual float ScrollViewWidth
    {
        get
        {
            // When the menu sits on the left, the list is 1.2 Mini button widths wide; otherwise
            // it takes TotalWidth.
            return (MenuOnLeft) ? PointsForWidth(MenuButtonWidthType.Mini) * 1.2f : TotalWidth;
        }
    }

    protected virtual float MarginBottom
    {
        get { return IconButtonWidthHeight(1.0f) * 1.2f; }   // default value, override in derived classes if needed
    }

    protected virtual float DistanceBetwenScrollViewAndBottomButtons
    {
        get { return ButtonHeight * 0.75f; }   // default value, override in derived classes if needed
    }

    protected virtual GUIStyle ButtonStyle
    {
        get
        {
            return UIUtils.ButtonStyle;
        }
    }

    protected virtual GUIStyle ButtonStyleSelected
    {
        get
        {
            return UIUtils.ButtonStyleSelected;
        }
    }

    protected virtual GUIStyle ListButtonStyle
    {
        get
        {
            return UIUtils.ListButtonStyle;
        }
    }

    protected virtual GUIStyle ListButtonStyleSelected
    {
        get
        {
            return UIUtils.ListButtonStyleSelected;
        }
    }


    protected virtual GUIStyle TextFieldStyle
    {
        get
        {
            return UIUtils.TextFieldStyle;
        }
    }

    protected virtual TextAlignment Alignment
    {
        get
        {
            return TextAlignment.Center;
        }
    }

    /// <summary>
    /// Row height per view type. For a 1920x1080 screen, List gives 0.12 × 1080 = 129.6 and Details
    /// gives about 293.5. Icons use half the scroll width, so 800 gives 400, and the overlay view
    /// scales that by 1080/1920 to 225. Icons use half the width whatever NumIconsPerRow returns.
    /// </summary>
    protected virtual float ListItemHeight
    {
        get
        {
            switch (viewType)
            {
                case ListItemViewTypes.List:
                    return (0.12f * Mathf.Min(Screen.width, Screen.height));
                case ListItemViewTypes.Details:
                    return (0.2718f * Mathf.Min(Screen.width, Screen.height));
                case ListItemViewTypes.Icons:
                    return ScrollViewWidth * 0.5f;
                case ListItemViewTypes.IconsWithDetailsOverlay:
                    return (ScrollViewWidth * 0.5f) * 1080f / 1920f;
                default:
                    return 0f;
            }
        }
    }

    /// <summary>
    /// Optional "create" entry. When it is non-null, it is put at the front of the list, a click on
    /// it acts as an edit press, the edit button reads "Create", and the delete and middle buttons
    /// are hidden. It is matched with Contains and object.Equals, so repeated reads must return an
    /// equal item.
    /// </summary>
    protected virtual ListItem NewItem { get { return null; } }

    /// <summary>
    /// A non-empty title makes a nullItem placeholder appear at the very front of the list.
    /// </summary>
    protected virtual String NullItemTitle { get { return null; } }

    protected virtual String MiddleButtonTitle { get { return null; } }
    /// <summary>
    /// Loaded in Start. When it is found, the middle button becomes square, shows no text and draws
    /// this texture instead.
    /// </summary>
    protected virtual String MiddleButtonTextureName { get { return null; } }
    protected virtual String MiddleButtonTitle2 { get { return null; } }
    protected virtual String DeleteButtonTitle { get { return null; } }

    protected virtual bool ShowsDeleteButtonOnItem { get { return false; } }

    protected virtual bool ShowItemsScene { get { return false; } }

    /// <summary>
    /// Each of the three choice-button groups is hidden while its titles are null. The selected
    /// index picks the highlighted style, and a press resets the scroll tracking before the Pressed
    /// hook runs.
    /// </summary>
    protected virtual List<String> TopLeftChoiceButtonTitles { get { return null; } }
    protected virtual int SelectedTopLeftChoiceButtonIndex { get { return -1; } }
    protected virtual void TopLeftChoiceButtonPressed(int index) { }

    protected virtual List<String> LeftChoiceButtonTitles { get { return null; } }
    protected virtual int SelectedLeftChoiceButtonIndex { get { return -1; } }
    protected virtual void LeftChoiceButtonPressed(int index) { }

    protected virtual List<String> RightChoiceButtonTitles { get { return null; } }
    protected virtual int SelectedRightChoiceButtonIndex { get { return -1; } }
    protected virtual void RightChoiceButtonPressed(int index) { }

    protected virtual bool ListViewTypeButtonEnabled { get { return false; } }
    protected virtual bool SortButtonEnabled { get { return true; } }
    protected virtual bool SearchButtonEnabled { get { return true; } }
    protected virtual bool BackButtonEnabled { get { return true; } }

    protected virtual ListItem DefaultSelectedListItem { get { return null; } }
    /// <summary>
    /// Returns nullItem when there is no default, and nullItem itself may be null. Otherwise it
    /// returns the entry in listItems that equals the default, so the selection is the instance
    /// actually drawn; it returns null when nothing matches yet, for example before the items have
    /// loaded.
    /// </summary>
    protected ListItem GetDefaultSelectedListItem()
    {
        if (DefaultSelectedListItem == null)
        {
            return nullItem;
        }
        if (listItems != null)
        {
            foreach (ListItem item in listItems)
            {
                if(object.Equals(DefaultSelectedListItem, item))
                {
                    return item;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Select this in base.Start();
    /// </summary>
    protected virtual string DefaultSearchString { get { return null; } }

    /// <summary>
    /// Also true when both are null, which happens with no NullItemTitle and nothing selected.
    /// </summary>
    protected bool IsNullItemSelected
    {
        get
        {
            return selectedListItem == nullItem;
        }
    }

    /// <summary>
    /// Applies only to the Icons and IconsWithDetailsOverlay views; every other view draws one item
    /// per row.
    /// </summary>
    public virtual int NumIconsPerRow { get { return 2; } }

    protected virtual String NoItemsMessage { get { return TextManager.GetText("No items."); } }

    #endregion

    /// <summary>
    /// True while a single page request is in flight. It keeps scroll-triggered paging from asking
    /// for a second page at the same time.
    /// </summary>
    private bool listItemsPageLoadingInProgress;

    protected bool ListItemsLoadingInProgress { get { return listItemsLoadingInProgress; } }
    /// <summary>
    /// True from the start of a reload until AllListItemsLoadFinshed or a first-page error. It
    /// stays true between web pages, and ScrollViewDidScrollToBottom requires that before
    /// requesting more.
    /// </summary>
    private bool listItemsLoadingInProgress;

    protected bool LoadListItemsRequestPending { get { return loadListItemsRequestPending; } }
    /// <summary>
    /// Set when a reload is asked for while a page is still in flight. ListItemDidLoad then drops
    /// that page's items, and the reload restarts when the page finishes.
    /// </summary>
    private bool loadListItemsRequestPending = false;

    protected virtual void OnSearchStringChanged() { }
    
    /// <summary>
    /// Drops stashed web results and rebuilds the displayed list from the local items straight
    /// away, before the hook runs. In web mode it then reloads from the first page.
    /// </summary>
    void SearchStringChanged()
    {
        ClearCurrentWebSearchResults();
        lastMaxScrollViewPositionY = 0;
        UpdateFilteredAndSortedListItems();
        OnSearchStringChanged();
        if (webSelected)
        {
            ReloadListItemsAsync();
        }
    }

    protected virtual void OnSortTypeChanged() { }

    /// <summary>
    /// In web mode the order comes from a new load; locally the existing items are only re-sorted.
    /// </summary>
    void SortTypeChanged()
    {
        ClearCurrentWebSearchResults();
        lastMaxScrollViewPositionY = 0;
        OnSortTypeChanged();
        if (webSelected)
        {
            ReloadListItemsAsync();    // will update filteredAndSortedListItems
        }
        else
        {
            UpdateFilteredAndSortedListItems();
        }
    }

    protected virtual void OnViewTypeChanged() { }

    /// <summary>
    /// Only resets scroll tracking and calls the hook unless reload is true; the view button in
    /// OnGUI always passes true.
    /// </summary>
    void ListViewTypeChanged(bool reload)
    {
        lastMaxScrollViewPositionY = 0;
        OnViewTypeChanged();
        if (reload)
        {
            ReloadListItemsAsync();    // will update filteredAndSortedListItems
        }
    }

    /// <summary>
    /// Returns true when the row itself was clicked. The chat and delete presses come back through
    /// the out parameters.
    /// </summary>
    protected virtual bool DrawListItemButton(ListItem item, Rect rect, ListItemViewTypes viewType, bool selected, bool checkbox, bool checkOn, bool showItemDescription, out bool chatButtonPressed, GUIStyle listButtonStyle, GUIStyle listButtonStyleSelected, bool showDeleteButtonOnItem, out bool deleteButtonPressed)
    {
        return ListItemView.DrawListItemButton(item, rect, viewType, selected, checkbox, checkOn, showItemDescription, out chatButtonPressed, listButtonStyle, listButtonStyleSelected, showDeleteButtonOnItem, out deleteButtonPressed);
    }

    /// <summary>
    /// Called from OnGUI when an item inside the extended visible band has no preview.
    /// textureRequestInProgress is already true at that point, so the call happens once until the
    /// flag is cleared.
    /// </summary>
    protected virtual void OnPreviewTextureRequested(ListItem item)
    {
    }

    /// <summary>
    /// Called when an item that still has a preview leaves the visible band. OnGUI clears
    /// textureRequestInProgress right after this hook.
    /// </summary>
    protected virtual void OnPreviewTextureNotNeeded(ListItem item)
    {
    }

    protected virtual void OnMiddleButtonPressed() { }
    protected virtual void OnMiddle2ButtonPressed() { }

    protected virtual void OnEditGUI() { }
    protected virtual void DeleteSelectedItem() { }

    /// <summary>
    /// Frees the item's textures and removes it from both lists. selectedListItem is left as it
    /// was.
    /// </summary>
    protected virtual void OnItemDeleted(ListItem item)
    {
        if (item != null)
        {
            item.DestroyPreviewAndAvatarTextures();
            listItems.Remove(item);
            filteredAndSortedListItems.Remove(item);
        }
    }
    /// <summary>
    /// Removes the current selection from both lists. selectedListItem still refers to the removed
    /// item afterwards.
    /// </summary>
    protected void OnSelectedItemDeleted()
    {
        if (selectedListItem != null)
        {
            selectedListItem.DestroyPreviewAndAvatarTextures();
            listItems.Remove(selectedListItem);
            filteredAndSortedListItems.Remove(selectedListItem);
        }
    }

    protected virtual void DeleteItem(ListItem item) { }
    
    #region showing list items

    /// <summary>
    /// Resets paging, error, default selection and status, then clears scrolledToSelection so the
    /// next frame scrolls to the selection and raises it.
    /// </summary>
    protected void ReloadListItemsAsync()
    {
        webPageIndex = 0;
        lastMaxScrollViewPositionY = 0;
        loadingErrorMessage = null;
        selectedListItem = GetDefaultSelectedListItem();
        statusMessage = webSelected ? TextManager.GetText("Loading...") : null;
        scrollView.scrolledToSelection = false;

        StartCoroutineSafe(ReloadListItems());
    }

    /// <summary>
    /// Under the lock, it frees the old textures and swaps in two new empty lists, so OnGUI never
    /// draws a half-cleared list.
    /// </summary>
    private IEnumerator ReloadListItems()
    {
        lock (filteredAndSortedListItemsSyncObject)
        {
            if (listItems != null)
            {
                foreach (ListItem item in listItems)
                {
                    item.DestroyPreviewAndAvatarTextures();
                }
            }
            listItems = new List<ListItem>();
            filteredAndSortedListItems = new List<ListItem>();
        }

        // Both flags are needed. Between web pages the load is still open but no page is in
        // flight, and in that case LoadListItems is started afresh. While a page is in flight it
        // only marks a pending reload, which that page's callback later starts.
        if (ListItemsLoadingInProgress && listItemsPageLoadingInProgress)
        {
            loadListItemsRequestPending = true;
        }
        else
        {
            loadListItemsRequestPending = false;

            listItemsLoadingInProgress = true;
            listItemsPageLoadingInProgress = true;
            smallStatusMessage = TextManager.GetText("Loading...");

            yield return StartCoroutineSafe(LoadListItems());
        }

        yield return null;
    }

    protected abstract void OnListItemSelected(ListItem listItem);

    /// <summary>
    /// Ignored while a reload is pending, because the item belongs to the superseded load. In web
    /// mode an item already present, by Equals, is skipped. Every accepted item refilters and
    /// re-sorts the whole list.
    /// </summary>
    protected void ListItemDidLoad(ListItem listItem)
    {
        if (LoadListItemsRequestPending)
        {
            return;
        }
        statusMessage = null;

        // first load only
        if (webSelected && listItems.Contains(listItem))
        {
            return;
        }

        listItems.Add(listItem);
        UpdateFilteredAndSortedListItems();
    }

    /// <summary>
    /// Clears the in-flight page state first. In local mode it stops there; in web mode it either
    /// restarts a pending reload or trims and, if configured, chains the next page.
    /// </summary>
    protected void WebListItemsPageLoaded()
    {
        listItemsPageLoadingInProgress = false;
        smallStatusMessage = null;

        if (!webSelected)
        {
            return;
        }
        if (LoadListItemsRequestPending)
        {
            loadListItemsRequestPending = false;
            ReloadListItemsAsync();
            return;
        }

        // Only filteredAndSortedListItems is trimmed here, by up to WEB_NUM_ROWS_PER_PAGE entries
        // from the front; listItems keeps those entries.
        if (webPageIndex > MAX_WEB_PAGES)
        {
            for (int i = 0; i < WEB_NUM_ROWS_PER_PAGE; i++)
            {
                if (filteredAndSortedListItems.Count == 0)
                {
                    break;
                }
                ListItem listItemToDelete = filteredAndSortedListItems[0];
                listItemToDelete.DestroyPreviewAndAvatarTextures();
                filteredAndSortedListItems.RemoveAt(0);
            }
        }

        if (!loadNextWebPagesOnScrollOnly)
        {
            webPageIndex++;

            listItemsPageLoadingInProgress = true;
            smallStatusMessage = TextManager.GetText("Loading...");

            StartCoroutineSafe(LoadListItems());
        }
    }

    /// <summary>
    /// An error on page 0 ends the whole load, so AllListItemsLoadFinshed can show it as
    /// statusMessage. On later pages the load stays open, and the error only blocks NewItem on the
    /// next refilter.
    /// </summary>
    protected void WebListItemsPageLoadError(String error)
    {
        Debug.Log("WebListItemsPageLoadError: " + error);
        listItemsPageLoadingInProgress = false;
        smallStatusMessage = null;
        loadingErrorMessage = error;
        if (webPageIndex == 0)
        {
            AllListItemsLoadFinshed();
        }
    }

    /// <summary>
    /// Closes the load, re-applies the default selection now that items exist, and refilters. A
    /// list that is empty shows the load error or NoItemsMessage. A list holding only NewItem
    /// clears statusMessage unless there is an error. A pending reload is started again here.
    /// </summary>
    protected void AllListItemsLoadFinshed()
    {
        listItemsLoadingInProgress = false;
        listItemsPageLoadingInProgress = false;
        smallStatusMessage = null;

        selectedListItem = GetDefaultSelectedListItem();

        UpdateFilteredAndSortedListItems();

        if (filteredAndSortedListItems.Count == 0 ||
            (filteredAndSortedListItems.Count == 1 &&
            object.Equals(filteredAndSortedListItems[0], this.NewItem)))
        {
            if (!String.IsNullOrEmpty(loadingErrorMessage))
            {
                statusMessage = loadingErrorMessage;
                Debug.Log(loadingErrorMessage);
            }
            else
            {
                statusMessage = (filteredAndSortedListItems.Count != 0) ? null : NoItemsMessage;
            }
        }
        if (LoadListItemsRequestPending)
        {
            loadListItemsRequestPending = false; 
            ReloadListItemsAsync();
        }

        // Makes the next OnGUI frame scroll to the selection and raise it as though it had been
        // clicked.
        scrollView.scrolledToSelection = false;
    }

    /// <summary>
    /// Acts only in scroll-triggered mode, while the load is still open and no page is in flight,
    /// so at most one page request is outstanding.
    /// </summary>
    void ScrollViewDidScrollToBottom()
    {
        if (loadNextWebPagesOnScrollOnly && listItemsLoadingInProgress && !listItemsPageLoadingInProgress)
        {
            webPageIndex++;

            listItemsPageLoadingInProgress = true;
            smallStatusMessage = TextManager.GetText("Loading...");

            StartCoroutineSafe(LoadListItems());
        }
    }

    /// <summary>
    /// Builds a fresh list and assigns it only at the end, under the lock. For example, with local
    /// items B and A, Name sort and no search, the order becomes A, B. Adding NewItem N gives N, A,
    /// B, and a nullItem then gives Null, N, A, B.
    /// </summary>
    void UpdateFilteredAndSortedListItems()
    {
        lock (filteredAndSortedListItemsSyncObject)
        {
            List<ListItem> filteredItems = GetFilteredListItems(listItems, searchString);
            if (!webSelected)
            {
                SortListItems(filteredItems, sortType);
            }

            // NewItem is left out while an error is shown, while editing, or when an equal item is
            // already present.
            if (String.IsNullOrEmpty(loadingErrorMessage) && !editing && NewItem != null && !filteredItems.Contains(NewItem))
            {
                filteredItems.Insert(0, NewItem);
            }

            if (!String.IsNullOrEmpty(NullItemTitle))
            {
                if (nullItem == null)
                {
                    nullItem = new ListItem();
                    nullItem.name = NullItemTitle;
                }

                filteredItems.Insert(0, nullItem);
            }

            filteredAndSortedListItems = filteredItems;
        }
    }

    /// <summary>
    /// Lower-cases both sides and keeps items whose name, description or parameter1 contains the
    /// search text; "oak" would match a name such as "Oakwood". An empty search copies every item
    /// into a new list.
    /// </summary>
    private static List<ListItem> GetFilteredListItems(List<ListItem> items, String searchString)
    {
        var filteredListItems = new List<ListItem>();

        if (!String.IsNullOrEmpty(searchString))
        {
            foreach (ListItem item in items)
            {
                if ((!String.IsNullOrEmpty(item.name) && item.name.ToLower().Contains(searchString.ToLower())) ||
                    (!String.IsNullOrEmpty(item.description) && item.description.ToLower().Contains(searchString.ToLower())) ||
                    (!String.IsNullOrEmpty(item.parameter1) && item.parameter1.ToLower().Contains(searchString.ToLower())))
                {
                    filteredListItems.Add(item);
                }
            }
        }
        else
        {
            filteredListItems.AddRange(items);
        }
        return filteredListItems;
    }

    /// <summary>
    /// Uses ListItem's comparers. A sort type without a case here leaves the order unchanged.
    /// </summary>
    private static void SortListItems(List<ListItem> items, SortTypes sortType)
    {
        switch (sortType)
        {
            case SortTypes.Type:
                {
                    items.Sort(ListItem.CompareByType);
                    break;
                }
            case SortTypes.Name:
                {
                    items.Sort(ListItem.CompareByName);
                    break;
                }
            case SortTypes.Date:
                {
                    items.Sort(ListItem.CompareByDateModified);
                    break;
                }
        }
    }

    #endregion

    /// <summary>
    /// Each frame draws the background, the top controls, the visible rows, the bottom buttons and
    /// the back button, in that order. The whole draw runs inside the lock, and exceptions are
    /// logged so one bad frame does not propagate.
    /// </summary>
    protected void OnGUI()
    {
        try
        {
            // Once OnDestroy has begun, this also stops any coroutine started after it, then draws
            // nothing.
            if (destroying)
            {
                StopAllCoroutines();
                return;
            }

            if (hidden)
            {
                return;
            }

            lock (filteredAndSortedListItemsSyncObject)
            {
                if (!guiSkinLoaded)
                {
                    // When App.breeding is set, the breeding skin replaces the current one;
                    // otherwise the current skin is kept.
                    if (App.breeding)
                    {
                        UIUtils.LoadGUISkins("GUI/BreedingGUISkin/BreedingSkin");
                    }
                    guiSkinLoaded = true;
                }

                try
                {
                    // Background
                    if (backgroundTexture != null)
                    {
                        // The value is used as the rect height, Screen.height / 0.75, and the rect
                        // is centred vertically. For a height of 768 it gives 1024 at y = -128, so
                        // the image extends past the top and bottom.
                        float backgroundImageWidth = Screen.height / 0.75f;
                        GUI.DrawTexture(new Rect(0, (Screen.height - backgroundImageWidth) / 2, Screen.width, backgroundImageWidth), backgroundTexture, ScaleMode.ScaleToFit);
                    }

                    // The player's name at the top left opens the player's info, from the menu's
                    // screens; not from a dialog or the chat's lists, which sit over a screen.
                    if (!Modal && gameObject.GetComponent<ChatScript>() == null)
                    {
                        ShowLoggedInPlayerInfoButton();
                    }

                    // The first load waits for the first visible frame. Stashed web results for
                    // this same menu type are reused instead of loading again.
                    if (!loaded)
                    {
                        if (webSelected && CurrentWebSearchResultsExist)
                        {
                            LoadCurrentWebSearchResults();
                        }
                        else
                        {
                            ReloadListItemsAsync();
                        }
                        loaded = true;
                    }

                    if (editing)
                    {
                        OnEditGUI();
                    }

                    float totalWidth = TotalWidth;
                    float scrollViewWidth = ScrollViewWidth;
                    // Leaves 2.2 button heights at the top for the title and search row, and
                    // MarginBottom below for the bottom buttons.
                    float scrollViewHeight = Screen.height - 2.2f * ButtonHeight - MarginBottom;

                    // A disabled control gets zero width. The search field takes about a third of
                    // the list width (width / 3.14) minus the view button width.
                    var buttonWidth = SortButtonEnabled ? PointsForWidth(MenuButtonWidthType.Micro) : 0;
                    var buttonWidth2 = ListViewTypeButtonEnabled ? PointsForWidth(MenuButtonWidthType.Micro) : 0;
                    var textFieldWidth = SearchButtonEnabled ? scrollViewWidth / 3.14f - buttonWidth2 : 0;
                    // grid of items

                    float viewWidth = scrollViewWidth - MarginLeft;
                    // For example, 5 items with 2 icons per row gives CeilToInt(2.5) = 3 rows. The
                    // content height is 3 rows of item height but never less than the visible
                    // height.
                    int numIconsPerRow = (viewType == ListItemViewTypes.Icons || viewType == ListItemViewTypes.IconsWithDetailsOverlay) ? NumIconsPerRow : 1;

                    float itemWidth = viewWidth / numIconsPerRow;
                    float itemHeight = ListItemHeight;
                    int numListItems = filteredAndSortedListItems.Count;
                    int numRows = Mathf.CeilToInt((numListItems * 1f / numIconsPerRow));
                    float scrollViewInternalHeight = numRows * itemHeight;
                    if (scrollViewInternalHeight < scrollViewHeight)
                    {
                        scrollViewInternalHeight = scrollViewHeight;
                    }

                    float scrollBarOffset = 10f;
                    // Widened by 1.5 scrollbar widths plus 10 points, so the vertical scrollbar
                    // sits beside the items rather than over them.
                    scrollViewRect = new Rect(LeftX + MarginLeft, 2.2f * ButtonHeight, viewWidth + GUI.skin.verticalScrollbar.fixedWidth * 1.5f + scrollBarOffset, scrollViewHeight);

                    bool stackLeftChoiceButtonsVertically = false;
                    // The left choice buttons start four button heights above the list bottom, to
                    // the left of the list. If that start falls left of dialogMargin, they are
                    // drawn rotated instead.
                    Vector2 leftChoicePosition = new Vector2(buttonWidth * 0.95f, ButtonHeight * 1.3f);
                    Vector2 firstChoiceButtonPosition = new Vector2(LeftX - leftChoicePosition.x - UIUtils.dialogMargin, scrollViewRect.yMax - 4 * leftChoicePosition.y);

                    if (firstChoiceButtonPosition.x < UIUtils.dialogMargin)
                    {
                        stackLeftChoiceButtonsVertically = true;
                    }

                    Vector2 topLeftChoicePosition = new Vector2(buttonWidth * 0.8f, ButtonHeight);
                    Vector2 firstTopChoiceButtonPosition = new Vector2(LeftX, ButtonHeight);

                    bool stackRightChoiceButtonsVertically = false;
                    Vector2 rightChoiceSize = new Vector2(buttonWidth * 1.25f, ButtonHeight * 1.3f);
                    Vector2 firstRightChoiceButtonPosition = new Vector2(scrollViewRect.xMax + UIUtils.dialogMargin, scrollViewRect.yMax - 4 * rightChoiceSize.y);

                    // If the right buttons would run off the screen, they are stacked through a
                    // rotated matrix instead, and each is only one button height tall.
                    if ((firstRightChoiceButtonPosition.x + rightChoiceSize.x) > Screen.width)
                    {
                        stackRightChoiceButtonsVertically = true;
                        rightChoiceSize = new Vector2(buttonWidth * 1.25f, ButtonHeight);
                    }

                    float titleX = LeftX + MarginLeft;
                    float totalLeftChoiceButtonsWidth = 0;

                    if (LeftChoiceButtonTitles != null)
                    {
                        if (stackLeftChoiceButtonsVertically)
                        {
                            firstChoiceButtonPosition.x = 0;
                            firstChoiceButtonPosition.y = 0;
                            Matrix4x4 translationMatrix = Matrix4x4.identity;
                            Matrix4x4 transformMatrix = Matrix4x4.identity;
                            // Rotates the GUI by -90 degrees about a point near the list's bottom
                            // left. The buttons are then laid out along x, which appears as a
                            // vertical strip. The matrix is reset to identity after the loop.
                            transformMatrix.SetTRS(new Vector3(scrollViewRect.x / 10, (scrollViewRect.yMax)), Quaternion.Euler(0, 0, -90), Vector3.one);

                            GUI.matrix = transformMatrix * translationMatrix;
                        }

                        float yOffset = 0;
                        float xOffset = 0;

                        int index = 0;
                        foreach (String title in LeftChoiceButtonTitles)
                        {
                            if (GUI.Button(new Rect(firstChoiceButtonPosition.x + xOffset, firstChoiceButtonPosition.y + yOffset, leftChoicePosition.x, leftChoicePosition.y), title, (index == SelectedLeftChoiceButtonIndex) ? UIUtils.SegmentedControlStyleSelected : UIUtils.SegmentedControlStyle))
                            {
                                lastMaxScrollViewPositionY = 0;
                                LeftChoiceButtonPressed(index);
                            }

                            if (stackLeftChoiceButtonsVertically)
                            {
                                xOffset += leftChoicePosition.x;
                            }
                            else
                            {
                            yOffset += leftChoicePosition.y;
                            }

                            index++;
                        }

                        // Reset the gui stack
                        if (stackLeftChoiceButtonsVertically)
                        {
                            GUI.matrix = Matrix4x4.identity;
                        }
                    }
                    
                    if (TopLeftChoiceButtonTitles != null)
                    {
                        float yOffset = 0;
                        int index = 0;
                        foreach (String title in TopLeftChoiceButtonTitles)
                        {
                            GUIStyle style;
                            // The selected button gets the selected style. With several buttons,
                            // the first is rounded on the left, the last on the right, and middle
                            // ones are square; a single button uses the plain segmented style.
                            if (SelectedTopLeftChoiceButtonIndex == index)
                            {
                                style = UIUtils.SegmentedControlStyleSelected;
                            }
                            else if (TopLeftChoiceButtonTitles.Count > 1)
                            {
                                if (index == 0)
                                {
                                    style = UIUtils.SegmentedControlsRoundedLeftOnlyStyle;
                                }
                                else if (index == TopLeftChoiceButtonTitles.Count - 1)
                                {
                                    style = UIUtils.SegmentedControlsRoundedRightOnlyStyle;
                                }
                                else
                                {
                                    style = UIUtils.SegmentedControlsSquareStyle;
                                }
                            }
                            else
                            {
                                style = UIUtils.SegmentedControlStyle;
                            }

                            if (GUI.Button(new Rect(firstTopChoiceButtonPosition.x + yOffset, firstTopChoiceButtonPosition.y, topLeftChoicePosition.x, topLeftChoicePosition.y), title, style))
                            {
                                lastMaxScrollViewPositionY = 0;
                                TopLeftChoiceButtonPressed(index);
                            }
                            
                            yOffset += topLeftChoicePosition.x;
                            
                            index++;
                        }
                        // The title is shifted right by the total width of the top-left buttons.
                        totalLeftChoiceButtonsWidth = TopLeftChoiceButtonTitles.Count * topLeftChoicePosition.x;
                        titleX += totalLeftChoiceButtonsWidth;
                    }

                    if (RightChoiceButtonTitles != null)
                    {
                        if (stackRightChoiceButtonsVertically)
                        {
                            Matrix4x4 translationMatrix = Matrix4x4.identity;
                            Matrix4x4 transformMatrix = Matrix4x4.identity;
                            transformMatrix.SetTRS(new Vector3((Screen.width * 0.945f), Screen.height - ButtonHeight*2.4f), Quaternion.Euler(0, 0, -90), Vector3.one);

                            GUI.matrix = transformMatrix * translationMatrix;

                            firstRightChoiceButtonPosition = new Vector2(0, 0);
                        }
                        float yOffset = 0;
                        float xOffset = 0;
                        int index = 0;
                        foreach (String title in RightChoiceButtonTitles)
                        {
                            if (GUI.Button(new Rect(firstRightChoiceButtonPosition.x + xOffset, firstRightChoiceButtonPosition.y + yOffset, rightChoiceSize.x, rightChoiceSize.y), title, (index == SelectedRightChoiceButtonIndex) ? UIUtils.SegmentedControlStyleSelected : UIUtils.SegmentedControlStyle))
                            {
                                lastMaxScrollViewPositionY = 0;
                                RightChoiceButtonPressed(index);
                            }

                            if (stackRightChoiceButtonsVertically)
                            {
                                xOffset += rightChoiceSize.x;
                            }
                            else
                            {
                                yOffset += rightChoiceSize.y;
                            }

                            index++;
                        }

                        // Reset the gui stack
                        if (stackRightChoiceButtonsVertically)
                        {
                            GUI.matrix = Matrix4x4.identity;
                        }
                    }

                    GUIStyle titleStyle = TitleStyle;

                    // The title width is the list width minus the top-left buttons, and minus the
                    // search field, sort button and view button widths according to which of those
                    // controls are enabled.
                    Rect titleRect = new Rect(titleX, ButtonHeight - ButtonHeight / 2f, scrollViewWidth - totalLeftChoiceButtonsWidth - (((((!MenuOnLeft && !SortButtonEnabled && !ListViewTypeButtonEnabled)) ? 0 : 1) * textFieldWidth) + (SortButtonEnabled ? 0 : 1) * buttonWidth + (ListViewTypeButtonEnabled ? 0 : 1) * buttonWidth2), ButtonHeight * 2);

                    GUI.Label(titleRect, Title, titleStyle);

                    GUIStyle sortButtonStyle = new GUIStyle(ButtonStyle);
                    sortButtonStyle.alignment = TextAnchor.MiddleLeft;

                    GUIStyle sortButtonLabelStyle = new GUIStyle(UIUtils.LabelStyle);
                    sortButtonLabelStyle.normal.textColor = ButtonStyle.normal.textColor;
                    sortButtonLabelStyle.alignment = TextAnchor.LowerCenter;
                    sortButtonLabelStyle.fontSize = Mathf.RoundToInt(sortButtonLabelStyle.fontSize * 0.6f);

                    if (SortButtonEnabled)
                    {
                        if (GUI.Button(
                            new Rect(LeftX + scrollViewWidth - textFieldWidth - buttonWidth - buttonWidth2,
                                ButtonHeight, buttonWidth, ButtonHeight), sortType.ToString(), sortButtonStyle))
                        {
                            // Steps sortType with NextOrFirst and steps once more if it lands on
                            // Type, so this button never selects Type.
                            sortType = sortType.NextOrFirst();
                            if (sortType == SortTypes.Type)
                            {
                                sortType = sortType.NextOrFirst();
                            }

                            SortTypeChanged();
                        }
                        GUI.Label(new Rect(LeftX + scrollViewWidth - textFieldWidth - buttonWidth - buttonWidth2, ButtonHeight - ButtonHeight * 0.2f, buttonWidth, ButtonHeight), "SORT BY", sortButtonLabelStyle);
                    }

                    if (ListViewTypeButtonEnabled)
                    {
                        if (GUI.Button(new Rect(LeftX + scrollViewWidth - textFieldWidth - buttonWidth2, ButtonHeight, buttonWidth, ButtonHeight), viewType.ToString(), sortButtonStyle))
                        {
                            // In the same way, IconsWithDetailsOverlay is skipped by this button,
                            // and every change triggers a reload.
                            viewType = viewType.NextOrFirst();
                            if (viewType == ListItemViewTypes.IconsWithDetailsOverlay)
                            {
                                viewType = viewType.NextOrFirst();
                            }

                            ListViewTypeChanged(true);
                        }
                        GUI.Label(new Rect(LeftX + scrollViewWidth - textFieldWidth - buttonWidth, ButtonHeight - ButtonHeight * 0.2f, buttonWidth, ButtonHeight), "VIEW", sortButtonLabelStyle);
                    }
                    
                    // Turns null into an empty string so that TextField and the Equals check below
                    // have a value.
                    if (String.IsNullOrEmpty(searchString))
                    {
                        searchString = String.Empty;
                    }

                    if (SearchButtonEnabled)
                    {
                        searchString = GUI.TextField(new Rect(LeftX + scrollViewWidth - textFieldWidth, ButtonHeight, textFieldWidth, ButtonHeight), searchString, TextFieldStyle);

                        // Compared with the previous frame's text, which is saved at the end of
                        // OnGUI. A non-empty DefaultSearchString therefore also counts as a change
                        // on the first drawn frame.
                        if (!searchString.Equals(lastSearchString))
                        {
                            SearchStringChanged();
                        }

                        if (String.IsNullOrEmpty(searchString))
                        {
                            GUIStyle searchFieldPromptStyle = new GUIStyle(UIUtils.LabelStyle);
                            searchFieldPromptStyle.normal.textColor = Color.gray;
                            GUI.Label(new Rect(LeftX + scrollViewWidth - textFieldWidth * 0.95f, ButtonHeight * 1.2f, textFieldWidth * 0.9f, ButtonHeight), TextManager.GetText("Find..."), searchFieldPromptStyle);
                        }
                    }

                    scrollView.Begin(scrollViewRect, scrollView.scrollPosition,
                        new Rect(0, 0, viewWidth, scrollViewInternalHeight), false, false);

                    // The band runs from two item heights above the viewport to two below it. For
                    // example, with an item height of 100, a scroll y of 500 and a view height of
                    // 600, it covers 300 to 1300. Only rows whose top lies strictly inside the
                    // band are drawn and get textures.
                    Rect visibleRect = new Rect(0, scrollView.scrollPosition.y - 2 * itemHeight, scrollViewRect.width, scrollViewRect.height + 4 * itemHeight);

                    for (int row = 0; row < numRows; row++)
                    {
                        float itemY = itemHeight * row;
                        int firstItem = row * numIconsPerRow;
                        for (int icol = 0; icol < numIconsPerRow; icol++)
                        {
                            int itemIndex = firstItem + icol;
                            if (itemIndex >= filteredAndSortedListItems.Count)
                            {
                                break;
                            }
                            ListItem item = filteredAndSortedListItems[itemIndex];

                            Rect rect = new Rect(icol * itemWidth, itemY, itemWidth, itemHeight);

                            bool selected = (item == selectedListItem);
                            bool visible = (itemY > visibleRect.yMin && itemY < visibleRect.yMax);
                            item.visible = visible;

                            if (visible && !destroying)
                            {
                                if (viewType == ListItemViewTypes.Details || viewType == ListItemViewTypes.IconsWithDetailsOverlay || viewType == ListItemViewTypes.Icons)
                                {
                                    if (item.previewTexture == null && !item.doNotRequestTexture)
                                    {
                                        // Only items with a positive id or a non-empty guid
                                        // request previews. doNotRequestTexture stops the requests
                                        // once the server has reported that no picture exists.
                                        if (item.id > 0 || item.guid != System.Guid.Empty)
                                        {
                                            // Start requesting preview texture for this listItem
                                            if (!item.textureRequestInProgress)
                                            {
                                                item.textureRequestInProgress = true;
                                                OnPreviewTextureRequested(item);
                                            }
                                        }
                                    }

                                }
                                bool chatButtonPressed;
                                bool deleteButtonPressed;
                                // The per-item delete button is offered only for items that have
                                // an id or a guid.
                                if (DrawListItemButton(item, rect, viewType, selected, CheckBox, item.checkOn, ShowItemsDescription || ShowItemsScene, out chatButtonPressed, ListButtonStyle, ListButtonStyleSelected, ShowsDeleteButtonOnItem && (item.id > 0 || item.guid != System.Guid.Empty), out deleteButtonPressed))
                                {
                                    scrollView.scrolledToSelection = true;  // selecting something still scroll the scrollview to that
                                    // While the scroll view reports BlockButtonsForScroll, the
                                    // click only marks scrolledToSelection and changes nothing
                                    // else.
                                    if (!scrollView.BlockButtonsForScroll)
                                    {
                                        confirmDeleteMode = false;
                                        selectedListItem = item;
                                        if (CheckBox)
                                        {
                                            item.checkOn = !item.checkOn;
                                        }
                                        // A second click on the same item, or any click on
                                        // NewItem, acts as an edit press before OnListItemSelected
                                        // runs.
                                        if ((selectedListItem == lastSelectedListItem) || (selectedListItem == NewItem))
                                        {
                                            OnEditButtonPressed();
                                        }
                                        OnListItemSelected(item);
                                        if (ListItemSelectedEvent != null)
                                        {
                                            StopAllCoroutines();
                                            ListItemSelectedEvent(item, this);
                                        }
                                        lastSelectedListItem = item;
                                    }
                                }
                                if (deleteButtonPressed)
                                {
                                    DeleteItem(item);
                                }

                                if (chatButtonPressed)
                                {
                                    // Open the chat dialog
                                    var chatScript = GameObject.Find("Chat").GetComponent<ChatScript>();
                                    if (chatScript != null)
                                    {
                                        chatScript.OpenPublicChatWindow(item.chatId, item.name);
                                    }
                                }
                            }
                            else
                            {
                                // Not visible
                                if (viewType == ListItemViewTypes.Details || viewType == ListItemViewTypes.Icons || viewType == ListItemViewTypes.IconsWithDetailsOverlay)
                                {
                                    // Clearing the flag after the hook lets the item request a
                                    // preview again when it comes back into view, if its
                                    // previewTexture has been cleared by then.
                                    if (item.previewTexture != null)
                                    {
                                        // # here we would tell the delegate that we need to unload finally the details texture for this course
                                        OnPreviewTextureNotNeeded(item);
                                        item.textureRequestInProgress = false;
                                    }
                                }

                            }

                        }
                    }
                    GUI.EndScrollView(true);

                    // Limit the scrollView max position by the number of rows. Prevents jump in position.
                    if ((numRows) < scrollViewInternalHeight / itemHeight)
                    {
                        lastMaxScrollViewPositionY = 0;
                    }

                    // The bottom is counted as reached within three item heights of the end. For
                    // example, a content height of 4000, a view of 600 and items of 100 give 3100.
                    float checkScrollOffset = scrollViewInternalHeight - scrollViewRect.height - 3 * itemHeight;
                    if (scrollView.scrollPosition.y - lastMaxScrollViewPositionY > 1f)
                    {
                        lastMaxScrollViewPositionY = scrollView.scrollPosition.y;
                        if (scrollView.scrollPosition.y > checkScrollOffset)
                        {
                            ScrollViewDidScrollToBottom();
                        }
                    }

                    var buttonsYPosition = scrollViewRect.yMax + DistanceBetwenScrollViewAndBottomButtons;

                    if (!String.IsNullOrEmpty(smallStatusMessage))
                    {
                        GUI.Label(new Rect(LeftX + scrollViewWidth * 0.15f, buttonsYPosition, UIUtils.dialogButtonWidth, ButtonHeight * 1.2f), smallStatusMessage, UIUtils.LabelStyleWhite);
                    }

                    // After a reload or restore, it scrolls once to the selection and raises
                    // OnListItemSelected and the event, as though the item had been clicked.
                    if (!scrollView.scrolledToSelection && selectedListItem != null)
                    {
                        scrollView.ScrollToSelectedItem(filteredAndSortedListItems, selectedListItem, Mathf.RoundToInt(itemHeight));
                        scrollView.scrolledToSelection = true;
                        OnListItemSelected(selectedListItem);
                        if (ListItemSelectedEvent != null)
                        {
                            StopAllCoroutines();
                            ListItemSelectedEvent(selectedListItem, this);
                        }
                    }

                    if (!String.IsNullOrEmpty(statusMessage))
                    {
                        GUIStyle centeredStatusMessageStyle = new GUIStyle(UIUtils.LabelStyle);
                        centeredStatusMessageStyle.alignment = TextAnchor.LowerCenter;
                        centeredStatusMessageStyle.wordWrap = true;
                        // Uses the label style's colour at 25% alpha, so the status text shows
                        // faintly over the list.
                        centeredStatusMessageStyle.normal.textColor = new Color(centeredStatusMessageStyle.normal.textColor.r,
                            centeredStatusMessageStyle.normal.textColor.g,
                            centeredStatusMessageStyle.normal.textColor.b,
                            0.25f);
                        GUI.Label(new Rect(LeftX, Screen.height * 0.3f, scrollViewWidth, Screen.height * 0.3f), statusMessage, centeredStatusMessageStyle);
                    }

                    if (selectedListItem != null)
                    {
                        Rect editButtonRect = new Rect();
                        if (!String.IsNullOrEmpty(EditButtonTitle))
                        {
                            // The edit button is the smaller of the Short width and 70% of the
                            // space right of LeftX after the icon button and margins. It is
                            // right-aligned to the list's right edge, or to the screen edge minus
                            // four margins if that is nearer.
                            float editButtonWidth = Mathf.Min(PointsForWidth(MenuButtonWidthType.Short), 0.7f * (Screen.width - LeftX - UIUtils.IconButtonWidthHeight - UIUtils.dialogMargin * 2));
                            bool isNewItem = (NewItem != null && object.Equals(selectedListItem, NewItem));
                            String title = isNewItem ? TextManager.GetText("Create") : EditButtonTitle;
                            editButtonRect = new Rect(
                                Mathf.Min(LeftX + totalWidth, Screen.width - (4 * UIUtils.dialogMargin)) - editButtonWidth,
                                    buttonsYPosition,
                                    editButtonWidth,
                                    ButtonHeight);
                            if (GUI.Button(editButtonRect, title, (selectedListItem != null) ? ButtonStyleSelected : ButtonStyle))
                            {
                                if (selectedListItem != null)
                                {
                                    OnEditButtonPressed();
                                }
                            }
                        }

                        // Delete and the middle buttons are hidden while NewItem is selected.
                        // Delete also needs an edit mode that shows editing.
                        if (!object.Equals(selectedListItem, NewItem))
                        {
                            if (NavigationController.MenuEditMode == MenuEditModes.EditOnly || NavigationController.MenuEditMode == MenuEditModes.EditButtonVisible)
                            {
                                if (!String.IsNullOrEmpty(DeleteButtonTitle))
                                {
                                    var deleteButtonWidth = PointsForWidth(MenuButtonWidthType.Micro);
                                    String title = (!confirmDeleteMode) ? DeleteButtonTitle : DeleteButtonTitle;
                                    // The first press arms confirmDeleteMode and highlights the
                                    // button; a second press calls DeleteSelectedItem. Cancel
                                    // appears to the right while armed.
                                    if (GUI.Button(new Rect(LeftX + PointsForWidth(MenuButtonWidthType.Micro) + UIUtils.dialogMargin * 5, buttonsYPosition, deleteButtonWidth, ButtonHeight), title, (!confirmDeleteMode) ? ButtonStyle : ButtonStyleSelected))
                                    {
                                        if (confirmDeleteMode)
                                        {
                                            confirmDeleteMode = false;
                                            DeleteSelectedItem();
                                        }
                                        else if (selectedListItem != null)
                                        {
                                            confirmDeleteMode = true;
                                        }
                                    }
                                    if (confirmDeleteMode && GUI.Button(new Rect(LeftX + 2 * PointsForWidth(MenuButtonWidthType.Micro) + UIUtils.dialogMargin * 10, buttonsYPosition, deleteButtonWidth, ButtonHeight), TextManager.GetText("Cancel"), ButtonStyle))
                                    {
                                        confirmDeleteMode = false;
                                    }
                                }

                            }

                            if (!String.IsNullOrEmpty(MiddleButtonTitle))
                            {
                                GUIStyle buttonStyle = ButtonStyle;
                                // The middle button is Micro wide next to an edit or delete
                                // button, and Short wide otherwise. Titles longer than 8
                                // characters use 65% of Short, and a texture makes it square.
                                float middleButtonWidth = !String.IsNullOrEmpty(EditButtonTitle) || !String.IsNullOrEmpty(DeleteButtonTitle) ? PointsForWidth(MenuButtonWidthType.Micro) : PointsForWidth(MenuButtonWidthType.Short);
                                if (MiddleButtonTitle.Length > 8)
                                {
                                    middleButtonWidth = PointsForWidth(MenuButtonWidthType.Short) * 0.65f;
                                }

                                if (middleButtonTexture != null)
                                {
                                    middleButtonWidth = ButtonHeight;
                                }

                                Rect middleButtonRect = new Rect(
                                    LeftX + PointsForWidth(MenuButtonWidthType.Micro) * 0.8f + UIUtils.dialogMargin,
                                    buttonsYPosition,
                                    middleButtonWidth,
                                    ButtonHeight);

                                // The button is shortened so it ends one margin before the edit
                                // button. With neither edit nor delete titles, it is instead
                                // centred at 90% of the screen height.
                                if (editButtonRect.width > 0 && middleButtonRect.xMax > editButtonRect.x)
                                {
                                    middleButtonRect.width = editButtonRect.x - middleButtonRect.x - UIUtils.dialogMargin;
                                }

                                if (String.IsNullOrEmpty(EditButtonTitle) && String.IsNullOrEmpty(DeleteButtonTitle))
                                {
                                    middleButtonRect = new Rect((Screen.width - middleButtonWidth) / 2, 0.9f * Screen.height, middleButtonWidth, ButtonHeight);
                                }
                                
                                if (GUI.Button(middleButtonRect, middleButtonTexture == null ? MiddleButtonTitle : string.Empty, buttonStyle))
                                {
                                    if (selectedListItem != null)
                                    {
                                        OnMiddleButtonPressed();
                                    }
                                }

                                if (middleButtonTexture != null)
                                {
                                    // Draws the texture in roughly the middle third of the button.
                                    GUI.DrawTexture(new Rect(middleButtonRect.x + middleButtonRect.width / 3f, middleButtonRect.y + middleButtonRect.height / 3.3f, middleButtonRect.width / 3f, middleButtonRect.height / 3f), middleButtonTexture, ScaleMode.ScaleToFit);
                                }
                            }

                            if (!String.IsNullOrEmpty(MiddleButtonTitle2))
                            {
                                GUIStyle buttonStyle2 = ButtonStyle;
                                Rect middleButton2Rect = new Rect(
                                    LeftX,
                                    buttonsYPosition,
                                    PointsForWidth(MenuButtonWidthType.Micro) * 0.8f,
                                    ButtonHeight);
                                if (GUI.Button(middleButton2Rect, MiddleButtonTitle2, buttonStyle2))
                                {
                                    if (selectedListItem != null)
                                    {
                                        OnMiddle2ButtonPressed();
                                    }
                                }
                            }
                        }
                    }

                    if (BackButtonEnabled)
                    {
                        if (NavigationController.CanGoBack || parentScript != null)
                        {
                            // The back icon is centred on 11% of the screen width, or on LeftX if
                            // that is further right.
                            if (ShowBackIconButton(Mathf.Max(0.11f * Screen.width, LeftX) - UIUtils.IconButtonWidthHeight / 2f))
                            {
                                OnBackButtonPressed();
                            }
                        }
                    }

                    // Saved for the next frame's change check. An exception earlier in the frame
                    // skips this line.
                    lastSearchString = searchString;
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    protected abstract void OnEditButtonPressed();
    protected abstract void OnBackButtonPressed();

    #region CourseDesignPreview

    /// <summary>
    /// Gets the course design id from userInfo. The cache file is used when it is newer than
    /// dateModified2 (if that is set) or newer than dateModified. Otherwise it requests the preview
    /// by Guid, and the counter is decremented on a cache hit or in the handler.
    /// </summary>
    protected void GetCourseDesignPreview(ListItem item)
    {
        String currentCourseDesignIdStr = courseDesignIdFromListItem(item);
        if (!string.IsNullOrEmpty(currentCourseDesignIdStr))
        {
            numActiveDownloadPreviewRequests++;
            Texture2D cachedPreviewTexture = null;
            try
            {
                var filePath = Paths.ListItemImageCachePath(ListItemImageTypes.CourseDesignPreview, currentCourseDesignIdStr);
                // Any exception while reading the cache is logged, and the code falls through to
                // the web request.
                var dateModifiedUtc = DateUtils.GetTimeModifiedUtc(filePath);

                if ((item.dateModified2 != DateTime.MinValue && item.dateModified2.ToUniversalTime() < dateModifiedUtc) ||
                    item.dateModified.ToUniversalTime() < dateModifiedUtc)
                {
                    cachedPreviewTexture = TextureLoader.CreateLinearTexture(filePath, true);
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
            if (cachedPreviewTexture == null)
            {
                apiClient.GetCourseDesignPreviewAsync(new Guid(currentCourseDesignIdStr), item);
            }
            else
            {
                item.previewTexture = cachedPreviewTexture;
                numActiveDownloadPreviewRequests--;
            }
        }
    }

    /// <summary>
    /// Decrements the counter and clears textureRequestInProgress. On success it replaces and
    /// destroys the old preview and writes the bytes to the cache. On failure previewTexture stays
    /// as it was and the flag is cleared, so the next visible frame can ask again while there is
    /// still no preview.
    /// </summary>
    void HandleGetCourseDesignPreviewEvent(object resp, String error, object userObject)
    {
        try
        {
            numActiveDownloadPreviewRequests--;

            GetCourseDesignPreviewResponse response = resp as GetCourseDesignPreviewResponse;
            ListItem item = userObject as ListItem;
            if (item != null)
            {
                item.textureRequestInProgress = false;
                if (response != null)
                {
                    if (item.previewTexture != null)
                    {
                        Destroy(item.previewTexture);
                        item.previewTexture = null;
                    }

                    item.previewTexture = ListItemsMenuUtils.CreatePreviewTexture(response.PreviewBytes);
                    try
                    {
                        SaveCachedImageAsync(ListItemImageTypes.CourseDesignPreview, courseDesignIdFromListItem(item), response.PreviewBytes);
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e);
                    }
                }
                else
                {
                    Debug.Log(error);
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Checks the userInfo types in order: a course design gives its own Id, and a competition or a
    /// competition result gives the course design it uses. Any other type gives null, and then no
    /// preview is fetched.
    /// </summary>
    protected String courseDesignIdFromListItem(ListItem item)
    {
        CourseDesignExtendedInfo courseDesignInfo = item.userInfo as CourseDesignExtendedInfo;
        if (courseDesignInfo != null)
        {
            return courseDesignInfo.Id;
        }
        CompetitionInfo competitionInfo = item.userInfo as CompetitionInfo;
        if (competitionInfo != null)
        {
            return competitionInfo.CourseDesignId;
        }
        CompetitionResultExtended competitionResult = item.userInfo as CompetitionResultExtended;
        if (competitionResult != null)
        {
            return competitionResult.CompetitionInfo.CourseDesignId;
        }
        return null;
    }

    #endregion CourseDesignPreview

    #region Avatar

    /// <summary>
    /// Uses the player's id from userInfo; -1 means none, while 0 is still requested. The cache is
    /// used without a date check. PlayerAvatarLoaded is called on a cache hit as well as after a
    /// download.
    /// </summary>
    protected void GetAvatar(ListItem item)
    {
        long currentUserId = userIdFromListItem(item);
        if (currentUserId > -1)
        {
            numActiveDownloadPreviewRequests++;
            Texture2D cachedPreviewTexture = null;
            try
            {
                cachedPreviewTexture = LoadCachedImage(ListItemImageTypes.PlayerAvatar, currentUserId.ToString());
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
            if (cachedPreviewTexture == null)
            {
                apiClient.GetPlayerPortraitPictureAsync(currentUserId, AvatarRequestWidthHeight, item);
            }
            else
            {
                item.avatarTexture = cachedPreviewTexture;
                numActiveDownloadPreviewRequests--;
                PlayerAvatarLoaded(item);
            }
        }
    }

    protected virtual void PlayerAvatarLoaded(ListItem item)
    {
    }

    /// <summary>
    /// Unlike the preview handlers, this one leaves textureRequestInProgress alone. On success the
    /// old avatar is destroyed even when no picture came back, and PlayerAvatarLoaded still runs.
    /// </summary>
    void HandleGetPlayerPortraitPictureEvent(object resp, String error, object userObject)
    {
        try
        {
            numActiveDownloadPreviewRequests--;

            GetPlayerPortraitPictureResponse response = resp as GetPlayerPortraitPictureResponse;
            ListItem item = userObject as ListItem;
            if (item != null)
            {
                if (response != null)
                {
                    if (item.avatarTexture != null)
                    {
                        Destroy(item.avatarTexture);
                        item.avatarTexture = null;
                    }

                    if (response.PortraitPicture != null)
                    {
                        item.avatarTexture = ListItemsMenuUtils.CreatePreviewTexture(response.PortraitPicture);
                        try
                        {
                            SaveCachedImageAsync(ListItemImageTypes.PlayerAvatar, userIdFromListItem(item).ToString(), response.PortraitPicture);
                        }
                        catch (Exception e)
                        {
                            Debug.Log(e);
                        }
                    }

                    PlayerAvatarLoaded(item);
                }
                else
                {
                    Debug.Log(error);
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// The player behind an item: the creator of a course design or competition, the player itself,
    /// or the player of a competition result; -1 otherwise.
    /// </summary>
    private long userIdFromListItem(ListItem item)
    {
        CourseDesignExtendedInfo courseDesignInfo = item.userInfo as CourseDesignExtendedInfo;
        if (courseDesignInfo != null)
        {
            return courseDesignInfo.CreatedByPlayerId;
        }
        CompetitionInfo competitionInfo = item.userInfo as CompetitionInfo;
        if (competitionInfo != null)
        {
            return competitionInfo.CreatedByPlayerId;
        }
        PlayerInfo playerInfo = item.userInfo as PlayerInfo;
        if (playerInfo != null)
        {
            return playerInfo.Id;
        }
        CompetitionResult competitionResult = item.userInfo as CompetitionResult;
        if (competitionResult != null)
        {
            return competitionResult.PlayerId;
        }

        return -1;
    }

    #endregion Avatar

    #region HorsePreview

    /// <summary>
    /// Fetches only for items whose horse id is not Guid.Empty, with the same cache-then-request
    /// flow and counter handling as GetAvatar.
    /// </summary>
    protected void GetHorsePreview(ListItem item)
    {
        Guid currentHorseIdStr = horseIdFromListItem(item);
        if (currentHorseIdStr != System.Guid.Empty)
        {
            numActiveDownloadPreviewRequests++;
            Texture2D cachedPreviewTexture = null;
            try
            {
                cachedPreviewTexture = LoadCachedImage(ListItemImageTypes.HorsePreviewPicture, currentHorseIdStr.ToString());
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
            if (cachedPreviewTexture == null)
            {
                apiClient.GetHorsePreviewPictureAsync(currentHorseIdStr, item);
            }
            else
            {
                item.previewTexture = cachedPreviewTexture;
                numActiveDownloadPreviewRequests--;
            }
        }
    }

    /// <summary>
    /// When the server answers without a picture, doNotRequestTexture is set so OnGUI stops asking
    /// for this item.
    /// </summary>
    void HandleGetHorsePreviewPictureEvent(object resp, String error, object userObject)
    {
        try
        {
            numActiveDownloadPreviewRequests--;

            GetHorsePreviewPictureResponse response = resp as GetHorsePreviewPictureResponse;
            ListItem item = userObject as ListItem;
            if (item != null)
            {
                item.textureRequestInProgress = false;
                if (response != null)
                {
                    if (item.previewTexture != null)
                    {
                        Destroy(item.previewTexture);
                        item.previewTexture = null;
                    }

                    if (response.PreviewPicture != null)
                    {
                        item.previewTexture = ListItemsMenuUtils.CreatePreviewTexture(response.PreviewPicture);
                        try
                        {
                            SaveCachedImageAsync(ListItemImageTypes.HorsePreviewPicture, horseIdFromListItem(item).ToString(), response.PreviewPicture);
                        }
                        catch (Exception e)
                        {
                            Debug.Log(e);
                        }
                    }
                    else
                    {
                        item.doNotRequestTexture = true;
                    }
                }
                else
                {
                    Debug.Log(error);
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Only competition results carry a horse. Their HorseId string is parsed as a Guid.
    /// </summary>
    private Guid horseIdFromListItem(ListItem item)
    {
        CompetitionResult competitionResult = item.userInfo as CompetitionResult;
        if (competitionResult != null)
        {
            return new Guid(competitionResult.HorseId);
        }
        return Guid.Empty;
    }

    #endregion HorsePreview

    #region Awards

    /// <summary>
    /// Slot 0 is the trophy, 1 the medal and 2 the rosette, each left null when its number is 0 or
    /// less. A new array is assigned even when the item has no award info. Ranks below 1, such as
    /// -1 for competitions, are drawn as rank 1.
    /// </summary>
    protected void GetAwardsPreview(ListItem item)
    {
        Texture2D[] awardTextures = new Texture2D[3];
        int rank;
        CompetitionAwardInfo competitionAwardInfo = competitionAwardsFromListItem(item, out rank);

        if (competitionAwardInfo != null)
        {
            if (rank < 1)
            {
                rank = 1;
            }

            if (competitionAwardInfo.AwardTrophyNumber > 0)
            {
                Texture2D texture = AwardFactory.LoadAwardPreviewImage(AwardTypes.Trophy, competitionAwardInfo.AwardTrophyNumber, rank, RosetteCountries.USA);
                awardTextures[0] = texture;
            }

            if (competitionAwardInfo.AwardMedalNumber > 0)
            {
                Texture2D texture = AwardFactory.LoadAwardPreviewImage(AwardTypes.Medal, competitionAwardInfo.AwardMedalNumber, rank, RosetteCountries.USA);
                awardTextures[1] = texture;
            }

            if (competitionAwardInfo.AwardRosetteNumber > 0)
            {
                RosetteCountries[] rosetteCountries = (RosetteCountries[])System.Enum.GetValues(typeof(RosetteCountries));
                int rosetteCountryIndex = competitionAwardInfo.AwardRosetteCountryId;
                // A rosette country id outside the enum's value range falls back to the first
                // value.
                if (rosetteCountryIndex < 0 || rosetteCountryIndex > rosetteCountries.Length - 1)
                {
                    rosetteCountryIndex = 0;
                }

                Texture2D texture = AwardFactory.LoadAwardPreviewImage(AwardTypes.Rosette, competitionAwardInfo.AwardRosetteNumber, rank, rosetteCountries[rosetteCountryIndex]);
                awardTextures[2] = texture;
            }
        }

        item.awardTextures = awardTextures;
    }

    /// <summary>
    /// Competitions get rank -1; competition results pass their own rank. Both build the award info
    /// from PrizeCupImageIndex.
    /// </summary>
    private CompetitionAwardInfo competitionAwardsFromListItem(ListItem item, out int rank)
    {
        rank = -1;
        CompetitionInfo competitionInfo = item.userInfo as CompetitionInfo;
        if (competitionInfo != null)
        {
            return new CompetitionAwardInfo(competitionInfo.PrizeCupImageIndex);
        }
        CompetitionResult competitionResult = item.userInfo as CompetitionResult;
        if (competitionResult != null)
        {
            rank = competitionResult.Rank;
            return new CompetitionAwardInfo(competitionResult.PrizeCupImageIndex);
        }

        return null;
    }
    #endregion Awards

    #region attachedChatIds

    /// <summary>
    /// A null array returns without a request; otherwise it sends one request holding every
    /// competition's id.
    /// </summary>
    protected void GetAttachedChatIdsToCompetitions(CompetitionInfoExtended[] competitions)
    {
        try
        {
            if (competitions == null)
            {
                return;
            }
            var idsList = new List<long>();
            foreach (var comp in competitions)
            {
                idsList.Add(comp.Id);
            }

            GetAttachedChatIdsToCompetitions(idsList);
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Sends one batched request with one CompetitionComments entry per id.
    /// </summary>
    void GetAttachedChatIdsToCompetitions(List<Int64> competitionIds)
    {
        var infoList = new List<AttachedChatIdInfo>();
        foreach (long id in competitionIds)
        {
            var info = new AttachedChatIdInfo();
            info.ChatType = ChatTypes.CompetitionComments;
            info.LongId = id;
            infoList.Add(info);
        }
        apiClient.GetAttachedChatIdsAsync(infoList.ToArray());
    }

    void GetAttachedChatIdsToHorses(List<Guid> horseIds)
    {
        var infoList = new List<AttachedChatIdInfo>();
        foreach (var id in horseIds)
        {
            var info = new AttachedChatIdInfo();
            info.ChatType = ChatTypes.HorseComments;
            info.GuidId = id.ToString();
            infoList.Add(info);
        }
        apiClient.GetAttachedChatIdsAsync(infoList.ToArray());
    }

    /// <summary>
    /// Copies each returned ChatId onto every loaded item that matches it: by long id for
    /// competition and contest chats, and by guid string for horse chats. Other chat types are
    /// ignored.
    /// </summary>
    void HandleGetAttachedChatIdsEvent(object resp, String error, object userObject)
    {
        try
        {
            GetAttachedChatIdsResponse response = resp as GetAttachedChatIdsResponse;
            if( response != null)
            {
                foreach (var info in response.Info)
                {
                    switch (info.ChatType)
                    {
                        case ChatTypes.CompetitionComments:
                        case ChatTypes.ContestComments:
                            foreach (var item in listItems)
                            {
                                if (item.id == info.LongId)
                                {
                                    item.chatId = info.ChatId;
                                }
                            }
                            break;
                        case ChatTypes.HorseComments:
                            foreach (var item in listItems)
                            {
                                if (string.Equals(item.guid.ToString(), info.GuidId))
                                {
                                    item.chatId = info.ChatId;
                                }
                            }
                            break;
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

    #endregion attachedChatIds

    #region currentWebSearchResults

    /// <summary>
    /// Web mode only. It stashes the displayed list and this menu's runtime type on
    /// NavigationController, so a later instance of the same type can restore them.
    /// </summary>
    protected void SaveCurrentWebSearchResults()
    {
        if (webSelected)
        {
            NavigationController.CurrentSearchListItems = filteredAndSortedListItems;
            NavigationController.CurrentSearchListType = this.GetType();
        }
    }

    /// <summary>
    /// True only when a stashed list exists and was stored by this exact runtime type.
    /// </summary>
    bool CurrentWebSearchResultsExist
    {
        get
        {
            return NavigationController.CurrentSearchListItems != null && object.Equals(NavigationController.CurrentSearchListType, this.GetType());
        }
    }

    /// <summary>
    /// Adopts the stashed list as both listItems and the displayed list, the same object. It marks
    /// the load as open with no page in flight, so scrolling keeps paging.
    /// </summary>
    void LoadCurrentWebSearchResults()
    {
        if (webSelected)
        {
            if (!object.Equals(NavigationController.CurrentSearchListType, this.GetType()))
            {
                return;
            }
            if (NavigationController.CurrentSearchListItems != null)
            {
                foreach (ListItem item in NavigationController.CurrentSearchListItems)
                {
                    // Cleared so that visible items without previews request them again in this
                    // menu.
                    item.textureRequestInProgress = false;
                }
            }
            listItems = NavigationController.CurrentSearchListItems;
            filteredAndSortedListItems = NavigationController.CurrentSearchListItems;
            // The page index is worked back from the item count. For example, 80 items at 40 per
            // page gives 80 / 40 - 1 = 1, and 30 items at 20 per page gives 0.
            webPageIndex = Mathf.Max(0, listItems.Count / WEB_NUM_ROWS_PER_PAGE - 1);
            lastMaxScrollViewPositionY = 0;
            loadingErrorMessage = null;
            selectedListItem = GetDefaultSelectedListItem();
            statusMessage = null;
            loadListItemsRequestPending = false;
            listItemsLoadingInProgress = true;
            listItemsPageLoadingInProgress = false;
            smallStatusMessage = "";
            scrollView.scrolledToSelection = false;
            numActiveDownloadPreviewRequests = 0;

            // The stash is consumed, but the stored type is kept.
            NavigationController.CurrentSearchListItems = null;
        }
    }

    protected void ClearCurrentWebSearchResults()
    {
        NavigationController.CurrentSearchListItems = null;
        NavigationController.CurrentSearchListType = null;
    }

    #endregion currentWebSearchResults
}
