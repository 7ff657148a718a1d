/*
 * Adds the players in playerIdsToAdd to the chat chatId through an ApiClient component on the same
 * GameObject, logging in first when ApiClient holds no static token. Start hooks the login and
 * add-players events and then starts the flow. The login handler only acts on replies whose user
 * object is this type's name. A reply that reports at least one added id replaces this component
 * with a ChatWindowScript. Any other reply leaves a status message and an error flag, and OnGUI
 * then draws a "Show Chat" button that opens the window anyway.
 */
using UnityEngine;
using System;

public class AddPlayersToChatMenuScript : MonoBehaviour
{
		
		public long[] playerIdsToAdd;
		/// <summary>
		/// Set by the caller before Start runs; the -1 default is passed on unchanged, because
		/// nothing here checks it.
		/// </summary>
		public long chatId = -1;
		public string chatTitle;
		/// <summary>
		/// Only stops OnGUI from drawing; the login and add-players requests still run.
		/// </summary>
		public bool hidden;
		
		
		/// <summary>
		/// Reused when the GameObject already has one, so it can be shared with other scripts on
		/// that object.
		/// </summary>
		ApiClient apiClient;
		
		string statusMessage;
		bool errors;
		
		/// <summary>
		/// Set first in OnDestroy so OnGUI stops drawing while the component is being torn down.
		/// </summary>
		bool destroying;
	
		// Use this for initialization
		void Start ()
		{
				apiClient = gameObject.GetComponent<ApiClient> ();
				if (apiClient == null) {
						apiClient = gameObject.AddComponent<ApiClient> ();
				}
				// Both handlers are attached before the first request starts, so they are in place
				// when its reply arrives.
				apiClient.LoginEvent += HandleLoginEvent;
				apiClient.AddPlayersToChatEvent += HandleAddPlayersToChatEvent;
				AddPlayersToChatLoggedIn ();
		}
	

		void OnDestroy ()
		{
				try {
						destroying = true;
						StopAllCoroutines ();
						// apiClient stays null if Start never ran, so the unsubscribe is guarded.
						if (apiClient != null) {
								apiClient.LoginEvent -= HandleLoginEvent;
								apiClient.AddPlayersToChatEvent -= HandleAddPlayersToChatEvent;
						}
				} catch (Exception ex) {
						Debug.Log (ex);
				}
		}

		void AddPlayersToChatLoggedIn ()
		{
			statusMessage = "Authenticating...";
			// Token is static on ApiClient, so an earlier login by any script skips authentication
			// here.
			if (string.IsNullOrEmpty (ApiClient.Token)) {
				// HandleLoginEvent compares its userObject with this same type-name string and
				// ignores logins started by other scripts on the shared client.
				apiClient.AuthenticateLocalUser (GetType ().ToString ());
			} else {
				AddPlayersToChat ();
			}
		}

		void HandleLoginEvent (object resp, string error, object userObject)
		{	
				try {
						// The static object.Equals compares the string contents, not references.
						if (!Equals (GetType ().ToString (), userObject))
								return;
						var loginResp = resp as EvviTor.LoginResponse;
						if (loginResp != null) {
								AddPlayersToChat ();
						} else {
								statusMessage = error;						
								errors = true;
								Debug.Log (error);
						}						
				} catch (Exception ex) {
						Debug.Log (ex);				
				}
		}		
		
		void AddPlayersToChat ()
		{
		    	apiClient.AddPlayersToChatAsync(chatId,playerIdsToAdd);
		}
		
		void HandleAddPlayersToChatEvent (object resp, string error, object userObject)
		{
		    var addPlayersToChatResp = resp as EvviTor.AddPlayersToChatResponse;
		    if (addPlayersToChatResp != null) {			
			    	// A response whose AddedPlayerIds is null or empty counts as a failure even
			    	// though the call itself returned a response.
			    	if(addPlayersToChatResp.AddedPlayerIds!=null&&addPlayersToChatResp.AddedPlayerIds.Length>0)
				    {
				    	ShowChatWindow(chatId);
				        // Removes only this component; the GameObject and the new ChatWindowScript
				        // remain.
				        Destroy(this);
				    }
				    else
				    {
				    	statusMessage = "No players were added to chat";						
				        errors = true;	
				    }			
		    }
		    else
			{
				statusMessage = error;						
			    errors = true;				
			}		    
		}
		
		/// <summary>
		/// Any existing ChatWindowScript is destroyed and a fresh one is added, so the window
		/// starts with this chat's id and title.
		/// </summary>
		void ShowChatWindow(long chatId)
		{
			var chatWindowScript=gameObject.GetComponent<ChatWindowScript>();
			if(chatWindowScript!=null)
			{
				Destroy(chatWindowScript);
				chatWindowScript=null;
			}
			chatWindowScript=gameObject.AddComponent<ChatWindowScript>();
			chatWindowScript.chatId=chatId;
			chatWindowScript.chatTitle=chatTitle;				
		}
		
		void OnGUI ()
		{		
			if (destroying||hidden)
				return;
			try {
					
					GUI.depth = 0;
					
					var chatWindowWidth = Screen.width * ChatScript.HorizontalSizeCoeff;
					var chatWindowHeight = Screen.height * ChatScript.VerticalSizeCoeff;					
					// Right-aligned with a dialog margin; the bottom edge sits at 70.7% of the
					// screen height, for example at 707 px on a 1000 px tall screen.
					var chatWindowRect = new Rect (Screen.width - chatWindowWidth - UIUtils.dialogMargin, 0.707f * Screen.height - chatWindowHeight, chatWindowWidth, chatWindowHeight);						

					if(!string.IsNullOrEmpty(statusMessage))
					{
						GUI.Label(chatWindowRect,statusMessage, UIUtils.LabelStyleCenteredWhite);					
					}

					if (errors) {
						// A copy is made so that MakeTextBlue does not change the shared UIUtils
						// style.
						var labelStyle = new GUIStyle (UIUtils.ButtonStyleWhite);
						UIUtils.MakeTextBlue (labelStyle);
						// Centred horizontally, with its top one button height below the vertical
						// centre of the status area.
						if (GUI.Button (new Rect (chatWindowRect.x + chatWindowRect.width / 2 - UIUtils.dialogButtonWidth / 2, chatWindowRect.y + chatWindowRect.height / 2 + UIUtils.dialogButtonHeight, UIUtils.dialogButtonWidth, UIUtils.dialogButtonHeight), "Show Chat", labelStyle)) {
								ShowChatWindow(chatId);
								Destroy(this);							
						}
					}
	
			} catch (Exception ex) {
					Debug.Log (ex);
			}
		}
}
