/*
 * A two-by-two dashboard of tiles showing wallet balance, coins spent and coins earned, plus a
 * results tile, each opening a child of the current navigation node. Start reuses or adds an
 * ApiClient and logs in if there is no token, tagging the request with the type name. Once logged
 * in it requests coin information. HandleGetMyCoinsInfoEvent stores the reply, and OnGUI draws the
 * numbers only after coinsInfo is set. A tile click sets hideButtons before loading the next menu,
 * so later frames draw nothing.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;


public class BreedingResultTypesMenuScript : MenuScriptBase
{
    public override TextAnchor TitleAlignment { get { return TextAnchor.MiddleCenter; } }

    private ApiClient apiClient;

    /// <summary>
    /// Once set, OnGUI returns at once, so no further tiles are drawn or clicked while the next
    /// menu loads.
    /// </summary>
    private bool hideButtons;

    /// <summary>
    /// Null until the first successful coin reply; the tiles show no counts until then.
    /// </summary>
    private EvviTor.CoinsInfo coinsInfo;

    private void Start()
    {
        base.Start();

        apiClient = base.gameObject.GetComponent<ApiClient>();
        if (apiClient == null)
        {
            apiClient = base.gameObject.AddComponent<ApiClient>();
        }
        apiClient.LoginEvent += this.HandleLoginEvent;
        apiClient.GetMyCoinsInfoEvent += this.HandleGetMyCoinsInfoEvent;

        // With a token already present, the coin request goes out at once; otherwise it waits for
        // HandleLoginEvent.
        if (string.IsNullOrEmpty(ApiClient.Token))
        {
            apiClient.AuthenticateLocalUser(this.GetType().ToString());
        }
        else
        {
            CheckWalletStatus();
        }
    }

    private void HandleLoginEvent(object resp, string error, object userObject)
    {
        try
        {
            // Logins tagged by other menus are ignored; a non-null response starts the coin
            // request, and a null one only logs the error.
            if (!this.GetType().ToString().Equals(userObject))
            {
                return;
            }
            if (resp != null)
            {
                CheckWalletStatus();
            }
            else
            {
                Debug.Log(error);
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
        }
    }

    protected void OnDestroy()
    {
        // The try block lets base.OnDestroy still run if apiClient is null and unsubscribing
        // throws.
        try
        {            
            StopAllCoroutines();

            apiClient.LoginEvent -= this.HandleLoginEvent;
            apiClient.GetMyCoinsInfoEvent -= this.HandleGetMyCoinsInfoEvent;
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
        }
        base.OnDestroy();
    }
    

    private void CheckWalletStatus()
    {
        // The reply arrives through GetMyCoinsInfoEvent and is stored by
        // HandleGetMyCoinsInfoEvent.
        apiClient.GetMyCoinsInfoAsync();
    }

    private void OnGUI()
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

            // node is replaced before each tile, so the current navigation node needs at least
            // four children (indices 0 to 3); an out-of-range index throws and the catch below
            // logs it.
            Node<MenuNavigationItem> node = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[0];
            GUIStyle toggleStyle = new GUIStyle(UIUtils.BreedingButtonStyle);
            // Dividing by 0.62 enlarges the font about 1.6 times; a size of 20 becomes
            // RoundToInt(32.26) = 32.
            toggleStyle.fontSize = Mathf.RoundToInt(UIUtils.ButtonStyle.fontSize / 0.62f);

            GUIStyle numberStyle1 = new GUIStyle(toggleStyle);
            numberStyle1.normal.textColor = UIUtils.BreedingBlueColor;
            numberStyle1.normal.background = null;
            GUIStyle subNumberStyle1 = new GUIStyle(numberStyle1);
            // Sub-labels ("coins") use half the number font size.
            subNumberStyle1.fontSize = Mathf.RoundToInt(subNumberStyle1.fontSize * 0.5f);
    
            GUIStyle numberStyle2 = new GUIStyle(toggleStyle);
            numberStyle2.normal.textColor = UIUtils.BreedingPinkColor;
            numberStyle2.normal.background = null;
            GUIStyle subNumberStyle2 = new GUIStyle(numberStyle2);
            subNumberStyle2.fontSize = Mathf.RoundToInt(subNumberStyle2.fontSize * 0.5f);
            
            // In portrait or square screens the number labels sit two button heights below the
            // tile top instead of one.
            float smallRectHeightFactor = Screen.width <= Screen.height ? 2 : 1;
            // Only on iOS or Windows does the wallet link open its menu and show "Get More
            // Coins...".
            bool iosOrWindows = PlatformUtils.iOSPlatform || PlatformUtils.WindowsPlatform;

            // Menu "My wallet"
            node = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[3];
            // The wallet tile fills the top-left quarter, less one margin in each direction.
            Rect rect1 = new Rect(ItemsRect.x, ItemsRect.y, ItemsRect.width / 2f - UIUtils.dialogMargin, ItemsRect.height / 2f - UIUtils.dialogMargin);
            Rect link1 = new Rect(rect1.xMax - UIUtils.dialogButtonWidth, rect1.y + UIUtils.dialogMargin, UIUtils.dialogButtonWidth, UIUtils.dialogButtonHeight);
            // An invisible click area 1.5 button heights tall; a click on it ends the frame on
            // every platform, but loads the wallet menu only on iOS or Windows.
            Rect linkClickArea1 = new Rect(rect1.xMax - UIUtils.dialogButtonWidth, rect1.y + UIUtils.dialogMargin, UIUtils.dialogButtonWidth, UIUtils.dialogButtonHeight * 1.5f);
            if (GUI.Button(linkClickArea1, string.Empty, UIUtils.InvisibleButtonStyle))
            {
                if (iosOrWindows)
                {
                    hideButtons = true;
                    LoadMenu(node);
                }
                return;
            }
            if (GUI.Button(rect1, string.Empty, toggleStyle))
            {
            }
            GUI.Label(new Rect(rect1.x, rect1.y, rect1.width, rect1.height * 0.8f), "My Wallet", numberStyle1);
            Rect rect1n;
            if (coinsInfo != null)
            {
                rect1n = new Rect(rect1.x, rect1.y + smallRectHeightFactor * UIUtils.dialogButtonHeight, rect1.width, rect1.height * 0.75f);
                GUI.Label(rect1n, string.Format("{0:n0}", coinsInfo.Coins), numberStyle1);
                GUI.Label(new Rect(rect1n.x, rect1n.y + rect1n.height * 0.5f, rect1n.width, UIUtils.dialogButtonHeight), "coins", subNumberStyle1);

                if (iosOrWindows)
                {
                    GUI.Label(link1, "Get More Coins...", subNumberStyle1);
                }
            }

            // Menu "Purchases"
            node = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[0];
            // The Purchases tile fills the top-right quarter, shortened by one margin.
            Rect rect = new Rect(ItemsRect.x + ItemsRect.width / 2f, ItemsRect.y, ItemsRect.width / 2f, ItemsRect.height / 2f - UIUtils.dialogMargin);
            if (GUI.Button(rect, string.Empty, toggleStyle))
            {
                hideButtons = true;
                LoadMenu(node);
                return;
            }
            Texture2D img = (Texture2D)Resources.Load("GUI/PurchasesIcon");
            // The icon size is the smaller tile side, halved in portrait.
            float imgSize = Mathf.Min(rect.width, rect.height);
            if (Screen.width < Screen.height)
            {
                imgSize /= 2f;
            }
            // In landscape, a 400 by 200 tile gives imgSize 200 and offsetX = -8 + 0.25 × (400 -
            // 320) = 12; portrait uses no offset.
            float offsetX = -0.04f * imgSize + 0.25f * (rect.width - 1.6f * rect.height); 
            if (Screen.width < Screen.height)
            {
                offsetX = 0;
            }
            // Draws the icon at half imgSize, centred vertically in the tile.
            GUI.DrawTexture(new Rect(rect.x + imgSize / 4f + offsetX, rect.y + (rect.height - imgSize / 2f) / 2f, imgSize / 2f, imgSize / 2f), img, ScaleMode.ScaleToFit);
            GUI.Label(new Rect(rect.x + rect.width * 0.33f, rect.y, rect.width * 0.67f, rect.height * 0.8f), "Purchases", numberStyle2);
            Rect rectn;
            if (coinsInfo != null)
            {
                rectn = new Rect(rect.x + rect.width*0.33f, rect.y + smallRectHeightFactor * UIUtils.dialogButtonHeight, rect.width * 0.67f, rect.height * 0.75f);
                GUI.Label(rectn, string.Format("{0:n0}", coinsInfo.CoinsSpent),numberStyle2);
                GUI.Label(new Rect(rectn.x, rectn.y + rectn.height * 0.5f, rectn.width, UIUtils.dialogButtonHeight), "coins", subNumberStyle2);
            }

            // Menu "Sales"
            node = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[1];
            Rect rect2 = new Rect(ItemsRect.x, ItemsRect.y + ItemsRect.height / 2f, ItemsRect.width / 2f - UIUtils.dialogMargin, ItemsRect.height / 2f);
            if (GUI.Button(rect2, string.Empty, toggleStyle))
            {
                hideButtons = true;
                LoadMenu(node);
                return;
            }
            img = (Texture2D)Resources.Load("GUI/SalesIcon");
            // The Sales icon reuses imgSize and offsetX computed from the Purchases tile.
            GUI.DrawTexture(new Rect(rect2.x + imgSize / 4f + offsetX, rect2.y + (rect2.height - imgSize / 2f) / 2f, imgSize / 2f, imgSize / 2f), img, ScaleMode.ScaleToFit);
            GUI.Label(new Rect(rect2.x + rect2.width * 0.33f, rect2.y, rect2.width * 0.67f, rect2.height * 0.8f), "Sales", numberStyle2);
            Rect rect2n;
            if (coinsInfo != null)
            {
                rect2n = new Rect(rect2.x + rect2.width * 0.33f, rect2.y + smallRectHeightFactor * UIUtils.dialogButtonHeight, rect2.width * 0.67f, rect2.height * 0.75f);
                GUI.Label(rect2n, string.Format("{0:n0}", coinsInfo.CoinsEarned), numberStyle2);
                GUI.Label(new Rect(rect2n.x, rect2n.y + rect2n.height * 0.5f, rect2n.width, UIUtils.dialogButtonHeight), "coins", subNumberStyle2);
            }

            // Menu "Results"
            node = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[2];
            Rect rect3 = new Rect(ItemsRect.x + ItemsRect.width / 2f, ItemsRect.y + ItemsRect.height / 2f, ItemsRect.width / 2f, ItemsRect.height / 2f);
            if (GUI.Button(rect3, string.Empty, toggleStyle))
            {
                hideButtons = true;                
                // The contest filter is set to Finished before the results menu loads.
                NavigationController.GameParams.SelectedContestStateFilter = EvviTor.ContestStates.Finished;
                LoadMenu(node);
                return;
            }
            img = (Texture2D)Resources.Load("GUI/ResultsIcon");
            // The Results icon is drawn at the full imgSize, not half.
            GUI.DrawTexture(new Rect(rect3.x + offsetX, rect3.y + (rect3.height - imgSize) / 2f, imgSize, imgSize), img, ScaleMode.ScaleToFit);
            GUI.Label(new Rect(rect3.x + rect3.width * 0.33f, rect3.y, rect3.width * 0.67f, rect3.height), "Results", numberStyle2);

            if (ShowBackIconButton())
            {
                DefaultGoBack();
                return;
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
        }
    }

    private void Update()
    {
    }

    private void HandleGetMyCoinsInfoEvent(object resp, string error, object userObject)
    {
        // On failure only the error is logged, so coinsInfo keeps its earlier value or stays null.
        EvviTor.GetMyCoinsInfoResponse getMyCoinsInfoResponse = resp as EvviTor.GetMyCoinsInfoResponse;
        if (getMyCoinsInfoResponse != null)
        {
            coinsInfo = getMyCoinsInfoResponse.Info;
        }
        else
        {
            Debug.Log(error);
        }
    }

}
