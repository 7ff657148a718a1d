/*
 * Lets the player name and create a public discussion chat through the ApiClient on the same
 * GameObject, then opens the new chat in a chat window. The stage field drives both control flow
 * and OnGUI. SetTitle shows the title field, CreateDiscussion shows progress text while requests
 * run, and Error shows the failure text with a Back button. When ApiClient.Token is empty,
 * creation authenticates first and HandleLoginEvent continues to CreatePublicDiscussion.
 * HandleCreateChatEvent finishes the flow: it refreshes a public discussion list if one is found,
 * opens ChatWindowScript and removes this component.
 */
using UnityEngine;




public class CreatePublicDiscussionScript : MonoBehaviour
{
    /// <summary>
    /// When true, OnGUI draws nothing, but requests and event handling still continue.
    /// </summary>
    public bool hidden = false;
    
    private enum CreatePublicDiscussionStages
    {
        SetTitle,
        CreateDiscussion,
        Error,
    }

    private CreatePublicDiscussionStages stage = CreatePublicDiscussionStages.SetTitle;
    private ApiClient apiClient;
    /// <summary>
    /// Edited by the text field in the SetTitle stage, then passed both to the create request and
    /// to the chat window.
    /// </summary>
    private string chatTitle = string.Empty;
    private string statusMessage;
    /// <summary>
    /// Set in OnDestroy so that OnGUI stops drawing once teardown has begun.
    /// </summary>
    private bool destroying = false;
    /// <summary>
    /// Stays -1 until a successful create response supplies the new chat's id.
    /// </summary>
    private long createdChatId = -1;
    
    


