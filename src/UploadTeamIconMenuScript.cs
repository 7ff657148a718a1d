/*
 * Lets the user pick an image and upload it as the icon of the given team, moving through the
 * UploadTeamIconStages values. The image picker returns its texture through
 * NavigationController.TempParams, which OnEnable reads while the stage is ChooseIcon. There the
 * texture is kept, encoded as JPEG, and the stage moves to PreviewIcon. OnGUI draws the current
 * stage once the base class reports the API client ready. Its Upload button sends the bytes and
 * waits in UploadIcon until ApiClient_UploadTeamIconEvent sets success or error. Start subscribes
 * that handler after the base setup, and OnDestroy removes it and destroys the kept texture.
 */
using UnityEngine;
using EvviTor;

public class UploadTeamIconMenuScript : WebMenuScriptBase
{
    public TeamInfo team;

    enum UploadTeamIconStages
    {
        ChooseIcon,
        PreviewIcon,
        UploadIcon,
        FinishedSuccess,
        FinishedError
    }

    /// <summary>
    /// Current step of the flow. It starts as ChooseIcon in Start and is changed by OnEnable, the
    /// OnGUI buttons, GoBack and the upload handler.
    /// </summary>
    UploadTeamIconStages stage;
    Texture2D teamIconTexture;
    /// <summary>
    /// JPEG bytes of teamIconTexture that are sent on upload; they are set together with the
    /// texture in OnEnable.
    /// </summary>
    byte[] teamIconImageBytes;

    public override TextAnchor TitleAlignment
    {
        get
        {
            return TextAnchor.MiddleCenter;
        }
    }

    void Start()
    {
        base.Start();
        apiClient.UploadTeamIconEvent += ApiClient_UploadTeamIconEvent;
        stage = UploadTeamIconStages.ChooseIcon;
    }

    protected override void WebStart()
    {
        try
        {
            // Runs once the web client is ready and deletes the cached list item images directory;
            // a failure is only logged.
            SpritePackages.DeleteDirectoryRecursive(Paths.ListItemImagesCachePath);
        }
        catch (System.Exception ex) { Debug.Log(ex); }
    }

    void OnEnable()
    {
        try
        {
            if (stage == UploadTeamIconStages.ChooseIcon)
            {
                if (!string.IsNullOrEmpty(NavigationController.TempParams.LoadedTextureName) && NavigationController.TempParams.LoadedTexture != null)
                {
                    try
                    {
                        if (teamIconTexture != null)
                        {
                            // The previous icon texture is destroyed before the new one replaces
                            // it. This menu owns the texture from here until OnDestroy or the next
                            // pick.
                            Destroy(teamIconTexture);
                            teamIconTexture = null;
                        }
                        teamIconTexture = NavigationController.TempParams.LoadedTexture;

                        // Quality 100 is the highest JPEG quality Unity accepts.
                        teamIconImageBytes = teamIconTexture.EncodeToJPG(100);

                        stage = UploadTeamIconStages.PreviewIcon;
                    }
                    catch (System.Exception ex) { Debug.Log(ex); }
                }
            }
        }
        catch (System.Exception ex) { Debug.Log(ex); }

        // Cleared on every enable, whatever the stage. A picked image is therefore consumed once,
        // and one arriving outside ChooseIcon is dropped.
        NavigationController.TempParams.LoadedTextureName = null;
        NavigationController.TempParams.LoadedTexture = null;

    }

