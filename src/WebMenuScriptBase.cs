/*
 * Provides the shared web setup for menus that talk to the API client. Start reuses or adds an
 * ApiClient on the same GameObject and subscribes to its login, portrait and team icon events. It
 * then either authenticates when ApiClient.Token is empty or, with a token, marks the client ready
 * at once; both routes end in WebStart run from a coroutine. Subclasses request images through
 * GetPlayerAvatar and GetTeamIcon, which answer from the local cache or start a download. The
 * textures arrive through the overridable PlayerAvatarLoaded and TeamIconLoaded. OnDestroy removes
 * the subscriptions.
 */
using UnityEngine;
using System.Collections;
using EvviTor;

public abstract class WebMenuScriptBase : MenuScriptBase
{
    const int downloadPictureWH = 2048;
    protected ApiClient apiClient;
    protected bool apiClientInitialized;
    protected bool apiClientInitError;
    protected string statusMessage;
    /// <summary>
    /// Count of requests started but not yet answered. It is incremented when a load begins and
    /// decremented on a cache hit or when the reply event arrives.
    /// </summary>
    int numActiveDownloadPreviewRequests;

    protected abstract void WebStart();

    public override TextAnchor TitleAlignment
    {
        get
        {
            return TextAnchor.MiddleCenter;
        }
    }

    protected void Start()
    {
        base.Start();
        apiClient = gameObject.GetComponent<ApiClient>();
        if (apiClient == null)
        {
            apiClient = gameObject.AddComponent<ApiClient>();
        }

        apiClient.LoginEvent += ApiClient_LoginEvent;
        apiClient.GetPlayerPortraitPictureEvent += HandleGetPlayerPortraitPictureEvent;
        apiClient.GetTeamIconEvent += ApiClient_GetTeamIconEvent;

        if (string.IsNullOrEmpty(ApiClient.Token))
        {
            apiClient.AuthenticateLocalUser(this);
        }
        else
        {
            apiClientInitialized = true;
            StartCoroutineSafe(WebStartCoroutine());
        }
    }

    /// <summary>
    /// WebStart is delayed until after the end of the current frame and one more frame, so it does
    /// not run inside the Start or login callback that scheduled it.
    /// </summary>
    IEnumerator WebStartCoroutine()
    {
        yield return new WaitForEndOfFrame();
        yield return null;

        WebStart();

        yield return null;
    }

    protected void OnDestroy()
    {
        if (apiClient != null)
        {
            apiClient.LoginEvent -= ApiClient_LoginEvent;
            apiClient.GetPlayerPortraitPictureEvent -= HandleGetPlayerPortraitPictureEvent;
            apiClient.GetTeamIconEvent -= ApiClient_GetTeamIconEvent;
        }
        base.OnDestroy();
    }

    /// <summary>
    /// A non-null response means login succeeded, and WebStart is scheduled. Otherwise the error
    /// text goes to statusMessage for the subclass to show.
    /// </summary>
    void ApiClient_LoginEvent(object resp, string error, object userObject)
    {
        try
        {
            if (resp != null)
            {
                apiClientInitialized = true;
                apiClientInitError = false;
                StartCoroutineSafe(WebStartCoroutine());
            }
            else
            {
                apiClientInitialized = false;
                apiClientInitError = true;
                statusMessage = error;
            }
        }
        catch (System.Exception ex) { Debug.Log(ex); }
    }

    protected void GetPlayerAvatar(long playerId)
    {
        try
        {
            // Counted before the cache lookup, so a cache hit below has to undo it.
            numActiveDownloadPreviewRequests += 1;
            Texture2D t = null;
            try
            {
                t = LoadCachedImage(ListItemImageTypes.PlayerAvatar, playerId.ToString());
            }
            catch (System.Exception ex) { Debug.Log(ex); }
            if (t == null)
            {
                // The player id is passed as the request's user object and cast back to long in
                // the reply handler to match the picture with its player.
                apiClient.GetPlayerPortraitPictureAsync(
                    playerId,
                    downloadPictureWH,
                    playerId);
            }
            else
            {
                numActiveDownloadPreviewRequests -= 1;
                PlayerAvatarLoaded(playerId, t);
            }
        }
        catch (System.Exception ex) { Debug.Log(ex); }
    }

    protected virtual void PlayerAvatarLoaded(long playerId, Texture2D t)
    {
    }

    void HandleGetPlayerPortraitPictureEvent(object resp, string error, object userObject)
    {
        try
        {
            numActiveDownloadPreviewRequests -= 1;
            var response = resp as GetPlayerPortraitPictureResponse;
            long playerId = (long)userObject;
            // Replies for ids of 0 or below are dropped without a callback.
            if (playerId > 0)
            {
                if (response != null)
                {
                    if (response.PortraitPicture != null && response.PortraitPicture.Length > 0)
                    {
                        try
                        {
                            SaveCachedImageAsync(ListItemImageTypes.PlayerAvatar, playerId.ToString(), response.PortraitPicture);
                        }
                        catch (System.Exception ex) { Debug.Log(ex); }
                    }

                    // Caching above needs non-empty bytes; the texture is built from the same
                    // bytes and passed to PlayerAvatarLoaded.
                    Texture2D t = TextureLoader.CreateLinearTexture(response.PortraitPicture, true);

                    PlayerAvatarLoaded(playerId, t);
                }
                else
                {
                    Debug.Log(error);
                }
            }
        }
        catch (System.Exception ex) { Debug.Log(ex); }
    }

    protected void GetTeamIcon(long teamId)
    {
        try
        {
            numActiveDownloadPreviewRequests += 1;
            Texture2D t = null;
            try
            {
                t = LoadCachedImage(ListItemImageTypes.TeamIcon, teamId.ToString());
            }
            catch (System.Exception ex) { Debug.Log(ex); }
            if (t == null)
            {
                // Team icons are requested at 1024, half the 2048 used for player pictures.
                apiClient.GetTeamIconAsync(
                    teamId,
                    1024,
                    teamId);
            }
            else
            {
                numActiveDownloadPreviewRequests -= 1;
                TeamIconLoaded(teamId, t);
            }
        }
        catch (System.Exception ex) { Debug.Log(ex); }
    }


    void ApiClient_GetTeamIconEvent(object resp, string error, object userObject)
    {
        try
        {
            numActiveDownloadPreviewRequests -= 1;
            var response = resp as GetTeamIconResponse;
            long teamId = (long)userObject;
            if (response != null)
            {
                Debug.Log("response.IconBytes = " + response.IconBytes);
                // An empty icon produces no TeamIconLoaded call, and a failed reply only logs the
                // error.
                if (response.IconBytes != null && response.IconBytes.Length > 0)
                {
                    try
                    {
                        SaveCachedImageAsync(ListItemImageTypes.TeamIcon, teamId.ToString(), response.IconBytes);
                    }
                    catch (System.Exception ex) { Debug.Log(ex); }

                    Texture2D t = TextureLoader.CreateLinearTexture(response.IconBytes, true);

                    TeamIconLoaded(teamId, t);
                }
            }
            else
            {
                Debug.Log(error);
            }
        }
        catch (System.Exception ex) { Debug.Log(ex); }
    }

    protected virtual void TeamIconLoaded(long teamId, Texture2D t)
    {
    }
}
