/*
 * Sells coin packs through Google Play billing and registers each completed purchase with the game
 * server. Start reuses or adds an ApiClient, logs in if needed, adds the two product IDs to the
 * billing client once per run, subscribes to billing events and connects. A successful connection
 * requests product details. OnGUI shows the pack buttons only when logged in, connected and
 * holding at least one product. A chosen pack starts a Play purchase, and a successful purchase
 * builds a receipt and sends it to the server. The server's answer moves the state to Success or
 * Error, and from Error the send can be retried.
 */
using UnityEngine;
using System;
using EvviTor;

public class BreedingPurchaseCoinsMenuScript : MenuScriptBase
{
    /// <summary>
    /// Play product IDs; the server receives them with "coins" capitalised.
    /// </summary>
    public const string COINS1K = "10000coins";
    public const string COINS2K5 = "25000coins";
    ApiClient apiClient;
    bool authenticated;

    enum PurchaseStates
    {
        ChoosePurchase,
        PurchaseChosen,
        SendPurchaseToApi,
        Success,
        Error
    }

    string statusString = "Loading...";
    /// <summary>
    /// Static, so the products are added to the billing client only once even when this menu
    /// reopens.
    /// </summary>
    static bool IsInitialized;
    public override TextAnchor TitleAlignment
    {
        get { return TextAnchor.MiddleCenter; }
    }
    private void Start()
    {
        base.Start();

        Debug.Log("BreedingPurchaseCoinsMenuScript start");

        apiClient = gameObject.GetComponent<ApiClient>();
        if (apiClient == null)
        {
            apiClient = gameObject.AddComponent<ApiClient>();
        }

        apiClient.LoginEvent += new ApiClient.ApiEventHandler(ApiClient_LoginEvent);
        apiClient.DoInAppPurchaseEvent += ApiClient_DoInAppPurchaseEvent;

        if (String.IsNullOrEmpty(ApiClient.Token))
        {
            // When this login succeeds, the login handler sets authenticated, which the purchase
            // buttons need.
            apiClient.AuthenticateLocalUser(this);
        }
        else
        {
            authenticated = true;
            statusString = string.Empty;
        }

        if (!IsInitialized)
        {
            AndroidInAppPurchaseManager.Client.AddProduct(COINS1K);
            AndroidInAppPurchaseManager.Client.AddProduct(COINS2K5);
            IsInitialized = true;
        }

        // The billing events are static, so OnDestroy must remove these handlers or a destroyed
        // menu would keep receiving callbacks.
        AndroidInAppPurchaseManager.ActionProductPurchased += OnAndroidProductPurchased;
        AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnAndroidBillingConnected;
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnAndroidRetrieveProductsFinised;

        //connecting to Google Play
        AndroidInAppPurchaseManager.Client.Connect();

        state = PurchaseStates.ChoosePurchase;

    }

    private void OnDestroy()
    {

        if (apiClient != null)
        {
            apiClient.LoginEvent -= new ApiClient.ApiEventHandler(ApiClient_LoginEvent);
            apiClient.DoInAppPurchaseEvent -= ApiClient_DoInAppPurchaseEvent;
        }
        apiClient = null;

        AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnAndroidBillingConnected;
        AndroidInAppPurchaseManager.ActionProductPurchased -= OnAndroidProductPurchased;
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnAndroidRetrieveProductsFinised;

        base.OnDestroy();
    }


    /// <summary>
    /// Product details are requested only after a successful connection; their result arrives in
    /// OnAndroidRetrieveProductsFinised.
    /// </summary>
    private static void OnAndroidBillingConnected(BillingResult result)
    {
        if (result.IsSuccess)
        {
            AndroidInAppPurchaseManager.Client.RetrieveProducDetails();

        }

        Debug.Log("Connection Responce: " + result.Response.ToString() + " " + result.Message);
    }

    /// <summary>
    /// On success the loaded products unlock the buttons in OnGUI; on failure a native message
    /// shows the response code and text.
    /// </summary>
    private void OnAndroidRetrieveProductsFinised(BillingResult result)
    {
        if (result.IsSuccess)
        {
            foreach (GoogleProductTemplate p in AndroidInAppPurchaseManager.Client.Inventory.Products)
            {
                Debug.Log(p.Title);
                Debug.Log(p.OriginalJson);

            }
            
        }
        else
        {
            AndroidMessage.Create("Connection Response", result.Response.ToString() + " " + result.Message);
        }
        Debug.Log("Connection Response: " + result.Response.ToString() + " " + result.Message);
    }

