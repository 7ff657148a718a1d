/*
 * Lets the player build a custom emoticon by placing a photo under a built-in frame, compositing
 * the two and uploading the result. The state is read off the fields. With no faceTexture, a
 * prompt opens the image picker. With a faceTexture, the photo appears under the frame with zoom
 * buttons, touch panning in Update, and Apply. With a playerEmoticonTexture, the composite appears
 * with Save and Back, and uploadInProgress shows only a sending label. Save uploads PNG bytes; the
 * upload handler pulls a GUID from the response and assigns it to emoticonIndex, and the second
 * handler clears the list image cache and removes the component.
 */
using UnityEngine;
using System;







public class CustomizeEmoticonScript : MonoBehaviour
{
    /// <summary>
    /// Selects both the built-in frame loaded in Start and the emoticon slot the uploaded picture
    /// is assigned to.
    /// </summary>
    public int emoticonIndex;
    public Texture2D emoticonTexture;

    /// <summary>
    /// Owned by this script: it is destroyed when replaced, on Back, and in OnDestroy.
    /// </summary>
    private Texture2D faceTexture;
    private Texture2D emoticonFrameTexture;
    /// <summary>
    /// Recomputed each OnGUI frame while editing. Update reads it for touch hit tests, and Apply
    /// uses it as the photo's placement.
    /// </summary>
    private Rect faceTextureRect;
    private Rect previewRect;
    /// <summary>
    /// The composite produced by Apply; once it is non-null, OnGUI switches to the preview with
    /// Save and Back.
    /// </summary>
    private Texture2D playerEmoticonTexture;
    private bool uploadInProgress = false;
    
    private ApiClient apiClient;
    
    /// <summary>
    /// Multiplier on the photo's drawn size, changed in steps of 0.01 by the zoom buttons.
    /// </summary>
    private float faceTextureScale = 1.0f; 
    private Vector2 faceTexturePan = Vector2.zero;
    /// <summary>
    /// Vector2.zero stands for no previous touch, so the first touch of a drag sets the anchor
    /// without panning.
    /// </summary>
    private Vector2 lastTouchPosition = Vector2.zero;

    /// <summary>
    /// Disabled in Start and re-enabled in OnDestroy while this script is open; Modal reports
    /// whether one is set.
    /// </summary>
    public MonoBehaviour parentScript;
    
    
    
    
    
    void Start() 
    {
        emoticonFrameTexture = Resources.Load(Paths.BuiltInEmoticonPath(emoticonIndex)) as Texture2D;

        // Unlike CreatePublicDiscussionScript, this only looks up the ApiClient on the GameObject
        // and does not add one.
        apiClient = gameObject.GetComponent<ApiClient>();        
        apiClient.UploadPlayerChatPictureEvent += ApiClient_UploadPlayerChatPictureEvent;
        apiClient.SetPlayerEmoticonPictureIdEvent += ApiClient_SetPlayerEmoticonPictureIdEvent;

        if (parentScript != null)
        {
            parentScript.enabled = false;
        }
    }
    