    void OnDestroy()
    {
        try
        {
            if (apiClient != null)
            {
                apiClient.UploadTeamIconEvent -= ApiClient_UploadTeamIconEvent;
            }
            if (teamIconTexture != null)
            {
                Destroy(teamIconTexture);
            }
            base.OnDestroy();
        }
        catch (System.Exception ex) { Debug.Log(ex); }
    }
    void OnGUI()
    {
        try
        {
            if (ShowBackIconButton())
            {
                GoBack();
            }

            ShowTitleLabelMultiline("Change Icon of " + team.Name);

            float vp = 0.05f; // top margin
            // Each row takes 24% of the screen height, so content starts at 0.05 + 0.24 = 0.29 of
            // the height.
            float vStep = 0.20f + 0.04f;
            vp += vStep;
            float w = UIUtils.dialogButtonWidth;
            float sx = (Screen.width - w) / 2;
            float h = UIUtils.dialogButtonHeight;

            if (apiClientInitError)
            {
                GUI.Label(new Rect(0, Screen.height * 0.40f, Screen.width, UIUtils.dialogButtonHeight), statusMessage, UIUtils.LabelStyleCenteredWhite);
            }

            // Until the client is initialized, only the status labels are drawn and the stage
            // controls are skipped.
            if (!apiClientInitialized)
            {
                GUI.Label(new Rect(0, Screen.height * 0.40f, Screen.width, UIUtils.dialogButtonHeight), "Loading...", UIUtils.LabelStyleCenteredWhite);
                return;
            }

            switch (stage)
            {
                case UploadTeamIconStages.ChooseIcon:
                    if (GUI.Button(new Rect(sx, vp * Screen.height, w, h), "Choose Picture for Icon", UIUtils.ButtonStyle))
                    {
                        CustomImagePicker.Show(this, false);
                    }
                    vp += vStep;
                    break;
                case UploadTeamIconStages.PreviewIcon:
                    if (teamIconTexture != null)
                    {
                        GUI.DrawTexture(new Rect(sx, vp * Screen.height, w, w), teamIconTexture, ScaleMode.ScaleToFit);

                        // The button sits below the square preview, which is w tall, plus one
                        // margin.
                        if (GUI.Button(new Rect(sx, vp * Screen.height + w + UIUtils.dialogMargin, w, h), "Upload", UIUtils.ButtonStyle))
                        {
                            apiClient.UploadTeamIconAsync(team.Id, teamIconImageBytes);
                            stage = UploadTeamIconStages.UploadIcon;
                        }
                    }
                    else
                    {
                        GUI.Label(new Rect(sx, vp * Screen.height, w, h), "No image", UIUtils.LabelStyleCenteredWhite);
                    }
                    break;
                case UploadTeamIconStages.UploadIcon:
                    GUI.Label(new Rect(sx, vp * Screen.height, w, h), "Uploading...", UIUtils.LabelStyleCenteredWhite);
                    break;
                case UploadTeamIconStages.FinishedSuccess:
                    GUI.Label(new Rect(sx, vp * Screen.height, w, h), "Success", UIUtils.LabelStyleCenteredWhite);
                    if (GUI.Button(new Rect(sx, vp * Screen.height + w + UIUtils.dialogMargin, w, h), "Done", UIUtils.ButtonStyle))
                    {
                        DefaultGoBack();
                    }
                    break;
                case UploadTeamIconStages.FinishedError:
                    GUI.Label(new Rect(sx, vp * Screen.height, w, h), "Upload failed", UIUtils.LabelStyleCenteredWhite);
                    if (GUI.Button(new Rect(sx, vp * Screen.height + w + UIUtils.dialogMargin, w, h), "Try Again", UIUtils.ButtonStyle))
                    {
                        stage = UploadTeamIconStages.ChooseIcon;
                    }
                    break;
            }
        }
        catch (System.Exception ex) { Debug.Log(ex); }
    }

    /// <summary>
    /// Back from the preview, or from an upload in progress, returns to choosing. The upload
    /// request is not withdrawn, so its reply can still move the stage to a finished state. From
    /// any other stage the menu is left.
    /// </summary>
    void GoBack()
    {
        switch (stage)
        {
            case UploadTeamIconStages.ChooseIcon:
                DefaultGoBack();
                break;
            case UploadTeamIconStages.PreviewIcon:
                stage = UploadTeamIconStages.ChooseIcon;
                break;
            case UploadTeamIconStages.UploadIcon:
                stage = UploadTeamIconStages.ChooseIcon;
                break;
            case UploadTeamIconStages.FinishedSuccess:
            case UploadTeamIconStages.FinishedError:
                DefaultGoBack();
                break;
        }
    }

    /// <summary>
    /// When no token is held, only authentication is started; the stage moves to UploadIcon either
    /// way.
    /// </summary>
    void UploadIcon()
    {
        if (string.IsNullOrEmpty(ApiClient.Token))
        {
            apiClient.AuthenticateLocalUser(this);
        }
        else
        {
            apiClient.UploadTeamIconAsync(team.Id, teamIconImageBytes);
        }
        stage = UploadTeamIconStages.UploadIcon;
    }

    void ApiClient_UploadTeamIconEvent(object resp, string error, object userObject)
    {
        try
        {
            // Any reply that is not an UploadTeamIconResponse, null included, is treated as a
            // failure, and its error text is kept in statusMessage.
            var response = resp as UploadTeamIconResponse;
            if (response != null)
            {
                stage = UploadTeamIconStages.FinishedSuccess;
            }
            else
            {
                stage = UploadTeamIconStages.FinishedError;
                statusMessage = error;
            }
        }
        catch (System.Exception ex) { Debug.Log(ex); }
    }
}