    void OnAndroidProductPurchased(BillingResult result)
    {
        try
        {
            if (result.IsSuccess)
            {
                statusString = "Thank you for your purchase!";
                // The receipt joins order ID, signature and purchase token after a fixed prefix,
                // and is kept so the Error state can resend it.
                receipt = string.Format("AndroidPurchase {0} {1} {2}", 
                                        result.Purchase.OrderId, result.Purchase.Signature, result.Purchase.Token);
                Debug.Log("Receipt created for order " + result.Purchase.OrderId);
                // Example: SKU 10000coins is sent to the server as 10000Coins.
                SendPurchaseToAPI(result.Purchase.SKU.Replace("coins", "Coins"), receipt);
                state = PurchaseStates.SendPurchaseToApi;
                AndroidMessage.Create("Product Purchased", result.Purchase.SKU);
            }
            else
            {
                Debug.Log("Transaction failed with error");
                statusString = "Error " + result.Message;
                state = PurchaseStates.Error;

                AndroidMessage.Create("Product Purchase Failed", result.Response.ToString() + " " + result.Message);
            }

            Debug.Log("Purchased Responce: " + result.Response.ToString() + " " + result.Message);
        }
        catch (Exception ex)
        {
            // Any exception here is shown to the player as a native message instead of being
            // logged.
            AndroidMessage.Create("Error", ex.ToString());
        }
    }
    void ApiClient_LoginEvent(System.Object resp, string error, System.Object userObject)
    {
        if (resp != null)
        {
            authenticated = true;
        }
        else
        {
            statusString = error;
        }
    }
    
    /// <summary>
    /// Any non-null response counts as success; null moves to Error and shows the error text.
    /// </summary>
    void ApiClient_DoInAppPurchaseEvent(System.Object resp, string error, System.Object userObject)
    {
        if (resp != null)
        {
            state = PurchaseStates.Success;
        }
        else
        {
            state = PurchaseStates.Error;
            statusString = error;
        }
    }

    private string selectedProduct;
    private string receipt;
    PurchaseStates state;

    void OnGUI()
    {
        try
        {
            ShowTitleLabel("Purchase Coins");
            // Until login, connection and product loading all finish, no purchase controls are
            // drawn.
            if (authenticated && AndroidInAppPurchaseManager.Client.IsConnected && AndroidInAppPurchaseManager.Client.Inventory.Products.Count > 0)
            {
                switch (state)
                {
                    case PurchaseStates.ChoosePurchase:
                        float w = UIUtils.dialogButtonWidth;
                        float y = Screen.height * 0.33f;
                        Rect coins1kButtonRect = new Rect(Screen.width / 2 - w - UIUtils.dialogMargin, y,
                                    w, UIUtils.dialogButtonHeight);
                        Rect coins2k5ButtonRect = new Rect(Screen.width / 2 + UIUtils.dialogMargin, y,
                                   w, UIUtils.dialogButtonHeight);
                        if (GUI.Button(coins1kButtonRect, "10,000 Coins", UIUtils.ButtonStyle))
                        {
                            selectedProduct = COINS1K;
                            DoPurchase();
                            // The state is set after Purchase is called; the Play result later
                            // moves it to SendPurchaseToApi or Error.
                            state = PurchaseStates.PurchaseChosen;
                        }
                        if (GUI.Button(coins2k5ButtonRect, "25,000 Coins", UIUtils.ButtonStyle))
                        {
                            selectedProduct = COINS2K5;
                            DoPurchase();
                            state = PurchaseStates.PurchaseChosen;
                        }
                        break;
                    // Status text for the waiting states is set on each frame, and the label below
                    // draws it.
                    case PurchaseStates.PurchaseChosen:
                        statusString = "Ready for purchase";
                        break;
                    case PurchaseStates.SendPurchaseToApi:
                        statusString = "Confirming purchase...";
                        break;
                    case PurchaseStates.Success:
                        GUI.Label(new Rect(0, 0,
                                            Screen.width, Screen.height), "Thank you for your purchase!", UIUtils.LabelStyleCenteredWhite);
                        break;
                    // Retrying resends the selected product and stored receipt to the server
                    // without starting a new Play purchase.
                    case PurchaseStates.Error:
                        GUI.Label(new Rect(0, 0,
                                           Screen.width, Screen.height), "Your account may be charged, but your purchase could not be registered on our servers.\n Please contact support@breeding-help.example", UIUtils.LabelStyleCenteredWhite);
                        if (GUI.Button(new Rect((Screen.width - UIUtils.dialogButtonWidth) / 2, Screen.height * 0.8f, UIUtils.dialogButtonWidth, UIUtils.dialogButtonHeight), "Try to connect again", UIUtils.ButtonStyle))
                        {
                            state = PurchaseStates.SendPurchaseToApi;
                            SendPurchaseToAPI(selectedProduct.Replace("coins", "Coins"), receipt);
                        }
                        break;
                }
            }
            // The status label is always drawn, even before the purchase controls appear, so
            // "Loading..." and login errors are visible.
            GUI.Label(new Rect(0, Screen.height/2, Screen.width, Screen.height/2),
                            statusString, UIUtils.LabelStyleCenteredWhite);

            if (MenuScriptBase.ShowBackIconButton())
            {
                this.DefaultGoBack();
            }

        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    void DoPurchase()
    {
        Debug.Log("DoPurchase " + selectedProduct);
        AndroidInAppPurchaseManager.Client.Purchase(selectedProduct);
    }

    void SendPurchaseToAPI(string product, string receipt)
    {
        InAppPurchaseInfo inAppPurchaseInfo = new InAppPurchaseInfo();
        inAppPurchaseInfo.Product = product;
        inAppPurchaseInfo.Receipt = receipt;
        apiClient.DoInAppPurchaseAsync(inAppPurchaseInfo);
    }

}
