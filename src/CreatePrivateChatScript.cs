/*
 * Creates a new private conversation chat, optionally adds players to it, and then replaces itself
 * with a ChatWindowScript showing that chat. Start gets or adds the ApiClient, subscribes to its
 * login, create-chat and add-players events, and starts the chain: authenticate if no token is
 * held, create the chat, then add the players, with each step continuing from the matching event
 * handler. OnGUI only shows the current status text, and on any failure the error stays on screen
 * while the component stays alive.
 */
using UnityEngine;
using System;
using EvviTor;
public class CreatePrivateChatScript : MonoBehaviour
{
    public long[] playerIdsToAdd;
    public string chatTitle;
    public bool hidden;
    private ApiClient apiClient;
    private string statusMessage;
    /// <summary>
    /// Stays -1 until HandleCreateChatEvent stores the server's chat id, which the add-players step
    /// and ShowChatWindow then use.
    /// </summary>
    private long createdChatId = -1;
    void Start()
    {
        apiClient = gameObject.GetComponent<ApiClient>();
        if (apiClient == null)
        {
            apiClient = gameObject.AddComponent<ApiClient>();
        }
        apiClient.LoginEvent += HandleLoginEvent;
        apiClient.CreateChatEvent += HandleCreateChatEvent;
        apiClient.AddPlayersToChatEvent += HandleAddPlayersToChatEvent;

        CreateChatLoggedIn();
    }

    private bool destroying = false;
    void OnDestroy()
    {
        try
        {
            destroying = true;

            StopAllCoroutines();

            if (apiClient != null)
            {
                apiClient.LoginEvent -= HandleLoginEvent;
                apiClient.CreateChatEvent -= HandleCreateChatEvent;
                apiClient.AddPlayersToChatEvent -= HandleAddPlayersToChatEvent;
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    private void CreateChatLoggedIn()
    {
        statusMessage = "Authenticating...";

        if (string.IsNullOrEmpty(ApiClient.Token))
        {
            // The type name is passed as the user object so HandleLoginEvent reacts only to logins
            // started by this class.
            apiClient.AuthenticateLocalUser(this.GetType().ToString());
        }
        else
        {
            CreateChat();
        }
    }
    private void HandleLoginEvent(object resp, string error, object userObject)
    {
        try
        {
            if (!object.Equals(this.GetType().ToString(), userObject))
            {
                return;
            }

            LoginResponse res = resp as LoginResponse;
            if (res != null)
            {
                CreateChat();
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
    }
    private void CreateChat()
    {
        statusMessage = "Creating chat...";

        apiClient.CreatePrivateConversationChatAsync();
    }
    private void HandleCreateChatEvent(object resp, string error, object userObject)
    {
        CreateChatResponse response = resp as CreateChatResponse;
        if (response != null)
        {
            createdChatId = response.ChatId;
            // With no players to add, the chat window opens as soon as the chat is created.
            if (playerIdsToAdd != null && playerIdsToAdd.Length > 0)
            {
                apiClient.AddPlayersToChatAsync(createdChatId, playerIdsToAdd);
            }
            else
            {
                ShowChatWindow(createdChatId);
                GameObject.Destroy(this);
            }
        }
        else
        {
            statusMessage = error;
        }
    }

    private void HandleAddPlayersToChatEvent(object resp, string error, object userObject)
    {
        AddPlayersToChatResponse response = resp as AddPlayersToChatResponse;
        if (response != null)
        {
            // The window opens only if the server reports at least one added player; otherwise
            // this component stays and shows a message.
            if (response.AddedPlayerIds != null && response.AddedPlayerIds.Length > 0)
            {
                ShowChatWindow(createdChatId);
                GameObject.Destroy(this);
            }
            else
            {
                statusMessage = "No players were added to chat";
            }
        }
        else
        {
            statusMessage = error;
        }
    }
    /// <summary>
    /// Replaces any ChatWindowScript already on the GameObject with a new one for the given chat
    /// and this component's title.
    /// </summary>
    private void ShowChatWindow(long chatId)
    {
        ChatWindowScript chatScript = gameObject.GetComponent<ChatWindowScript>();
        if (chatScript != null)
        {
            GameObject.Destroy(chatScript);
            chatScript = null;
        }
        chatScript = gameObject.AddComponent<ChatWindowScript>();
        chatScript.chatId = chatId;
        chatScript.chatTitle = chatTitle;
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

            float width = UnityEngine.Screen.width * ChatScript.HorizontalSizeCoeff;
            float height = UnityEngine.Screen.height * ChatScript.VerticalSizeCoeff;
            // The status label sits at the right edge, one margin in, with its bottom at 0.707 of
            // the screen height.
            Rect rect = new Rect(UnityEngine.Screen.width - width - UIUtils.dialogMargin, 0.707f * UnityEngine.Screen.height - height, width, height);


            if (!string.IsNullOrEmpty(statusMessage))
            {
                GUI.Label(rect, statusMessage, UIUtils.LabelStyleCenteredWhite);
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }
}
