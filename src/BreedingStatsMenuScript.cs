/*
 * Shows a horse-of-the-week statistics screen. On start it takes an ApiClient from the same
 * GameObject, subscribes to its events and requests breeding stats, logging in first when no token
 * is stored. When the stats arrive it loads preview pictures for the most expensive and most
 * popular horses, from the image cache or else from the API. OnGUI draws totals, the two pictures
 * with captions and two day-based charts from the fields the event handlers fill. Textures created
 * here are destroyed when no slot takes them or when the script is destroyed.
 */
using UnityEngine;
using System;

public class BreedingStatsMenuScript :  MenuScriptBase 
{
    private ApiClient apiClient;
    /// <summary>
    /// Stays null until the stats response arrives. OnGUI draws the statistics only once it is set,
    /// and AssignOrDestroyPreviewTexture reads its horse ids.
    /// </summary>
    private EvviTor.GetBreedingStatsResponse stats;
    /// <summary>
    /// Shown at the bottom of the screen while non-empty. It is replaced by an error text on
    /// failure and cleared to empty on success.
    /// </summary>
    private string statusMessage = "Loading...";
    /// <summary>
    /// Owned by this script and destroyed in OnDestroy. It may reference the same texture as the
    /// other field when one horse is both the most popular and the most expensive.
    /// </summary>
    private Texture2D mostPopularHorseOfTheWeekTexture;
    private Texture2D mostExpensiveHorseOfTheWeekTexture;

    public BreedingStatsMenuScript() : base() {}

    // Use this for initialization
    void Start () 
    {
        base.Start();

        // Reuses an ApiClient already on this GameObject and adds one only if none exists.
        this.apiClient = this.gameObject.GetComponent<ApiClient>();
        if (this.apiClient == null)
        {
            this.apiClient = this.gameObject.AddComponent<ApiClient>();
        }

        // The handlers are attached before any request goes out, so no response event can be
        // missed.
        this.apiClient.LoginEvent += new ApiClient.ApiEventHandler(this.HandleLoginEvent);
        this.apiClient.GetBreedingStatsEvent += new ApiClient.ApiEventHandler(ApiClient_GetBreedingStatsEvent);
        this.apiClient.GetHorsePreviewPictureEvent += new ApiClient.ApiEventHandler(HandleGetHorsePreviewPictureEvent);

        // Without a token, authentication comes first, and HandleLoginEvent requests the stats
        // once it succeeds.
        if (string.IsNullOrEmpty(ApiClient.Token))
        {
            apiClient.AuthenticateLocalUser(this);
        }
        else
        {
            this.apiClient.GetBreedingStatsAsync();
        }
    }

