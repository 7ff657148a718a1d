/*
 * Lists the player's game messages under the title "News" and lets a message's action open a
 * follow-up menu. Loading authenticates first when there is no token; otherwise it requests the
 * messages directly, and the reply becomes rows added one per frame. The selected message's Action
 * decides the edit button label. When the button is pressed, the Action also decides which menu
 * component is added to this GameObject, with the message Parameter parsed as that menu's id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Collections;

public class ListNotificationsMenuScript : ListItemsMenuScript
{
  /// <summary>
  /// While set, the edit button reads "Downloading...".
  /// </summary>
  private bool downloadCompetitionInfoInProgress;

    public ListNotificationsMenuScript()
    {
    }
    private void Start()
    {
        base.Start();
        this.webSelected = true;
        this.apiClient.LoginEvent += new ApiClient.ApiEventHandler(this.HandleLoginEvent);
        this.apiClient.GetGameMessagesEvent += new ApiClient.ApiEventHandler(this.HandleGetGameMessagesEvent);
    }
    private void OnDestroy()
    {
        // A destroyed apiClient compares equal to null here, so unsubscribing is skipped in that
        // case.
        if ((UnityEngine.Object)this.apiClient != (UnityEngine.Object)null)
        {
            this.apiClient.LoginEvent -= new ApiClient.ApiEventHandler(this.HandleLoginEvent);
            this.apiClient.GetGameMessagesEvent -= new ApiClient.ApiEventHandler(this.HandleGetGameMessagesEvent);
        }
        base.OnDestroy();
    }
  protected override ListItem DefaultSelectedListItem
  {
    get
    {
      return null;
    }
  }
  protected override SortTypes DefaultSortType
  {
    get
    {
      return SortTypes.Id;
    }
  }
  protected override ListItemViewTypes DefaultViewType
  {
    get
    {
      return ListItemViewTypes.List;
    }
  }
  protected override GUIStyle ButtonStyle
  {
    get
    {
      return UIUtils.ButtonStyleWhite;
    }
  }
  protected override GUIStyle ButtonStyleSelected
  {
    get
    {
      return UIUtils.ButtonStyleWhiteSelected;
    }
  }
  protected override GUIStyle ListButtonStyle
  {
    get
    {
      // A fresh style is built on every read, copied from the white button style, with white
      // backgrounds for the normal, active and hover states.
      GUIStyle guiStyle = new GUIStyle(UIUtils.ButtonStyleWhite);
      guiStyle.normal.background = UIUtils.WhiteTexture;
      guiStyle.active.background = UIUtils.WhiteTexture;
      guiStyle.hover.background = UIUtils.WhiteTexture;
      return guiStyle;
    }
  }
  protected override GUIStyle ListButtonStyleSelected
  {
    get
    {
      return UIUtils.ListButtonStyleWhiteSelected;
    }
  }
  protected override string EditButtonTitle
  {
    get
    {
      if (this.downloadCompetitionInfoInProgress)
        return TextManager.GetText("Downloading...");
      if (this.selectedListItem == null)
        return null;
      // Rows without a Message, or with an action not listed here, get no title. JoinContest
      // shares the "Enter Competition" label with JoinCompetition.
      EvviTor.Message userInfo = this.selectedListItem.userInfo as EvviTor.Message;
      if (userInfo == null)
        return null;
      if (string.Equals(userInfo.Action, "JoinCompetition"))
        return "Enter Competition";
      if (string.Equals(userInfo.Action, "JoinContest"))
        return "Enter Competition";
      if (string.Equals(userInfo.Action, "GetCompetitionResults"))
        return "Results";
      return null;
    }
  }
  protected override bool ListViewTypeButtonEnabled
  {
    get
    {
      return false;
    }
  }
  protected override bool ShowItemsDescription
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
      return false;
    }
  }
  protected override bool SearchButtonEnabled
  {
    get
    {
      return false;
    }
  }
  protected override string Title
  {
    get
    {
      return TextManager.GetText("News");
    }
  }
  public override TextAnchor TitleAlignment
  {
    get
    {
      return TextAnchor.MiddleCenter;
    }
  }
  protected override string NoItemsMessage
  {
    get
    {
      return TextManager.GetText("There are no invitations from other players\n to participate in competitions\n or recent results to show at the moment.");
    }
  }
  protected override void DeleteSelectedItem()
  {
  }
  protected override System.Collections.IEnumerator LoadListItems()
  {
    if (string.IsNullOrEmpty(ApiClient.Token))
    {
      // userObject carries the type name so that HandleLoginEvent can recognise the reply to this
      // menu's own login.
      this.apiClient.AuthenticateLocalUser(this.GetType().ToString());
    }
    else
    {
      this.LoadWebListItems();
    }
    yield return null;
  }
  private void HandleLoginEvent(object resp, string error, object userObject)
  {
    try
    {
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
    // Message type 2 is requested when App.breeding is set, otherwise type 1. Setting unreadOnly
    // to false asks for read and unread messages alike.
    int messageType = !App.breeding? 1 : 2;
    bool unreadOnly = false;
    this.apiClient.GetGameMessagesAsync(messageType, unreadOnly);
  }
  private void HandleGetGameMessagesEvent(object resp, string error, object userObject)
  {
    EvviTor.GetGameMessagesResponse gameMessagesResponse = resp as EvviTor.GetGameMessagesResponse;
    // Any reply that is not a GetGameMessagesResponse is reported as a load error, even when the
    // error text is empty.
    if (gameMessagesResponse != null)
      this.StartCoroutineSafe(this.HandleHandleGetGameMessagesEventCoroutine(gameMessagesResponse.Messages));
    else
      this.WebListItemsPageLoadError(error);
  }
  private System.Collections.IEnumerator HandleHandleGetGameMessagesEventCoroutine(EvviTor.Message[] messages)
  {
    // Each message becomes one row per frame, and a message that throws is logged and skipped.
    foreach (EvviTor.Message message in messages)
    {
      try
      {
        ListItem listItem = new ListItem();
        ListItemsMenuUtils.AddListItemPropertiesFromMessage(listItem, message);
        this.ListItemDidLoad(listItem);
      }
      catch (Exception ex)
      {
        Exception e = ex;
        Debug.Log(e);
      }
      yield return null;
    }
    // Messages are fetched in a single call with no page index, so this answer is the whole list.
    this.AllListItemsLoadFinshed();
    yield return null;
  }
  protected override void OnBackButtonPressed()
  {
    this.DefaultGoBack();
  }
  protected override void OnEditButtonPressed()
  {
    // Nothing happens without a selected Message, and an action not handled below returns without
    // adding a menu.
    if (this.selectedListItem == null)
      return;
    EvviTor.Message userInfo = this.selectedListItem.userInfo as EvviTor.Message;
    if (userInfo == null)
      return;
    if (string.Equals(userInfo.Action, "JoinCompetition"))
    {
      // The stored selection is cleared before the preview component is added. long.Parse throws
      // if Parameter is not a whole number.
      NavigationController.GameParams.SelectedCompetition = null;
      CompetitionPreviewMenuScript component = this.gameObject.AddComponent<CompetitionPreviewMenuScript>();
      component.parentScript = this;
      component.competitionId = long.Parse(userInfo.Parameter);
    }
    else if (string.Equals(userInfo.Action, "JoinContest"))
    {
      // The contest list receives the parsed id as selectedContestId.
      NavigationController.GameParams.SelectedContest = null;
      ListContestsMenuScript component = this.gameObject.AddComponent<ListContestsMenuScript>();
      component.parentScript = this;
      component.selectedContestId = long.Parse(userInfo.Parameter);
    }
    else
    {
      if (!string.Equals(userInfo.Action, "GetCompetitionResults"))
        return;
      // This menu is not destroyed: each follow-up component is added to the same GameObject, with
      // parentScript pointing back here.
      ListCompetitionResultsMenuScript component = this.gameObject.AddComponent<ListCompetitionResultsMenuScript>();
      component.parentScript = this;
      component.competitionId = long.Parse(userInfo.Parameter);
    }
  }
  protected override void OnListItemSelected(ListItem listItem)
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
}