    void OnDestroy() 
    {        
        try 
        {
            StopAllCoroutines();

            // Releases the textures this script created or took over, because Texture2D objects
            // are not freed together with the component.
            if (faceTexture != null)
            {
                UnityEngine.Object.Destroy(faceTexture);
                faceTexture = null;
            }

            if (playerEmoticonTexture != null)
            {
                UnityEngine.Object.Destroy(playerEmoticonTexture);
                playerEmoticonTexture = null;
            }
            
            if (apiClient != null)
            {
                apiClient.SetPlayerEmoticonPictureIdEvent -= ApiClient_SetPlayerEmoticonPictureIdEvent;
                apiClient.UploadPlayerChatPictureEvent -= ApiClient_UploadPlayerChatPictureEvent;
            }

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
    
    void OnEnable() 
    {        
        try 
        {
            // A texture is taken only when both a name and a texture were left in TempParams. It
            // becomes the new face photo, and any previous photo is destroyed.
            if (!string.IsNullOrEmpty(NavigationController.TempParams.LoadedTextureName) && NavigationController.TempParams.LoadedTexture != null)
            {
                try
                {
                    var textureName = NavigationController.TempParams.LoadedTextureName;
                    if (faceTexture != null)
                    {
                        UnityEngine.Object.Destroy(faceTexture);
                        faceTexture = null;
                    }
                    
                    faceTexture = NavigationController.TempParams.LoadedTexture;
                }
                catch (System.Exception e)
                {
                    Debug.Log(e);
                }
            }
        } 
        catch (Exception e) 
        {
            Debug.Log(e);
        }
        
        // TempParams is cleared on every enable, whether or not a texture was taken, so the same
        // handover is not picked up twice.
        NavigationController.TempParams.LoadedTextureName = null;
        NavigationController.TempParams.LoadedTexture = null;
    }

    
    /// <summary>
    /// Same width formula as CreatePublicDiscussionScript's panel: a ChatScript fraction of the
    /// screen width minus four dialog margins.
    /// </summary>
    private float Width
    {
        get
        {
            return Screen.width * ChatScript.HorizontalSizeCoeff - 4f * UIUtils.dialogMargin;
        }
    }
    
    void OnGUI()
    {        
        try 
        {        
            GUI.depth = 0;  
                        
            var defaultButtonHeight = Screen.width <= Screen.height? 1.33f * UIUtils.dialogButtonHeight : UIUtils.dialogButtonHeight;
            
            float width = Width;
            float height = Screen.height * ChatScript.VerticalSizeCoeff + UIUtils.dialogMargin * 6 - UIUtils.dialogButtonHeight;
            
            var groupRect = new Rect(
                Screen.width - width - 4f * UIUtils.dialogMargin, 
                UIUtils.dialogButtonHeight,
                width,
                height);   
            
            var infoLabelRect = new Rect(
                groupRect.x, 
                groupRect.y + UIUtils.dialogButtonHeight + UIUtils.dialogMargin, 
                groupRect.width, 
                UIUtils.dialogButtonHeight * 2);
            
            // The square preview side is 90% of the panel's smaller side, minus the label height
            // and two button heights. The square is then centered horizontally under the label.
            var size = Mathf.Min(groupRect.width, groupRect.height) * 0.9f - infoLabelRect.height - 2f * UIUtils.dialogButtonHeight;
            previewRect = new Rect(
                (groupRect.x) + (groupRect.width - size) / 2, 
                infoLabelRect.yMax + UIUtils.dialogMargin, 
                size, 
                size);                 
            
                                   
            // While uploading, every control is hidden, including the close button, until a
            // handler clears the flag.
            if (uploadInProgress)
            {
                GUI.Label(infoLabelRect, "Sending emoticon...", UIUtils.LabelStyleCenteredWhite);
                return;
            }
            else if (playerEmoticonTexture == null)
            {
                if (faceTexture == null)
                {
                    if (GUI.Button(infoLabelRect, "Choose photo of your face or the face of your horse expressing the emotion", UIUtils.BreedingButtonStyle)
                        || GUI.Button(previewRect, string.Empty, UIUtils.InvisibleButtonStyle))
                    {
                        if (playerEmoticonTexture != null)
                        {
                            UnityEngine.Object.Destroy(playerEmoticonTexture);
                            playerEmoticonTexture = null;
                        }
                        
						// Returns right away, so nothing else is drawn this frame after control is
						// handed to CustomImagePicker.Show.
						CustomImagePicker.Show(this, false);
                        return;
                    }                   
                }
                else
                {    
                    GUI.Label(infoLabelRect, "Move and zoom the photo to fit", UIUtils.LabelStyleCenteredWhite);
                                    
                    // The photo keeps its aspect ratio: its height is the preview height times the
                    // scale, and its width follows the image ratio. For a 300 px preview and an
                    // 800×600 photo at scale 1 that gives 400×300, centered at an x offset of -50
                    // plus faceTexturePan.
                    var textureSize = new Vector2(
                        previewRect.width * faceTexture.width / (float)faceTexture.height * faceTextureScale,
                        previewRect.height * faceTextureScale);
                    faceTextureRect = new Rect(
                        previewRect.position + (previewRect.size - textureSize)/2 + faceTexturePan, 
                        textureSize);       
                    
                    GUI.DrawTexture(faceTextureRect, faceTexture, ScaleMode.ScaleToFit);                            
                }
                        
                // The frame is drawn after the photo so that it overlays it.
                if (emoticonFrameTexture != null)
                {             
                    GUI.DrawTexture(previewRect, emoticonFrameTexture, ScaleMode.ScaleToFit);
                }
                
                var buttonZoomOutRect = new Rect(
                    groupRect.x, 
                    previewRect.yMax, 
					UIUtils.dialogButtonHeight, 
					UIUtils.dialogButtonHeight);       
                
                var buttonZoomInRect = new Rect(
                    buttonZoomOutRect.xMax + UIUtils.dialogMargin, 
                    previewRect.yMax, 
                    UIUtils.dialogButtonHeight, 
                    UIUtils.dialogButtonHeight);                                    
                
                const float zoomStep = 0.01f;
                
                // RepeatButton returns true on every frame it is held, so a long press zooms
                // continuously. Zooming out only runs while the scale is above 0.01, and zooming
                // in only while it is below 10.
                if (GUI.RepeatButton(buttonZoomOutRect, "-", UIUtils.BreedingButtonStyle) 
                    && faceTextureScale > zoomStep)
                {
                    faceTextureScale -= zoomStep;
                }
                if (GUI.RepeatButton(buttonZoomInRect, "+", UIUtils.BreedingButtonStyle) 
                    && faceTextureScale < 10)
                {
                    faceTextureScale += zoomStep;
                }
                // Apply needs a photo, while the zoom buttons show even without one.
                if (faceTexture != null
                    && GUI.Button(
                            new Rect(
                                groupRect.xMax - UIUtils.dialogButtonWidth, 
                                previewRect.yMax, 
                                UIUtils.dialogButtonWidth, 
                                UIUtils.dialogButtonHeight),
                            "Apply", UIUtils.BreedingButtonStyle))
                {
                    // The composite is made from the photo's on-screen rect relative to the
                    // frame's preview rect, so pan and zoom carry into the result.
                    playerEmoticonTexture = PaintUtils.CreateEmoticonTexture(
                            faceTexture, 
                            faceTextureRect, 
                            emoticonFrameTexture, 
                            previewRect);
                }
            }
            else
            {
                GUI.DrawTexture(previewRect, playerEmoticonTexture, ScaleMode.ScaleToFit);
                
                if (GUI.Button(
                        new Rect(
                            groupRect.xMax - UIUtils.dialogButtonWidth, 
                            previewRect.yMax, 
                            UIUtils.dialogButtonWidth, 
                            UIUtils.dialogButtonHeight),
                        "Save", UIUtils.BreedingButtonStyle))
                {
                    // Set before the request, so the next frame shows only the sending label and
                    // Save is no longer drawn.
                    uploadInProgress = true;
                    apiClient.UploadPlayerChatPictureAsync(playerEmoticonTexture.EncodeToPNG(), null);
                }
                
                if (GUI.Button(
                        new Rect(
                            groupRect.x + UIUtils.dialogMargin, 
                            previewRect.yMax, 
                            UIUtils.dialogButtonWidth, 
                            UIUtils.dialogButtonHeight),
                        "Back", UIUtils.BreedingButtonStyle))
                {
                    // Back discards both the composite and the photo, returning to the prompt
                    // state.
                    if (playerEmoticonTexture != null)
                    {
                        UnityEngine.Object.Destroy(playerEmoticonTexture);
                        playerEmoticonTexture = null;
                    }
                    if (faceTexture != null)
                    {
                        UnityEngine.Object.Destroy(faceTexture);
                        faceTexture = null;
                    }
                }
            }
            
            {
                Rect aabb;
                // The close button is centered on the panel's top-left corner, offset by half of
                // 25 GUI-scaled units.
                var closeButtonRadius = 25f * UIUtils.GUIScale/2;
                if (UIUtils.CloseButton(groupRect.x - closeButtonRadius, groupRect.yMin - closeButtonRadius, out aabb))
                {
                    Destroy(this);
                }
            }
        } 
        catch (Exception e) 
        {
            Debug.Log(e);
        }
    }
    
    void Update()
    {
        // Panning runs only with a photo loaded and exactly one touch; any other touch count
        // resets the drag anchor.
        if (faceTexture != null)
        {
            if (ScreenUtils.GetTouchesCount() == 1)
            {
                var t = ScreenUtils.GetCurrentTouchPosition();
                // Touch y counts from the bottom of the screen, while GUI rects count from the
                // top, so y is flipped before hit testing.
                var touchPosition = new Vector2(t.x, Screen.height - t.y);
                if (faceTextureRect.Contains(touchPosition) || previewRect.Contains(touchPosition))
                {
                    // Adds the movement since the last frame. A touch outside both rects resets
                    // the anchor, so dragging back in does not jump.
                    if (lastTouchPosition != Vector2.zero)
                    {
                        faceTexturePan += touchPosition - lastTouchPosition;
                    }
                
                    lastTouchPosition = touchPosition;
                }
                else
                {
                    lastTouchPosition = Vector2.zero;
                }
            }
            else
            {
                lastTouchPosition = Vector2.zero;
            }
        }
    }
    
    void ApiClient_UploadPlayerChatPictureEvent (object resp, string error, object userObject)
    {     
        var r = resp as EvviTor.UploadPlayerChatPictureResponse;

        if (r != null)
        {
            Debug.Log("Picture for emoticon uploaded " + r.PictureEmbedString);
           
            // The GUID is taken as the text after the first colon in PictureEmbedString, with the
            // closing quote-slash-bracket removed. new Guid throws on text that is not in a GUID
            // format.
            string guidString = r.PictureEmbedString.Substring(r.PictureEmbedString.IndexOf(":")+1).Replace("\"/>", string.Empty);    
            Debug.Log(guidString);
            System.Guid guid = new System.Guid(guidString);
            apiClient.SetPlayerEmoticonPictureId(emoticonIndex, guid);
        }   
        else
        {
            // On failure the flag is cleared so the preview returns. On success it stays set until
            // the assignment response arrives.
            uploadInProgress = false;
        }
    }
    
    void ApiClient_SetPlayerEmoticonPictureIdEvent (object resp, string error, object userObject)
    {     
        var r = resp as EvviTor.SetPlayerEmoticonPictureIdResponse;

        if (r != null)
        {
            Debug.Log("Emoticon picture assigned");
                        
            // Clears the list item image cache directory once the new picture is assigned.
            SpritePackages.DeleteDirectoryRecursive(Paths.ListItemImagesCachePath);
            
            Destroy(this);
        }   
        
        // Also runs on failure, which brings back the preview with Save so the player can retry.
        uploadInProgress = false;
    }
    
    public bool Modal
    {
        get { return parentScript != null; }
    }        
}