    void OnDestroy()
    {
        base.OnDestroy();

        try
        {
            if (this.apiClient != null)
            {
                // Removing a new delegate for the same method and target detaches the one added in
                // Start, because delegates compare by target and method.
                this.apiClient.LoginEvent -= new ApiClient.ApiEventHandler(this.HandleLoginEvent);
                this.apiClient.GetBreedingStatsEvent -= new ApiClient.ApiEventHandler(ApiClient_GetBreedingStatsEvent);
                this.apiClient.GetHorsePreviewPictureEvent -= new ApiClient.ApiEventHandler(HandleGetHorsePreviewPictureEvent);
            }
            // Textures created at runtime are not freed with the script, so both are destroyed
            // explicitly.
            if (this.mostPopularHorseOfTheWeekTexture != null)
            {
                Destroy(mostPopularHorseOfTheWeekTexture);
                this.mostPopularHorseOfTheWeekTexture = null;
            }
            if (this.mostExpensiveHorseOfTheWeekTexture != null)
            {
                Destroy(mostExpensiveHorseOfTheWeekTexture);
                this.mostExpensiveHorseOfTheWeekTexture = null;
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    public override TextAnchor TitleAlignment 
    {
        get
        {
            return TextAnchor.MiddleCenter;
        }
    }

    void HandleLoginEvent(object resp, string error, object userObject)
    {
        try
        {
            // A non-null response counts as success. Anything else puts the error text in place of
            // "Loading...".
            if (resp != null)
            {
                this.apiClient.GetBreedingStatsAsync();
            }
            else
            {
                this.statusMessage = error;
                Debug.Log(error);
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    void ApiClient_GetBreedingStatsEvent(object resp, string error, object userObject)
    {
        try
        { 
            EvviTor.GetBreedingStatsResponse r = resp as EvviTor.GetBreedingStatsResponse;

            if (r != null)
            {
                this.stats = r;
                // The popular horse's preview is requested only when its id differs. When the ids
                // are equal, the one texture fills both slots in AssignOrDestroyPreviewTexture.
                this.GetHorsePreview(this.stats.MostExpensiveHorseOfTheWeekId);
                if (!string.Equals(this.stats.MostExpensiveHorseOfTheWeekId, this.stats.MostPopularHorseOfTheWeekId))
                {
                    this.GetHorsePreview(this.stats.MostPopularHorseOfTheWeekId);
                }
                this.statusMessage = string.Empty;
            }
            else
            {
                this.statusMessage = error;
                Debug.Log(error);
            }
        }
        catch(Exception ex)
        {
            Debug.Log(ex);
        }
    }

    // Update is called once per frame
    void Update ()
    {
        
    }

    void OnGUI ()
    {
        try
        {
            this.ShowTitleLabel("Horse of the week");

            if (this.stats != null)
            {
                float margin = UIUtils.dialogMargin;
                // The content area is 87% of the smaller screen side and is centered horizontally.
                // On a 1920×1080 screen the width is 939.6 and left is 490.2, and drawing starts
                // at 20% of the height.
                float width = Mathf.Min(((float)Screen.width) * 0.87f, ((float)Screen.height) * 0.87f);
                float left = (((float)Screen.width) - width) / 2f;
                float bottom = ((float)Screen.height) * 0.2f;

                float lineHeight = UIUtils.dialogButtonHeight * 0.75f;

                GUI.Label(new Rect(left, bottom, width, UIUtils.dialogButtonHeight), string.Format ("Total Sales In Coins: {0:n0}", this.stats.TotalTurnover), UIUtils.LabelStyleCenteredWhite );
                bottom += lineHeight;
                GUI.Label(new Rect(left, bottom, width, UIUtils.dialogButtonHeight), string.Format ("Number of Sales: {0:n0}", this.stats.TotalNumberOfSales), UIUtils.LabelStyleCenteredWhite );
                bottom += lineHeight;
                GUI.Label(new Rect(left, bottom, width, UIUtils.dialogButtonHeight), string.Format ("Horses: {0:n0}   Contests: {1:n0}   Likes: {2:n0} ", this.stats.TotalNumberOfHorses, this.stats.TotalNumberOfContests, this.stats.TotalNumberOfLikes), UIUtils.LabelStyleCenteredWhite );
                bottom += lineHeight * 1.5f;

                // The two previews sit side by side with one margin between them.
                float previewerWidth = width / 2f - margin / 2f;
                // ratio: 1.6:1

                float previewerHeight = previewerWidth / 1.62f;

                if (this.mostPopularHorseOfTheWeekTexture != null)
                {
                    GUI.DrawTexture(new Rect(left, bottom, previewerWidth, previewerHeight), this.mostPopularHorseOfTheWeekTexture);
                }

                     
                if (this.mostExpensiveHorseOfTheWeekTexture != null)
                {
                    GUI.DrawTexture(new Rect(left + previewerWidth + margin, bottom, previewerWidth, previewerHeight), this.mostExpensiveHorseOfTheWeekTexture);
                }

                bottom += previewerHeight;

                // The popular horse goes on the left and the expensive one on the right, matching
                // the textures above. Each caption is three lines tall.
                GUI.Label(new Rect(left, bottom, width / 2f - margin / 2f, UIUtils.dialogButtonHeight * 3), string.Format ("{0}\nowned by {1}\n{2} votes", this.stats.MostPopularHorseOfTheWeekName, this.stats.MostPopularHorseOfTheWeekOwnerName, this.stats.MostPopularHorseOfTheWeekNumVotes),  UIUtils.LabelStyleCenteredWhite);
                GUI.Label(new Rect(left + width / 2f + margin, bottom, width / 2f - margin / 2f, UIUtils.dialogButtonHeight * 3), string.Format ("{0}\nowned by {1}\n{2:n0} coins", this.stats.MostExpensiveHorseOfTheWeekName, this.stats.MostExpensiveHorseOfTheWeekOwnerName, this.stats.MostExpensiveHorseOfTheWeekPriceSold),  UIUtils.LabelStyleCenteredWhite);
    
                bottom += UIUtils.dialogButtonHeight * 3;

                    // The charts take the remaining height, down to four margins above the bottom
                    // of the screen.
                    ChartUtils.DrawDateBasedChart(new Rect(left, bottom, width/2f - 2f * margin, (float)Screen.height - bottom - 4f * margin), this.stats.ContestVoteByDay, 1);
                    ChartUtils.DrawDateBasedChart(new Rect(left + width/2f + 4f * margin, bottom, width/2f - 2f * margin, (float)Screen.height - bottom - 4f * margin), this.stats.HorseSalesByDay, 1);
    

                
            }
            if (!string.IsNullOrEmpty(this.statusMessage))
            {
                GUI.Label(new Rect(0f, ((float)Screen.height) * 0.85f, Screen.width, UIUtils.dialogButtonHeight), this.statusMessage, UIUtils.LabelStyleCenteredWhite );
            }

            if (ShowBackIconButton())
            {
                this.DefaultGoBack();
            }
        }
        catch(Exception ex)
        {
            Debug.Log(ex);
        }
    }

    void GetHorsePreview(string horseIdString)
    {
        // A null or malformed id throws here, and the try block in ApiClient_GetBreedingStatsEvent
        // catches it. An id equal to Guid.Empty requests no preview.
        System.Guid guid = new System.Guid(horseIdString);
        if (guid != System.Guid.Empty)
        {
            Texture2D t = null;

            // First try to get an existing cached image
            try
            {
                // A cache failure is logged and treated as a miss, so the code falls through to
                // the API request.
                t = LoadCachedImage(ListItemImageTypes.HorsePreviewPicture, guid.ToString ());
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
            }

            if (t == null)
            {
                // The raw id string travels as the user object so the response handler knows which
                // horse the picture belongs to.
                this.apiClient.GetHorsePreviewPictureAsync(guid, horseIdString);
            } 
            else
            {
                AssignOrDestroyPreviewTexture(t, horseIdString);
            }
        }
    }

    void HandleGetHorsePreviewPictureEvent(object resp, string error, object userObject)
    {
        try
        {
            EvviTor.GetHorsePreviewPictureResponse r = resp as EvviTor.GetHorsePreviewPictureResponse;
            // Responses without the id string are ignored. A response with no picture is dropped
            // without logging, while a null response logs the error.
            string horseIdString = userObject as string;

            if (horseIdString != null)
            {
                if (r != null)
                {
                    if (r.PreviewPicture != null)
                    {
                        Texture2D t = ListItemsMenuUtils.CreatePreviewTexture(r.PreviewPicture);

                        try
                        {
                            // A caching failure is logged but does not stop the texture from being
                            // used.
                            SaveCachedImageAsync(ListItemImageTypes.HorsePreviewPicture, horseIdString, r.PreviewPicture);
                        }
                        catch (Exception ex)
                        {
                            Debug.Log(ex);
                        }
                        AssignOrDestroyPreviewTexture(t, horseIdString);
                    }
                }
                else
                {
                    Debug.Log (error);
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    /// <summary>
    /// Fills each empty slot whose horse id matches, so with equal ids both slots get the same
    /// texture. A texture that matches no empty slot, such as one from a repeated response, is
    /// destroyed so it does not leak. This relies on stats being set, which holds because previews
    /// are requested only after the stats arrive.
    /// </summary>
    void AssignOrDestroyPreviewTexture (Texture2D t, string horseIdString)
    {
        bool wasAssigned = false;

        if (this.mostExpensiveHorseOfTheWeekTexture == null && string.Equals (horseIdString, this.stats.MostExpensiveHorseOfTheWeekId))
        {
            this.mostExpensiveHorseOfTheWeekTexture = t;
            wasAssigned = true;
        }
        if (this.mostPopularHorseOfTheWeekTexture == null && string.Equals (horseIdString, this.stats.MostPopularHorseOfTheWeekId))
        {
            this.mostPopularHorseOfTheWeekTexture = t;
            wasAssigned = true;
        }

        if (!wasAssigned)
        {
            Destroy(t);
        }
    }
}
