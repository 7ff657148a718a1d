/*
 * An IMGUI dialog that takes the player through getting one horse: confirm, rename if needed, buy
 * it, download and save it locally, move it into a stall or paddock, then upload its pedigree
 * file. Control moves through the private PurchaseHorseStates enum. OnGUI draws the current state
 * and reacts to clicks, while the ApiClient and AnimalFactory event handlers move the state
 * forward when the asynchronous calls finish. The public horse fields must be set before Start,
 * which uses gender and growth to work out where the horse may go. Any failed response leads to
 * PurchaseFailed.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;
using System.Linq;


public class BreedingPurchaseHorseMenuScript : MenuScriptBase
{
    public override TextAnchor TitleAlignment { get { return TextAnchor.MiddleCenter; } }

    /// <summary>
    /// Identity and offer details supplied by whoever opens this menu; horseId and contestId go to
    /// the purchase and download requests, and horseName is the key for the local save and pedigree
    /// lookups.
    /// </summary>
    public Guid horseId;
    public string horseName;
    public Gender gender;
    public float growth;
    public decimal price;
    public long contestId;

    /// <summary>
    /// Maps each scene name to the place names in it that can take this horse; an empty map blocks
    /// the purchase, and ChooseScene takes a scene key and that scene's first place.
    /// </summary>
    private Dictionary<string, List<string>> scenesAndPlacesToMoveHorse = new Dictionary<string, List<string>>();
    private string selectedSceneName;
    private string selectedPlaceName;

    private ApiClient apiClient;

    /// <summary>
    /// Starts at AskPurchase, the enum's first member.
    /// </summary>
    private PurchaseHorseStates purchaseState;
       
    /// <summary>
    /// Error text from the last failed response, shown in the PurchaseFailed state.
    /// </summary>
    private string errorString;

    private enum PurchaseHorseStates
    {
        AskPurchase,
        AskRenameHorse,
        Purchase,
        DownloadHorse,
        ChooseScene,
        ChoosePaddock,
        UpdateHorsePedigreeOnWeb,
        Done,
        PurchaseFailed,
    }

    private void Start()
    {
        base.Start();

        // The second argument is true only when the growth value maps to the adult growth level.
        scenesAndPlacesToMoveHorse = BreedingSceneNames.ScenesAndPlacesAvailableToMoveHorse(gender, GrowthManager.GrowthLevel(growth) == GrowthManager.GROWTH_LEVEL_ADULT);

        // Reuses an ApiClient already on this GameObject, or adds one.
        apiClient = base.gameObject.GetComponent<ApiClient>();
        if (apiClient == null)
        {
            apiClient = base.gameObject.AddComponent<ApiClient>();
        }
        apiClient.LoginEvent += this.HandleLoginEvent;
        apiClient.PurchaseHorseEvent += this.HandlePurchaseHorseEvent;
        apiClient.GetHorseDataEvent += this.HandleGetHorseDataEvent;
        apiClient.SubmitHorseDataEvent += this.HandleSubmitHorseDataEvent;

        if (string.IsNullOrEmpty(ApiClient.Token))
        {
            // The type name is passed as the request tag so HandleLoginEvent can tell its own
            // login from those started by other menus.
            apiClient.AuthenticateLocalUser(this.GetType().ToString());
        }

        // AnimalFactory's event is reached through the type, not an instance, so it must be
        // removed again in OnDestroy.
        AnimalFactory.AnimalSavedEvent += this.HandleAnimalSavedEvent;

        Debug.Log("horse id = " + horseId + ", contestId = " + contestId);
    }

    private void OnDestroy()
    {
        // apiClient can still be null here if Start never ran.
        if (apiClient != null)
        {
            apiClient.LoginEvent -= this.HandleLoginEvent;
            apiClient.PurchaseHorseEvent -= this.HandlePurchaseHorseEvent;
            apiClient.GetHorseDataEvent -= this.HandleGetHorseDataEvent;
            apiClient.SubmitHorseDataEvent -= this.HandleSubmitHorseDataEvent;
        }

        AnimalFactory.AnimalSavedEvent -= this.HandleAnimalSavedEvent;

        base.OnDestroy();
    }

    private void Update()
    {
    }

    private void OnGUI()
    {
        try
        {
            float buttonWidth = UIUtils.dialogButtonWidth * 2f;
            float confirmButtonWidth = UIUtils.dialogButtonWidth;

            switch (purchaseState)
            {
                case PurchaseHorseStates.AskPurchase:

                    // With nowhere to put the horse, no confirm button is drawn; only the back
                    // button lets the player leave.
                    if (scenesAndPlacesToMoveHorse.Count == 0)
                    {
                        GUI.Label(new Rect((Screen.width / 2) - (buttonWidth / 2), Screen.height * 0.35f, buttonWidth, UIUtils.dialogButtonHeight * 3), "Free stall or paddock is required", UIUtils.LabelStyleCenteredWhite);
                    }
                    else
                    {
                        // A positive price gives, for example, "Buy Star for 1,250.00 coins?"
                        // using the n2 format; a zero or negative price uses the free wording.
                        string message = price > 0 ? String.Format("Buy {0} for {1:n2} coins?", horseName, price) : String.Format("Get {0} for free?", horseName);
                        GUI.Label(new Rect((Screen.width / 2) - (buttonWidth / 2), Screen.height * 0.35f, buttonWidth, UIUtils.dialogButtonHeight * 3), message, UIUtils.LabelStyleCenteredWhite);
                        string confirmText = price > 0 ? "Buy" : "Get";
                        if (GUI.Button(new Rect(Screen.width / 2 - confirmButtonWidth / 2, 0.55f * Screen.height, confirmButtonWidth, UIUtils.dialogButtonHeight), confirmText, UIUtils.BreedingButtonStyle))
                        {
                            // A name already held by a local animal must be changed first, because
                            // the save and the later pedigree lookup are keyed on horseName.
                            if (SpritePackages.AnimalNames.Contains(horseName))
                            {
                                purchaseState = PurchaseHorseStates.AskRenameHorse;
                            }
                            else
                            {
                                purchaseState = PurchaseHorseStates.Purchase;
                                apiClient.PurchaseHorseAsync(horseId, contestId);
                            }
                        }
                    }
                    break;

                case PurchaseHorseStates.AskRenameHorse:
                    GUI.Label(new Rect((Screen.width / 2) - (buttonWidth / 2), Screen.height * 0.25f, buttonWidth, UIUtils.dialogButtonHeight * 3), "Choose unique name for your horse", UIUtils.LabelStyleCenteredWhite);
                    // TextField returns the edited text every frame, so horseName follows the
                    // player's typing directly.
                    horseName = GUI.TextField(new Rect((Screen.width / 2) - (buttonWidth / 2), Screen.height * 0.45f, buttonWidth, UIUtils.dialogButtonHeight), horseName, UIUtils.TextFieldStyleCentered);
                    if (GUI.Button(new Rect(Screen.width / 2 - confirmButtonWidth / 2, 0.55f * Screen.height, confirmButtonWidth, UIUtils.dialogButtonHeight), "Rename", UIUtils.BreedingButtonStyle))
                    {
                        // Stays in AskRenameHorse until the typed name no longer matches a local
                        // animal name.
                        if (SpritePackages.AnimalNames.Contains(horseName))
                        {
                            purchaseState = PurchaseHorseStates.AskRenameHorse;
                        }
                        else
                        {
                            purchaseState = PurchaseHorseStates.Purchase;
                            apiClient.PurchaseHorseAsync(horseId, contestId);
                        }
                    }
                    break;

                // Purchase and DownloadHorse only show progress; the state changes when the
                // matching event handler runs.
                case PurchaseHorseStates.Purchase:
                    GUI.Label(new Rect((Screen.width / 2) - (buttonWidth / 2), Screen.height * 0.35f, buttonWidth, UIUtils.dialogButtonHeight * 3), String.Format("Purchasing {0}...", horseName), UIUtils.LabelStyleCenteredWhite);
                    break;

                case PurchaseHorseStates.DownloadHorse:
                    GUI.Label(new Rect((Screen.width / 2) - (buttonWidth / 2), Screen.height * 0.35f, buttonWidth, UIUtils.dialogButtonHeight * 3), String.Format("Transferring {0}...", horseName), UIUtils.LabelStyleCenteredWhite);
                    break;

                // ChooseScene and ChoosePaddock draw nothing; HandleAnimalSavedEvent passes
                // through ChooseScene in the same call.
                case PurchaseHorseStates.ChooseScene:
                    break;

                case PurchaseHorseStates.ChoosePaddock:
                    break;

                case PurchaseHorseStates.UpdateHorsePedigreeOnWeb:
                    GUI.Label(new Rect((Screen.width / 2) - (buttonWidth / 2), Screen.height * 0.35f, buttonWidth, UIUtils.dialogButtonHeight * 3), String.Format("Making {0} pedigree up to date...", horseName), UIUtils.LabelStyleCenteredWhite);
                    break;

                case PurchaseHorseStates.Done:
                    GUI.Label(new Rect((Screen.width / 2) - (buttonWidth / 2), Screen.height * 0.35f, buttonWidth, UIUtils.dialogButtonHeight * 3), String.Format("Congratulations! Your {0} is in the {1} on {2}!",
                        horseName, selectedPlaceName, selectedSceneName), UIUtils.LabelStyleCenteredWhite);
                    if (GUI.Button(new Rect(Screen.width / 2 - confirmButtonWidth / 2, 0.55f * Screen.height, confirmButtonWidth, UIUtils.dialogButtonHeight), "See the new horse now!", UIUtils.BreedingButtonStyle))
                    {
                        // The scene choice is saved into the settings before the level loads, so
                        // the new scene opens with the new horse selected.
                        NavigationController.GameParams.SelectedAnimalName = horseName;

                        Settings.BreedingGameSettings.SelectedSceneName = selectedSceneName;
                        Settings.BreedingGameSettings.Save();

                        NavigationController.ApplicationLoadLevel(selectedSceneName);

                    }
                    break;

                case PurchaseHorseStates.PurchaseFailed:
                    GUI.Label(new Rect((Screen.width / 2) - (buttonWidth / 2), Screen.height * 0.35f, buttonWidth, UIUtils.dialogButtonHeight * 3), errorString, UIUtils.LabelStyleCenteredWhite);
                    // Try Again requests the horse data again and resumes at the download step,
                    // whichever request failed.
                    if (GUI.Button(new Rect(Screen.width / 2 - confirmButtonWidth / 2, 0.55f * Screen.height, confirmButtonWidth, UIUtils.dialogButtonHeight), "Try Again", UIUtils.BreedingButtonStyle))
                    {
                        apiClient.GetHorseDataAsync(horseId, true, null);
                        purchaseState = PurchaseHorseStates.DownloadHorse;
                    }
                    break;
            }
            // The back button is drawn and checked in every state.
            if (ShowBackIconButton())
            {
                DefaultGoBack();
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Returns early for logins tagged by other menus; a matching login has no further effect,
    /// since the purchase request is only sent when the player presses the button.
    /// </summary>
    private void HandleLoginEvent(object resp, string error, object userObject)
    {
        try
        {
            if (!this.GetType().ToString().Equals(userObject))
            {
                return;
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Any non-null PurchaseHorseResponse counts as success and starts the download; otherwise the
    /// error text is kept and the dialog moves to PurchaseFailed.
    /// </summary>
    private void HandlePurchaseHorseEvent(object resp, string error, object userObject)
    {
        EvviTor.PurchaseHorseResponse purchaseHorseResponse = resp as EvviTor.PurchaseHorseResponse;
        if (purchaseHorseResponse != null)
        {
            apiClient.GetHorseDataAsync(horseId, true, null);
            purchaseState = PurchaseHorseStates.DownloadHorse;
        }
        else
        {
            errorString = error;
            purchaseState = PurchaseHorseStates.PurchaseFailed;
        }
    }

    private void HandleGetHorseDataEvent(object resp, string error, object userObject)
    {
        // The downloaded data is saved under horseName, which may be the renamed one; the
        // coroutine reports completion through AnimalFactory.AnimalSavedEvent.
        EvviTor.GetHorseDataResponse getHorseDataResponse = resp as EvviTor.GetHorseDataResponse;
        if (getHorseDataResponse != null)
        {
            EvviTor.HorseData horseData = getHorseDataResponse.Data;
            StartCoroutine(AnimalFactory.SaveAnimal(horseData, horseName));
        }
        else
        {
            errorString = error;
            purchaseState = PurchaseHorseStates.PurchaseFailed;
        }
    }

    /// <summary>
    /// The saved name is not compared with horseName, so a save event from any animal while this
    /// menu exists runs ChooseScene.
    /// </summary>
    private void HandleAnimalSavedEvent(string animalName)
    {
        purchaseState = PurchaseHorseStates.ChooseScene;
        ChooseScene();                
    }

    /// <summary>
    /// When several scenes are offered, SceneNames[0] is dropped so another scene is chosen; the
    /// first remaining key in dictionary enumeration order and its first place are used. For
    /// example, scene "Farm" with place "Paddock1" gives the folder "Farm.Paddock1".
    /// </summary>
    private void ChooseScene()
    {
        if (scenesAndPlacesToMoveHorse.Keys.Count > 1)
        {
            if (scenesAndPlacesToMoveHorse.ContainsKey(BreedingSceneNames.SceneNames[0]))
            {
                scenesAndPlacesToMoveHorse.Remove(BreedingSceneNames.SceneNames[0]);
            }
        }

        var sceneEnumerator = scenesAndPlacesToMoveHorse.Keys.GetEnumerator();        
        // The map is non-empty here, because AskPurchase offers no confirm button when it is
        // empty; each place list must have at least one entry for the index below.
        sceneEnumerator.MoveNext();
        selectedSceneName = sceneEnumerator.Current;
        selectedPlaceName = scenesAndPlacesToMoveHorse[selectedSceneName][0];
        string destinationFolder = selectedSceneName + "." + selectedPlaceName;
        SpritePackages.MoveAnimal(horseName, null, destinationFolder);

        // The upload is built from the locally saved pedigree: guid and name from the parsed
        // pedigree, plus the raw bytes and the UTC modification time of its info file.
        EvviTor.HorseData horseData = new EvviTor.HorseData();
        Pedigree pedigree = SpritePackages.LoadAnimalPedigree(horseName);
        horseData.HorseId = pedigree.guid.ToString();
        horseData.HorseName = pedigree.name;
        string pedigreePath = Paths.InfoPathToCustomAnimal(horseData.HorseName);
        horseData.Pedigree = System.IO.File.ReadAllBytes(pedigreePath);
        horseData.PedigreeLastModifiedTime = DateUtils.GetTimeModifiedUtc(pedigreePath);      

        apiClient.SubmitHorseDataAsync(horseData);
        purchaseState = PurchaseHorseStates.UpdateHorsePedigreeOnWeb;
    }

    /// <summary>
    /// A non-null SubmitHorseDataResponse finishes the flow; otherwise the error is shown with the
    /// retry button.
    /// </summary>
    private void HandleSubmitHorseDataEvent(object resp, string error, object userObject)
    {
        EvviTor.SubmitHorseDataResponse submitHorseDataResponse = resp as EvviTor.SubmitHorseDataResponse;
        if (submitHorseDataResponse != null)
        {
            purchaseState = PurchaseHorseStates.Done;
        }
        else
        {
            errorString = error;
            purchaseState = PurchaseHorseStates.PurchaseFailed;
        }
    }

}
