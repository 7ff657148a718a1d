/*
 * Runs as a Unity component that talks to the game's HTTP API. Each public ...Async method fills a
 * request object and starts the SendReceive coroutine. SendReceive serializes the request with the
 * session token, posts it to the API endpoint under ServerUrl and raises the matching event with
 * either a response object or an error string. Login is a two-step exchange: it fetches a key,
 * then sends a header computed from that key along with the LoginRequest. It is reached through
 * AuthenticateLocalUser after a connectivity probe and platform sign-in, and its internal handler
 * stores the token, reports the game type and uploads the player's avatar when it changed. Token,
 * user name, last login outcome, avatar and the in-progress flag are static, so all instances
 * share one session, while coroutines belong to the instance that started them.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using EvviTor;
using GooglePlayGames;


public class ApiClient : MonoBehaviour
{
	/// <summary>
	/// Callback for every request. On success error is null; on failure resp is null and error
	/// holds the message. userObject is the value the caller passed to the ...Async method, handed
	/// back unchanged so one handler serving several calls can tell them apart; most methods pass
	/// null.
	/// </summary>
	public delegate void ApiEventHandler(object resp, string error, object userObject);

    /// <summary>
    /// Progress callback for requests that pass one, which here is only
    /// UploadPlayerChatPictureAsync. Both values are WWW fractions from 0 to 1, and SendReceive
    /// calls it only after one of them has moved by at least 0.025.
    /// </summary>
    public delegate void ProgessEventHandler(float uploadProgress, float downloadProgress, object userObject);
	
	/// <summary>
	/// Error text SendReceive gives the callback when the server answers with status 401 or 302;
	/// Token is cleared at the same moment.
	/// </summary>
	const string LOGIN_REQUIRED = "Login required.";

	/// <summary>
	/// Wire format used both to serialize requests and to deserialize responses. It is read on
	/// every call, so a change affects only requests started afterwards.
	/// </summary>
	public static SerializationTypes SerializationType = SerializationTypes.Xml;

	/// <summary>
	/// Base address of the game service, ending in a slash. The service calls stay plain HTTP only
	/// for an address starting with http://localhost; any other is called over HTTPS.
	/// </summary>
	public static string ServerUrl = "http://www.gameserver.example/";

    /// <summary>
    /// Set in OnDestroy. Once it is true, OnGUI stops drawing and
    /// WaitForAuthenticationToFinishCoroutine stops waiting. Unlike the session fields below, it
    /// belongs to this instance only.
    /// </summary>
    private bool destroying = false;

    /// <summary>
    /// Outcome of the most recent login, kept so WaitForAuthenticationToFinishCoroutine can replay
    /// it to callers that arrived while a login was running. AuthenticateLocalUser clears it and
    /// lastLoginError before each new attempt, so a waiter never sees a result from an earlier one.
    /// </summary>
    private static LoginResponse lastLoginResponse = null;
	private static string lastLoginError = null;
	/// <summary>
	/// Session token that SendReceive serializes with every request, as an empty string when null.
	/// Set from a successful LoginResponse; cleared when Login starts, on logout, on a 401 or 302
	/// status, on an "Unauthorized" error body and on a login error.
	/// </summary>
	public static string Token = null;
    /// <summary>
    /// Display name drawn by OnGUI. It is set from the platform user or the Windows settings before
    /// LoginAsync is called, and nothing in this class clears it.
    /// </summary>
    private static string userName = null;

    /// <summary>
    /// Static guard so only one sign-in and login runs at a time across all instances.
    /// AuthenticateLocalUser sets it; it is cleared on the failure paths below, at the end of
    /// HandleLoginEventInternal and in OnDestroy.
    /// </summary>
    private static bool authenticationInProgress = false;
			
	/// <summary>
	/// Receives the raw login result before the public LoginEvent does. Start attaches
	/// HandleLoginEventInternal, which stores the token and then forwards the same arguments to
	/// LoginEvent.
	/// </summary>
	protected event ApiEventHandler LoginEventInternal;

    /// <summary>
    /// Target of SubmitPlayerPortraitPictureAsyncInternal. The automatic avatar upload therefore
    /// reports to HandleSubmitPlayerPortraitPictureEventInternal and not to the public
    /// SubmitPlayerPortraitPictureEvent.
    /// </summary>
    protected event ApiEventHandler SubmitPlayerPortraitPictureEventInternal;

	/// <summary>
	/// Raised for every authentication outcome: platform sign-in failure, no connection, transport
	/// errors during the key exchange, and the final login result forwarded by
	/// HandleLoginEventInternal. Callers that called AuthenticateLocalUser while another login ran
	/// also get the stored result here once it finishes.
	/// </summary>
	public event ApiEventHandler LoginEvent;

	public event ApiEventHandler LogoutEvent;

	/// <summary>
	/// Each event from here on receives the result of the ...Async method with the same name.
	/// SendReceive is handed the event's delegate at the moment it is started. A handler must be
	/// attached by then: one added while the request is in flight is not called, and with no
	/// handler the result is dropped.
	/// </summary>
	public event ApiEventHandler UploadCourseDesignEvent;
	
	public event ApiEventHandler DownloadCourseDesignEvent;
	
	public event ApiEventHandler GetMyCourseDesignsListEvent;

    public event ApiEventHandler GetPublicCourseDesignsListEvent;
	
	public event ApiEventHandler DeleteCourseDesignEvent;
	
	public event ApiEventHandler CopyPublicCourseDesignToMyCourseDesignsEvent;
	
	public event ApiEventHandler GetMyRatingForCourseDesignEvent;
	
	public event ApiEventHandler RateCourseDesignEvent;
	
	public event ApiEventHandler CreateCompetitionEvent;

    public event ApiEventHandler GetPlayersToInviteToCompetitionEvent;

    public event ApiEventHandler InvitePlayersToCompetitionEvent;

	public event ApiEventHandler GetMyCompetitionsListEvent;
	
	public event ApiEventHandler GetPublicCompetitionsListEvent;
	
	public event ApiEventHandler GetCompetitionsICanPlayListEvent;
	
	public event ApiEventHandler JoinCompetitionEvent;
	
	public event ApiEventHandler SubmitCompetitionResultEvent;

    public event ApiEventHandler CloseCompetitionEvent;
	
	public event ApiEventHandler DeleteCompetitionEvent;

    public event ApiEventHandler GetCompetitionResultsEvent;

    public event ApiEventHandler GetMyResultsInCompetitionsEvent;

	public event ApiEventHandler GetMessagesEvent;

    public event ApiEventHandler GetMessagesAsConversationEvent;

    public event ApiEventHandler GetCompetitionInfoEvent;

    public event ApiEventHandler RateCompetitionEvent;
	
	public event ApiEventHandler CreateContestEvent;
	
	public event ApiEventHandler GetHorseMetadataEvent;
	
	public event ApiEventHandler GetHorseDataEvent;
	
	public event ApiEventHandler SubmitHorseDataEvent;
	
	public event ApiEventHandler EnterContestEvent;
	
	public event ApiEventHandler SubmitContestVoteEvent;
	
	public event ApiEventHandler GetContestResultsEvent;
	
	public event ApiEventHandler GetContestsEvent;

    public event ApiEventHandler GetPlayersToInviteToContestEvent;

    public event ApiEventHandler InvitePlayersToContestEvent;

    public event ApiEventHandler SubmitGameTypeEvent;

    public event ApiEventHandler GetGameMessagesEvent;
	
	public event ApiEventHandler GetGameMessagesCountEvent;

    public event ApiEventHandler GetContestInfoEvent;
	
	public event ApiEventHandler GetHorsesSaleDataEvent;
	
	public event ApiEventHandler SubmitHorseSaleDataEvent;
	
	public event ApiEventHandler PurchaseHorseEvent;

    public event ApiEventHandler MakeSportHorseEvent;
	
	public event ApiEventHandler GetMyCoinsInfoEvent;
	
	public event ApiEventHandler GetHorsesOwnershipStatusEvent;
	
	public event ApiEventHandler GetSalesInfoEvent;
	
	public event ApiEventHandler GetMySportHorsesEvent;
	
	public event ApiEventHandler DeleteHorseEvent;

    public event ApiEventHandler SubmitPlayerPortraitPictureEvent;

    public event ApiEventHandler GetPlayerPortraitPictureEvent;
	
	public event ApiEventHandler GetCourseDesignPreviewEvent;
	
	public event ApiEventHandler GetHorsePreviewPictureEvent;

    public event ApiEventHandler SendMessageToPlayerEvent;

    public event ApiEventHandler BlockPlayerEvent;

    public event ApiEventHandler FriendPlayersEvent;

    public event ApiEventHandler UnfriendPlayersEvent;

    public event ApiEventHandler GetFriendPlayersEvent;

    public event ApiEventHandler GetPlayersToChatEvent;

    public event ApiEventHandler UnblockPlayerEvent;

    public event ApiEventHandler CreateChatEvent;

    public event ApiEventHandler AddPlayersToChatEvent;

    public event ApiEventHandler AddMessageToChatEvent;
	
    public event ApiEventHandler DeleteChatMessageEvent;

    public event ApiEventHandler GetPlayerChatsWithUnreadMessagesCountEvent;

    public event ApiEventHandler GetPlayerChatsEvent;

    public event ApiEventHandler GetChatMessagesEvent;

    public event ApiEventHandler GetAttachedChatIdsEvent;

    public event ApiEventHandler GetPublicDiscussionsChatsEvent;

    public event ApiEventHandler RemoveChatFromPlayerUIEvent;

    public event ApiEventHandler SetAvailableForChatEvent;

    public event ApiEventHandler GetHorsePortraitPictureEvent;
	
	public event ApiEventHandler GetMyHorsesInfoEvent;
	
	public event ApiEventHandler GetBreedingStatsEvent;
	
	public event ApiEventHandler GetHorseAchievementsEvent;
	
	public event ApiEventHandler CreateTeamEvent;
	
	public event ApiEventHandler EndTeamEvent;
	
	public event ApiEventHandler GetPlayerTeamsEvent;
	
	public event ApiEventHandler AddPlayerToTeamEvent;
	
	public event ApiEventHandler RemovePlayerFromTeamEvent;

    public event ApiEventHandler LeaveTeamEvent;

    public event ApiEventHandler GetTeamsEvent;

    public event ApiEventHandler AskToJoinTeamEvent;

    public event ApiEventHandler ChangeTeamManagerEvent;

    public event ApiEventHandler InvitePlayersToJoinTeamEvent;

    public event ApiEventHandler JoinTeamEvent;

    public event ApiEventHandler GetTeamInfoEvent;

    public event ApiEventHandler GetTeamInvitedPlayersEvent;

    public event ApiEventHandler GetPlayersRequestedToJoinTeamEvent;

    public event ApiEventHandler DeleteTeamInvitesToPlayersEvent;

    public event ApiEventHandler DeletePlayersRequestsToJoinTeamEvent;

    public event ApiEventHandler GetPlayerResultsInCompetitionsEvent;

    public event ApiEventHandler GetTeamResultsInCompetitionsEvent;

    public event ApiEventHandler UploadTeamIconEvent;

    public event ApiEventHandler GetTeamIconEvent;

    public event ApiEventHandler UploadPlayerChatPictureEvent;

    public event ApiEventHandler GetPlayerChatPictureEvent;

    public event ApiEventHandler GetPlayerInfoEvent;

    public event ApiEventHandler GetPlayerEmoticonPictureIdsEvent;

    public event ApiEventHandler SetPlayerEmoticonPictureIdEvent;

    public event ApiEventHandler ReportErrorEvent;

    public event ApiEventHandler DoInAppPurchaseEvent;

	public static string UserName
	{
		get
		{
			return userName;
		}
	}

	/// <summary>
	/// True from AuthenticateLocalUser until the login reaches a result. During that time a further
	/// AuthenticateLocalUser call only waits for the outcome.
	/// </summary>
	public static bool AuthenticationInProgress
	{
		get
		{
			return authenticationInProgress;
		}
	}

	/// <summary>
	/// Checksum of the current platform avatar, computed in UpdatePlayerAvatar.
	/// HandleSubmitPlayerPortraitPictureEventInternal writes it to the saved settings, and only
	/// after the server has accepted the upload.
	/// </summary>
	private string playerAvatarChecksum = String.Empty;
	/// <summary>
	/// Avatar drawn by OnGUI. It stays null until UpdatePlayerAvatar finds a platform image with
	/// more than one colour.
	/// </summary>
	private static Texture2D avatarImage = null;

	public static Texture2D UserAvatar
	{
		get
		{
			return avatarImage;
		}
	}

	// Use this for initialization
	void Start () 
    {
        // The internal handlers are attached here because SendReceive receives the event's
        // delegate value when it starts; a login or avatar request started before Start runs would
        // get no handler and its result would be lost.
        LoginEventInternal += HandleLoginEventInternal;

        SubmitPlayerPortraitPictureEventInternal += HandleSubmitPlayerPortraitPictureEventInternal;
	}

	void OnDestroy()
	{
        try
        {
            // Set first so that OnGUI and any waiting coroutine on this instance stop using state
            // that is being torn down.
            destroying = true;

            LoginEventInternal -= HandleLoginEventInternal;

            SubmitPlayerPortraitPictureEventInternal -= HandleSubmitPlayerPortraitPictureEventInternal;

            // Stops every request and login coroutine this instance started, so none of their
            // callbacks will fire. The static guard is then cleared because a login run by this
            // instance could no longer clear it, which lets waiters on other instances finish and
            // replay the stored result.
            StopAllCoroutines();

            authenticationInProgress = false;
        }
        catch (Exception e)
        {
            // Teardown errors are only logged so that destruction carries on.
            Debug.Log(e);
        }
	}

    void OnApplicationQuit()
    {
        try
        {
            if (!String.IsNullOrEmpty(ApiClient.Token))
            {
                // LogoutAsync runs synchronously up to SendReceive's first yield, and SendReceive
                // serializes the request before that yield. The token is therefore already in the
                // request bytes when it is cleared on the next line.
                this.LogoutAsync();

                ApiClient.Token = null;
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
	}

	void OnGUI()
	{
        try
        {
            if (destroying)
            {
                return;
            }

            // Both sizes stay 0 when there is no avatar, so the name label below starts at the
            // plain left margin.
            float avatarWidth = 0f;

            float avatarHeight = 0f;

            if (avatarImage != null)
            {
                avatarWidth = UIUtils.IconButtonWidthHeight / 2f;

                // The height keeps the image's aspect ratio, and 1f forces float division.
                // Example: IconButtonWidthHeight 128 gives width 64, and a 96x48 image then gets
                // height 64 * 48 / 96 = 32.
                avatarHeight = avatarWidth * avatarImage.height / (1f * avatarImage.width);

                GUI.DrawTexture(new Rect(UIUtils.dialogMargin * 2f, UIUtils.dialogMargin * 2f, avatarWidth, avatarHeight), avatarImage);
            }

            // The name shows only while both a user name and a token exist, so it disappears as
            // soon as a request clears the token after a 401 or 302.
            if (!String.IsNullOrEmpty(userName) && !String.IsNullOrEmpty(Token))
            {
                var userLabel = userName;

                // With an avatar, the label starts after it plus one margin; without one, it
                // starts at twice the margin. It is half the screen wide and one dialog button
                // high, and it sits one margin from the top while the avatar sits at two.
                GUI.Label(new Rect(UIUtils.dialogMargin * 2f + (avatarWidth > 0f ? avatarWidth + UIUtils.dialogMargin : 0f),
                                   UIUtils.dialogMargin,
                                   Screen.width / 2,
                                   UIUtils.dialogButtonHeight),
                            userLabel, UIUtils.LabelStyleWhite);
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
	}

    /// <summary>
    /// Entry point for sign-in. A call made while one is already running does not start another: it
    /// waits in WaitForAuthenticationToFinishCoroutine and then gets the same result on LoginEvent
    /// with its own userObject. Otherwise the guard is set and the stored result is cleared before
    /// the coroutine starts.
    /// </summary>
    public void AuthenticateLocalUser(object userObject)
	{
        Debug.Log("AuthenticateLocalUser authenticationInProgress = " + authenticationInProgress + " gameObject = " + this.gameObject.name);
		if (authenticationInProgress)
		{
            this.StartCoroutine(this.WaitForAuthenticationToFinishCoroutine(userObject));

            Debug.Log("StartCoroutine(WaitForAuthenticationToFinishCoroutine(userObject))");

			return;
		}

        authenticationInProgress = true;

        lastLoginResponse = null;

		lastLoginError = null;

		this.StartCoroutine(this.AuthenticateLocalUserCoroutine(userObject));
	}
	
	/// <summary>
	/// Probes the server first; any error counts as no connection and ends the attempt with "No
	/// Internet connection." on LoginEvent. With a connection, a platform user who is already
	/// signed in with an id logs in directly. Otherwise Play Games is activated and either the
	/// Windows account path or the platform sign-in prompt runs, and LoginAsync continues from
	/// there.
	/// </summary>
	IEnumerator AuthenticateLocalUserCoroutine(object userObject)
	{
		// Stays false unless the probe finishes with no error. A probe whose WWW cannot even be
		// constructed also counts as offline.
		bool connectedToInternet = false;
		
		WWW www = null;
		
		try
		{
			// The probe uses ServerUrl exactly as configured, without the HTTPS rewrite that
			// GetSSLUrl applies to the API calls.
			www = new WWW(ServerUrl);
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
		
		if (www != null)
		{
			yield return www;
			
			while (!www.isDone)
			{
				yield return null;
			}
			
			// Any non-empty WWW error is treated as being offline.
			if (String.IsNullOrEmpty(www.error))
			{
				connectedToInternet = true;
			}
		}

        Debug.Log("connectedToInternet = " + connectedToInternet);

		if (connectedToInternet)
		{
			try
			{
                // Already signed in to the platform with an id: the sign-in prompt is skipped and
                // the login uses that id and name.
                if (Social.localUser != null && Social.localUser.authenticated && !String.IsNullOrEmpty(Social.localUser.id))
                {
                    // userName is stored before the login request so OnGUI can show it as soon as
                    // the token arrives.
                    userName = Social.localUser.userName;

                    this.LoginAsync(Social.localUser.id, Social.localUser.userName, userObject);
                }
                else
                {
                    Debug.Log("Activate Android platform");
                    
                    // Play Games is activated before the Windows check, so this runs on both
                    // paths.
                    PlayGamesPlatform.DebugLogEnabled = true;
                    
                    PlayGamesPlatform.Activate();

                    if (PlatformUtils.WindowsPlatform)
                    {
                        this.AuthenticateWin8(userObject);
                    }
                    else
                    {
    				    // The callback runs later, when the platform finishes. On failure,
    				    // LoginEvent gets the localised message with a null userObject, unlike the
    				    // offline path, which passes the caller's value, and the guard is cleared.
    				    Social.localUser.Authenticate(delegate(bool success) 
    				    {
						    try
						    {
						        if (success)
						        {
						            string info = "Username: " + Social.localUser.userName +
						                "\nUser ID: " + Social.localUser.id +
						                "\nIsUnderage: " + Social.localUser.underage;
						            Debug.Log("Authentication successful: " + info);
						            
						            userName = Social.localUser.userName;
						            
						            this.LoginAsync(Social.localUser.id, Social.localUser.userName, userObject);
						        }
						        else
						        {
						            string message = TextManager.GetText("Please log in on your Android device.");
							
							        if (LoginEvent != null)
							        {
								        LoginEvent(null, message, null);
							        }
						            
						            Debug.Log("Local authentication failed");
							
							        authenticationInProgress = false;
						        }
						    }
						    catch (Exception e)
						    {
						        Debug.Log(e);
						    }
                        });
                    }
                }
			}
			catch (Exception e)
			{
				Debug.Log(e);
			}
		}
		else
		{
			try
			{
				// Offline: the message is stored for waiting callers and the guard is cleared
				// before LoginEvent is raised with the caller's userObject.
				lastLoginError = "No Internet connection.";
				
				authenticationInProgress = false;
				
				if (LoginEvent != null)
				{
					LoginEvent(null, lastLoginError, userObject);
				}
			}
			catch (Exception e)
			{
				Debug.Log(e);
			}
		}
			
		yield return null;
	}
		
	/// <summary>
	/// A do-while, so the first check happens after at least one frame. HandleLoginEventInternal
	/// raises LoginEvent before it clears the guard, so waiting callers are notified after the
	/// original caller.
	/// </summary>
	IEnumerator WaitForAuthenticationToFinishCoroutine(object userObject)
	{
		do
		{
			yield return null;
		} while (authenticationInProgress && !destroying);
		
		// One more frame passes after the guard clears before the stored result is replayed.
		yield return null;
		
		if (LoginEvent != null)
		{
			LoginEvent(lastLoginResponse, lastLoginError, userObject);
		}
	}
		
    /// <summary>
    /// Windows path: the account comes from saved settings, not from a platform prompt. Without an
    /// authenticated Windows player, the caller gets a message on LoginEvent and the guard is
    /// cleared. Otherwise the stored user id goes to LoginAsync, which puts it in LiveAuthPlayerId
    /// on Windows.
    /// </summary>
    private void AuthenticateWin8(object userObject)
    {
        Debug.Log("AuthenticateWin8");

        if (Settings.AppSettings.Win8PlayerAuthenticated)
        {
            userName = Settings.AppSettings.Win8PlayerDisplayName;

            this.LoginAsync(Settings.AppSettings.Win8PlayerUserId, userName, userObject);
        }
        else
        {
            string message = TextManager.GetText("Please go to game Settings to create your account.");
		            
	        if (LoginEvent != null)
	        {
		        LoginEvent(null, message, userObject);
	        }

            Debug.Log("Local authentication cancelled");

	        authenticationInProgress = false;
        }
    }

	/// <summary>
	/// Receives the raw login result from SendReceive. A LoginResponse stores the token and starts
	/// the follow-up calls; an error clears the token and records the message for waiters.
	/// LoginEvent is raised with the same arguments whichever branch ran. The guard is cleared
	/// last, even if a handler throws, so waiting callers see the finished state only after
	/// LoginEvent.
	/// </summary>
	private void HandleLoginEventInternal(object resp, string error, object userObject)
	{
		try
		{
			var loginResp = resp as LoginResponse;
			
			if (loginResp != null)
			{
				lastLoginResponse = loginResp;
				
				Token = loginResp.Token;

				try
				{
                    // These calls run only after Token is set, because SendReceive reads Token
                    // when it serializes. App.breeding selects game type 2, otherwise 1.
                    this.SubmitGameTypeAsync(App.breeding ? 2 : 1);

					this.StartCoroutine(UpdatePlayerAvatar());
				}
				catch (Exception e)
				{
					Debug.Log(e);                   
				}
			}
			else if (!String.IsNullOrEmpty(error))
			{
				// An error without a response replaces the stored message and drops any token. A
				// call with neither leaves both as they were but still notifies LoginEvent.
				lastLoginError = error;
				
				Token = null;
			}

			if (LoginEvent != null)
			{
				LoginEvent(resp, error, userObject);
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
		
		authenticationInProgress = false;
	}

	/// <summary>
	/// Work is spread over several frames: the checksum, then the colour scan, then the upload. A
	/// one-colour image is neither shown nor uploaded. The upload happens only when the checksum
	/// differs from the saved one, and the saved value changes only after the server confirms, so a
	/// failed upload is tried again at the next successful login.
	/// </summary>
	IEnumerator UpdatePlayerAvatar()
	{
		// Waits one frame after the login response before reading the platform image.
		yield return null;
		
		Debug.Log("Player avatar = " + Social.localUser.image);

		if (Social.localUser.image != null)
		{
			var pixels = Social.localUser.image.GetPixels32();

            playerAvatarChecksum = CalculateChecksum(pixels);
			
			Debug.Log("playerAvatarChecksum = " + playerAvatarChecksum);

            yield return null;
			
			bool oneColorOnly;
			bool hasAlpha = HasAlpha(pixels, out oneColorOnly);

            yield return null;
					
			if (!oneColorOnly)
			{
				// Texture2D is a reference type, so avatarImage refers to the same texture object
				// that Social.localUser holds.
				avatarImage = Social.localUser.image;

                // String.Equals compares ordinally, so the saved checksum must match exactly,
                // including the uppercase hex digits that CalculateChecksum produces.
                if (!String.Equals(Settings.AppSettings.PlayerAvatarChecksum, playerAvatarChecksum))
                {
				    // PNG keeps transparency when any pixel has alpha below 255; fully opaque
				    // avatars are sent as JPG.
				    byte[] avatarBytes = hasAlpha ? avatarImage.EncodeToPNG() : avatarImage.EncodeToJPG();
                    
			        this.SubmitPlayerPortraitPictureAsyncInternal(avatarBytes);

                    Debug.Log("Submitting player portrait picture...");
                }				
            }								
		}

        yield return null;
	}
		
    /// <summary>
    /// Saves the checksum only when the reply is a SubmitPlayerPortraitPictureResponse. On error
    /// the saved value stays as it was, so the next login tries the upload again.
    /// </summary>
    private void HandleSubmitPlayerPortraitPictureEventInternal(object resp, string error, object userObject)
    {
        var submitResp = resp as SubmitPlayerPortraitPictureResponse;

        if (submitResp != null)
        {
            Debug.Log("HandleSubmitPlayerPortraitPictureEventInternal avatar updated.");

            Settings.AppSettings.PlayerAvatarChecksum = playerAvatarChecksum;
            
			Settings.AppSettings.Save();
        }
        else
        {
            Debug.Log("HandleSubmitPlayerPortraitPictureEventInternal " + error);
        }
    }

	/// <summary>
	/// A single pass that reports whether any pixel is not fully opaque. Through oneColorOnly it
	/// also reports whether every pixel shares the first pixel's red, green and blue; alpha is
	/// ignored for that test. Null or empty input returns false with oneColorOnly left true, which
	/// makes UpdatePlayerAvatar skip the image. Example: pixels (10,20,30,255) and (10,20,30,128)
	/// give hasAlpha true and oneColorOnly true.
	/// </summary>
	private bool HasAlpha(Color32[] pixels, out bool oneColorOnly)
	{
		oneColorOnly = true;
		
		if (pixels == null)
		{
			return false;
		}
		
		if (pixels.Length == 0)
		{
			return false;
		}
		
		bool hasAlpha = false;
		
		Color32 userColor = pixels[0];
		
		foreach (Color32 p in pixels)
		{
			if (p.a < 255)
			{
				hasAlpha = true;
			}
			
			if (p.r != userColor.r || p.g != userColor.g || p.b != userColor.b)
			{
				oneColorOnly = false;
			}
		}
		
		return hasAlpha;
	}
	
	/// <summary>
	/// Adds r+g+b+a over every pixel, keeps only the low 8 bits and formats them as two uppercase
	/// hex digits, so there are only 256 possible values. Example: one pixel (10,20,30,255) sums to
	/// 315, and 315 &amp; 0xff = 59, giving "3B". An image whose sum matches the saved value modulo
	/// 256 is treated as unchanged by UpdatePlayerAvatar.
	/// </summary>
	private string CalculateChecksum(Color32[] pixels)
	{
		long checksum = 0;
		
		foreach (Color32 p in pixels)
		{
			checksum += (p.r + p.g + p.b + p.a);
		}
		
		checksum &= 0xff;
		
		return checksum.ToString("X2");
	}

	/// <summary>
	/// Builds the LoginRequest. The platform user id goes into LiveAuthPlayerId on Windows and into
	/// GameCenterPlayerId elsewhere, alongside the device description from SystemInfo. The Login
	/// coroutine then does the key exchange and sends the request.
	/// </summary>
	public void LoginAsync(string userId, string userName, object userObject)
	{
        Debug.Log("LoginAsync");

		try
		{
			var req = new LoginRequest();

            if (PlatformUtils.WindowsPlatform)
            {
                req.LiveAuthPlayerId = userId;
            }
            else
            {
			    req.GameCenterPlayerId = userId;
            }

			req.DisplayName = userName;
			
			req.DeviceModel = SystemInfo.deviceModel;
			
			req.DeviceName = SystemInfo.deviceName;
			
			req.DeviceType = SystemInfo.deviceType.ToString();
			
			req.OperatingSystem = SystemInfo.operatingSystem;

			this.StartCoroutine(this.Login(req, userObject));
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}		
	}
	
	private string GetSSLUrl(string url)
	{
		if (url.StartsWith("http://localhost"))
		{
			return url;
		}
		return url.Replace("http://", "https://");        
	}

	/// <summary>
	/// Makes two requests to the same endpoint. The first sends a fixed body with the header Key:
	/// Login and reads back a key string. The second is the LoginRequest sent through SendReceive,
	/// with a LoginPermissionRequest header computed from that key. Token is cleared first, so the
	/// LoginRequest is serialized with an empty token.
	/// </summary>
	IEnumerator Login(LoginRequest req, object userObject)
	{	
        WWW www = null;

		bool exception = false;
		
		ApiClient.Token = null;

		try
		{			
			// The body is the UTF-8 text "RequestKey"; giving WWW a body makes it send a POST.
			byte[] reqBytes = Encoding.UTF8.GetBytes("RequestKey");
			
			var headers = new Dictionary<string, string>();
			
			headers.Add("Key", "Login");

			// Same endpoint as every other call, rewritten to HTTPS by GetSSLUrl.
			www = new WWW(GetSSLUrl(ServerUrl + "api/GameAPI/API.ashx"), reqBytes, headers);
		}
		catch (Exception e)
		{
			exception = true;

			Debug.Log(e);

			if (LoginEvent != null)
			{
				LoginEvent(null, e.Message, userObject);
			}
		}
		
		// If construction failed, www is null; yielding null only waits one frame, and the
		// exception flag keeps the later steps from running.
		yield return www;

		if (!exception)
		{
			// A transport error ends the login here. LoginEvent gets the WWW error, the error is
			// also stored for waiters, and the guard is cleared.
			if (!String.IsNullOrEmpty(www.error))
			{			
				exception = true;

				if (LoginEvent != null)
				{
					LoginEvent(null, www.error, userObject);
				}

				lastLoginError = www.error;

				authenticationInProgress = false;
			}
		}

		yield return null;

		// Stays empty when the key has no numeric characters, and is still sent as the header
		// value in that case.
		string checksum = String.Empty;		

		if (!exception)
		{
			var key = www.text;
			
			// An empty response body is treated as a failed connection, with the same handling as
			// a transport error.
			if (String.IsNullOrEmpty(key))
			{
				exception = true;
				
				if (LoginEvent != null)
				{
					LoginEvent(null, "Cannot connect.", userObject);
				}

				lastLoginError = "Cannot connect.";

				authenticationInProgress = false;
			}
			else
			{
				// Collects the characters of the key for which Char.IsNumber is true, which also
				// covers other Unicode numeric characters, scanning from the last character to the
				// first. Each is stored as its character code, not its digit value: the key "a1b2"
				// gives [50, 49].
				var secretNumbers = new List<int>();
				
				for (int i = key.Length - 1; i >= 0; i--)
				{
                    if (Char.IsNumber(key[i]))
					{
						secretNumbers.Add(key[i]);
					}
				}
				
				// The checksum pieces are computed over the UTF-8 bytes of the whole key, not only
				// its numeric characters.
				var keyBytes = Encoding.UTF8.GetBytes(key);
				
				// rowIndex keeps counting across both loops, so each collected character
				// contributes two pieces. With n characters, the first loop passes rowIndex % 3
				// for 0..n-1 and the second passes rowIndex % 2 for n..2n-1. Example with two
				// characters: the third arguments are 0 and 1, then 2 % 2 = 0 and 3 % 2 = 1. The
				// pieces are appended in that order.
				int rowIndex = 0;
				
				foreach (var secretNumber in secretNumbers)
				{
					checksum += DebugUtils.CalculateChecksum(keyBytes, secretNumber, rowIndex % 3);
					rowIndex++;
				}
				
				foreach (var secretNumber in secretNumbers)
				{
					checksum += DebugUtils.CalculateChecksum(keyBytes, secretNumber, rowIndex % 2);
					rowIndex++;
				}
			}
        }

		if (!exception)
        {
			try
			{
				var headers = new Dictionary<string, string>();
				
				// Passing headers makes SendReceive use the WWW constructor that takes them, so
				// this request keeps the default thread priority. The result goes to
				// LoginEventInternal, not LoginEvent.
				headers.Add("LoginPermissionRequest", checksum);	

                StartCoroutine(this.SendReceive(req,
								         typeof(LoginResponse),
								         headers,
								         "Login",
								         LoginEventInternal,
                                         true,
                                         userObject,
										 null));
			}
			catch (Exception e)
			{
				Debug.Log(e);
			}
        }
		
		yield return null;
	}
	
	/// <summary>
	/// Starts the logout. Because the coroutine runs up to its first yield inside StartCoroutine,
	/// the request has been serialized by the time this method returns.
	/// </summary>
	public void LogoutAsync()
	{
		try
		{
			var req = new LogoutRequest();
			
			// LogoutRequest carries the token in its own Token field, in addition to the token
			// SendReceive serializes with every request.
			req.Token = ApiClient.Token;
		
		    this.StartCoroutine(this.Logout(req));
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}		
	}
	
	/// <summary>
	/// SendReceive runs synchronously up to its first yield, which comes after the request is
	/// serialized, so clearing Token right after starting it does not remove the token from this
	/// logout. The result goes to LogoutEvent.
	/// </summary>
	IEnumerator Logout(LogoutRequest req)
	{
        StartCoroutine(this.SendReceive(req,
                         typeof(LogoutResponse),
                         null,
                         "Logout",
						 LogoutEvent,
                         false,
                         null,
						 null));

		ApiClient.Token = null;
		
		yield return null;
	}

	public void UploadCourseDesignAsync(string courseDesignName, 
	                                    bool availableForAllToDownload,
	                                    bool availableForAllToPlay,
	                                    byte[] previewBytes)
	{
		this.StartCoroutine(this.UploadCourseDesign(courseDesignName, 
		                                            availableForAllToDownload,
		                                            availableForAllToPlay,
		                                            previewBytes));
	}
	
	/// <summary>
	/// Loads the saved course design from its XML path. If it cannot be loaded, nothing is sent and
	/// UploadCourseDesignEvent is not raised. Heavy steps are separated by yields so that preview
	/// rendering and encoding are spread over several frames.
	/// </summary>
	IEnumerator UploadCourseDesign(string courseDesignName, 
	                               bool availableForAllToDownload,
	                               bool availableForAllToPlay,
	                               byte[] previewBytes)
	{
		var req = new UploadCourseDesignRequest();
		
		CourseDesign courseDesign = null;
		
		// The path is derived from the design name and used twice: parsed here, then read raw
		// below for CourseDesignXml.
		string path = Paths.PathToCourseDesignXML(courseDesignName);

		courseDesign = SpritePackages.LoadCourseDesignAtPath(path);

        yield return null;

        if (courseDesign != null)
		{	
			// With no preview supplied, one is made: the course plan is rendered at 1024, scaled
			// bilinearly to 512x512 and encoded as PNG, and both textures are destroyed once the
			// bytes exist.
			if (previewBytes == null || previewBytes.Length == 0)
			{
				var previewTexBig = CourseDesginExporter.ExportCoursePlan(courseDesign, 1024);

                yield return null;
				            
				var previewTex = PaintUtils.BilinearScale(previewTexBig, 512, 512);
				
				yield return null;
				
				previewBytes = previewTex.EncodeToPNG();
				
				yield return null;
				
				UnityEngine.Object.Destroy(previewTex);
				
				UnityEngine.Object.Destroy(previewTexBig);
			}
			
			req.info = new CourseDesignInfo();
			req.info.AvailableForAllToDownload = availableForAllToDownload;
			req.info.AvailableForAllToPlay = availableForAllToPlay;
							
            // The request carries the file's raw bytes together with metadata taken from the
            // parsed design.
            req.CourseDesignXml = File.ReadAllBytes(path);
				
			req.info.Description = courseDesign.description;
			
			// Height and length are converted to decimal for the request, and the Id is the
			// design's GUID as a string.
			req.info.HeightMeters = Convert.ToDecimal(courseDesign.heightMeters);
			
			req.info.Id = courseDesign.GUID.ToString();
			
			req.info.LengthMeters = Convert.ToDecimal(courseDesign.DistanceBetweenStartAndFinishMeters);
			
			req.info.Name = courseDesign.name;

            req.info.NumEfforts = courseDesign.NumEfforts;
			
			req.PreviewBytes = previewBytes;

            // An empty scene name is sent as "Jumping". The speed and time values below are
            // rounded to whole numbers; Mathf.RoundToInt sends an exact .5 to the even neighbour,
            // so 2.5 becomes 2.
            req.info.Scene = !String.IsNullOrEmpty(courseDesign.sceneName) ? courseDesign.sceneName : "Jumping";
			
			req.info.SpeedMetersPerMinute = Mathf.RoundToInt(courseDesign.speedMetersPerMinute);
			
			req.info.TimeAllowedSeconds = Mathf.RoundToInt(courseDesign.timeAllowedSeconds);
			
			req.info.TimeLimitSeconds = Mathf.RoundToInt(courseDesign.timeLimitSeconds);
						
			req.info.Training = courseDesign.training;
			
			req.info.TypeId = (int)courseDesign.type;

			yield return null;
		
			yield return null;
            		
			// UploadCourseDesignEvent is read only here, several frames after
			// UploadCourseDesignAsync returned, so a handler attached in the meantime still
			// receives the result.
			StartCoroutine(this.SendReceive(req,
			                  typeof(UploadCourseDesignResponse),
			                  null,
			                  "UploadCourseDesign",
			                  UploadCourseDesignEvent,
                              false,
                              null,
							  null));
		}

		yield return null;
	}
		
	/// <summary>
	/// Methods that start a coroutine return at once. The coroutine's first step, which includes
	/// starting SendReceive and serializing the request, runs before they return.
	/// </summary>
	public void DownloadCourseDesignAsync(Guid courseDesignId)
	{
		this.StartCoroutine(this.DownloadCourseDesign(courseDesignId));
	}
	
	IEnumerator DownloadCourseDesign(Guid courseDesignId)
	{
		var req = new DownloadCourseDesignRequest();
		
		req.Id = courseDesignId.ToString();
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(DownloadCourseDesignResponse),
		                  null,
		                  "DownloadCourseDesign",
		                  DownloadCourseDesignEvent,
                          false,
                          null,
						  null));
		
		yield return null;
	}
    
	/// <summary>
	/// Uses the "GetMyCourseDesignsList2" call, whose reply is deserialized as
	/// GetMyCourseDesignsListResponse2; SendReceive uses the method string and the response type
	/// independently, so they have to be changed together.
	/// </summary>
	public void GetMyCourseDesignsListAsync(int courseDesignType, string searchString, int sortType, int pageIndex, int numRowsPerPage, bool includePreviewBytes)
	{
		var req = new GetMyCourseDesignsListRequest();
		req.CourseDesignType = courseDesignType;
        req.SearchString = searchString;
		req.SortType = sortType;
		req.PageIndex = pageIndex;
		req.NumRowsPerPage = numRowsPerPage;
		req.IncludePreviewBytes = includePreviewBytes;
		StartCoroutine(this.SendReceive(req,
		                  typeof(GetMyCourseDesignsListResponse2),
		                  null,
		                  "GetMyCourseDesignsList2",
		                  GetMyCourseDesignsListEvent,
                          false,
                          null,
						  null));
	}

    /// <summary>
    /// Same pairing as the list above: "GetPublicCourseDesignsList2" is read as
    /// GetPublicCourseDesignsListResponse2.
    /// </summary>
    public void GetPublicCourseDesignsListAsync(int courseDesignType, bool createdByOtherPlayersOnly, bool availableForAllToDownloadOnly, string searchString, int sortType, int pageIndex, int numRowsPerPage, bool includePreviewBytes)
    {
        var req = new GetPublicCourseDesignsListRequest();
        req.CourseDesignType = courseDesignType;
        req.CreatedByOtherPlayersOnly = createdByOtherPlayersOnly;
        req.AvailableForAllToDownloadOnly = availableForAllToDownloadOnly;
        req.SearchString = searchString;
        req.SortType = sortType;
        req.PageIndex = pageIndex;
        req.NumRowsPerPage = numRowsPerPage;
        req.IncludePreviewBytes = includePreviewBytes;
        StartCoroutine(this.SendReceive(req,
                          typeof(GetPublicCourseDesignsListResponse2),
                          null,
                          "GetPublicCourseDesignsList2",
                          GetPublicCourseDesignsListEvent,
                          false,
                          null,
                          null));
    }

	public void DeleteCourseDesignAsync(Guid courseDesignId, string reason)
	{
		this.StartCoroutine(this.DeleteCourseDesign(courseDesignId, reason));
	}
	
	IEnumerator DeleteCourseDesign(Guid courseDesignId, string reason)
	{
		var req = new DeleteCourseDesignRequest();
		
		req.Id = courseDesignId.ToString();
        req.reason = reason;
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(DeleteCourseDesignResponse),
		                  null,
		                  "DeleteCourseDesign",
		                  DeleteCourseDesignEvent,
                          false,
                          null,
						  null));
		
		yield return null;
	}
	
	public void CopyPublicCourseDesignToMyCourseDesignsAsync(string publicCourseDesignId)
	{
		var req = new CopyPublicCourseDesignToMyCourseDesignsRequest();
		
		req.PublicCourseDesignId = publicCourseDesignId;
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(CopyPublicCourseDesignToMyCourseDesignsResponse),
		                  null,
		                  "CopyPublicCourseDesignToMyCourseDesigns",
		                  CopyPublicCourseDesignToMyCourseDesignsEvent,
                          false,
                          null,
						  null));
	}
	
	public void GetMyRatingForCourseDesignAsync(Guid courseDesignId)
	{
		this.StartCoroutine(this.GetMyRatingForCourseDesign(courseDesignId));
	}
	
	IEnumerator GetMyRatingForCourseDesign(Guid courseDesignId)
	{
		var req = new GetMyRatingForCourseDesignRequest();
		
		req.Id = courseDesignId.ToString();
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(GetMyRatingForCourseDesignResponse),
		                  null,
		                  "GetMyRatingForCourseDesign",
		                  GetMyRatingForCourseDesignEvent,
                          false,
                          null,
						  null));
		
		yield return null;
	}

	public void RateCourseDesignAsync(Guid courseDesignId, int rating, string comment, bool flaggedAsInappropriate)
	{
		this.StartCoroutine(this.RateCourseDesign(courseDesignId, rating, comment, flaggedAsInappropriate));
	}
	
	IEnumerator RateCourseDesign(Guid courseDesignId, int rating, string comment, bool flaggedAsInappropriate)
	{
		var req = new RateCourseDesignRequest();
		
		req.Id = courseDesignId.ToString();
		
		req.Rating = new CourseDesignRating();
		
		req.Rating.Rating = rating;
		
		req.Rating.Comment = comment;
		
		req.Rating.FlaggedAsInappropriate = flaggedAsInappropriate;
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(RateCourseDesignResponse),
		                  null,
		                  "RateCourseDesign",
		                  RateCourseDesignEvent,
                          false,
                          null,
						  null));
		
		yield return null;
	}
	
	/// <summary>
	/// The competition rating is carried in a CourseDesignRating object, the same type that course
	/// design ratings use.
	/// </summary>
	public void RateCompetitionAsync(long competitionId, int rating, string comment, bool flaggedAsInappropriate)
    {
		var req = new RateCompetitionRequest();
		
		req.Id = competitionId;
		
		req.Rating = new CourseDesignRating();
		
		req.Rating.Rating = rating;
		
		req.Rating.Comment = comment;
		
		req.Rating.FlaggedAsInappropriate = flaggedAsInappropriate;
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(RateCompetitionResponse),
		                  null,
		                  "RateCompetition",
		                  RateCompetitionEvent,
                          false,
                          null,
						  null));		
	}
	
	/// <summary>
	/// The caller's CompetitionInfo object itself becomes part of the request, so SendReceive's UTC
	/// conversion of DateTime fields also changes the caller's object.
	/// </summary>
	public void CreateCompetitionAsync(CompetitionInfo info)
	{
		this.StartCoroutine(this.CreateCompetition(info));
	}
	
	IEnumerator CreateCompetition(CompetitionInfo info)
	{
		var req = new CreateCompetitionRequest();
		
		req.Info = info;
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(CreateCompetitionResponse),
		                  null,
		                  "CreateCompetition",
		                  CreateCompetitionEvent,
                          false,
                          null,
						  null));
		
		yield return null;
	}

    public void GetPlayersToInviteToCompetitionAsync(long competitionId, ResultSetFilter filter)
    {
        this.StartCoroutine(this.GetPlayersToInviteToCompetition(competitionId, filter));
    }

    IEnumerator GetPlayersToInviteToCompetition(long competitionId, ResultSetFilter filter)
    {
        var req = new GetPlayersToInviteToCompetitionRequest();

        req.CompetitionId = competitionId;
        req.Filter = filter;

        StartCoroutine(this.SendReceive(req,
                          typeof(GetPlayersToInviteToCompetitionResponse),
                          null,
                          "GetPlayersToInviteToCompetition",
                          GetPlayersToInviteToCompetitionEvent,
                          true,
                          null,
                          null));

        yield return null;
    }

    public void InvitePlayersToCompetitionAsync(long competitionId, List<long> playerIds)
    {
        this.StartCoroutine(this.InvitePlayersToCompetition(competitionId, playerIds));
    }

    IEnumerator InvitePlayersToCompetition(long competitionId, List<long> playerIds)
    {
        var req = new InvitePlayersToCompetitionRequest();

        req.CompetitionId = competitionId;
        req.PlayerIds = playerIds.ToArray();

        StartCoroutine(this.SendReceive(req,
                          typeof(InvitePlayersToCompetitionResponse),
                          null,
                          "InvitePlayersToCompetition",
                          InvitePlayersToCompetitionEvent,
                          true,
                          null,
                          null));

        yield return null;
    }

    /// <summary>
    /// The course design type enum is sent as its int value, while the competition state enum is
    /// placed in the request as it is.
    /// </summary>
    public void GetMyCompetitionsAsync(CourseDesignTypes courseDesignType, CompetitionStates competitionState, ResultSetFilter filter, bool includePreviewBytes)
	{
		this.StartCoroutine(this.GetMyCompetitions(courseDesignType, competitionState, filter, includePreviewBytes));
	}
	
	IEnumerator GetMyCompetitions(CourseDesignTypes courseDesignType, CompetitionStates competitionState, ResultSetFilter filter, bool includePreviewBytes)
	{
		var req = new GetMyCompetitionsListRequest();
		
		req.CourseDesignType = (int)courseDesignType;

        req.State = competitionState;

        req.Filter = filter;

        req.IncludePreviewBytes = includePreviewBytes;

		StartCoroutine(this.SendReceive(req,
		                  typeof(GetMyCompetitionsListResponse),
		                  null,
		                  "GetMyCompetitionsList",
		                  GetMyCompetitionsListEvent,
                          false,
                          null,
						  null));
		yield return null;
	}
	
	public void GetPublicCompetitionsListAsync(CourseDesignTypes courseDesignType, CompetitionStates state, ResultSetFilter filter, bool includePreviewBytes)
	{
		this.StartCoroutine(this.GetPublicCompetitionsList(courseDesignType, state, filter, includePreviewBytes));
	}
	
	IEnumerator GetPublicCompetitionsList(CourseDesignTypes courseDesignType, CompetitionStates state, ResultSetFilter filter, bool includePreviewBytes)
	{
		var req = new GetPublicCompetitionsListRequest();
		
		req.CourseDesignType = (int)courseDesignType;

        req.State = state;

        req.Filter = filter;

        req.IncludePreviewBytes = includePreviewBytes;
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(GetPublicCompetitionsListResponse),
		                  null,
		                  "GetPublicCompetitionsList",
		                  GetPublicCompetitionsListEvent,
                          false,
                          null,
						  null));

		yield return null;
	}
	
	public void GetCompetitionsICanPlayListAsync(Guid horseId, CourseDesignTypes courseDesignType, ResultSetFilter filter, bool includePreviewBytes)
	{
		var req = new GetCompetitionsICanPlayListRequest();
		
		req.HorseId = horseId.ToString();
		
		req.CourseDesignType = (int)courseDesignType;

        req.Filter = filter;

        req.IncludePreviewBytes = includePreviewBytes;

        StartCoroutine(this.SendReceive(req,
		                   typeof(GetCompetitionsICanPlayListResponse),
		                   null,
		                   "GetCompetitionsICanPlayList",
		                   GetCompetitionsICanPlayListEvent,
                           false,
                           null,
						   null));
	}
	
	public void JoinCompetitionAsync(long competitionId, Guid horseId, string horseName)
	{
		this.StartCoroutine(this.JoinCompetition(competitionId, horseId, horseName));	
	}
	
	IEnumerator JoinCompetition(long competitionId, Guid horseId, string horseName)
	{
		var req = new JoinCompetitionRequest();
		
		req.CompetitionId = competitionId;
		
		req.HorseId = horseId.ToString();

        req.HorseName = horseName;

		StartCoroutine(this.SendReceive(req,
		                  typeof(JoinCompetitionResponse),
		                  null,
		                  "JoinCompetition",
		                  JoinCompetitionEvent,
                          false,
                          null,
						  null));
		
		yield return null;		
	}
	
	public void SubmitCompetitionResultAsync(long competitionId, Guid horseId, CompetitionPerformance result)
	{
		this.StartCoroutine(this.SubmitCompetitionResult(competitionId, horseId, result));	
	}
	
	IEnumerator SubmitCompetitionResult(long competitionId, Guid horseId, CompetitionPerformance result)
	{
		var req = new SubmitCompetitionResultRequest();
		
		req.CompetitionId = competitionId;
		
		req.HorseId = horseId.ToString();
		
		req.Performance = result;
				
		StartCoroutine(this.SendReceive(req,
		                  typeof(SubmitCompetitionResultResponse),
		                  null,
		                  "SubmitCompetitionResult",
		                  SubmitCompetitionResultEvent,
                          false,
                          null,
						  null));
		
		yield return null;		
	}

	public void GetCompetitionResultsAsync(long competitionId, ResultSetFilter filter)
	{
		this.StartCoroutine(this.GetCompetitionResults(competitionId, filter));	
	}
	
	IEnumerator GetCompetitionResults(long competitionId, ResultSetFilter filter)
	{
		var req = new GetCompetitionResultsRequest();
		
		req.CompetitionId = competitionId;

        req.Filter = filter;

		StartCoroutine(this.SendReceive(req,
		                  typeof(GetCompetitionResultsResponse),
		                  null,
		                  "GetCompetitionResults",
		                  GetCompetitionResultsEvent,
                          false,
                          null,
						  null));
		
		yield return null;		
	}

	public void GetMyResultsInCompetitionsAsync(CourseDesignTypes courseDesignType, ResultSetFilter filter, bool includePreviewBytes)
	{
		this.StartCoroutine(this.GetMyResultsInCompetitions(courseDesignType, filter, includePreviewBytes));	
	}
	
	IEnumerator GetMyResultsInCompetitions(CourseDesignTypes courseDesignType, ResultSetFilter filter, bool includePreviewBytes)
	{
		var req = new GetMyResultsInCompetitionsRequest();
		
		req.CourseDesignType = (int)courseDesignType;

        req.Filter = filter;

        req.IncludePreviewBytes = includePreviewBytes;

		StartCoroutine(this.SendReceive(req,
		                  typeof(GetMyResultsInCompetitionsResponse),
		                  null,
		                  "GetMyResultsInCompetitions",
		                  GetMyResultsInCompetitionsEvent,
                          false,
                          null,
						  null));
		
		yield return null;		
	}
	
	public void GetMessagesAsync(bool newMessagesOnly)
	{
		this.StartCoroutine(this.GetMessages(newMessagesOnly));	
	}
	
	IEnumerator GetMessages(bool newMessagesOnly)
	{
		var req = new GetMessagesRequest();
		
		req.NewMessagesOnly = newMessagesOnly;
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(GetMessagesResponse),
		                  null,
		                  "GetMessages",
		                  GetMessagesEvent,
                          false,
                          null,
						  null));
		
		yield return null;		
	}

    public void CloseCompetitionAsync(long competitionId)
    {
        this.StartCoroutine(this.CloseCompetition(competitionId));
    }

    IEnumerator CloseCompetition(long competitionId)
    {
        var req = new CloseCompetitionRequest();

        req.CompetitionId = competitionId;

        StartCoroutine(this.SendReceive(req,
                          typeof(CloseCompetitionResponse),
                          null,
                          "CloseCompetition",
                          CloseCompetitionEvent,
                          false,
                          null,
						  null));
        
        yield return null;       
    }

    /// <summary>
    /// This builds the request directly instead of through a separate coroutine. The result is the
    /// same, since SendReceive is started right away in both cases.
    /// </summary>
    public void DeleteCompetitionAsync(long competitionId)
    {
        var req = new DeleteCompetitionRequest();

        req.CompetitionId = competitionId;

        StartCoroutine(this.SendReceive(req,
                          typeof(DeleteCompetitionResponse),
                          null,
                          "DeleteCompetition",
                          DeleteCompetitionEvent,
                          false,
                          null,
						  null));
    }

    public void GetCompetitionInfoAsync(long competitionId, bool includePreviewBytes)
    {
        var req = new GetCompetitionInfoRequest();

        req.CompetitionId = competitionId;

        req.IncludePreviewBytes = includePreviewBytes;

        StartCoroutine(this.SendReceive(req,
                          typeof(GetCompetitionInfoResponse),
                          null,
                          "GetCompetitionInfo",
                          GetCompetitionInfoEvent,
                          false,
                          null,
						  null));
    }
	
	/// <summary>
	/// Public and private contests use different API names but both report to CreateContestEvent
	/// with a CreateContestResponse. A shared handler cannot tell them apart from the event alone.
	/// </summary>
	public void CreatePublicContestAsync(ContestInfo info)
	{
		var req = new CreateContestRequest();
		
		req.Info = info;
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(CreateContestResponse),
		                  null,
		                  "CreateContest",
		                  CreateContestEvent,
                          false,
                          null,
						  null));
	}
    	
	public void CreatePrivateContestAsync(ContestInfo info)
	{
		var req = new CreatePrivateContestRequest();
		
		req.Info = info;
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(CreateContestResponse),
		                  null,
		                  "CreatePrivateContest",
		                  CreateContestEvent,
                          false,
                          null,
						  null));
	}
	
	public void GetHorseMetadataAsync(Guid horseId)
	{
		var req = new GetHorseMetadataRequest();
		
		req.HorseId = horseId.ToString();
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(GetHorseMetadataResponse),
		                  null,
		                  "GetHorseMetadata",
		                  GetHorseMetadataEvent,
                          false,
                          null,
						  null));
	}
	
	/// <summary>
	/// userObject is handed back with the result, so a caller that requests several horses can
	/// match each reply to its request.
	/// </summary>
	public void GetHorseDataAsync(Guid horseId, bool includeHorseTextureMeshAndPregnancy, object userObject)
	{
		var req = new GetHorseDataRequest();
		
		req.HorseId = horseId.ToString();

        req.IncludeHorseTextureMeshAndPregnancy = includeHorseTextureMeshAndPregnancy;
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(GetHorseDataResponse),
		                  null,
		                  "GetHorseData",
		                  GetHorseDataEvent,
                          false,
                          userObject,
						  null));
	}

    public void SubmitHorseDataAsync(HorseData horseData)
	{
		var req = new SubmitHorseDataRequest();
		
		req.Data = horseData;
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(SubmitHorseDataResponse),
		                  null,
		                  "SubmitHorseData",
		                  SubmitHorseDataEvent,
                          false,
                          null,
						  null));
	}
	
	/// <summary>
	/// The entry is wrapped in a ContestEntry, with the horse id as its Guid string.
	/// </summary>
	public void EnterContestAsync(long contestId, Guid horseId)
	{
        var req = new EnterContestRequest();

        req.Entry = new ContestEntry();

        req.Entry.ContestId = contestId;
        
        req.Entry.HorseId = horseId.ToString();
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(EnterContestResponse),
		                  null,
		                  "EnterContest",
		                  EnterContestEvent,
                          false,
                          null,
						  null));
	}
	
	public void SubmitContestVoteAsync(long contestId, Guid horseId)
	{
		var req = new SubmitContestVoteRequest();
		
		req.ContestId = contestId;
        
        req.HorseId = horseId.ToString();
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(SubmitContestVoteResponse),
		                  null,
		                  "SubmitContestVote",
		                  SubmitContestVoteEvent,
                          false,
                          null,
						  null));
	}
	
	public void GetContestResultsAsync(long contestId, bool includePedigree, bool includePortraitPicture, bool includePreviewPicture, ResultSetFilter filter)
	{
		var req = new GetContestResultsRequest();
		
		req.ContestId = contestId;
        
        req.IncludePedigree = includePedigree;
        
        req.IncludePortraitPicture = includePortraitPicture;
        
        req.IncludePreviewPicture = includePreviewPicture;

        req.Filter = filter;
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(GetContestResultsResponse),
		                  null,
		                  "GetContestResults",
		                  GetContestResultsEvent,
                          false,
                          null,
						  null));
	}
	
	/// <summary>
	/// ContestStates is sent as its int value; the three only-flags and the filter are passed
	/// through as given.
	/// </summary>
	public void GetContestsAsync(ContestStates contestState, bool includePreviewBytes, bool onlyContestsCreatedByMe, bool onlyContestsIHaveEntered, bool onlyContestsIHaveVoted, ResultSetFilter filter)
	{
		var req = new GetContestsRequest();
		
		req.ContestState = (int)contestState;
		
		req.IncludePreviewBytes = includePreviewBytes;

        req.OnlyContestsCreatedByMe = onlyContestsCreatedByMe;
		
		req.OnlyContestsIHaveEntered = onlyContestsIHaveEntered;
		
		req.OnlyContestsIHaveVoted = onlyContestsIHaveVoted;

        req.Filter = filter;
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(GetContestsResponse),
		                  null,
		                  "GetContests",
		                  GetContestsEvent,
                          false,
                          null,
						  null));
	}
	
    public void GetPlayersToInviteToContestAsync(long contestId, ResultSetFilter filter)
    {
        var req = new GetPlayersToInviteToContestRequest();

        req.ContestId = contestId;

        req.Filter = filter;

        StartCoroutine(this.SendReceive(req,
                          typeof(GetPlayersToInviteToContestResponse),
                          null,
                          "GetPlayersToInviteToContest",
        				  GetPlayersToInviteToContestEvent,
                          true,
                          null,
                          null));
    }

    public void InvitePlayersToContestAsync(long contestId, List<long> playerIds)
    {
        var req = new InvitePlayersToContestRequest();

        req.ContestId = contestId;

        req.PlayerIds = playerIds.ToArray();

        StartCoroutine(this.SendReceive(req,
                          typeof(InvitePlayersToContestResponse),
                          null,
                          "InvitePlayersToContest",
        				  InvitePlayersToContestEvent,
                          true,
                          null,
                          null));
    }

    /// <summary>
    /// Called from HandleLoginEventInternal right after the token is set, with 2 when App.breeding
    /// is true and 1 otherwise.
    /// </summary>
    public void SubmitGameTypeAsync(int gameType)
	{
		var req = new SubmitGameTypeRequest();
		
		req.GameType = gameType;
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(SubmitGameTypeResponse),
		                  null,
		                  "SubmitGameType",
		                  SubmitGameTypeEvent,
                          false,
                          null,
						  null));
	}

    public void GetGameMessagesAsync(int gameType, bool newMessagesOnly)
	{
		var req = new GetGameMessagesRequest();
		
		req.GameType = gameType;

		req.NewMessagesOnly = newMessagesOnly;
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(GetGameMessagesResponse),
		                  null,
		                  "GetGameMessages",
		                  GetGameMessagesEvent,
                          false,
                          null,
						  null));
	}
	
	/// <summary>
	/// Takes the same parameters as GetGameMessagesAsync but reports through
	/// GetGameMessagesCountEvent and reads a GetGameMessagesCountResponse.
	/// </summary>
	public void GetGameMessagesCountAsync(int gameType, bool newMessagesOnly)
	{
		var req = new GetGameMessagesCountRequest();
		
		req.GameType = gameType;
		
		req.NewMessagesOnly = newMessagesOnly;
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(GetGameMessagesCountResponse),
		                  null,
		                  "GetGameMessagesCount",
		                  GetGameMessagesCountEvent,
                          false,
                          null,
						  null));
	}
	
	/// <summary>
	/// Guid ids are converted to strings, keeping the input order.
	/// </summary>
	public void GetHorsesSaleDataAsync(Guid[] horseIds)
	{
		var req = new GetHorsesSaleDataRequest();
		
		var horseIdList = new List<string>();
		
		foreach (var id in horseIds)
		{
			horseIdList.Add(id.ToString());
		}
		
		req.HorseIds = horseIdList.ToArray();
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(GetHorsesSaleDataResponse),
		                  null,
		                  "GetHorsesSaleData",
		                  GetHorsesSaleDataEvent,
                          false,
                          null,
						  null));
	}

	public void GetContestInfoAsync(long contestId)
	{
		var req = new GetContestInfoRequest();
		
		req.ContestId = contestId;
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(GetContestInfoResponse),
		                  null,
		                  "GetContestInfo",
		                  GetContestInfoEvent,
                          false,
                          null,
						  null));
	}
	
	/// <summary>
	/// The decimal price is sent unchanged, together with the horse id and the for-sale flag.
	/// </summary>
	public void SubmitHorseSaleDataAsync(Guid horseId, bool forSale, decimal price)
	{
		var req = new SubmitHorseSaleDataRequest();
		
		req.SaleData = new HorseSaleData();
		
		req.SaleData.HorseId = horseId.ToString();
		
		req.SaleData.ForSale = forSale;
		
		req.SaleData.Price = price;
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(SubmitHorseSaleDataResponse),
		                  null,
		                  "SubmitHorseSaleData",
		                  SubmitHorseSaleDataEvent,
                          false,
                          null,
						  null));
	}
	
	public void PurchaseHorseAsync(Guid horseId, long contestId)
	{
		var req = new PurchaseHorseRequest();
		
		req.HorseId = horseId.ToString();
		
		req.ContestId = contestId;
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(PurchaseHorseResponse),
		                  null,
		                  "PurchaseHorse",
		                  PurchaseHorseEvent,
                          true,
                          null,
						  null));
	}

    public void MakeSportHorseAsync(Guid horseId)
	{
		var req = new MakeSportHorseRequest();
		
		req.HorseId = horseId.ToString();
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(MakeSportHorseResponse),
		                  null,
		                  "MakeSportHorse",
		                  MakeSportHorseEvent,
                          false,
                          null,
						  null));		
	}
	
	/// <summary>
	/// No request fields are set here; apart from the method name, only the session token
	/// identifies the player.
	/// </summary>
	public void GetMyCoinsInfoAsync()
	{
		var req = new GetMyCoinsInfoRequest();
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(GetMyCoinsInfoResponse),
		                  null,
		                  "GetMyCoinsInfo",
		                  GetMyCoinsInfoEvent,
                          false,
                          null,
						  null));
	}
	
	/// <summary>
	/// The API name "GetMyHorsesOwnershipStatus" differs from this method's name; SendReceive sends
	/// the string given here.
	/// </summary>
	public void GetHorsesOwnershipStatusAsync(string[] horseIds)
	{
		var req = new GetHorsesOwnershipStatusRequest();
		
		req.HorseIds = horseIds;
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(GetHorsesOwnershipStatusResponse),
		                  null,
		                  "GetMyHorsesOwnershipStatus",
		                  GetHorsesOwnershipStatusEvent,
                          false,
                          null,
						  null));
	}
	
	public void GetSalesInfoAsync(SaleInfoTypes saleInfoType, bool includePreviewBytes, long[] saleIds, ResultSetFilter filter)
	{
		var req = new GetSalesInfoRequest();
		
		req.SaleInfoType = saleInfoType;
		
		req.IncludePreviewBytes = includePreviewBytes;

		req.saleIds = saleIds;
        
        req.Filter = filter;

		StartCoroutine(this.SendReceive(req,
		                  typeof(GetSalesInfoResponse),
		                  null,
		                  "GetSalesInfo",
		                  GetSalesInfoEvent,
                          false,
                          null,
						  null));
	}
	
    /// <summary>
    /// A null ignore list is sent as an empty array; otherwise each Guid is converted to its
    /// string.
    /// </summary>
    public void GetMySportHorsesInfoAsync(IEnumerable<Guid> horseIdsToIgnore, bool includePreviewBytes, ResultSetFilter filter)
	{
		var req = new GetMySportHorsesInfoRequest();

        var idsToIgnore = new List<string>();

        if (horseIdsToIgnore != null)
		{
			foreach (var id in horseIdsToIgnore)
			{
				idsToIgnore.Add(id.ToString());
			}
		}

        req.horseIdsToIgnore = idsToIgnore.ToArray();	

        req.includePreviewBytes = includePreviewBytes;

        req.Filter = filter;
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(GetMySportHorsesInfoResponse),
		                  null,
		                  "GetMySportHorsesInfo",
		                  GetMySportHorsesEvent,
                          false,
                          null,
						  null));
	}
	
	public void DeleteHorseAsync(Guid horseId)
	{
		var req = new DeleteHorseRequest();
		
		req.HorseId = horseId.ToString();
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(DeleteHorseResponse),
		                  null,
		                  "DeleteHorse",
		                  DeleteHorseEvent,
                          false,
                          null,
						  null));
	}

    /// <summary>
    /// Public portrait upload. It reports to SubmitPlayerPortraitPictureEvent and, unlike
    /// SubmitPlayerPortraitPictureAsyncInternal, does not update the saved avatar checksum.
    /// </summary>
    public void SubmitPlayerPortraitPictureAsync(byte[] photoBytes)
    {
        var req = new SubmitPlayerPortraitPictureRequest();
		
        req.PortraitPicture = photoBytes;

        StartCoroutine(this.SendReceive(req,
		                  typeof(SubmitPlayerPortraitPictureResponse),
		                  null,
		                  "SubmitPlayerPortraitPicture",
		                  SubmitPlayerPortraitPictureEvent,
                          false,
                          null,
						  null));
    }
		
	/// <summary>
	/// Used by UpdatePlayerAvatar. The result goes to
	/// HandleSubmitPlayerPortraitPictureEventInternal, which stores the checksum on success.
	/// </summary>
	protected void SubmitPlayerPortraitPictureAsyncInternal(byte[] photoBytes)
    {
        var req = new SubmitPlayerPortraitPictureRequest();
		
        req.PortraitPicture = photoBytes;

        StartCoroutine(this.SendReceive(req,
		                  typeof(SubmitPlayerPortraitPictureResponse),
		                  null,
		                  "SubmitPlayerPortraitPicture",
		                  SubmitPlayerPortraitPictureEventInternal,
                          false,
                          null,
						  null));
    }

    /// <summary>
    /// The reply is raw image bytes rather than a serialized response. SendReceive wraps them in a
    /// GetPlayerPortraitPictureResponse and leaves PortraitPicture unset when nothing was
    /// downloaded.
    /// </summary>
    public void GetPlayerPortraitPictureAsync(long playerId, int preferredWidth, object userObject)
	{
		var req = new GetPlayerPortraitPictureRequest();

        req.PlayerId = playerId;

        req.PreferredWidth = preferredWidth;

        StartCoroutine(this.SendReceive(req,
		                  typeof(GetPlayerPortraitPictureResponse),
		                  null,
		                  "GetPlayerPortraitPicture",
		                  GetPlayerPortraitPictureEvent,
                          false,
                          userObject,
						  null));
	}
	
	/// <summary>
	/// Also answered with raw bytes, which SendReceive places in PreviewBytes; userObject lets the
	/// caller match each preview to its request.
	/// </summary>
	public void GetCourseDesignPreviewAsync(Guid courseDesignId, object userObject)
	{
		var req = new GetCourseDesignPreviewRequest();
		
		req.Id = courseDesignId.ToString();
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(GetCourseDesignPreviewResponse),
		                  null,
		                  "GetCourseDesignPreview",
		                  GetCourseDesignPreviewEvent,
                          false,
                          userObject,
						  null));
	}
	
	public void GetHorsePreviewPictureAsync(Guid horseId, object userObject)
	{
		var req = new GetHorsePreviewPictureRequest();
		
		req.Id = horseId.ToString();
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(GetHorsePreviewPictureResponse),
		                  null,
		                  "GetHorsePreviewPicture",
		                  GetHorsePreviewPictureEvent,
                          false,
                          userObject,
						  null));
	}

    public void SendMessageToPlayerAsync(long recipientPlayerId, int gameType, string message)
	{
		var req = new SendMessageToPlayerRequest();
		
		req.RecipientPlayerId = recipientPlayerId;

        req.GameType = gameType;
		
		req.Message = message;
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(SendMessageToPlayerResponse),
		                  null,
		                  "SendMessageToPlayer",
		                  SendMessageToPlayerEvent,
                          false,
                          null,
						  null));
	}
    	
	public void BlockPlayerAsync(long playerIdToBlock, bool flagAsInappropriate)
	{
		var req = new BlockPlayerRequest();
		
		req.PlayerIdToBlock = playerIdToBlock;
		
		req.FlagAsInappropriate = flagAsInappropriate;
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(BlockPlayerResponse),
		                  null,
		                  "BlockPlayer",
		                  BlockPlayerEvent,
                          false,
                          null,
						  null));
	}

    public void FriendPlayersAsync(long[] playerIds)
    {
        var req = new FriendPlayersRequest();

        req.PlayerIdsToMakeFriends = playerIds;

        StartCoroutine(this.SendReceive(req,
                          typeof(FriendPlayersResponse),
                          null,
                          "FriendPlayers",
                          FriendPlayersEvent,
                          false,
                          null,
                          null));
    }

    public void UnfriendPlayersAsync(long[] playerIds)
    {
        var req = new UnfriendPlayersRequest();

        req.PlayerIdsToUnfriend = playerIds;

        StartCoroutine(this.SendReceive(req,
                          typeof(UnfriendPlayersResponse),
                          null,
                          "UnfriendPlayers",
                          UnfriendPlayersEvent,
                          false,
                          null,
                          null));
    }

    public void GetMessagesAsConversationAsync(long otherPlayerId, int gameType, long startMessageId)
    {
        var req = new GetMessagesAsConversationRequest();

        req.GameType = gameType;

        req.OtherPlayerId = otherPlayerId;

        req.StartMessageId = startMessageId;

        StartCoroutine(this.SendReceive(req,
                          typeof(GetMessagesAsConversationResponse),
                          null,
                          "GetMessagesAsConversation",
                          GetMessagesAsConversationEvent,
                          false,
                          null,
						  null));
    }

    public void GetFriendPlayersAsync()
    {
        var req = new GetFriendPlayersRequest();

        StartCoroutine(this.SendReceive(req,
                          typeof(GetFriendPlayersResponse),
                          null,
                          "GetFriendPlayers",
                          GetFriendPlayersEvent,
                          false,
                          null,
                          null));
    }

    public void GetPlayersToChatAsync(ResultSetFilter filter)
    {
        var req = new GetPlayersToChatRequest();

        req.Filter = filter;

        StartCoroutine(this.SendReceive(req,
                          typeof(GetPlayersToChatResponse),
                          null,
                          "GetPlayersToChat",
                          GetPlayersToChatEvent,
                          false,
                          null,
                          null));
    }

    public void UnblockPlayerAsync(long playerIdToUnblock)
    {
        var req = new UnblockPlayerRequest();

        req.PlayerIdToUnblock = playerIdToUnblock;

        StartCoroutine(this.SendReceive(req,
                          typeof(UnblockPlayerResponse),
                          null,
                          "UnblockPlayer",
                          UnblockPlayerEvent,
                          false,
                          null,
                          null));
    }

    /// <summary>
    /// A private conversation chat is created with the fixed title "Hi". The comment chats below
    /// set LongId or GuidId instead of a title, and every variant reports to CreateChatEvent.
    /// </summary>
    public void CreatePrivateConversationChatAsync()
    {
        var req = new CreateChatRequest();

        req.ChatType = ChatTypes.PrivateConversation;

        req.Title = "Hi";

        StartCoroutine(this.SendReceive(req,
                          typeof(CreateChatResponse),
                          null,
                          "CreateChat",
                          CreateChatEvent,
                          false,
                          null,
						  null));
    }

    /// <summary>
    /// The competition id goes in LongId; contest comments also use LongId, while course design and
    /// horse comments put their Guid string in GuidId.
    /// </summary>
    public void CreateCompetitionCommentsChatAsync(long competitionId)
    {
        var req = new CreateChatRequest();

        req.ChatType = ChatTypes.CompetitionComments;

        req.LongId = competitionId;

        StartCoroutine(this.SendReceive(req,
                          typeof(CreateChatResponse),
                          null,
                          "CreateChat",
                          CreateChatEvent,
                          false,
                          null,
						  null));
    }

    public void CreateContestCommentsChatAsync(long contestId)
    {
        var req = new CreateChatRequest();

        req.ChatType = ChatTypes.ContestComments;

        req.LongId = contestId;

        StartCoroutine(this.SendReceive(req,
                          typeof(CreateChatResponse),
                          null,
                          "CreateChat",
                          CreateChatEvent,
                          false,
                          null,
						  null));
    }

    public void CreateCourseDesignCommentsChatAsync(Guid courseDesignId)
    {
        var req = new CreateChatRequest();

        req.ChatType = ChatTypes.CourseDesignComments;

        req.GuidId = courseDesignId.ToString();

        StartCoroutine(this.SendReceive(req,
                          typeof(CreateChatResponse),
                          null,
                          "CreateChat",
                          CreateChatEvent,
                          false,
                          null,
						  null));
    }

    public void CreateHorseCommentsChatAsync(Guid horseId)
    {
        var req = new CreateChatRequest();

        req.ChatType = ChatTypes.HorseComments;

        req.GuidId = horseId.ToString();

        StartCoroutine(this.SendReceive(req,
                          typeof(CreateChatResponse),
                          null,
                          "CreateChat",
                          CreateChatEvent,
                          false,
                          null,
						  null));
    }

    public void CreatePublicDiscussionChatAsync(string title)
    {
        var req = new CreateChatRequest();

        req.ChatType = ChatTypes.PublicDiscussion;

        req.Title = title;

        StartCoroutine(this.SendReceive(req,
                          typeof(CreateChatResponse),
                          null,
                          "CreateChat",
                          CreateChatEvent,
                          false,
                          null,
						  null));
    }
    	
    public void AddPlayersToChatAsync(long chatId, long[] playerIds)
    {
        var req = new AddPlayersToChatRequest();

        req.ChatId = chatId;
		
        req.PlayerIds = playerIds;

        StartCoroutine(this.SendReceive(req,
                          typeof(AddPlayersToChatResponse),
                          null,
                          "AddPlayersToChat",
                          AddPlayersToChatEvent,
                          false,
                          null,
						  null));
    }

    public void AddMessageToChatAsync(long chatId, string message)
    {
        var req = new AddMessageToChatRequest();

        req.ChatId = chatId;
		
        req.Message = message;

        StartCoroutine(this.SendReceive(req,
                          typeof(AddMessageToChatResponse),
                          null,
                          "AddMessageToChat",
                          AddMessageToChatEvent,
                          false,
                          null,
						  null));
    }
	
    /// <summary>
    /// userObject is handed back with the result, so the caller can tell which message a reply
    /// belongs to.
    /// </summary>
    public void DeleteChatMessageAsync(long messageId, object userObject)
    {
        var req = new DeleteChatMessageRequest();

        req.MessageId = messageId;

        StartCoroutine(this.SendReceive(req,
                          typeof(DeleteChatMessageResponse),
                          null,
                          "DeleteChatMessage",
                          DeleteChatMessageEvent,
                          false,
                          userObject,
						  null));
    }

    public void GetPlayerChatsWithUnreadMessagesCountAsync()
    {
        var req = new GetPlayerChatsWithUnreadMessagesCountRequest();

        StartCoroutine(this.SendReceive(req,
                          typeof(GetPlayerChatsWithUnreadMessagesCountResponse),
                          null,
                          "GetPlayerChatsWithUnreadMessagesCount",
                          GetPlayerChatsWithUnreadMessagesCountEvent,
                          false,
                          null,
                          null));
    }

    public void GetPlayerChatsAsync(ChatTypes chatType, ResultSetFilter filter)
    {
        var req = new GetPlayerChatsRequest();

        req.ChatType = chatType;

        req.Filter = filter;

        StartCoroutine(this.SendReceive(req,
                          typeof(GetPlayerChatsResponse),
                          null,
                          "GetPlayerChats",
                          GetPlayerChatsEvent,
                          false,
                          null,
                          null));
    }

    public void GetChatMessagesAsync(long chatId, long startMessageId, ResultSetFilter filter)
    {
        var req = new GetChatMessagesRequest();

        req.ChatId = chatId;

        req.startMessageId = startMessageId;

        req.Filter = filter;

        StartCoroutine(this.SendReceive(req,
                          typeof(GetChatMessagesResponse),
                          null,
                          "GetChatMessages",
                          GetChatMessagesEvent,
                          false,
                          null,
                          null));
    }

    public void GetAttachedChatIdsAsync(AttachedChatIdInfo[] info)
    {
        var req = new GetAttachedChatIdsRequest();

        req.RequestedInfo = info;

        StartCoroutine(this.SendReceive(req,
                          typeof(GetAttachedChatIdsResponse),
                          null,
                          "GetAttachedChatIds",
                          GetAttachedChatIdsEvent,
                          false,
                          null,
                          null));
    }

    /// <summary>
    /// The API name "GetPublicConversationChats" differs from this method's name; the reply is read
    /// as GetPublicDiscussionChatsResponse.
    /// </summary>
    public void GetPublicDiscussionsChatsAsync(ResultSetFilter filter)
    {
        var req = new GetPublicDiscussionChatsRequest();

        req.Filter = filter;

        StartCoroutine(this.SendReceive(req,
                          typeof(GetPublicDiscussionChatsResponse),
                          null,
                          "GetPublicConversationChats",
                          GetPublicDiscussionsChatsEvent,
                          false,
                          null,
                          null));
    }

    public void RemoveChatFromPlayerUIAsync(long chatId, object userObject)
    {
        var req = new RemoveChatFromPlayerUIRequest();

        req.ChatId = chatId;

        StartCoroutine(this.SendReceive(req,
                          typeof(RemoveChatFromPlayerUIResponse),
                          null,
                          "RemoveChatFromPlayerUI",
                          RemoveChatFromPlayerUIEvent,
                          false,
                          userObject,
						  null));
    }

    public void SetAvailableForChatAsync(bool available, object userObject)
    {
        var req = new SetAvailableForChatRequest();

        req.Available = available;

        StartCoroutine(this.SendReceive(req,
                          typeof(SetAvailableForChatResponse),
                          null,
                          "SetAvailableForChat",
                          SetAvailableForChatEvent,
                          false,
                          userObject,
						  null));
    }
	
	/// <summary>
	/// Unlike the horse preview and player portrait, this reply is deserialized normally, because
	/// SendReceive has no raw-bytes case for GetHorsePortraitPictureRequest.
	/// </summary>
	public void GetHorsePortraitPictureAsync(Guid horseId, object userObject)
	{
		var req = new GetHorsePortraitPictureRequest();
		
		req.Id = horseId.ToString();
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(GetHorsePortraitPictureResponse),
		                  null,
		                  "GetHorsePortraitPicture",
		                  GetHorsePortraitPictureEvent,
                          false,
                          userObject,
						  null));
	}

	public void GetMyHorsesInfoAsync(ResultSetFilter filter)
	{
		var req = new GetMyHorsesInfoRequest();
		
		req.Filter = filter;
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(GetMyHorsesInfoResponse),
		                  null,
		                  "GetMyHorsesInfo",
		                  GetMyHorsesInfoEvent,
                          false,
                          null,
						  null));
	}

    public void GetBreedingStatsAsync()
    {
        var req = new GetBreedingStatsRequest();

        StartCoroutine(this.SendReceive(req,
                          typeof(GetBreedingStatsResponse),
                          null,
                          "GetBreedingStats",
                          GetBreedingStatsEvent,
                          false,
                          null,
                          null));
    }

    public void ReportErrorAsync(ErrorInfo error)
    {
        var req = new ReportErrorRequest();

        req.Error = error;

        StartCoroutine(this.SendReceive(req,
                          typeof(ReportErrorResponse),
                          null,
                          "ReportError",
                          ReportErrorEvent,
                          false,
                          null,
						  null));
    }

    public void DoInAppPurchaseAsync(InAppPurchaseInfo purchase)
    {
        var req = new DoInAppPurchaseRequest();

        req.InAppPurchase = purchase;

        StartCoroutine(this.SendReceive(req,
                          typeof(DoInAppPurchaseResponse),
                          null,
                          "DoInAppPurchase",
                          DoInAppPurchaseEvent,
                          true,
                          null,
                          null));
     }
	
	public void GetHorseAchievementsAsync(Guid horseId, ResultSetFilter filter)
	{
		var req = new GetHorseAchievementsRequest();
		
		req.HorseId = horseId.ToString();
		
		req.Filter = filter;
		
		StartCoroutine(this.SendReceive(req,
		                  typeof(GetHorseAchievementsResponse),
		                  null,
		                  "GetHorseAchievements",
		                  GetHorseAchievementsEvent,
                          false,
                          null,
						  null));
	}

    /// <summary>
    /// Only the name and description of the new TeamInfo are filled in; its other fields keep their
    /// defaults.
    /// </summary>
    public void CreateTeamAsync(string name, string description)
    {
        var req = new CreateTeamRequest();

        req.Team = new TeamInfo();

        req.Team.Name = name;

        req.Team.Description = description;

        StartCoroutine(this.SendReceive(req,
                          typeof(CreateTeamResponse),
                          null,
                          "CreateTeam",
                          CreateTeamEvent,
                          false,
                          null,
                          null));
    }

    public void EndTeamAsync(long teamId, string reason, bool delete)
    {
        var req = new EndTeamRequest();

        req.TeamId = teamId;

        req.Reason = reason;

        req.Delete = delete;

        StartCoroutine(this.SendReceive(req,
                          typeof(EndTeamResponse),
                          null,
                          "EndTeam",
                          EndTeamEvent,
                          false,
                          null,
                          null));
    }

    public void GetPlayerTeamsAsync(long playerId, bool includeMemberPlayers)
    {
        var req = new GetPlayerTeamsRequest();

        req.PlayerId = playerId;

        req.IncludeMemberPlayers = includeMemberPlayers;

        StartCoroutine(this.SendReceive(req,
                          typeof(GetPlayerTeamsResponse),
                          null,
                          "GetPlayerTeams",
                          GetPlayerTeamsEvent,
                          false,
                          null,
                          null));
    }

    public void AddPlayerToTeamAsync(long playerId, long teamId)
    {
        var req = new AddPlayerToTeamRequest();

        req.PlayerId = playerId;

        req.TeamId = teamId;

        StartCoroutine(this.SendReceive(req,
                          typeof(AddPlayerToTeamResponse),
                          null,
                          "AddPlayerToTeam",
                          AddPlayerToTeamEvent,
                          false,
                          null,
                          null));
    }

    public void RemovePlayerFromTeamAsync(long playerId, long teamId)
    {
        var req = new RemovePlayerFromTeamRequest();

        req.PlayerId = playerId;

        req.TeamId = teamId;

        StartCoroutine(this.SendReceive(req,
                          typeof(RemovePlayerFromTeamResponse),
                          null,
                          "RemovePlayerFromTeam",
                          RemovePlayerFromTeamEvent,
                          false,
                          null,
                          null));
    }

    public void LeaveTeamAsync(long teamId)
    {
        var req = new LeaveTeamRequest();

        req.TeamId = teamId;

        StartCoroutine(this.SendReceive(req,
                          typeof(LeaveTeamResponse),
                          null,
                          "LeaveTeam",
                          LeaveTeamEvent,
                          false,
                          null,
                          null));
    }

    /// <summary>
    /// includeMemberPlayers maps to the request's IncludeTeamPlayers field.
    /// </summary>
    public void GetTeamsAsync(bool includeMemberPlayers, ResultSetFilter filter)
    {
        var req = new GetTeamsRequest();

        req.IncludeTeamPlayers = includeMemberPlayers;

        req.Filter = filter;

        StartCoroutine(this.SendReceive(req,
                          typeof(GetTeamsResponse),
                          null,
                          "GetTeams",
                          GetTeamsEvent,
                          false,
                          null,
                          null));
    }

    public void AskToJoinTeamAsync(long teamId)
    {
        var req = new AskToJoinTeamRequest();

        req.TeamId = teamId;

        StartCoroutine(this.SendReceive(req,
                          typeof(AskToJoinTeamResponse),
                          null,
                          "AskToJoinTeam",
                          AskToJoinTeamEvent,
                          false,
                          null,
                          null));
    }

    public void ChangeTeamManagerAsync(long teamId, long managerPlayerId)
    {
        var req = new ChangeTeamManagerRequest();

        req.TeamId = teamId;

        req.ManagerPlayerId = managerPlayerId;

        StartCoroutine(this.SendReceive(req,
                          typeof(ChangeTeamManagerResponse),
                          null,
                          "ChangeTeamManager",
                          ChangeTeamManagerEvent,
                          false,
                          null,
                          null));
    }

    public void InvitePlayersToJoinTeamAsync(long teamId, long[] playerIds)
    {
        var req = new InvitePlayersToJoinTeamRequest();

        req.TeamId = teamId;

        req.PlayerIds = playerIds;

        StartCoroutine(this.SendReceive(req,
                          typeof(InvitePlayersToJoinTeamResponse),
                          null,
                          "InvitePlayersToJoinTeam",
                          InvitePlayersToJoinTeamEvent,
                          false,
                          null,
                          null));
    }

    public void JoinTeamAsync(long teamId)
    {
        var req = new JoinTeamRequest();

        req.TeamId = teamId;

        StartCoroutine(this.SendReceive(req,
                          typeof(JoinTeamResponse),
                          null,
                          "JoinTeam",
                          JoinTeamEvent,
                          false,
                          null,
                          null));
    }

    public void GetTeamInfoAsync(long teamId, bool includePlayers)
    {
        var req = new GetTeamInfoRequest();

        req.TeamId = teamId;

        req.IncludePlayers = includePlayers;

        StartCoroutine(this.SendReceive(req,
                          typeof(GetTeamInfoResponse),
                          null,
                          "GetTeamInfo",
                          GetTeamInfoEvent,
                          false,
                          null,
                          null));
    }

    public void GetTeamInvitedPlayersAsync(long teamId, ResultSetFilter filter)
    {
        var req = new GetTeamInvitedPlayersRequest();

        req.TeamId = teamId;

        req.Filter = filter;

        StartCoroutine(this.SendReceive(req,
                          typeof(GetTeamInvitedPlayersResponse),
                          null,
                          "GetTeamInvitedPlayers",
                          GetTeamInvitedPlayersEvent,
                          false,
                          null,
                          null));
    }

    public void GetPlayersRequestedToJoinTeamAsync(long teamId, ResultSetFilter filter)
    {
        var req = new GetPlayersRequestedToJoinTeamRequest();

        req.TeamId = teamId;

        req.Filter = filter;

        StartCoroutine(this.SendReceive(req,
                          typeof(GetPlayersRequestedToJoinTeamResponse),
                          null,
                          "GetPlayersRequestedToJoinTeam",
                          GetPlayersRequestedToJoinTeamEvent,
                          false,
                          null,
                          null));
    }

    public void DeleteTeamInvitesToPlayersAsync(long teamId, long[] playerIds)
    {
        var req = new DeleteTeamInvitesToPlayersRequest();

        req.TeamId = teamId;

        req.PlayerIds = playerIds;

        StartCoroutine(this.SendReceive(req,
                          typeof(DeleteTeamInvitesToPlayersResponse),
                          null,
                          "DeleteTeamInvitesToPlayers",
                          DeleteTeamInvitesToPlayersEvent,
                          false,
                          null,
                          null));
    }

    public void DeletePlayersRequestsToJoinTeamAsync(long teamId, long[] playerIds)
    {
        var req = new DeletePlayersRequestsToJoinTeamRequest();

        req.TeamId = teamId;

        req.PlayerIds = playerIds;

        StartCoroutine(this.SendReceive(req,
                          typeof(DeletePlayersRequestsToJoinTeamResponse),
                          null,
                          "DeletePlayersRequestsToJoinTeam",
                          DeletePlayersRequestsToJoinTeamEvent,
                          false,
                          null,
                          null));
    }

    /// <summary>
    /// courseDesignType is a plain int here, whereas the competition list methods take the
    /// CourseDesignTypes enum and cast it.
    /// </summary>
    public void GetPlayerResultsInCompetitionsAsync(long playerId, int courseDesignType, ResultSetFilter filter)
    {
        var req = new GetPlayerResultsInCompetitionsRequest();

        req.PlayerId = playerId;

        req.CourseDesignType = courseDesignType;

        req.Filter = filter;

        StartCoroutine(this.SendReceive(req,
                          typeof(GetPlayerResultsInCompetitionsResponse),
                          null,
                          "GetPlayerResultsInCompetitions",
                          GetPlayerResultsInCompetitionsEvent,
                          false,
                          null,
                          null));
    }

    public void GetTeamResultsInCompetitionsAsync(long teamId, int courseDesignType, bool includePrivateCompetitions, ResultSetFilter filter)
    {
        var req = new GetTeamResultsInCompetitionsRequest();

        req.TeamId = teamId;

        req.CourseDesignType = courseDesignType;

        req.IncludePrivateCompetitions = includePrivateCompetitions;

        req.Filter = filter;

        StartCoroutine(this.SendReceive(req,
                          typeof(GetTeamResultsInCompetitionsResponse),
                          null,
                          "GetTeamResultsInCompetitions",
                          GetTeamResultsInCompetitionsEvent,
                          false,
                          null,
                          null));

    }

    public void UploadTeamIconAsync(long teamId, byte[] iconBytes)
	{
		var req = new UploadTeamIconRequest();

        req.TeamId = teamId;

        req.IconBytes = iconBytes;

        StartCoroutine(this.SendReceive(req,
		                  typeof(UploadTeamIconResponse),
		                  null,
		                  "UploadTeamIcon",
		                  UploadTeamIconEvent,
                          false,
                          null,
						  null));
	}

    /// <summary>
    /// Answered with raw bytes that SendReceive places in IconBytes; with nothing downloaded,
    /// IconBytes stays unset and the call still reports success.
    /// </summary>
    public void GetTeamIconAsync(long teamId, int preferredWidth, object userObject)
	{
		var req = new GetTeamIconRequest();

        req.TeamId = teamId;

        req.PreferredWidth = preferredWidth;

        StartCoroutine(this.SendReceive(req,
		                  typeof(GetTeamIconResponse),
		                  null,
		                  "GetTeamIcon",
		                  GetTeamIconEvent,
                          false,
                          userObject,
						  null));
	}

    /// <summary>
    /// The only method that passes a progress handler. SendReceive then polls upload and download
    /// progress at the end of each frame until the transfer completes or reports an error.
    /// </summary>
    public void UploadPlayerChatPictureAsync(byte[] pictureBytes, ProgessEventHandler progressEventHandler)
	{
		var req = new UploadPlayerChatPictureRequest();

        req.PictureBytes = pictureBytes;

        StartCoroutine(this.SendReceive(req,
		                  typeof(UploadPlayerChatPictureResponse),
		                  null,
		                  "UploadPlayerChatPicture",
		                  UploadPlayerChatPictureEvent,
                          false,
                          null,
						  progressEventHandler));
	}

    /// <summary>
    /// The embed string is sent as PictureEmbedId. The reply is raw bytes that SendReceive places
    /// in PictureBytes.
    /// </summary>
    public void GetPlayerChatPictureAsync(string pictureEmbedString, int preferredWidth, object userObject)
	{
		var req = new GetPlayerChatPictureRequest();

        req.PictureEmbedId = pictureEmbedString;

        req.PreferredWidth = preferredWidth;

        StartCoroutine(this.SendReceive(req,
		                  typeof(GetPlayerChatPictureResponse),
		                  null,
		                  "GetPlayerChatPicture",
		                  GetPlayerChatPictureEvent,
                          false,
                          userObject,
						  null));
	}

    public void GetPlayerInfoAsync(long playerId)
    {
        var req = new GetPlayerInfoRequest();

        req.PlayerId = playerId;

        StartCoroutine(this.SendReceive(req,
                          typeof(GetPlayerInfoResponse),
                          null,
                          "GetPlayerInfo",
                          GetPlayerInfoEvent,
                          false,
                          null,
                          null));
    }

    public void GetPlayerEmoticonPictureIdsAsync()
    {
        var req = new GetPlayerEmoticonPictureIdsRequest();

        StartCoroutine(this.SendReceive(req,
                          typeof(GetPlayerEmoticonPictureIdsResponse),
                          null,
                          "GetPlayerEmoticonPictureIds",
                          GetPlayerEmoticonPictureIdsEvent,
                          false,
                          null,
                          null));
    }

    /// <summary>
    /// Despite the missing Async suffix, this only starts the request; the result arrives on
    /// SetPlayerEmoticonPictureIdEvent.
    /// </summary>
    public void SetPlayerEmoticonPictureId(int emoticonId, Guid pictureId)
    {
        var req = new SetPlayerEmoticonPictureIdRequest();

        req.EmoticonId = emoticonId;

        req.PictureId = pictureId.ToString();
        
        StartCoroutine(this.SendReceive(req,
                          typeof(SetPlayerEmoticonPictureIdResponse),
                          null,
                          "SetPlayerEmoticonPictureId",
                          SetPlayerEmoticonPictureIdEvent,
                          false,
                          null,
                          null));
    }

    /// <summary>
    /// Shared request pipeline. It converts the request's DateTime fields to UTC in place,
    /// serializes the request with the token and API method name, and posts it. After the transfer
    /// it checks the WWW error, then a "StatusCode" response header. Only if both pass does it
    /// build the response: raw bytes for the five image requests, otherwise deserialization
    /// followed by converting DateTime fields back to local time. Errors reach apiEventHandler as
    /// (null, message, userObject), success as (resp, null, userObject).
    /// </summary>
    private IEnumerator SendReceive(object request, 
							        Type respType, 
							        Dictionary<string, string> headers,
							        string apiMethod,
							        ApiEventHandler apiEventHandler,
                                    bool useSSL,
                                    object userObject,
									ProgessEventHandler progressEventHandler)
	{
		WWW www = null;
		
		bool exception = false;

		try
		{
            // Every call goes to the same endpoint; the API method name travels inside the
            // serialized body, not in the URL.
            string apiHost = GetSSLUrl(ServerUrl + "api/GameAPI/API.ashx");

            // This changes the caller's request object. ToUniversalTime returns a value whose Kind
            // is already Utc unchanged, so converting the same object twice does not shift it
            // again.
            ConvertAllDateTimeFieldsToUTC(request);

            byte[] reqBytes = RequestXmlSerializer.Serialize(!String.IsNullOrEmpty(ApiClient.Token) ? ApiClient.Token : string.Empty, 
				                                                       apiMethod,
				                                                       request,
                                                                       ApiClient.SerializationType);
		
			if (headers != null)
			{
				www = new WWW(apiHost, reqBytes, headers);
			}
			else
			{
				// Without custom headers, the transfer runs at low thread priority except on Mac
				// OS X and Windows. The login request, the only one with headers, keeps the
				// default priority.
				www = new WWW(apiHost, reqBytes);
                
                if (!PlatformUtils.MacOSXPlatform && !PlatformUtils.WindowsPlatform)
                {
                    www.threadPriority = ThreadPriority.Low;
                }
			}
		}
		catch (Exception e)
		{
			// A failure while building or serializing is reported at once with the exception
			// message, and the exception flag stops the later error and success callbacks.
			exception = true;
			
			Debug.Log(e);
			
			try
			{
				if (apiEventHandler != null)
				{
					apiEventHandler.Invoke(null, e.Message, userObject);
				}
			}
			catch (Exception ex)
			{
				Debug.Log(ex);
			}				
		}

        float lastUploadProgress = 0f;

        float lastDownloadProgress = 0f;

        // Progress is reported only when upload or download has moved by at least 0.025 since the
        // last report. Example: with upload at 0.00, 0.03, 0.04 and 0.06, reports go out at 0.03
        // and 0.06 but not at 0.04, which is only 0.01 past 0.03.
        float delta = 0.025f;
        
        if (progressEventHandler != null)
        {
            while (www.progress < 1.0f && String.IsNullOrEmpty(www.error))
            {
                try
                {
                    if ((www.uploadProgress - lastUploadProgress) >= delta ||
                        (www.progress - lastDownloadProgress) >= delta)
                    {
                        progressEventHandler(www.uploadProgress, www.progress, userObject);

                        lastUploadProgress = www.uploadProgress;

                        lastDownloadProgress = www.progress;
                    }                    
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }                

                yield return new WaitForEndOfFrame();
            }
        }

		yield return www;
		
		if (!exception)
		{
			try
			{
				// A transport error is reported with the WWW error text and marks the call as
				// failed.
				if (!String.IsNullOrEmpty(www.error))
				{				
					exception = true;
                                    
				    if (apiEventHandler != null)
				    {
					    apiEventHandler(null, www.error, userObject);
				    }				
				}
			}
			catch (Exception e)
			{
				Debug.Log(e);
			}
		}
		
		yield return null;

		// Records whether an error was already delivered, so the status check below marks the call
		// as failed without calling the handler a second time.
		bool alreadyReported = exception;

		foreach (var key in www.responseHeaders.Keys)
		{
			// The status is read from a response header named StatusCode, compared
			// case-insensitively. 401 or 302 means the session is gone: Token is cleared and
			// LOGIN_REQUIRED is reported. Any other status of 400 or more reports the response
			// body as the error, and a body of exactly "Unauthorized" also clears Token. Example:
			// status 500 with body "Server error" gives (null, "Server error", userObject).
			if (String.Equals(key, "StatusCode", StringComparison.OrdinalIgnoreCase))
			{
				int statusCode = Convert.ToInt32(www.responseHeaders[key]);

				if (statusCode == 401 || statusCode == 302)
				{
					exception = true;

					ApiClient.Token = null;

					try
					{
						if (apiEventHandler != null && !alreadyReported)
						{
							apiEventHandler.Invoke(null, LOGIN_REQUIRED, userObject);
						}
					}
					catch (Exception e)
					{
						Debug.Log(e);
					}
				}
				else if (statusCode >= 400)
				{
					exception = true;

					var error = www.text;

                    if (String.Equals(error, "Unauthorized"))
					{
						ApiClient.Token = null;
					}

					try
					{
						if (apiEventHandler != null && !alreadyReported)
						{
							apiEventHandler.Invoke(null, error, userObject);
						}
					}
					catch (Exception e)
					{
						Debug.Log(e);
					}
				}
			}
		}

		object resp = null;

		if (!exception)
		{
			try
			{
				// These image requests return raw bytes instead of a serialized reply, so the
				// bytes are wrapped in the matching response type. With zero bytes downloaded, the
				// byte field stays unset and the call still counts as a success.
				if (request is GetCourseDesignPreviewRequest)
				{
					var response = new GetCourseDesignPreviewResponse();
					
					if (www.bytesDownloaded > 0)
					{		
						response.PreviewBytes = www.bytes;
					}
							
					resp = response;
				}
				else if (request is GetPlayerPortraitPictureRequest)
				{
					var response = new GetPlayerPortraitPictureResponse();
					
					if (www.bytesDownloaded > 0)
					{		
						response.PortraitPicture = www.bytes;
					}
							
					resp = response;
				}
				else if (request is GetHorsePreviewPictureRequest)
				{
					var response = new GetHorsePreviewPictureResponse();
					
					if (www.bytesDownloaded > 0)
					{		
						response.PreviewPicture = www.bytes;
					}
							
					resp = response;
				}
                else if (request is GetTeamIconRequest)
                {
                    var response = new GetTeamIconResponse();

                    if (www.bytesDownloaded > 0)
                    {
                        response.IconBytes = www.bytes;
                    }

                    resp = response;
                }
                else if (request is GetPlayerChatPictureRequest)
                {
                    var response = new GetPlayerChatPictureResponse();

                    if (www.bytesDownloaded > 0)
                    {
                        response.PictureBytes = www.bytes;
                    }

                    resp = response;
                }
				else
				{
				    // Every other reply is deserialized into respType in the same format used for
				    // the request, and its DateTime fields are turned back into local time before
				    // the handler sees them.
				    resp = RequestXmlDeserializer.Deserialize(respType, www.bytes, ApiClient.SerializationType);
					
					this.ConvertAllDateTimeFieldsToLocal(resp);
				}				
			}
			catch (Exception e)
			{
				Debug.Log(e);
				
				// A deserialization failure is reported with the exception message and blocks the
				// success callback below.
				exception = true;
				
				try
				{
					if (apiEventHandler != null)
					{
						apiEventHandler.Invoke(null, e.Message, userObject);
					}
				}
				catch (Exception ex)
				{
					Debug.Log(ex);
				}
			}	
		}

		// Success is reported only when no earlier step failed. An exception thrown by the handler
		// is logged, not rethrown.
		if (!exception)
		{
			try
			{
				if (apiEventHandler != null)
				{
					apiEventHandler.Invoke(resp, null, userObject);
				}
			}
			catch (Exception e)
			{
				Debug.Log(e);
			}	
		}
		
		yield return null;
	}

    /// <summary>
    /// Replaces each DateTime field found by GetAllDateTimeFields with its ToLocalTime value;
    /// ToLocalTime treats a value of unspecified kind as UTC. DateTime.MinValue is left alone, so
    /// an unset date stays unset instead of shifting by the time-zone offset. If the walk throws,
    /// the error is logged and the fields after the failure stay unconverted.
    /// </summary>
    private void ConvertAllDateTimeFieldsToLocal(object obj)
    {
        if (obj == null)
        {
            return;
        }

        try
        {
            var list = GetAllDateTimeFields(obj);

            foreach (var kvp in list)
            {
                var info = kvp.Key;

                var parent = kvp.Value;

                if (info.FieldType == typeof(DateTime))
                {
                    var utc = (DateTime)info.GetValue(parent);

                    if (utc != DateTime.MinValue)
                    {
                        info.SetValue(parent, utc.ToLocalTime());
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
    /// Mirror of the local conversion, for outgoing requests: ToUniversalTime treats a value of
    /// unspecified kind as local time. Example: at a local offset of +02:00, 12:00 local becomes
    /// 10:00 UTC. MinValue is skipped here as well.
    /// </summary>
    private void ConvertAllDateTimeFieldsToUTC(object obj)
    {
        if (obj == null)
        {
            return;
        }

        try
        {
            var list = GetAllDateTimeFields(obj);

            foreach (var kvp in list)
            {
                var info = kvp.Key;

                var parent = kvp.Value;

                if (info.FieldType == typeof(DateTime))
                {
                    var local = (DateTime)info.GetValue(parent);

                    if (local != DateTime.MinValue)
                    {
                        info.SetValue(parent, local.ToUniversalTime());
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
    /// Collects (field, owning object) pairs for every field whose type is exactly DateTime, so
    /// DateTime? fields and properties are not included. Reference-typed fields that are not null
    /// are searched recursively, and when such a value is a collection, each element is searched
    /// too. The owner is kept with each field because the converters write the new value back into
    /// it. Returns null only for a null parent.
    /// </summary>
    private List<KeyValuePair<FieldInfo, object>> GetAllDateTimeFields(object parent)
    {
        if (parent == null)
        {
            return null;
        }

        var ret = new List<KeyValuePair<FieldInfo, object>>();

        var type = parent.GetType();

        // Instance fields only, public and non-public, of the runtime type; static fields are
        // never touched.
        var infos = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        
        foreach (var info in infos)
        {
            if (info.FieldType == typeof(DateTime))
            {
                ret.Add(new KeyValuePair<FieldInfo, object>(info, parent));
            }

            // IsClass already excludes value types, so this selects reference-typed fields such as
            // strings, arrays, lists and nested data objects.
            if (info.FieldType.IsClass && !info.FieldType.IsPrimitive && !info.FieldType.IsValueType)
            {
                var instance = info.GetValue(parent);

                if (instance != null)
                {
                    var list = this.GetAllDateTimeFields(instance);

                    if (list != null)
                    {
                        foreach (var kvp in list)
                        {
                            ret.Add(kvp);
                        }
                    }

                    // A collection is searched both through its own fields and element by element,
                    // so DateTime fields of objects stored in arrays and lists are found. If one
                    // field is reached by two paths it is listed twice; the first conversion sets
                    // its Kind, and the second then returns it unchanged.
                    if (instance is IEnumerable)
                    {
                        var enumerable = instance as IEnumerable;

                        foreach (var item in enumerable)
                        {
                            var list2 = this.GetAllDateTimeFields(item);

                            if (list2 != null)
                            {
                                foreach (var kvp in list2)
                                {
                                    ret.Add(kvp);
                                }
                            }
                        }
                    }
                }
            }
        }

        return ret;               
    }	
}
