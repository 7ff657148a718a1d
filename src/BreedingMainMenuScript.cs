/*
 * Draws the breeding competitions main menu with Unity's immediate-mode GUI: six large tiles, a
 * row of icon buttons along the bottom and a back button. Each tile or icon sets a contest-state
 * filter where it needs one and then loads a child of the current navigation node. Start reuses or
 * adds an ApiClient on the same game object and subscribes to its login and message-count events.
 * At most once per ten minutes across all instances it asks the server for the message count,
 * logging in first when no token is held. The count is stored in shared game parameters and drawn
 * as a badge on the messages icon.
 */
using UnityEngine;
using System;
using EvviTor;

public class BreedingMainMenuScript : MenuScriptBase
{
    /// <summary>
    /// Shared by every instance; MinValue makes the first Start always check. Pressing the New
    /// Horse Show tile resets it, so the next visit to this menu checks again.
    /// </summary>
    static DateTime lastCheckForMessagesDateTime = DateTime.MinValue;
    /// <summary>
    /// Static, so the image cache is deleted at most once per run, however often this menu opens.
    /// </summary>
    static bool cacheDeleted = false;
    /// <summary>
    /// Set when any button is pressed, so later OnGUI passes draw nothing while the next menu
    /// loads.
    /// </summary>
    bool hideButtons;
    Texture2D titleTexture;

    public override TextAnchor TitleAlignment
    {
        get{ return TextAnchor.MiddleCenter; }
    }

