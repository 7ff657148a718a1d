/*
 * Runs a chat window for one chat id, drawn with Unity's immediate-mode GUI. It polls the server
 * for messages newer than the last one seen, appends them to a local list, and draws them in a
 * scroll area above a text field with Pic, emoticon and Send buttons. All server work goes through
 * an ApiClient on the same GameObject. Its events are subscribed in Start and removed in
 * OnDestroy, and they call back into the Handle methods, while the *InProgress flags gate new
 * requests. Update starts a load every 15 seconds while the window isn't hidden. OnGUI lays the
 * window out each frame, caches each message's height and keeps decoded picture textures only for
 * messages near the visible part of the scroll area.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using EvviTor;
public class ChatWindowScript : MonoBehaviour
{
    private ScrollView scrollView = new ScrollView();
    /// <summary>
    /// Every message received so far, with each new batch appended after the existing ones; OnGUI
    /// lays them out top to bottom in this order, and a confirmed delete removes the entry.
    /// </summary>
    private List<ChatMessage> chatMessages = new List<ChatMessage>();
    /// <summary>
    /// True from the moment a load or authentication starts until HandleGetChatMessagesEvent
    /// finishes or the login fails; while it is set, Update and HandleAddMessageToChatEvent don't
    /// start another load.
    /// </summary>
    private bool loadingChatMessagesInProgress;
    public bool Modal { get { return parentScript != null; } }
    /// <summary>
    /// Set when a response brings new messages and consumed by the next OnGUI, which then scrolls
    /// to the end of the list.
    /// </summary>
    private bool needsToScrollToNewMessageReceived;    
    /// <summary>
    /// True while a text, emoticon or picture message is being sent; OnGUI then hides the Pic,
    /// emoticon and Send buttons and may show the upload percentage in their place.
    /// </summary>
    private bool sendMessageInProgress;
    /// <summary>
    /// Starts at DateTime.MinValue so that the first Update in which the window isn't hidden starts
    /// a load at once.
    /// </summary>
    private DateTime lastChatMessagesUpdateDateTime = DateTime.MinValue;

    private bool deleteMessageInProgress;

    public long chatId;
    public string chatTitle;
    public bool showsAddPlayersButton;

    /// <summary>
    /// Bound to the text field and cleared only after the server confirms the message was added, so
    /// a failed send keeps the typed text.
    /// </summary>
    private string messageToSend = string.Empty;
    private Rect rect = new Rect();
    /// <summary>
    /// Window rect from the previous frame; whenever the new rect differs, the cached message
    /// heights are dropped because wrapped text heights depend on the width.
    /// </summary>
    private Rect lastRect = new Rect(1, 1, 1, 1);

    /// <summary>
    /// Screen width scaled by ChatScript.HorizontalSizeCoeff, less four dialog margins; for example
    /// a 1000-pixel screen, a coefficient of 0.5 and a margin of 5 give 500 - 20 = 480.
    /// </summary>
    private float Width
    {
        get
        {
            return UnityEngine.Screen.width * ChatScript.HorizontalSizeCoeff - 4 * UIUtils.dialogMargin;
        }
    }

    private ApiClient apiClient;
    private string statusMessage;
    public bool hidden;

    private ChatMessage selectedChatMessage = null;
    /// <summary>
    /// Highest message id seen so far; each load asks for ids from this value + 1, so only newer
    /// messages arrive, and 0 (nothing loaded yet) selects the "Authenticating..." and "Loading..."
    /// status texts.
    /// </summary>
    private long lastReadMessageId = 0;

    /// <summary>
    /// Height of each message, keyed by message id, measured at the current window width.
    /// </summary>
    private Dictionary<long, float> messagesHeightDictionary = new Dictionary<long, float>();
    /// <summary>
    /// Decoded picture textures keyed by picture embed key; this component destroys them itself,
    /// those that have scrolled out of range in OnGUI and all remaining ones in OnDestroy.
    /// </summary>
    private Dictionary<string, Texture2D> messagesPictureDictionary = new Dictionary<string, Texture2D>();

    /// <summary>
    /// Upload progress in percent, written by the upload progress callback and reset to 0 whenever
    /// no send is in progress.
    /// </summary>
    int uploadPictureProgressPercent = 0;

    /// <summary>
    /// Color given to each player id the first time that player appears in a response; DrawMessage
    /// uses it to color the sender's name.
    /// </summary>
    Dictionary<long, Color> playerColors = new Dictionary<long, Color>();

    private Color[] chatPlayerStandardColors;
    /// <summary>
    /// Round-robin position in chatPlayerStandardColors for the next new player.
    /// </summary>
    private int currentChatPlayerColorIndex = 0;

    /// <summary>
    /// Gets or adds the shared ApiClient, subscribes the handlers, builds the name color palette
    /// and disables the parent script for as long as this window exists.
    /// </summary>
    void Start()
    {
        apiClient = gameObject.GetComponent<ApiClient>();
        if (apiClient == null)
        {
            apiClient = gameObject.AddComponent<ApiClient>();
        }
        apiClient.LoginEvent += HandleLoginEvent;
        apiClient.GetChatMessagesEvent += HandleGetChatMessagesEvent;
        apiClient.AddMessageToChatEvent += HandleAddMessageToChatEvent;
        apiClient.DeleteChatMessageEvent += HandleDeleteChatMessageEvent;
        apiClient.UploadPlayerChatPictureEvent += HandleUploadPlayerChatPictureEvent;
        apiClient.GetPlayerChatPictureEvent += HandleGetPlayerChatPictureEvent;

        scrollView.checkIfCoveredByChatWindow = false;

        // Fourteen color strings; each one is prefixed with '#' and parsed by
        // ColorUtils.ColorFromString into the palette that new players receive in turn.
        string[] colors = new string[] { "ff9933ff",
                                        "ff794bff",
                                        "ff3300ff",
                                        "990000ff",
                                        "333366ff",
                                        "003399ff",
                                        "0066ccff",
                                        "0083d7ff",
                                        "0099ffff",
                                        "ff85ffff",    
                                        "6666ccff",
                                        "006600ff",
                                        "009900ff",
                                        "6821ffff"
                                        };
        chatPlayerStandardColors = new Color[colors.Length];
        for (int i = 0; i < colors.Length; i++)
        {
            chatPlayerStandardColors[i] = ColorUtils.ColorFromString("#" + colors[i]);
        }

        // OnDestroy re-enables the parent, so disabling it here lasts only for this window's
        // lifetime.
        if (parentScript != null)
        {
            parentScript.enabled = false;
        }
    }

    public MonoBehaviour parentScript;

    /// <summary>
    /// Set at the start of OnDestroy; OnGUI and SaveCachedImageAsync check it so that nothing is
    /// drawn and no save coroutine is started during teardown.
    /// </summary>
    private bool destroying = false;
    /// <summary>
    /// Unsubscribing, texture cleanup and re-enabling the parent each sit in their own try block,
    /// so an exception in one step doesn't skip the others.
    /// </summary>
    void OnDestroy()
    {
        try
        {
            destroying = true;

            StopAllCoroutines();

            if (apiClient != null)
            {
                apiClient.LoginEvent -= HandleLoginEvent;
                apiClient.GetChatMessagesEvent -= HandleGetChatMessagesEvent;
                apiClient.AddMessageToChatEvent -= HandleAddMessageToChatEvent;
                apiClient.DeleteChatMessageEvent -= HandleDeleteChatMessageEvent;
                apiClient.UploadPlayerChatPictureEvent -= HandleUploadPlayerChatPictureEvent;
                apiClient.GetPlayerChatPictureEvent -= HandleGetPlayerChatPictureEvent;
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }

        try
        {
            // The keys are copied first because removing entries from a Dictionary while
            // enumerating its Keys throws InvalidOperationException.
            List<string> keys = new List<string>();
            keys.AddRange(messagesPictureDictionary.Keys);
            foreach (string key in keys)
            {
                Texture2D tex = messagesPictureDictionary[key];

                messagesPictureDictionary.Remove(key);
                if (tex != null)
                {
                    UnityEngine.Object.Destroy(tex);
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }

        try
        {
            if (parentScript != null)
            {
                parentScript.enabled = true;
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }
    /// <summary>
    /// Takes a picked texture or a selected emoticon id from NavigationController.TempParams and
    /// starts sending it; the three TempParams fields are then cleared whatever the outcome, so the
    /// same item isn't sent again on a later enable.
    /// </summary>
    void OnEnable()
    {
        try
        {
            if (!String.IsNullOrEmpty(NavigationController.TempParams.LoadedTextureName) && NavigationController.TempParams.LoadedTexture != null)
            {
                try
                {
                    string fileName = NavigationController.TempParams.LoadedTextureName;
                    Texture2D imageTexture = NavigationController.TempParams.LoadedTexture;

                    // Encoded at JPEG quality 100 before the source texture is destroyed; once the
                    // upload succeeds, HandleUploadPlayerChatPictureEvent posts the returned embed
                    // string as a chat message.
                    byte[] bytes = imageTexture.EncodeToJPG(100);
                    GameObject.Destroy(imageTexture);

                    uploadPictureProgressPercent = 0;
                    sendMessageInProgress = true;
                    apiClient.UploadPlayerChatPictureAsync(bytes, (uploadProgress, downloadProgress, userObject) =>
                    {
                        // Turns the 0-1 upload fraction into a whole percentage, so 0.456 becomes
                        // 46.
                        uploadPictureProgressPercent = Mathf.RoundToInt(uploadProgress * 100f);
                    });
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }
            }
            if (!String.IsNullOrEmpty(NavigationController.TempParams.SelectedEmoticonPictureEmbedId))
            {
                try
                {
                    Debug.Log("Sending emoticon NavigationController.TempParams.SelectedEmoticonPictureEmbedId = " + NavigationController.TempParams.SelectedEmoticonPictureEmbedId);
                    // Builds an <img id="..."/> message, which GetMessageHeight and DrawMessage
                    // treat as a picture; for example the id abc gives <img id="abc"/>.
                    string text = String.Format("<img id=\"{0}\"/>", NavigationController.TempParams.SelectedEmoticonPictureEmbedId);
                    sendMessageInProgress = true;
                    apiClient.AddMessageToChatAsync(chatId, text);
                    statusMessage = string.Empty;
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }
            }
        }
        catch (Exception e1)
        {
            Debug.Log(e1);
        }

        // These lines are outside the try blocks, so the fields are cleared even after an
        // exception.
        NavigationController.TempParams.LoadedTextureName = null;
        NavigationController.TempParams.LoadedTexture = null;
        NavigationController.TempParams.SelectedEmoticonPictureEmbedId = null;
    }

    /// <summary>
    /// Marks a load as in progress and authenticates first when no token is held; the type name is
    /// passed as the user object so HandleLoginEvent can ignore logins started by other components
    /// on the shared ApiClient.
    /// </summary>
    private void LoadChatMessagesLoggedIn()
    {
        loadingChatMessagesInProgress = true;
        if (lastReadMessageId == 0)
        {
            statusMessage = "Authenticating...";
        }
        else
        {
            statusMessage = string.Empty;
        }

        if (string.IsNullOrEmpty(ApiClient.Token))
        {
            apiClient.AuthenticateLocalUser(this.GetType().ToString());
        }
        else
        {
            LoadChatMessages();
        }
    }
    private void HandleLoginEvent(object resp, string error, object userObject)
    {
        try
        {
            // Only logins that this class started continue into LoadChatMessages.
            if (!object.Equals(this.GetType().ToString(), userObject))
            {
                return;
            }

            LoginResponse res = resp as LoginResponse;
            if (res != null)
            {
                LoadChatMessages();
            }
            else
            {
                statusMessage = error;
                // A failed login ends the load attempt here, because HandleGetChatMessagesEvent,
                // which normally clears the flag, will not be called.
                loadingChatMessagesInProgress = false;
                Debug.Log(error);
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }
    private void LoadChatMessages()
    {
        loadingChatMessagesInProgress = true;
        try
        {
            if (lastReadMessageId == 0)
            {
                statusMessage = "Loading...";
            }
            else
            {
                statusMessage = string.Empty;
            }
            // Asks for a single page of int.MaxValue rows, so every newer message comes back in
            // one response.
            ResultSetFilter filter = new ResultSetFilter();
            filter.PageIndex = 0;
            filter.NumRowsPerPage = int.MaxValue;
            filter.SortType = 0;
            // Requests messages from the id after the last one read; for example, after seeing id
            // 41 it asks for ids from 42.
            apiClient.GetChatMessagesAsync(chatId, lastReadMessageId + 1, filter);
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }
    private void HandleGetChatMessagesEvent(object resp, string error, object userObject)
    {
        try
        {
            GetChatMessagesResponse res = resp as GetChatMessagesResponse;
            if (res != null)
            {
                statusMessage = null;
                // The last read id only moves forward, so a response reporting a lower maximum
                // can't cause old messages to be fetched again.
                if (res.MaxMessageId > lastReadMessageId)
                {
                    lastReadMessageId = res.MaxMessageId;
                }
                if (res.ChatMessages != null && res.ChatMessages.Length > 0)
                {
                    chatMessages.AddRange(res.ChatMessages);
                    needsToScrollToNewMessageReceived = true;

                    foreach (ChatMessage chatMessage in res.ChatMessages)
                    {
                        if (!playerColors.ContainsKey(chatMessage.PlayerId))
                        {
                            // Colors are handed out in palette order and wrap around; with
                            // fourteen colors, the fifteenth new player gets the first color
                            // again.
                            playerColors.Add(chatMessage.PlayerId, chatPlayerStandardColors[currentChatPlayerColorIndex]);
                            if (currentChatPlayerColorIndex < chatPlayerStandardColors.Length - 1)
                            {
                                currentChatPlayerColorIndex++;
                            }
                            else
                            {
                                currentChatPlayerColorIndex = 0;
                            }
                        }
                    }
                }
            }
            else
            {
                statusMessage = error;
                Debug.Log(error);
            }
            // The time is stamped after the reply, on success and on error alike, so the 15-second
            // poll in Update counts from the response.
            lastChatMessagesUpdateDateTime = DateTime.Now;
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
        // Cleared outside the try so that an exception can't leave polling blocked for good.
        loadingChatMessagesInProgress = false;
    }

    /// <summary>
    /// On success, clears the input and fetches the new message at once; if a load is already
    /// running, that load or the next poll picks it up.
    /// </summary>
    void HandleAddMessageToChatEvent(object resp, string error, object userObject)
    {
        try
        {
            AddMessageToChatResponse response = resp as AddMessageToChatResponse;
            if (response != null)
            {
                messageToSend = string.Empty;
                statusMessage = null;
                if (!loadingChatMessagesInProgress)
                {
                    LoadChatMessagesLoggedIn();
                }
            }
            else
            {
                statusMessage = error;
                Debug.Log(error);
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
        // The send flag is cleared on success, on error and on exception, which brings the send
        // buttons back.
        sendMessageInProgress = false;
    }

    void HandleDeleteChatMessageEvent(object resp, string error, object userObject)
    {
        try
        {
            DeleteChatMessageResponse response = resp as DeleteChatMessageResponse;
            if (response != null)
            {
                // The user object is the ChatMessage instance that OnGUI passed to
                // DeleteChatMessageAsync, so removing it by reference removes exactly the message
                // that was clicked.
                ChatMessage chatMessage = userObject as ChatMessage;
                if (chatMessage != null)
                {
                    chatMessages.Remove(chatMessage);
                }
            }
            else
            {
                statusMessage = error;
                Debug.Log(error);
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
        deleteMessageInProgress = false;
    }

    /// <summary>
    /// After a successful picture upload, the server's embed string is posted as the message;
    /// sendMessageInProgress stays true until HandleAddMessageToChatEvent answers, and only an
    /// upload error clears it here.
    /// </summary>
    void HandleUploadPlayerChatPictureEvent(object resp, string error, object userObject)
    {
        if (!this.enabled) //Screen isn't shown
        {
            return;
        }

        try
        {
            UploadPlayerChatPictureResponse response = resp as UploadPlayerChatPictureResponse;
            if (response != null)
            {
                string pictureEmbedString = response.PictureEmbedString;

                apiClient.AddMessageToChatAsync(chatId, pictureEmbedString);
            }
            else
            {
                statusMessage = error;
                Debug.Log(error);
                sendMessageInProgress = false;
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }
    /// <summary>
    /// The user object is the picture key that DrawMessage passed with the request; the bytes are
    /// written to the disk cache through a coroutine and decoded into a texture that replaces any
    /// entry with the same key.
    /// </summary>
    void HandleGetPlayerChatPictureEvent(object resp, string error, object userObject)
    {
        try
        {
            GetPlayerChatPictureResponse response = resp as GetPlayerChatPictureResponse;
            if (response != null)
            {
                string pictureEmbedKey = (string)userObject;

                SaveCachedImageAsync(ListItemImageTypes.PlayerChatPicture, pictureEmbedKey, response.PictureBytes);
                Texture2D pictureTexture = TextureLoader.CreateLinearTexture(response.PictureBytes, true);

                if (messagesPictureDictionary.ContainsKey(pictureEmbedKey))
                {
                    messagesPictureDictionary.Remove(pictureEmbedKey);
                }
                messagesPictureDictionary.Add(pictureEmbedKey, pictureTexture);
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

    /// <summary>
    /// Window width less six dialog margins and the vertical scrollbar width; GetMessageHeight
    /// measures message text at this width.
    /// </summary>
    private float ContentAreaMessageWidth
    {
        get
        {
            return rect.width - 6f * UIUtils.dialogMargin - GUI.skin.verticalScrollbar.fixedWidth;
        }
    }

    /// <summary>
    /// Picture messages get a 16:9 box as wide as the content area, so a 320-pixel width gives a
    /// height of 180; text messages are measured with an extra "[xxxxxx]" prefix before the label
    /// that DrawMessage draws, which can only make the wrapped text longer.
    /// </summary>
    private float GetMessageHeight(ChatMessage msg, GUIStyle style)
    {
        if (msg.Message.StartsWith("<img id="))
        {
            return ContentAreaMessageWidth * 9f / 16f;
        }

        return style.CalcHeight(new GUIContent("[xxxxxx]" + msg.PlayerDisplayName + ": " + msg.Message), ContentAreaMessageWidth);
    }

    void Update()
    {
        if (!hidden)
        {
            if (!loadingChatMessagesInProgress)
            {
                // Polls every 15 seconds, counted from the later of the last request and the last
                // response, and only while the window isn't hidden and no load is running.
                if (lastChatMessagesUpdateDateTime.AddSeconds(15) < DateTime.Now)
                {
                    lastChatMessagesUpdateDateTime = DateTime.Now;
                    LoadChatMessagesLoggedIn();
                }
            }
        }
    }

    void OnGUI()
    {
        if (destroying)
        {
            return;
        }
        if (hidden)
        {
            return;
        }
        try
        {
            GUI.depth = 0;

            // In portrait or square screens (width <= height), the input row is 1.33 times the
            // dialog button height.
            float emptyButtonHeight = UnityEngine.Screen.width <= UnityEngine.Screen.height ? 1.33f * UIUtils.dialogButtonHeight : UIUtils.dialogButtonHeight;

            float width = Width;
            float height = UnityEngine.Screen.height * ChatScript.VerticalSizeCoeff + UIUtils.dialogMargin * 6;
            // Anchored to the right edge, four margins in, with its top one button height below
            // the top of the screen.
            rect = new Rect(UnityEngine.Screen.width - width - 4 * UIUtils.dialogMargin, UIUtils.dialogButtonHeight, width, height);



            float buttonWidth = UIUtils.dialogButtonHeight;
            float labelWidth = !showsAddPlayersButton ? rect.width : rect.width - buttonWidth;
            string title = !String.IsNullOrEmpty(chatTitle) ? chatTitle : "Chat";
            // A non-empty status message replaces the chat title in the header.
            if (!String.IsNullOrEmpty(statusMessage))
            {
                title = statusMessage;
            }
            GUIStyle headerLabelStyle = new GUIStyle(UIUtils.ButtonStyleWhite);
            UIUtils.MakeTextBlue(headerLabelStyle);

            GUI.Label(new Rect(rect.x, rect.y, labelWidth - UIUtils.dialogMargin, UIUtils.dialogButtonHeight),
                       title, headerLabelStyle);
            if (showsAddPlayersButton)
            {
                // The "+" button swaps this window for a fresh ListPlayersToChatMenuScript for the
                // same chat and title, destroying any existing one first and then this component.
                if (GUI.Button(new Rect(rect.xMax - buttonWidth, rect.y, buttonWidth, UIUtils.dialogButtonHeight), "+", headerLabelStyle))
                {
                    ListPlayersToChatMenuScript chatScript = gameObject.GetComponent<ListPlayersToChatMenuScript>();
                    if (chatScript != null)
                    {
                        GameObject.Destroy(chatScript);
                        chatScript = null;
                    }
                    chatScript = gameObject.AddComponent<ListPlayersToChatMenuScript>();
                    chatScript.chatId = chatId;
                    chatScript.chatTitle = chatTitle;
                    GameObject.Destroy(this);
                }
            }

            float chatAreaTop = rect.y + UIUtils.dialogButtonHeight + 3f * UIUtils.dialogMargin;
            // The message area runs from three margins below the header to above the input row.
            Rect messageWindowRect = new Rect(rect.x, chatAreaTop, rect.width, rect.yMax - emptyButtonHeight - 6 * UIUtils.dialogMargin - chatAreaTop);
            GUIStyle messageStyle = new GUIStyle(UIUtils.LabelStyleBlue);
            messageStyle.normal.textColor = new Color(20f / 255f, 40f / 255f, 204f / 255f);
            messageStyle.alignment = TextAnchor.UpperLeft;
            messageStyle.wordWrap = true;

            float allMessagesHeight = 0;

            // Any change in window position or size throws away every cached height, and the loop
            // below measures them again.
            if (!lastRect.Equals(rect))
            {
                messagesHeightDictionary.Clear();
                lastRect = rect;
            }
            foreach (ChatMessage message in chatMessages)
            {
                if (messagesHeightDictionary.ContainsKey(message.Id))
                {
                    allMessagesHeight += messagesHeightDictionary[message.Id];
                }
                else
                {
                    float indMessageHeight = GetMessageHeight(message, messageStyle);
                    messagesHeightDictionary.Add(message.Id, indMessageHeight);
                    allMessagesHeight += indMessageHeight;
                }
            }

            float messagesWindowMessagesMaxWidth = messageWindowRect.width - 6 * UIUtils.dialogMargin - GUI.skin.verticalScrollbar.fixedWidth;

            // The view is at least as tall as the window, so a short list still fills the scroll
            // area.
            Rect viewRect = new Rect(0, 0, messagesWindowMessagesMaxWidth, Mathf.Max(allMessagesHeight, messageWindowRect.height));
            // Draw band starting two window heights above the scroll position and four window
            // heights tall; with a 300-pixel window scrolled to 1000, messages whose top lies
            // between 400 and 1600 are drawn.
            Rect visibleRect = new Rect(0, scrollView.scrollPosition.y - 2 * messageWindowRect.height, messageWindowRect.width, messageWindowRect.height * 4);

            scrollView.Begin(messageWindowRect, scrollView.scrollPosition, viewRect, false, false);
            float currentMessageEndY = 0;


            List<string> visibleKeys = new List<string>();
            foreach (ChatMessage message in chatMessages)
            {
                float indMessageHeight = messagesHeightDictionary[message.Id];
                Rect messagePosRect = new Rect(2f * UIUtils.dialogMargin + viewRect.x, currentMessageEndY, viewRect.width, indMessageHeight);

                // Only a message's top edge is tested against the band; messages outside it still
                // add their height, so the layout stays correct.
                if (visibleRect.y <= currentMessageEndY && visibleRect.yMax >= currentMessageEndY)
                {
                    // While the scroll view reports BlockButtonsForScroll, messages are drawn but
                    // can't be selected or deleted.
                    if (!scrollView.BlockButtonsForScroll)
                    {
                        bool deleteButtonClicked = false;
                        // The selected message gets a delete button centered on its right edge;
                        // deleteButtonClicked stops the same click from also toggling the
                        // selection through the message-wide button below.
                        if (selectedChatMessage != null && selectedChatMessage.Id == message.Id)
                        {
                            float deleteButtonSide = UIUtils.dialogButtonHeight;
                            Rect deleteButtonRect = new Rect(messagePosRect.xMax - deleteButtonSide / 2, messagePosRect.y + messagePosRect.height / 2 - deleteButtonSide / 2,
                                                             deleteButtonSide, deleteButtonSide);
                            if (GUI.Button(deleteButtonRect, string.Empty, UIUtils.InvisibleButtonStyle))
                            {
                                deleteButtonClicked = true;
                                // Only one delete can be in flight; the message is passed as the
                                // user object so that HandleDeleteChatMessageEvent knows which
                                // entry to remove.
                                if (!deleteMessageInProgress)
                                {
                                    apiClient.DeleteChatMessageAsync(message.Id, message);
                                    deleteMessageInProgress = true;
                                }
                            }

                            GUI.DrawTexture(deleteButtonRect, Resources.Load<Texture2D>(Paths.BuiltInGUITexturePath("DeleteButton")));
                        }

                        if (!deleteButtonClicked)
                        {
                            if (GUI.Button(messagePosRect, string.Empty, UIUtils.InvisibleButtonStyle))
                            {
                                // Clicking a message selects it, and clicking the selected one
                                // again clears the selection.
                                if (selectedChatMessage != message)
                                {
                                    selectedChatMessage = message;
                                }
                                else
                                {
                                    selectedChatMessage = null;
                                }
                            }
                        }
                    }
                    DrawMessage(messagePosRect, message, messageStyle);

                    if (message.OtherInfo != null && message.OtherInfo.Length > 0)
                    {
                        // DrawMessage has just stored a picture message's key in OtherInfo[0], so
                        // this collects the keys of the picture messages drawn this frame.
                        visibleKeys.Add(message.OtherInfo[0]);
                    }
                }
                currentMessageEndY += indMessageHeight;
            }
            GUI.EndScrollView(true);


            // Textures whose key wasn't drawn this frame are destroyed; if their message comes
            // back into range, DrawMessage reloads the picture from the disk cache.
            List<string> keys = new List<string>();
            foreach (string key in messagesPictureDictionary.Keys)
            {
                if (!visibleKeys.Contains(key))
                {
                    keys.Add(key);
                }
            }
            foreach (string key in keys)
            {
                if (messagesPictureDictionary.ContainsKey(key))
                {
                    Texture2D tex = messagesPictureDictionary[key];
                    messagesPictureDictionary.Remove(key);
                    UnityEngine.Object.Destroy(tex);
                }
            }

            if (needsToScrollToNewMessageReceived)
            {
                // Scrolls to currentMessageEndY, the total height of all messages, which puts the
                // newest message in view.
                scrollView.scrollPosition = new Vector2(0, currentMessageEndY);
                needsToScrollToNewMessageReceived = false;
            }

            float buttonSize = UIUtils.IconButtonWidthHeight / 1.7f;

            GUIStyle textFieldStyle = new GUIStyle(UIUtils.TextFieldStyleWhite);
            UIUtils.MakeTextBlue(textFieldStyle);

            bool landscape = UnityEngine.Screen.width > UnityEngine.Screen.height;
            // In landscape the input row is raised by 2.5 margins, and in portrait it is lowered
            // by 1.2 margins.
            Rect picButtonRect = new Rect(rect.x, rect.yMax - emptyButtonHeight - (landscape ? 2.5f * UIUtils.dialogMargin : -1.2f * UIUtils.dialogMargin),
                                        buttonSize, emptyButtonHeight);
            Rect emotButtonRect = new Rect(picButtonRect.xMax + UIUtils.dialogMargin, picButtonRect.y, picButtonRect.width, emptyButtonHeight);
            Rect sendButtonRect = new Rect(rect.xMax - buttonSize, rect.yMax - emptyButtonHeight - (landscape ? 2.5f * UIUtils.dialogMargin : -1.2f * UIUtils.dialogMargin),
                                        buttonSize, emptyButtonHeight);
            // The text field fills the space between the emoticon button and the Send button, with
            // margins on both sides.
            messageToSend = GUI.TextField(new Rect(emotButtonRect.xMax + UIUtils.dialogMargin,
                                                   rect.yMax - emptyButtonHeight - (landscape ? 2.5f * UIUtils.dialogMargin : - 1.2f * UIUtils.dialogMargin),
                                                   sendButtonRect.x - emotButtonRect.xMax - 3 * UIUtils.dialogMargin,
                                                   emptyButtonHeight),
                                                   messageToSend, textFieldStyle);
            if (sendMessageInProgress)
            {
                if (uploadPictureProgressPercent > 0)
                {
                    GUI.Label(picButtonRect, String.Format("{0:n0}%", uploadPictureProgressPercent), UIUtils.LabelStyleCenteredWhite);
                }
            }
            else
            {
                uploadPictureProgressPercent = 0;
                GUIStyle buttonStyle = new GUIStyle(UIUtils.ButtonStyleWhite);
                UIUtils.MakeTextBlue(buttonStyle);

                if (GUI.Button(picButtonRect, "Pic", buttonStyle))
                {
                    // Opens the image picker and skips the rest of this frame's GUI.
                    CustomImagePicker.Show(this, false);
                    return;
                }
                // The emoticon button toggles a ChatEmoticonsScript: it adds one, with this window
                // as parent, if none exists and otherwise destroys the existing one.
                if (GUI.Button(emotButtonRect, ":-)", buttonStyle))
                {
                    ChatEmoticonsScript script = gameObject.GetComponent<ChatEmoticonsScript>();
                    if (script == null)
                    {
                        script = gameObject.AddComponent<ChatEmoticonsScript>();
                        script.parentScript = this;
                    }
                    else
                    {
                        GameObject.Destroy(script);
                    }
                    return;
                }
                if (GUI.Button(sendButtonRect, "Send", buttonStyle))
                {
                    // Empty text is ignored, so pressing Send with nothing typed does nothing.
                    if (!String.IsNullOrEmpty(messageToSend))
                    {
                        sendMessageInProgress = true;
                        apiClient.AddMessageToChatAsync(chatId, messageToSend);
                        statusMessage = null;
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Draws one message as "name: text", then draws the name again over it in the player's color;
    /// picture messages draw their texture in place of the text.
    /// </summary>
    private void DrawMessage(Rect rect, ChatMessage msg, GUIStyle style)
    {
        string text = msg.Message;
        if (text.StartsWith("<img id="))
        {
            // Strips the tag around the id, so <img id="abc"/> gives the key abc.
            string pictureKey = msg.Message.Replace("<img id=\"", string.Empty).Replace("\"/>", string.Empty);
            if (messagesPictureDictionary.ContainsKey(pictureKey))
            {
                Texture2D pictureTexture = messagesPictureDictionary[pictureKey];
                // The picture is inset by half a button height at the top and bottom and scaled to
                // fit.
                GUI.DrawTexture(new Rect(rect.x, rect.y + UIUtils.dialogButtonHeight / 2, rect.width, rect.height - UIUtils.dialogButtonHeight), pictureTexture, ScaleMode.ScaleToFit);
            }
            else
            {
                Texture2D pictureTexture = LoadCachedImage(ListItemImageTypes.PlayerChatPicture, pictureKey);
                if (pictureTexture == null)
                {
                    if (msg.OtherInfo == null || (msg.OtherInfo != null && msg.OtherInfo.Length == 0))
                    {
                        apiClient.GetPlayerChatPictureAsync(pictureKey, 2048, pictureKey);
                    }
                }
                else
                {
                    messagesPictureDictionary.Add(pictureKey, pictureTexture);
                }
            }

            msg.OtherInfo = new string[] { pictureKey };
            text = string.Empty;
        }
        // The second label repeats the same "name: " prefix on the same rect, so only the name is
        // recolored over the first one.
        GUI.Label(rect, msg.PlayerDisplayName + ": " + text, style);

        if (playerColors.ContainsKey(msg.PlayerId))
        {
            GUIStyle messageStyleCopy = new GUIStyle(style);
            messageStyleCopy.normal.textColor = playerColors[msg.PlayerId];
            GUI.Label(rect, msg.PlayerDisplayName + ": ", messageStyleCopy);
        }
    }

    /// <summary>
    /// Turns ':' into '_' and rejects anything that isn't a plain file name before building the
    /// cache path; it returns null when the name is rejected.
    /// </summary>
    protected Texture2D LoadCachedImage(ListItemImageTypes cachedImageType, string name)
    {
        name = name.Replace(":", "_");
        if (!IsPlainFileName(name))
        {
            return null;
        }
        string filePath = Paths.ListItemImageCachePath(cachedImageType, name);
        return TextureLoader.CreateLinearTexture(filePath, true);
    }
    /// <summary>
    /// Accepts only a non-empty name that isn't "." or "..", has no characters from
    /// Path.GetInvalidFileNameChars() and contains no '/' or '\\', so the name can't point outside
    /// the cache folder.
    /// </summary>
    private static bool IsPlainFileName(string name)
    {
        return !string.IsNullOrEmpty(name)
            && name != "."
            && name != ".."
            && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
            && name.IndexOf('/') < 0
            && name.IndexOf('\\') < 0;
    }
    /// <summary>
    /// Applies the same name rules as LoadCachedImage, so a picture is saved under the name it will
    /// be loaded by; nothing is started once destroying is set.
    /// </summary>
    protected void SaveCachedImageAsync(ListItemImageTypes cachedImageType, string name, byte[] imageBytes)
    {
        try
        {
            name = name.Replace(":", "_");

            if (!destroying && IsPlainFileName(name))
            {
                StartCoroutine(SaveCachedImageCoroutine(cachedImageType, name, imageBytes));
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }
    protected IEnumerator SaveCachedImageCoroutine(ListItemImageTypes cachedImageType, string name, byte[] imageBytes)
    {
        // Waits one frame before writing, then checks the name again before passing the bytes to
        // SpritePackages.SaveCachedImage.
        yield return null;
        try
        {
            name = name.Replace(":", "_");
            if (IsPlainFileName(name))
            {
                SpritePackages.SaveCachedImage(cachedImageType, name, imageBytes);
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
        yield return null;
    }
}
