/*
 * Shows a paged grid of the user's sport horses, fetched from a web API, and lets the user add one
 * to the local paddock or refresh it there. After one frame it maps the GUID of each stored animal
 * pedigree to its local name, then either authenticates or requests the current page; the login,
 * horse-list, horse-data and animal-saved events drive everything after that. The list reply
 * rebuilds the preview textures one per frame, and OnGUI draws them. Pressing the edit button
 * downloads the full horse data and saves it under a local name. When the save event arrives, the
 * horse is added to the scene config and herd, and this component destroys itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ListSportHorsesMenuScript : ListItemsScriptBase
{
	/// <summary>
	/// Pairs a preview texture, which this script creates and later destroys in ClearListItems,
	/// with the API record it was built from.
	/// </summary>
	private class ListItemWithPreview
	{
        public Texture2D previewTexture = null;
        public EvviTor.HorseData horseData = null;

        public ListItemWithPreview()
        {}

        public ListItemWithPreview(Texture2D previewTexture, EvviTor.HorseData horseData)
        {
            this.previewTexture = previewTexture;
            this.horseData = horseData;
        }
	}

    /// <summary>
    /// Holds only the current page's horses, so index 0 is always the first cell of the grid.
    /// </summary>
    private List<ListItemWithPreview> items = null;
    private ListItemWithPreview selectedItem = null;

    /// <summary>
    /// Set when the edit button is pressed and cleared on a failed horse-data reply or after the
    /// save handler runs; while it is set, taps on cells are ignored and the button reads
    /// "Transferring...".
    /// </summary>
    private bool downloadHorseInProgress = false;
    /// <summary>
    /// Becomes true once a token exists or a login reply arrives, whether it succeeded or failed;
    /// the empty-list prompt waits for it.
    /// </summary>
    private bool authenticationFinished = false;

    /// <summary>
    /// Keys are GUIDs of horses already stored locally, and values are their local animal names;
    /// this drives the "In paddock" tag, the choice between Refresh and Add, and the name reused on
    /// save.
    /// </summary>
    private Dictionary<Guid, string> horseIdsAndNamesDictionary = new Dictionary<Guid, string>();

    /// <summary>
    /// Shown in place of the edit button while nothing is selected.
    /// </summary>
    private string smallStatusMessage = string.Empty;



    protected override int WEB_NUM_ITEMS_PER_PAGE
    {
        // Page size equals the grid's cell count, so one page exactly fills the grid: 3x2=6 on
        // narrower screens and 2x2=4 on wider ones.
        get { return NumRows * NumColumns; }
    }

    /// <summary>
    /// An aspect ratio below 1.45 gives 3 rows; for example, 1024x768 (1.33) gives 3 rows, while
    /// 1920x1080 (1.78) gives 2, which also shrinks the page size.
    /// </summary>
    private int NumRows { get { return (Screen.width / (1f * Screen.height) < 1.45f) ? 3 : 2; } }
    private int NumColumns { get { return 2; } }

    protected Rect DialogRect
    {
        get
        {
            // The dialog is centered at 82% width and 88% height; for example, a 1000x800 screen
            // gives w=820, h=704, x=90, y=48.
            float h = Screen.height * 0.88f;
            float w = Screen.width * 0.82f;
            float x = (Screen.width - w) / 2;
            float y = (Screen.height - h) / 2;
            Rect rect = new Rect(x, y, w, h);
            return rect;
        }
    }

    protected float ArrowWH
    {
        // The arrow's side length scales with the dialog height by the inherited vStep factor.
        get { return vStep * DialogRect.height; }
    }

    protected Rect ItemsRect
    {
        get
        {
            Rect dlgRect = DialogRect;
            // Leaves one button row plus a margin free at the bottom, and insets the item area by
            // one arrow width on each side.
            float h = dlgRect.height - UIUtils.dialogButtonHeight - UIUtils.dialogMargin;

            Rect itemsRect = new Rect(dlgRect.x + ArrowWH, dlgRect.y, dlgRect.width - 2 * ArrowWH, h);
            return itemsRect;
        }
    }

    protected override Rect LeftArrowRect
    {
        get
        {
            // Both arrows sit four margins outside the item area, at 40% of the dialog height.
            Rect rect = new Rect(ItemsRect.x - ArrowWH - 4 * UIUtils.dialogMargin, DialogRect.y + 0.4f * DialogRect.height, ArrowWH, ArrowWH);
            return rect;
        }
    }

    protected override Rect RightArrowRect
    {
        get
        {
            Rect rect = new Rect(ItemsRect.xMax + 4 * UIUtils.dialogMargin, DialogRect.y + 0.4f * DialogRect.height, ArrowWH, ArrowWH);
            return rect;
        }
    }

    private int NumListItems
    {
        // Treats a null list as empty so that OnGUI can run before Start has created it.
        get { return items == null ? 0 : items.Count; }
    }

    private void Start()
    {
        base.Start();

        // These subscriptions are removed in OnDestroy; the static AnimalFactory event is removed
        // there without a null check.
        apiClient.LoginEvent += HandleLoginEvent;
        apiClient.GetMySportHorsesEvent += HandleGetMySportHorsesEvent;
        apiClient.GetHorseDataEvent += HandleGetHorseDataEvent;
        AnimalFactory.AnimalSavedEvent += HandleAnimalSavedEvent;

        items = new List<ListItemWithPreview>();

        // Enables the camera's snapshot script at vertical position 2; OnDestroy asks a paddock
        // parent menu to show its zoom and snapshot scripts again.
        TakeSnapshotScript snapshotScript = Camera.main.transform.GetComponent<TakeSnapshotScript>();
        if (snapshotScript != null)
        {
            snapshotScript.verticalPosition = 2f;
            snapshotScript.enabled = true;
        }

        sortType = SortTypes.Id;

        // Loading runs in a coroutine, so pedigree reading and the first request start a frame
        // after Start.
        StartCoroutine(DelayedStartActionsCoroutine());

        statusMessage = string.Empty;
    }

    private void OnDestroy()
    {
        // Stopping coroutines first keeps a preview-building coroutine from adding textures after
        // ClearListItems has released them.
        StopAllCoroutines();

        if (apiClient != null)
        {
            apiClient.LoginEvent -= HandleLoginEvent;
            apiClient.GetMySportHorsesEvent -= HandleGetMySportHorsesEvent;
            apiClient.GetHorseDataEvent -= HandleGetHorseDataEvent;
        }

        AnimalFactory.AnimalSavedEvent -= HandleAnimalSavedEvent;
        ClearListItems();

        PaddockMenuScript pms = parentScript as PaddockMenuScript;
        if (pms != null)
        {
            pms.ShowZoomAndSnapshotScripts();
        }
        base.OnDestroy();
    }

    private IEnumerator DelayedStartActionsCoroutine()
    {
        yield return null;

        List<string> allAnimalNames = SpritePackages.AnimalNames;
        foreach (string animalName in allAnimalNames)
        {
            // Each pedigree is read in its own try block, so a failing animal is only logged;
            // Dictionary.Add throws on a repeated GUID, which keeps the first name seen.
            try
            {
                Pedigree pedigree = SpritePackages.LoadAnimalPedigree(animalName);
                horseIdsAndNamesDictionary.Add(pedigree.guid, pedigree.name);
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
            }
        }
        yield return null;

        try
        {
            // Runs only after the dictionary is filled, because the listing request sends its
            // keys.
            LoadListItems();
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
        yield return null;
    }

    /// <summary>
    /// Destroys each preview texture explicitly, since Unity textures are not freed with the list,
    /// then empties the list and drops the selection.
    /// </summary>
    private void ClearListItems()
    {
        try
        {
            selectedItem = null;

            if (items != null)
            {
                foreach (ListItemWithPreview item in items)
                {
                    try
                    {
                        if (item.previewTexture != null)
                        {
                            Destroy(item.previewTexture);
                            item.previewTexture = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.Log(ex);
                    }
                }
                items.Clear();
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    protected override void OnParentalControlSolved()
    {
        DefaultGoBack();
    }

    void OnGUI()
    {
        try
        {
            // While parental control is active it replaces the whole UI; solving it goes back
            // through OnParentalControlSolved.
            if (ParentalControlMode)
            {
                ShowParentalControl();
                return;
            }

            float statusFontSize = Screen.height * 0.065f;

            // The empty-state prompt needs authentication settled and no pending request, so it
            // does not appear while loading.
            if (authenticationFinished && items != null && items.Count == 0 && downloadInProgress == false)
            {
                GUI.Label(new Rect(0f, 0.45f * Screen.height, Screen.width, UIUtils.dialogButtonHeight * 3f), "Make your new foals \nsport horses in Jumpy Horse Breeding\nand they will appear here!", UIUtils.LabelStyleCenteredWhite);
                if (ShowIconButtonCentered(Screen.width * 0.5f, Screen.height * 0.3f, 2f, "BreedingGUISkin/IconBreedingRounded"))
                {
                    OpenURLwithParentalControls(App.BreedingDownloadUrl);
                }
            }
            else
            {
                DrawArrowsAndStatusMessage(items != null && items.Count > 0);

                int numItemsPerRow = NumColumns;
                float itemW = ItemsRect.width / numItemsPerRow;
                float itemH = ItemsRect.height / NumRows;
                // The outer bound WEB_NUM_ITEMS_PER_PAGE / NumColumns equals NumRows.
                for (int i = 0; i < WEB_NUM_ITEMS_PER_PAGE / numItemsPerRow; i++)
                {
                    for (int j = 0; j < numItemsPerRow; j++)
                    {
                        int listItemIndex = i * numItemsPerRow + j;
                        if (listItemIndex >= NumListItems)
                        {
                            // This break leaves only the inner loop; later rows then break on
                            // their first cell.
                            break;
                        }

                        ListItemWithPreview listItem = items[listItemIndex];

                        Rect itemRect = new Rect(ItemsRect.x + j * itemW, ItemsRect.y + itemH * i, itemW, itemH);
                        if (listItem.previewTexture != null)
                        {
                            GUI.DrawTexture(itemRect, listItem.previewTexture, ScaleMode.ScaleAndCrop);
                        }
                        GUI.Label(new Rect(itemRect.x + UIUtils.dialogMargin * 3, itemRect.y + UIUtils.dialogMargin, itemRect.width, UIUtils.dialogButtonHeight), listItem.horseData.HorseName, UIUtils.LabelStyleWhite);
                        // The HorseId string is parsed into a Guid every frame to look it up in
                        // the local map.
                        if (horseIdsAndNamesDictionary.ContainsKey(new Guid(listItem.horseData.HorseId)))
                        {
                            GUI.Label(new Rect(itemRect.x + UIUtils.dialogMargin * 3, itemRect.yMax - UIUtils.dialogButtonHeight * 0.8f, itemRect.width, UIUtils.dialogButtonHeight), "In paddock", UIUtils.LabelStyleWhite);
                        }

                        if (listItem == selectedItem)
                        {
                            UIUtils.DrawWhiteBorder(itemRect, 2);
                        }
                        // An invisible button drawn over the whole cell catches the tap after the
                        // texture and labels are drawn.
                        if (GUI.Button(itemRect, string.Empty, UIUtils.InvisibleButtonStyle)) // in Web, items are PER PAGE
                        {
                            if (downloadHorseInProgress == false)
                            {
                                selectedItem = listItem;
                                OnListItemSelected(listItem);
                            }
                        }
                    }
                }

                if (downloadInProgress)
                {
                    smallStatusMessage = "Loading...";
                }
                else
                {
                    // With no items, the previous message is kept, such as "End of results".
                    if (items.Count > 0)
                    {
                        smallStatusMessage = "Tap horse to add to paddock";
                    }
                }

                float buttonW = ItemsRect.width / 2.0f - UIUtils.dialogMargin;
                Rect buttonRect = new Rect(ItemsRect.x + (ItemsRect.width - buttonW) / 2, 0.9f * Screen.height, buttonW, statusFontSize);

                if (selectedItem != null)
                {
                    string editButtonTitle = EditButtonTitle;
                    if (string.IsNullOrEmpty(editButtonTitle) == false)
                    {
                        if (GUI.Button(buttonRect, editButtonTitle, UIUtils.BreedingButtonStyle))
                        {
                            OnEditButtonPressed();
                        }
                    }
                }
                else
                {
                    GUI.Label(buttonRect, smallStatusMessage, UIUtils.LabelStyleCenteredWhite);
                }

                if(downloadInProgress == false)
                {
                    if (items != null && items.Count > 0)
                    {
                        // Shows the absolute range of the page; for example, page index 1 with 6
                        // per page and 4 items reads "7 - 10".
                        GUI.Label(new Rect(ItemsRect.x, buttonRect.y + UIUtils.dialogMargin, ItemsRect.width, UIUtils.dialogButtonHeight), string.Format("{0} - {1}", webPageIndex * WEB_NUM_ITEMS_PER_PAGE + 1, webPageIndex * WEB_NUM_ITEMS_PER_PAGE + items.Count), UIUtils.LabelStyleRightWhite);
                    }
                }

            }

            if (ShowBackIconButton())
            {
                DefaultGoBack();
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    protected override void LoadListItems()
    {
        try
        {
            // Without a token it logs in, passing this type's name as the user object so
            // HandleLoginEvent can recognize its own reply; with a token it requests the list at
            // once.
            if(string.IsNullOrEmpty(ApiClient.Token))
            {
                statusMessage = "Authenticating...";
                apiClient.AuthenticateLocalUser(this.GetType().ToString());
            }
            else
            {
                LoadWebListItems();
                authenticationFinished = true;
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    private void LoadWebListItems()
    {   
        // The filter takes its page index, search string and sort from the inherited list state.
        EvviTor.ResultSetFilter filter = new EvviTor.ResultSetFilter();
        filter.NumRowsPerPage = WEB_NUM_ITEMS_PER_PAGE;
        filter.PageIndex = webPageIndex;
        filter.SearchString = searchString;
        filter.SortType = (int)sortType;

        // The local horse GUIDs are sent with the request, and the reply arrives through
        // HandleGetMySportHorsesEvent.
        apiClient.GetMySportHorsesInfoAsync(horseIdsAndNamesDictionary.Keys, true, filter);
        statusMessage = TextManager.GetText("Loading...");

        // Cleared at the end of HandleGetMySportHorsesEventCoroutine, whether the reply succeeded
        // or failed.
        downloadInProgress = true;
    }

    private void HandleLoginEvent(object resp, string error, object userObject)
    {
        try
        {
            // Ignores login replies for other users of the shared API client.
            if (object.Equals(this.GetType().ToString(), userObject) == false)
                return;

            if (resp != null)
            {
                LoadWebListItems();
            }
            else
            {
                statusMessage = error;
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }

        // Set even when the login fails; with no request pending and no items, OnGUI then shows
        // the empty-state prompt.
        authenticationFinished = true;
    }

    private void HandleGetMySportHorsesEvent(object resp, string error, object userObject)
    {
        try
        {
            StartCoroutine(HandleGetMySportHorsesEventCoroutine(resp, error, userObject));
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    /// <summary>
    /// Clears the old page, waits a frame, then builds one preview per frame so that decoding
    /// images does not stall a single frame.
    /// </summary>
    private IEnumerator HandleGetMySportHorsesEventCoroutine(object resp, string error, object userObject)
    {
        statusMessage = string.Empty;
        ClearListItems();
        yield return null;

        EvviTor.GetMySportHorsesInfoResponse response = resp as EvviTor.GetMySportHorsesInfoResponse;
        if (response != null)
        {
            // A short page means there are no more, so the last page is pinned here; for example,
            // 4 results with a page size of 6.
            if (response.SportHorsesInfo.Length < WEB_NUM_ITEMS_PER_PAGE)
            {
                maxPageIndex = webPageIndex;
            }

            List<Guid> horseIds = new List<Guid>();
            foreach (EvviTor.HorseData result in response.SportHorsesInfo)
            {
                try
                {
                    // Starts as a 4x4 placeholder; LoadImage replaces its size with the image's,
                    // and otherwise it is painted gray.
                    Texture2D previewTexture = new Texture2D(4, 4, TextureFormat.RGB24, false, true);
                    bool loaded = false;
                    if (result.PreviewPicture != null && result.PreviewPicture.Length > 0)
                    {
                        previewTexture.LoadImage(result.PreviewPicture);
                        loaded = true;
                    }
                    if (!loaded)
                    {
                        PaintUtils.Paint(previewTexture, Color.gray);
                    }
                    previewTexture.Compress(true);
                    // The second argument makes the texture no longer readable, which drops its
                    // CPU-side copy after upload.
                    previewTexture.Apply(true, true);

                    ListItemWithPreview item = new ListItemWithPreview(previewTexture, result);
                    items.Add(item);
                    horseIds.Add(new Guid(result.HorseId));
                }
                catch (Exception ex)
                {
                    Debug.Log(ex);
                }
                yield return null;
            }

            if(response.SportHorsesInfo.Length == 0)
            {
                // An empty page leaves the grid blank and says so in the small status line.
                smallStatusMessage = "End of results";
            }
        }
        else
        {
            // On failure the API error becomes the main status message.
            statusMessage = error;
        }

        downloadInProgress = false;
    }

    protected string Title
    {
        get { return NavigationController.GameParams.SelectedContest.Title; }
    }

    protected string EditButtonTitle
    {
        get
        {
            // A transfer in progress takes priority over the Refresh or Add wording; with no
            // selection the result is null and no button is drawn.
            if (selectedItem != null)
            {
                if (downloadHorseInProgress)
                {
                    return "Transferring...";
                }
                if (horseIdsAndNamesDictionary.ContainsKey(new Guid(selectedItem.horseData.HorseId)))
                {
                    return "Refresh " + selectedItem.horseData.HorseName + " in paddock";
                }
                return "Add " + selectedItem.horseData.HorseName + " to paddock";
            }
            return null;
        }
    }

    protected void OnEditButtonPressed()
    {
        if (selectedItem != null)
        {
            downloadHorseInProgress = true;
            // Passes a null user object, so HandleGetHorseDataEvent handles every horse-data reply
            // without checking its sender.
            apiClient.GetHorseDataAsync(new Guid(selectedItem.horseData.HorseId), true, null);
        }
    }

    private void HandleGetHorseDataEvent(object resp, string error, object userObject)
    {
        Debug.Log(resp);
        EvviTor.GetHorseDataResponse response = resp as EvviTor.GetHorseDataResponse;
        if (response != null)
        {
            try
            {
                string animalName = null; 
                Guid horseId = new Guid(response.Data.HorseId);
                // A horse already stored keeps its existing local name, so the save replaces that
                // animal.
                if (horseIdsAndNamesDictionary.ContainsKey(horseId))
                {
                    animalName = horseIdsAndNamesDictionary[horseId];
                }
                else
                {
                    animalName = response.Data.HorseName;

                    List<string> animalNames = SpritePackages.AnimalNames;
                    // Appends "New" or "Sport" at random until the name is unused; for example, if
                    // "Star" is taken, it may become "StarSport", then "StarSportNew".
                    while (animalNames.Contains(animalName))
                    {
                        animalName += UnityEngine.Random.value > 0.5f ? "New" : "Sport";
                    }
                }

                // On success downloadHorseInProgress stays set until HandleAnimalSavedEvent runs.
                StartCoroutine(AnimalFactory.SaveAnimal(response.Data, animalName));
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
            }
        }
        else
        {
            statusMessage = error;
            downloadHorseInProgress = false;
        }
    }

    private void HandleAnimalSavedEvent(string animalName)
    {
        try
        {
            // Adds the name to the active scene's saved config only if it is absent, so a refresh
            // does not duplicate it.
            SceneConfig sceneConfig = SpritePackages.LoadSceneConfig(SceneManager.GetActiveScene().name);
            List<string> sceneAnimalNames = new List<string>();
            if (sceneConfig.sceneAnimalNames != null)
            {
                sceneAnimalNames.AddRange(sceneConfig.sceneAnimalNames);
            }
            if (sceneAnimalNames.Contains(animalName) == false)
            {
                sceneAnimalNames.Add(animalName);
                sceneConfig.sceneAnimalNames = sceneAnimalNames.ToArray();
                SpritePackages.SaveSceneConfig(sceneConfig, SceneManager.GetActiveScene().name);
            }

            // Records the selected horse's GUID under the saved name so that later lookups show it
            // as in the paddock.
            if (selectedItem != null && horseIdsAndNamesDictionary.ContainsKey(new Guid(selectedItem.horseData.HorseId)) == false)
            {
                horseIdsAndNamesDictionary.Add(new Guid(selectedItem.horseData.HorseId), animalName);
            }

            // Any herd animal with the same name is removed from the herd list and destroyed
            // before the new one is added, so a refresh replaces it.
            Animal currentHerdAnimal = HerdFactory.GetHerdAnimal(animalName);
            if (currentHerdAnimal != null)
            {
                HerdFactory.herd.Remove(currentHerdAnimal.gameObject);
                AnimalFactory.DestroyAnimal(currentHerdAnimal.gameObject);
                currentHerdAnimal = null;
            }

            //anadeix el nou cavall
            HerdFactory.AddAnimal(animalName);
            GameController.mainGameController.SelectAnimal(animalName);

            // Destroy takes effect later in the frame, so the resets after the try block still
            // run, followed by OnDestroy's cleanup.
            Destroy(this);
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }

        selectedItem = null;
        downloadHorseInProgress = false;
    }

    protected void OnBackButtonPressed()
    {
        DefaultGoBack();
    }

    void OnListItemSelected(ListItemWithPreview listItem)
    {}

}