    void Start()
    {
        // Reuses an ApiClient already on this GameObject and adds one only if none exists, so this
        // script and others on the object share one client.
        apiClient = gameObject.GetComponent<ApiClient>();
        if (apiClient == null)
        {
            apiClient = gameObject.AddComponent<ApiClient>();
        }

        // Both handlers are removed again in OnDestroy; without that, the client would keep
        // calling into a destroyed component.
        apiClient.LoginEvent += HandleLoginEvent;
        apiClient.CreateChatEvent += HandleCreateChatEvent;

        stage = CreatePublicDiscussionStages.SetTitle;
    }
    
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
            }
        } 
        catch (System.Exception e) 
        {
            Debug.Log(e);
        }
    }
    
    private void CreatePublicDiscussionLoggedIn()
    {
        stage = CreatePublicDiscussionStages.CreateDiscussion;
        
        statusMessage = "Authenticating...";
        // With no token, login runs first, tagged with this type's name as userObject.
        // HandleLoginEvent resumes creation when the matching response arrives.
        if (string.IsNullOrEmpty(ApiClient.Token))
        {
            apiClient.AuthenticateLocalUser(GetType().ToString());
        }
        else
        {
            CreatePublicDiscussion();
        }
    }
    
    void HandleLoginEvent (object resp, string error, object userObject)
    {
        try 
        {
            // Ignores login responses whose userObject is not this type's name, so logins started
            // by other components sharing the ApiClient don't trigger creation here.
            if (!object.Equals(GetType().ToString(), userObject))
            {
                return;
            }

            EvviTor.LoginResponse response = 
                resp as EvviTor.LoginResponse; 
            
            
            // A null result, or one that is not a LoginResponse, is treated as failure, and its
            // error text is shown in the Error stage.
            if (response != null)
            {
                CreatePublicDiscussion();
            }
            else
            {
                statusMessage = error;
                stage = CreatePublicDiscussionStages.Error;
                Debug.Log(error);
            }
        } 
        catch (System.Exception e) 
        {
            Debug.Log(e);
        }
    }
    
    private void CreatePublicDiscussion()
    {
        statusMessage = "Creating pubic discussion...";
        apiClient.CreatePublicDiscussionChatAsync(chatTitle);
    }
    
    void HandleCreateChatEvent (object resp, string error, object userObject)
    {     
        try 
        {
            // Unlike the login handler, this one does not match userObject, so any create-chat
            // response raised by this ApiClient reaches it.
            EvviTor.CreateChatResponse response = resp as EvviTor.CreateChatResponse;
            
            if (response != null)
            {        
                createdChatId = response.ChatId;
                
                try
                {
                    // GameObject.Find returns null when no object named Game exists. The resulting
                    // exception is caught here, so the chat window still opens.
                    var listScript = GameObject.Find("Game").GetComponent<ListPublicDiscussionsMenuScript>();
                    if (listScript != null)
                    {
                        listScript.Reload();
                    }                            
                } 
                catch (System.Exception e) 
                {
                    Debug.Log(e);
                }  
                                
                ShowChatWindow(createdChatId);
                // Removes only this component; the ChatWindowScript just added stays on the
                // GameObject.
                Destroy(this);
            }
            else
            {
                statusMessage = error;
                stage = CreatePublicDiscussionStages.Error;
            }
        } 
        catch (System.Exception e) 
        {
            Debug.Log(e);
        }
    }

    private void ShowChatWindow(long chatId)
    {
        // Any existing ChatWindowScript is destroyed and a fresh one is added, so the window is
        // set up with this chat's id and title instead of an earlier instance being reused.
        var chatScript = gameObject.GetComponent <ChatWindowScript>();
        if (chatScript != null)
        {
            Destroy(chatScript);
            chatScript = null;
        }
        
        chatScript = gameObject.AddComponent<ChatWindowScript>();
        chatScript.chatId = chatId;
        chatScript.chatTitle = chatTitle;
    }
    
    
    
    void OnGUI()
    {
        if (destroying || hidden)
        {
            return;
        }
        
        try 
        {        
            GUI.depth = 0;  
                             
            // The panel is right-aligned: its left edge is the screen width minus its own width
            // minus four dialog margins, and its top sits three button heights down.
            float width = Screen.width * ChatScript.HorizontalSizeCoeff - 4f * UIUtils.dialogMargin;
            float height = Screen.height * ChatScript.VerticalSizeCoeff;

            var groupRect = new Rect(
                Screen.width - width - 4f * UIUtils.dialogMargin, 
                3f * UIUtils.dialogButtonHeight,
                width,
                height);                 
            
            switch (stage)
            {
            case CreatePublicDiscussionStages.SetTitle:
                chatTitle = GUI.TextField(
                    new Rect(
                        groupRect.x, 
                        groupRect.y + UIUtils.dialogButtonHeight, 
                        groupRect.width, 
                        UIUtils.dialogButtonHeight),
                    chatTitle, UIUtils.TextFieldStyleWhite);
                
                if (GUI.Button(new Rect(groupRect.x, groupRect.y + UIUtils.dialogButtonHeight*2 + UIUtils.dialogMargin, groupRect.width, UIUtils.dialogButtonHeight), "Create Public Discussion", UIUtils.ButtonStyle))
                {
                    // An empty title is not sent. The first press fills in the user's name plus
                    // "'s Discussion" and stays in SetTitle, so a second press is needed to create
                    // the chat.
                    if (string.IsNullOrEmpty(chatTitle))
                    {
                        chatTitle = ApiClient.UserName + "'s Discussion";
                    }
                    else
                    {
                        CreatePublicDiscussionLoggedIn();
                    }
                }
                break;
            case CreatePublicDiscussionStages.CreateDiscussion:
                if (!string.IsNullOrEmpty(statusMessage))
                {
                    GUI.Label(groupRect, statusMessage, UIUtils.LabelStyleCenteredWhite);
                }
                break;
            case CreatePublicDiscussionStages.Error:
                if (!string.IsNullOrEmpty(statusMessage))
                {
                    GUI.Label(groupRect, statusMessage, UIUtils.LabelStyleCenteredWhite);
                }
                if (GUI.Button(new Rect(groupRect.x, groupRect.y + UIUtils.dialogButtonHeight*2 + UIUtils.dialogMargin, groupRect.width, UIUtils.dialogButtonHeight), "Back", UIUtils.ButtonStyle))
                {
                    // Back keeps chatTitle, so the player can edit it and retry.
                    stage = CreatePublicDiscussionStages.SetTitle;
                }
                break;
            }            
        } 
        catch (System.Exception e) 
        {
            Debug.Log(e);
        }
    }
}