    /// <summary>
    /// Reused from this game object if present, otherwise added in Start; OnDestroy stops its
    /// coroutines and unsubscribes.
    /// </summary>
    ApiClient apiClient;
    protected void Start()
    {
        base.Start();

        titleTexture = (Texture2D)Resources.Load("GUI/CompetitionsTitle");

        // Turns off the snapshot script on the main camera, if one is attached, while this menu is
        // active.
        TakeSnapshotScript snapshotCameraScript = Camera.main.transform.GetComponent<TakeSnapshotScript>();
        if (snapshotCameraScript != null)
        {
            snapshotCameraScript.enabled = false;
        }

        apiClient = gameObject.GetComponent<ApiClient>();
        if (apiClient == null)
        {
            apiClient = gameObject.AddComponent<ApiClient>();
        }

        // The login handler filters on its user object, so logins started by other scripts using
        // this client are ignored.
        apiClient.LoginEvent += HandleLoginEvent;
        apiClient.GetGameMessagesCountEvent += HandleGetGameMessagesCountEvent;

        // Example: a check and a reopen five minutes later gives 5, so no request; a reopen after
        // eleven minutes gives 11 and checks again.
        if ((DateTime.Now - lastCheckForMessagesDateTime).TotalMinutes > 10)
        {
            // The timestamp is stored before the request, so even a failed request waits ten
            // minutes unless it is reset.
            lastCheckForMessagesDateTime = DateTime.Now;
            if (String.IsNullOrEmpty(ApiClient.Token))
            {
                // The type name is passed as the user object so HandleLoginEvent can recognise
                // this login.
                apiClient.AuthenticateLocalUser(this.GetType().ToString ());
            }
            else
            {
                CheckForMessages();
            }
        }
        // A failure while deleting is logged and does not stop Start; the flag is already set, so
        // the deletion is not retried.
        try
        {
            if (!cacheDeleted)
            {
                cacheDeleted = true;
                SpritePackages.DeleteDirectoryRecursive(Paths.ListItemImagesCachePath);
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    void HandleLoginEvent(object resp, string error, object userObject)
    {
        try
        {

            // Only reacts to the login requested in Start, whose user object is this type's name.
            if (!object.Equals(this.GetType().ToString(), userObject))
            {
                return;
            }
            // A null response means the login failed; nothing is retried and the badge keeps its
            // old count.
            if (resp != null)
            {
                CheckForMessages();
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    protected void OnDestroy()
    {
        try
        {
            // Stops coroutines on both this script and the client before unsubscribing, so no
            // pending callback reaches this destroyed menu.
            this.StopAllCoroutines();

            if (apiClient != null)
            {
                apiClient.StopAllCoroutines();

                apiClient.LoginEvent -= HandleLoginEvent;
                apiClient.GetGameMessagesCountEvent -= HandleGetGameMessagesCountEvent;
            }

        }
        catch(Exception ex)
        {
            Debug.Log(ex);
        }
        // Base cleanup still runs when the steps above throw, because that exception is caught
        // first.
        base.OnDestroy();
    }


    void CheckForMessages()
    {
        // The result arrives through HandleGetGameMessagesCountEvent.
        apiClient.GetGameMessagesCountAsync(2, true);
    }

    void HandleGetGameMessagesCountEvent(object resp, string error, object userObject)
    {
        try
        {
            // A missing or differently typed response makes rsp null and the next line throws; the
            // catch logs it and leaves the stored count unchanged.
            GetGameMessagesCountResponse rsp = resp as GetGameMessagesCountResponse;
            NavigationController.GameParams.MessagesCount = rsp.MessagesCount;
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    void OnGUI()
    {
        try
        {
            if (hideButtons)
            {
                return;
            }
            if (destroying)
            {
                return;
            }
            // The title image is one arrow width in from the dialog's left edge and raised
            // slightly above the dialog's top.
            Rect titleRect = new Rect(DialogRect.x + ArrowWH, DialogRect.y - UIUtils.dialogMargin * 0.7f,
                ArrowWH, DialogRect.height - UIUtils.dialogButtonHeight - UIUtils.dialogMargin);
            GUI.DrawTexture(titleRect, titleTexture, ScaleMode.ScaleToFit);

            // Reset on every frame, so tiles that set no filter load with All and each other tile
            // sets its own just before loading.
            NavigationController.GameParams.SelectedContestStateFilter = ContestStates.All;
            Node<MenuNavigationItem> itemNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[0];
            GUIStyle style = new GUIStyle(UIUtils.BreedingButtonStyle);
            // Font size is the plain button style's size divided by 0.62; for example 31 becomes
            // 50.
            style.fontSize = Mathf.RoundToInt(UIUtils.ButtonStyle.fontSize / 0.62f);
            GUIStyle blueStyle = new GUIStyle(style);
            blueStyle.normal.textColor = UIUtils.BreedingBlueColor;
            blueStyle.normal.background = null;
            GUIStyle pinkStyle = new GUIStyle(style);
            pinkStyle.normal.textColor = UIUtils.BreedingPinkColor;
            pinkStyle.normal.background = null;
            // Three columns per row: each tile is a third of the items width minus two margins.
            // Top-row tiles are half the height minus a margin, bottom-row tiles a full half.
            float w = ItemsRect.width / 3 - UIUtils.dialogMargin * 2;
            float h = UIUtils.dialogButtonHeight;
            // These fixed child indices select menu entries, so the order of the navigation node's
            // children must match them.
            itemNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[2];
            Rect newContestRect = new Rect(ItemsRect.x, ItemsRect.y,
                w, ItemsRect.height / 2 - UIUtils.dialogMargin);
            if (GUI.Button(newContestRect, "", style))
            {
                hideButtons = true;
                lastCheckForMessagesDateTime = DateTime.MinValue;
                this.LoadMenu(itemNode);
                return;
            }
            // The empty-text button takes the click and this label draws the caption over the same
            // rectangle.
            GUI.Label(new Rect(newContestRect.x, newContestRect.y, newContestRect.width, newContestRect.height), "NEW\nHorse Show", blueStyle);

            // Compete and Vote both load this node and differ only in the contest-state filter
            // they set.
            itemNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[1];
            Rect showRect = new Rect(newContestRect.xMax + UIUtils.dialogMargin, ItemsRect.y,
                w, ItemsRect.height / 2 - UIUtils.dialogMargin);
            if (GUI.Button(showRect, "", style))
            {
                hideButtons = true;
                NavigationController.GameParams.SelectedContestStateFilter = ContestStates.Enter;
                this.LoadMenu(itemNode);
                return;
            }

            Texture2D showIconTexture = (Texture2D)Resources.Load("GUI/ContestIcon");

            // The icon is 80% of the tile's smaller side, centred across it. Example: a 200 by 150
            // tile gives iconWH 120 and marginW 40. Every tile shares that width, so marginW is
            // reused below.
            float iconWH = Mathf.Min(showRect.width, showRect.height) * 0.8f;
            float marginW = (showRect.width - iconWH) / 2;
            // Raised by a third of a button height to leave room for the caption at the bottom of
            // the tile.
            Rect showIconRect = new Rect(showRect.x + marginW, showRect.y + (showRect.height - iconWH) / 2 - UIUtils.dialogButtonHeight / 3, iconWH, iconWH);
            GUI.DrawTexture(showIconRect, showIconTexture, ScaleMode.ScaleToFit);
            GUI.Label(new Rect(showRect.x, showRect.yMax - h, showRect.width, h), "Compete", pinkStyle);

            Rect votedRect = new Rect(showRect.xMax + UIUtils.dialogMargin, ItemsRect.y,
                w, ItemsRect.height / 2 - UIUtils.dialogMargin);
            if (GUI.Button(votedRect, "", style))
            {
                hideButtons = true;
                NavigationController.GameParams.SelectedContestStateFilter = ContestStates.Voting;
                this.LoadMenu(itemNode);
                return;
            }
            Texture2D votedIconTexture = (Texture2D)Resources.Load("GUI/VotedIcon");

            // Half-size icon shifted a quarter icon right keeps the same centre. For iconWH 120:
            // 30 + marginW + 30 equals marginW + 60, the centre of a full icon.
            Rect votedIconRect = new Rect(votedRect.x + iconWH / 4 + marginW, votedRect.y + (votedRect.height - iconWH / 2) / 2 - UIUtils.dialogButtonHeight / 3,
                iconWH / 2, iconWH / 2);
            GUI.DrawTexture(votedIconRect, votedIconTexture, ScaleMode.ScaleToFit);
            GUI.Label(new Rect(votedRect.x, votedRect.yMax - h, votedRect.width, h), "Vote", pinkStyle);

            itemNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[9];
            Rect resultsRect = new Rect(ItemsRect.x, ItemsRect.y + ItemsRect.height / 2,
                w, ItemsRect.height / 2);
            if (GUI.Button(resultsRect, "", style))
            {
                hideButtons = true;
                NavigationController.GameParams.SelectedContestStateFilter = ContestStates.Finished;
                this.LoadMenu(itemNode);
                return;
            }
            Texture2D resultsIconTexture = (Texture2D)Resources.Load("GUI/ResultsIcon");
            Rect resultsIconRect = new Rect(resultsRect.x + marginW, resultsRect.y + (resultsRect.height - iconWH) / 2 - UIUtils.dialogButtonHeight / 3,
                iconWH, iconWH);
            GUI.DrawTexture(resultsIconRect, resultsIconTexture, ScaleMode.ScaleToFit);
            GUI.Label(new Rect(resultsRect.x, resultsRect.yMax - h, resultsRect.width, h), "Results", blueStyle);

            itemNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[12];
            Rect horseOfTheWeekRect = new Rect(resultsRect.xMax + UIUtils.dialogMargin, ItemsRect.y + ItemsRect.height / 2,
                w, ItemsRect.height / 2);
            if (GUI.Button(horseOfTheWeekRect, "", style))
            {
                hideButtons = true;
                this.LoadMenu(itemNode);
                return;
            }
            Texture2D horseOfTheWeekIconTexture = (Texture2D)Resources.Load("GUI/HorseOfTheWeek");
            // The icon is 110% size; portrait screens centre it vertically, while landscape
            // divides the spare height by 3 and places it higher.
            Rect horseOfTheWeekIconRect = new Rect(horseOfTheWeekRect.x + marginW, horseOfTheWeekRect.y + (horseOfTheWeekRect.height - iconWH * 1.1f) / (Screen.width <= Screen.height ? 2 : 3) - UIUtils.dialogButtonHeight / 3,
                iconWH * 1.1f, iconWH * 1.1f);
            GUI.DrawTexture(horseOfTheWeekIconRect, horseOfTheWeekIconTexture, ScaleMode.ScaleToFit);
            // The two-line caption is lifted 2.2 caption heights on portrait screens and 1.3 on
            // landscape.
            GUI.Label(new Rect(horseOfTheWeekRect.x, horseOfTheWeekRect.yMax - h * (Screen.width <= Screen.height ? 2.2f : 1.3f), horseOfTheWeekRect.width, h), "Horse\n Of The Week", blueStyle);


            itemNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[11];
            Rect findHorsesRect = new Rect(horseOfTheWeekRect.xMax + UIUtils.dialogMargin, ItemsRect.y + ItemsRect.height / 2,
                w, ItemsRect.height / 2);
            if (GUI.Button(findHorsesRect, "", style))
            {
                hideButtons = true;
                this.LoadMenu(itemNode);
                return;
            }
            Texture2D findHorsesIconTexture = (Texture2D)Resources.Load("GUI/BreedingGUISkin/FindHorsesButton");
            Rect findHorsesIconRect = new Rect(findHorsesRect.x + marginW + iconWH * 0.2f, findHorsesRect.y + (findHorsesRect.height - iconWH * 0.7f) / 2 - UIUtils.dialogButtonHeight / 3,
                iconWH * 0.7f, iconWH * 0.7f);
            GUI.DrawTexture(findHorsesIconRect, findHorsesIconTexture, ScaleMode.ScaleToFit);
            GUI.Label(new Rect(findHorsesRect.x, findHorsesRect.yMax - h, findHorsesRect.width, h), "Search", blueStyle);



            // The icon row sits along the bottom of the screen, 1.1 icon heights above the
            // screen's bottom edge.
            float iconButtonY = Screen.height - MenuScriptBase.IconButtonWidthHeight(1f) * 1.1f;

            // On portrait screens every bottom icon shifts right by 2% of the screen width.
            float ipadMarginMultiplier = Screen.width <= Screen.height ? 0.02f : 0;

            itemNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[3];

            // Bottom icons are spaced 11% of the screen width apart, from discussions at 0.195 to
            // about at 0.745.
            if (MenuScriptBase.ShowIconButton((0.415f + ipadMarginMultiplier) * Screen.width, iconButtonY, 1f, "BreedingGUISkin/Rate"))
            {
                hideButtons = true;
                this.LoadMenu(itemNode);
                return;
            }

            itemNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[4];

            if (MenuScriptBase.ShowIconButton((0.525f + ipadMarginMultiplier) * Screen.width, iconButtonY, 1f, "BreedingGUISkin/Sound"))
            {
                hideButtons = true;
                this.LoadMenu(itemNode);
                return;
            }

            // Windows uses child 7 and other non-macOS platforms child 5 for the preferences slot;
            // on macOS no icon is drawn at 0.635.
            if (PlatformUtils.WindowsPlatform)
            {
                itemNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[7];

                if (MenuScriptBase.ShowIconButton((0.635f + ipadMarginMultiplier) * Screen.width, iconButtonY, 1f, "BreedingGUISkin/Preferences"))
                {
                    hideButtons = true;
                    this.LoadMenu(itemNode);
                    return;
                }
            }
            else if (!PlatformUtils.MacOSXPlatform)
            {
                itemNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[5];

                if (MenuScriptBase.ShowIconButton((0.635f + ipadMarginMultiplier) * Screen.width, iconButtonY, 1f, "BreedingGUISkin/Preferences"))
                {
                    hideButtons = true;
                    this.LoadMenu(itemNode);
                    return;
                }
            }

            itemNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[6];

            if (MenuScriptBase.ShowIconButton((0.745f + ipadMarginMultiplier) * Screen.width, iconButtonY, 1f, "BreedingGUISkin/About"))
            {
                hideButtons = true;
                this.LoadMenu(itemNode);
                return;
            }

            itemNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[8];

            // This overload also draws the message count; opening messages clears the stored count
            // to zero before loading.
            if (ShowIconButton((0.305f + ipadMarginMultiplier) * Screen.width, iconButtonY, 1f, "BreedingGUISkin/Message", NavigationController.GameParams.MessagesCount))
            {
                hideButtons = true;
                NavigationController.GameParams.MessagesCount = 0;
                this.LoadMenu(itemNode);
                return;
            }

            itemNode = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[10];

            if (MenuScriptBase.ShowIconButton((0.195f + ipadMarginMultiplier) * Screen.width, iconButtonY, 1f, "BreedingGUISkin/PublicDiscussions2"))
            {
                hideButtons = true;
                this.LoadMenu(itemNode);
                return;
            }

            // Back returns through DefaultGoBack instead of loading a child node.
            if (MenuScriptBase.ShowBackIconButton())
            {
                hideButtons = true;
                this.DefaultGoBack();
                return;
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

}
