/*
 * Shows the player's own competitions from the web API as a paged list, filtered by course design
 * type and competition state. LoadListItems either authenticates first, with HandleLoginEvent then
 * requesting the page, or requests the page at once. A coroutine turns each response into rows,
 * one per frame. It then reports either a finished page or the end of the list, and fetches the
 * chat ids attached to those competitions. The edit button either starts a new competition or
 * opens the selected one, then removes this component.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class ListMyCompetitionsMenuScript : ListItemsMenuScript
{
  public const string NEW_COMPETITION_STRING = "<New Competition>";
  /// <summary>
  /// While set, the edit button reads "Downloading..." instead of "Manage".
  /// </summary>
  private bool downloadCompetitionInProgress;
  private CourseDesignTypes selectedCourseDesignType;
  private EvviTor.CompetitionStates selectedCompetitionState;

    public ListMyCompetitionsMenuScript()
    {
    }
    private void Start()
    {
        base.Start();
        this.webSelected = true;
        // Handlers added here are removed in OnDestroy. The login handler reacts only to logins
        // this menu started, matched by its type name.
        this.apiClient.LoginEvent += new ApiClient.ApiEventHandler(this.HandleLoginEvent);
        this.apiClient.GetMyCompetitionsListEvent += new ApiClient.ApiEventHandler(this.HandleGetMyCompetitionsListEvent);
        // The design type filter starts from the selected game's type, and the state filter starts
        // from All.
        this.selectedCourseDesignType = GameParameters.CourseDesignTypeForGame(NavigationController.GameParams.SelectedGameType);
        this.selectedCompetitionState = EvviTor.CompetitionStates.All;
    }
    private void OnDestroy()
    {
        // Unity's overloaded comparison also treats a destroyed apiClient as null, in which case
        // unsubscribing is skipped. Removing a new delegate for the same method works because
        // delegates compare by target and method.
        if ((UnityEngine.Object)this.apiClient != (UnityEngine.Object)null)
        {
            this.apiClient.LoginEvent -= new ApiClient.ApiEventHandler(this.HandleLoginEvent);
            this.apiClient.GetMyCompetitionsListEvent -= new ApiClient.ApiEventHandler(this.HandleGetMyCompetitionsListEvent);
        }
        base.OnDestroy();
    }
    private void Update()
    {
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
      return TextManager.GetText(MenuNavigationPath.NavigationPath.currentNode.Value.label);
    }
  }
  protected override ListItem NewItem
  {
    get
    {
      ListItem listItem = new ListItem();
      // OnEditButtonPressed checks for this name to recognise the new-item row; it equals
      // NEW_COMPETITION_STRING.
      listItem.name = "<New Competition>";
      return listItem;
    }
  }
  protected override List<string> LeftChoiceButtonTitles
  {
    get
    {
      // The type buttons appear only when the game allows all design types; otherwise the filter
      // stays fixed to the game's own type.
      if (GameParameters.CourseDesignTypeForGame(NavigationController.GameParams.SelectedGameType) == CourseDesignTypes.All) {
      List<string> stringList = new List<string>();
      foreach (string courseDesignType in System.Enum.GetNames(typeof(CourseDesignTypes)))
        stringList.Add(UIUtils.AddSpacesToSentence(courseDesignType, true));
      return stringList;
      }
      else {
         return null;
      }

    }
  }
  protected override int SelectedLeftChoiceButtonIndex
  {
    get
    {
      // The enum value doubles as the button index. It lines up with the titles only while the
      // values run 0, 1, 2 in the same order that GetNames lists them.
      return (int) this.selectedCourseDesignType;
    }
  }
  protected override void LeftChoiceButtonPressed(int index)
  {
    List<string> names = new List<string>();
    foreach (string courseDesignType in System.Enum.GetNames(typeof (CourseDesignTypes)))
      names.Add(courseDesignType);
    // The names are rebuilt in GetNames order so the index matches the button titles. The chosen
    // name is then parsed back to the enum, and the list reloads with the new filter.
    this.selectedCourseDesignType = (CourseDesignTypes) System.Enum.Parse(typeof (CourseDesignTypes), names[index]);
    this.ReloadListItemsAsync();
  }
  protected override List<string> RightChoiceButtonTitles
  {
    get
    {
      // The state buttons are hidden while the base menu's top-left choice is at index 0.
      if (this.SelectedTopLeftChoiceButtonIndex == 0)
        return null;
      List<string> stringList = new List<string>();
      foreach (string competitionState in System.Enum.GetNames(typeof (EvviTor.CompetitionStates)))
        stringList.Add(UIUtils.AddSpacesToSentence(competitionState, true));
      return stringList;
    }
  }
  protected override int SelectedRightChoiceButtonIndex
  {
    get
    {
      return (int) this.selectedCompetitionState;
    }
  }
  protected override void RightChoiceButtonPressed(int index)
  {
    List<string> names = new List<string>();
    foreach (string competitionState in System.Enum.GetNames(typeof (EvviTor.CompetitionStates)))
      names.Add(competitionState);
    this.selectedCompetitionState = (EvviTor.CompetitionStates) System.Enum.Parse(typeof (EvviTor.CompetitionStates), names[index]);
    this.ReloadListItemsAsync();
  }
  protected override string EditButtonTitle
  {
    get
    {
      if (this.downloadCompetitionInProgress)
        return TextManager.GetText("Downloading...");
      return TextManager.GetText("Manage");
    }
  }
  protected override bool ShowItemsDescription
  {
    get
    {
      return true;
    }
  }
  protected override bool ShowItemsScene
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
      return true;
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
      return Settings.UISettings.ListCompetitionsSortType;
    }
  }
  protected override ListItemViewTypes DefaultViewType
  {
    get
    {
      return Settings.AppSettings.ListCompetitionsViewType;
    }
  }
  protected override string DefaultSearchString
  {
    get
    {
      return Settings.AppSettings.ListCompetitionsSearchString;
    }
  }
  protected override ListItem DefaultSelectedListItem
  {
    get
    {
      if (NavigationController.GameParams.SelectedCompetition != null)
        return new ListItem() {
          id = NavigationController.GameParams.SelectedCompetition.Id,
          name = NavigationController.GameParams.SelectedCompetition.Title
        };
      return null;
    }
  }
  protected override void OnSortTypeChanged()
  {
    Settings.UISettings.ListCompetitionsSortType = this.sortType;
    Settings.UISettings.Save();
  }
  protected override void OnViewTypeChanged()
  {
    Settings.AppSettings.ListCompetitionsViewType = this.viewType;
    Settings.AppSettings.Save();
  }
  protected override System.Collections.IEnumerator LoadListItems()
  {
    if (string.IsNullOrEmpty(ApiClient.Token))
    {
      // The type name is passed as userObject so that HandleLoginEvent can ignore logins started
      // by other menus.
      this.apiClient.AuthenticateLocalUser(this.GetType().ToString());
    }
    else
    {
      this.LoadWebListItems();
    }
    yield return null;
  }
  protected override void DeleteSelectedItem()
  {
  }
  protected override void OnSearchStringChanged()
  {
    Settings.AppSettings.ListCompetitionsSearchString = this.searchString;
    Settings.AppSettings.Save();
  }
  protected override void OnListItemSelected(ListItem listItem)
  {
  }
  protected override void OnEditButtonPressed()
  {
    // Both branches clear the selected course design. The new-competition row clears the other
    // selections and goes to navigation target 0, while an existing row goes to target 1. In
    // either case the component is then destroyed at once.
    if (string.Equals(this.selectedListItem.name, "<New Competition>"))
    {
      NavigationController.GameParams.SelectedCourseDesign = null;
      NavigationController.GameParams.SelectedCompetition = null;
      NavigationController.GameParams.SelectedCompetitionResult = null;
      NavigationController.GoNext(0);
      UnityEngine.Object.DestroyImmediate((UnityEngine.Object) this);
    }
    else
    {
      NavigationController.GameParams.SelectedCourseDesign = null;
      NavigationController.GameParams.SelectedCompetition = this.selectedListItem.userInfo as EvviTor.CompetitionInfoExtended;
      // Rows built by this menu carry a CompetitionInfoExtended, so this cast yields null for
      // them.
      NavigationController.GameParams.SelectedCompetitionResult = this.selectedListItem.userInfo as EvviTor.CompetitionResult;
      NavigationController.GoNext(1);
      UnityEngine.Object.DestroyImmediate((UnityEngine.Object) this);
    }
  }
  protected override void OnBackButtonPressed()
  {
    this.DefaultGoBack();
  }
  private void HandleLoginEvent(object resp, string error, object userObject)
  {
    try
    {
      // Replies tagged for another menu are ignored, and a null response with this menu's tag is
      // reported as a page load error.
      if (!object.Equals(this.GetType().ToString(), userObject))
        return;
      if (resp != null)
        this.LoadWebListItems();
      else
        this.WebListItemsPageLoadError(error);
    }
    catch (Exception ex)
    {
      Debug.Log(ex);
    }
  }
  private void LoadWebListItems()
  {
    // The request carries the current page index, search text and sort type alongside both
    // filters, with details set to false.
    EvviTor.ResultSetFilter resultSetFilter = new EvviTor.ResultSetFilter();
    resultSetFilter.NumRowsPerPage = this.WEB_NUM_ROWS_PER_PAGE;
    resultSetFilter.PageIndex = this.webPageIndex;
    resultSetFilter.SearchString = this.searchString;
    resultSetFilter.SortType = (int) this.sortType;
    bool details = false;
    this.apiClient.GetMyCompetitionsAsync(this.selectedCourseDesignType, this.selectedCompetitionState, resultSetFilter, details);
  }
  private void HandleGetMyCompetitionsListEvent(object resp, string error, object userObject)
  {
    EvviTor.GetMyCompetitionsListResponse competitionsListResponse = resp as EvviTor.GetMyCompetitionsListResponse;
    // A missing response that has no error text is silently ignored.
    if (competitionsListResponse != null)
      this.StartCoroutineSafe(this.HandleHandleGetCompetitionsListEventCoroutine(competitionsListResponse.CompetitionsInfo));
    else if (!string.IsNullOrEmpty(error))
      this.WebListItemsPageLoadError(error);
  }
  private IEnumerator HandleHandleGetCompetitionsListEventCoroutine(EvviTor.CompetitionInfoExtended[] competitionsInfo)
  {
    // One row is added per frame, and a row that throws is logged and skipped without stopping the
    // rest.
    foreach (EvviTor.CompetitionInfoExtended info in competitionsInfo)
    {
      try
      {
        ListItem listItem = new ListItem();
        ListItemsMenuUtils.AddListItemPropertiesFromCompetitionInfoExtended(listItem, info);
        this.ListItemDidLoad(listItem);
      }
      catch (Exception ex)
      {
        Exception e = ex;
        Debug.Log(e);
      }
      yield return null;
    }
    // A short page means there are no more rows: with a page size of 20, a reply of 7 ends the
    // list, while a reply of 20 marks only this page done. A pending load request also ends this
    // pass.
    if (competitionsInfo.Length < this.WEB_NUM_ROWS_PER_PAGE || this.LoadListItemsRequestPending)
      this.AllListItemsLoadFinshed();
    else
      this.WebListItemsPageLoaded();
    yield return null;
    // Chat ids are requested only after every row of this page has been added.
    this.GetAttachedChatIdsToCompetitions(competitionsInfo);
    yield return null;
  }
  protected override void OnPreviewTextureRequested(ListItem listItem)
  {
    // While active downloads exceed the limit, the request is refused and textureRequestInProgress
    // is cleared instead of set.
    if (this.numActiveDownloadPreviewRequests > this.MAX_ACTIVE_DOWNLOAD_PREVIEW_REQUESTS) {
      listItem.textureRequestInProgress = false;
      return;
    }
    try
    {
      base.OnPreviewTextureRequested(listItem);
      // Only visible rows start downloads. Course previews and avatars are fetched only for web
      // lists, while award previews are fetched in every case.
      if (!listItem.visible)
        return;
      listItem.textureRequestInProgress = true;
      if (this.webSelected)
      {
        this.GetCourseDesignPreview(listItem);
        this.GetAvatar(listItem);
      }
      this.GetAwardsPreview(listItem);
    }
    catch (Exception ex)
    {
      Debug.Log(ex);
    }
  }
  protected override void OnPreviewTextureNotNeeded(ListItem listItem)
  {
    try
    {
      base.OnPreviewTextureNotNeeded(listItem);
      // The row's preview and avatar textures are destroyed and its award texture references
      // dropped once it no longer needs them.
      listItem.DestroyPreviewAndAvatarTextures();
      listItem.awardTextures = (Texture2D[]) null;
    }
    catch (Exception ex)
    {
      Debug.Log(ex);
    }
  }
}
