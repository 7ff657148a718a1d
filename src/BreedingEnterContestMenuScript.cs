/*
 * Enters the selected horse into the selected contest as a chain of asynchronous ApiClient calls.
 * Each call's completion event moves a stage value forward, and OnGUI draws the controls for the
 * current stage. The order is: authenticate if there is no token, fetch the horse metadata, upload
 * the horse data and read its sale data. The player then chooses whether the horse is for sale,
 * its price and whether comments are allowed. Next come submitting the sale data, entering the
 * contest and, if comments were allowed, creating a comments chat. A failed response at any step
 * stores the error text and switches to FinishedError, from which Try Again restarts the whole
 * chain.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvviTor;

public class BreedingEnterContestMenuScript : MenuScriptBase
{
  
  /// <summary>
  /// OnGUI draws controls only for EditHorseSaleData, EditHorsePrice, ChooseCommentsAllowed,
  /// FinishedSuccess and FinishedError. The other stages show only the status title while a
  /// response is awaited.
  /// </summary>
  enum EnterContestStages
  {
    CheckRequiredHorseDataToUpload,
    UploadRequiredHorseData,
    GetHorseSaleData,
    EditHorseSaleData,
    EditHorsePrice,
    ChooseCommentsAllowed,
    SubmitHorseSaleData,
    EnterContest,
    FinishedSuccess,
    FinishedError
  }
  
  /// <summary>
  /// Drawn as the title on every GUI pass; the event handlers replace it with progress text or the
  /// API error.
  /// </summary>
  string statusMessage = "Enter Horse Show";
  Pedigree pedigree;
  bool forSale;
  /// <summary>
  /// Filled from the server in HandleGetHorsesSaleDataEvent and sent unchanged on the "Not for
  /// Sale" path.
  /// </summary>
  decimal horseSalePrice;
  string horseSalePriceString;
  /// <summary>
  /// Not part of the sale-data request; HandleEnterContestEvent reads it to decide whether a
  /// comments chat is created.
  /// </summary>
  bool commentsAllowed;
  
  ApiClient apiClient;
  ContestInfoExtended contest;
  EnterContestStages stage;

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
    // Reuses an ApiClient already on this object, or adds one.
    apiClient = this.gameObject.GetComponent<ApiClient>();
    if (apiClient == null)
    {
      apiClient = this.gameObject.AddComponent<ApiClient>();
    }
    // Every event subscribed here is removed again in OnDestroy.
    apiClient.LoginEvent += HandleLoginEvent;
    apiClient.GetHorseMetadataEvent += HandleGetHorseMetadataEvent;
    apiClient.SubmitHorseDataEvent += HandleSubmitHorseDataEvent;
    apiClient.EnterContestEvent += HandleEnterContestEvent;
    apiClient.GetHorsesSaleDataEvent += HandleGetHorsesSaleDataEvent;
    apiClient.SubmitHorseSaleDataEvent += HandleSubmitHorseSaleDataEvent;
    apiClient.CreateChatEvent += HandleCreateChatEvent;

    
    // Read once; the handlers later use the pedigree's guid and name and the contest's Title and
    // Id.
    pedigree = SpritePackages.LoadAnimalPedigree(NavigationController.GameParams.SelectedAnimalName);
    contest = NavigationController.GameParams.SelectedContest;
    stage = EnterContestStages.CheckRequiredHorseDataToUpload;
    
    StartCoroutine(GetHorseMetadataLoggedInCoroutine());
  }
  
  void OnDestroy()
  {
    if (apiClient != null)
    {
      apiClient.LoginEvent -= HandleLoginEvent;
      apiClient.GetHorseMetadataEvent -= HandleGetHorseMetadataEvent;
      apiClient.SubmitHorseDataEvent -= HandleSubmitHorseDataEvent;
      apiClient.EnterContestEvent -= HandleEnterContestEvent;
      apiClient.GetHorsesSaleDataEvent -= HandleGetHorsesSaleDataEvent;
      apiClient.SubmitHorseSaleDataEvent -= HandleSubmitHorseSaleDataEvent;
      apiClient.CreateChatEvent -= HandleCreateChatEvent;
    }
    base.OnDestroy();     
  }
  
  void Update()
  {
    
  }
    
  void OnGUI()
  {
    try
    {
      ShowTitleLabelMultiline(statusMessage);

      float buttonWidth = UIUtils.dialogButtonWidth;

      switch (stage)
      {
        
        case EnterContestStages.EditHorseSaleData:
          statusMessage = string.Empty;
          string headerString = pedigree.name + TextManager.GetText(" is: ");
          GUI.Label(new Rect(0.2f * Screen.width, 0.35f * Screen.height, 0.6f * Screen.width, UIUtils.dialogButtonHeight * 4), headerString, UIUtils.LabelStyleCenteredWhite);
          if (GUI.Button(new Rect(Screen.width / 2 - buttonWidth - UIUtils.dialogMargin, 0.55f * Screen.height, buttonWidth, UIUtils.dialogButtonHeight), TextManager.GetText("For Sale"), UIUtils.BreedingButtonStyle))
          {
            forSale = true;
            // "For Sale" goes to price entry, while "Not for Sale" skips straight to the comments
            // choice.
            stage = EnterContestStages.EditHorsePrice;
          }
          if (GUI.Button(new Rect(Screen.width / 2 + UIUtils.dialogMargin, 0.55f * Screen.height, buttonWidth, UIUtils.dialogButtonHeight), TextManager.GetText("Not for Sale"), UIUtils.BreedingButtonStyle))
          {
            forSale = false;
            stage = EnterContestStages.ChooseCommentsAllowed;
          }
          break;
          
        case EnterContestStages.EditHorsePrice:
          statusMessage = string.Empty;
          string saleMessage = "Enter " + pedigree.name + TextManager.GetText(" sale price (coins): ");
          GUI.Label(new Rect(0.2f * Screen.width, 0.25f * Screen.height, 0.6f * Screen.width, UIUtils.dialogButtonHeight * 4), saleMessage, UIUtils.LabelStyleCenteredWhite);
          horseSalePriceString = GUI.TextField(new Rect(Screen.width / 2 - buttonWidth / 2, 0.45f * Screen.height, buttonWidth, UIUtils.dialogButtonHeight), horseSalePriceString, UIUtils.TextFieldStyleCentered);
          // TryParse sets horseSalePrice to 0 when the text does not parse. Next appears only for
          // a parsed value of zero or more: "25" shows it, while "abc" or "-5" hides it.
          if (decimal.TryParse(horseSalePriceString, out horseSalePrice))
          {
            if (horseSalePrice >= 0)
            {
              if (GUI.Button(new Rect(Screen.width / 2 - buttonWidth / 2, 0.55f * Screen.height, buttonWidth, UIUtils.dialogButtonHeight), TextManager.GetText("Next"), UIUtils.BreedingButtonStyle))
              {
                stage = EnterContestStages.ChooseCommentsAllowed;
              }
            }
          }
          break;
          
        case EnterContestStages.ChooseCommentsAllowed:
          float top = 0.05f;
          float topStart = top + 0.24f;
          if (ShowMenuButton(topStart, MenuButtonWidthType.Short, TextManager.GetText("Everyone can post comments about my horse"), 2))
          {
            commentsAllowed = true;
            // Both buttons send the same request and differ only in the commentsAllowed value kept
            // for later.
            apiClient.SubmitHorseSaleDataAsync(pedigree.guid, forSale, horseSalePrice);
            statusMessage = TextManager.GetText("Sending ") + pedigree.name + TextManager.GetText("\nsale data...");
            // This stage draws nothing and waits for HandleSubmitHorseSaleDataEvent.
            stage = EnterContestStages.SubmitHorseSaleData;
          }
          if (ShowMenuButton(topStart + 0.24f, MenuButtonWidthType.Short, TextManager.GetText("Comments are not allowed"), 2))
          {
            commentsAllowed = false;
            apiClient.SubmitHorseSaleDataAsync(pedigree.guid, forSale, horseSalePrice);
            statusMessage = TextManager.GetText("Sending ") + pedigree.name + TextManager.GetText("\nsale data...");
            stage = EnterContestStages.SubmitHorseSaleData;
          }
          break;
          
        case EnterContestStages.SubmitHorseSaleData:
          break;
          
        case EnterContestStages.FinishedSuccess:
          // The "f" format gives the long date with short time in the current culture.
          string successMessage = "Watch the show on " + contest.EventDateTime.ToString("f") + ". \n" + 
            "Players can vote for your horse from the beginning of the show until " + contest.EndVotingDateTime.ToString("f");
          GUI.Label(new Rect(0.2f * Screen.width, 0.35f * Screen.height, 0.6f * Screen.width, UIUtils.dialogButtonHeight * 4), successMessage, UIUtils.LabelStyleCenteredWhite);
          // Goes back but keeps the selected game type and contest, so another horse can be
          // entered in the same contest. Done below clears both.
          if (GUI.Button(new Rect((Screen.width - buttonWidth) / 2, 0.7f * Screen.height, buttonWidth, UIUtils.dialogButtonHeight * 2), TextManager.GetText("Choose the next horse to enter the competition"), UIUtils.BreedingButtonStyle))
          {
            DefaultGoBack();
          }
          if (GUI.Button(new Rect((Screen.width - buttonWidth) / 2, 0.85f * Screen.height, buttonWidth, UIUtils.dialogButtonHeight), TextManager.GetText("Done"), UIUtils.BreedingButtonStyle))
          {
            NavigationController.GameParams.SelectedGameType = GameTypes.None;
            NavigationController.GameParams.SelectedContest = null;
            DefaultGoBack();
          }
          break;
          
        case EnterContestStages.FinishedError:
          if (GUI.Button(new Rect((Screen.width - buttonWidth) / 2, 0.55f * Screen.height, buttonWidth, UIUtils.dialogButtonHeight), TextManager.GetText("Try Again"), UIUtils.BreedingButtonStyle))
          {
            // Restarts from the authentication check, repeating every server step.
            stage = EnterContestStages.CheckRequiredHorseDataToUpload;
            StartCoroutine(GetHorseMetadataLoggedInCoroutine());
          }
          if (GUI.Button(new Rect((Screen.width - buttonWidth) / 2, 0.7f * Screen.height, buttonWidth, UIUtils.dialogButtonHeight * 2), TextManager.GetText("Choose the next horse to enter the competition"), UIUtils.BreedingButtonStyle))
          {
            DefaultGoBack();
          }
          if (GUI.Button(new Rect((Screen.width - buttonWidth) / 2, 0.85f * Screen.height, buttonWidth, UIUtils.dialogButtonHeight), TextManager.GetText("Cancel"), UIUtils.BreedingButtonStyle))
          {
            NavigationController.GameParams.SelectedGameType = GameTypes.None;
            NavigationController.GameParams.SelectedContest = null;
            DefaultGoBack();
          }
          break;
          
      }
    }
    catch (Exception ex)
    {
      Debug.Log(ex);
    }
  }
  
  /// <summary>
  /// Waits a few frames while it unloads unused assets and forces a garbage collection. It then
  /// logs in if no token is stored, or fetches the metadata directly.
  /// </summary>
  IEnumerator GetHorseMetadataLoggedInCoroutine()
  {
    yield return null;
    yield return null;
    Resources.UnloadUnusedAssets();
    yield return null;
    yield return null;
    GC.Collect();
    yield return null;
    yield return null;
    
    statusMessage = TextManager.GetText("Please wait...");
    if (string.IsNullOrEmpty(ApiClient.Token))
    {
      // The type name is passed as the user object, and HandleLoginEvent ignores login events that
      // carry any other value.
      apiClient.AuthenticateLocalUser(this.GetType().ToString());
    }
    else
    {
      GetHorseMetadata();
    }
    yield return null;
  }
  
  void HandleLoginEvent(object resp, string error, object userObject)
  {
    try
    {
      if (!object.Equals(this.GetType().ToString(), userObject))
      {
        return;
      }
      if (resp != null)
      {
        GetHorseMetadata();
      }
      else
      {
        statusMessage = error;
        stage = EnterContestStages.FinishedError;
      }
    }
    catch (Exception ex)
    {
      Debug.Log(ex);
    }
  }
  
  void GetHorseMetadata()
  {
    statusMessage = TextManager.GetText("Getting ") + pedigree.name + TextManager.GetText(" ready \nfor ") + contest.Title + TextManager.GetText("...");
    apiClient.GetHorseMetadataAsync(pedigree.guid);
  }
  
  void HandleGetHorseMetadataEvent(object resp, string error, object userObject)
  {
    // The cast gives null both for a failed call and for an unexpected response type; either one
    // leads to FinishedError.
    GetHorseMetadataResponse response = resp as GetHorseMetadataResponse;
    if (response != null)
    {
      stage = EnterContestStages.UploadRequiredHorseData;
      statusMessage = TextManager.GetText("Sending copy of ") + pedigree.name + TextManager.GetText(" pedigree to \n") + contest.Title + TextManager.GetText("...");
      HorseMetadata metadata = response.Metadata;
      // Builds the upload from the local pedigree combined with the metadata the server returned.
      HorseData data = SyncHorsesScript.CreateHorseDataForUpdatingWeb(pedigree, metadata);
      apiClient.SubmitHorseDataAsync(data);
      stage = EnterContestStages.UploadRequiredHorseData;
    }
    else
    {
      statusMessage = error;
      stage = EnterContestStages.FinishedError;
    }
  }
  
  void HandleSubmitHorseDataEvent(object resp, string error, object userObject)
  {
    SubmitHorseDataResponse response = resp as SubmitHorseDataResponse;
    if (response != null)
    {
      statusMessage = TextManager.GetText("Checking ") + pedigree.name + TextManager.GetText("\nsale data...");
      // Asks for one guid only, which is why the handler reads SaleData[0].
      apiClient.GetHorsesSaleDataAsync(new Guid[]{ pedigree.guid });
    }
    else
    {
      statusMessage = error;
      stage = EnterContestStages.FinishedError;
    }
  }
  
  void HandleGetHorsesSaleDataEvent(object resp, string error, object userObject)
  {
    GetHorsesSaleDataResponse response = resp as GetHorsesSaleDataResponse;
    if (response != null)
    {
      horseSalePrice = response.SaleData[0].Price;
      // A server price of 0 or less leaves the field empty and 150 shows as "150", but
      // horseSalePrice itself keeps the server value.
      if (horseSalePrice > 0)
      {
        horseSalePriceString = horseSalePrice.ToString();
      }
      else
      {
        horseSalePriceString = string.Empty;
      }

      stage = EnterContestStages.EditHorseSaleData;
    }
    else
    {
      statusMessage = error;
      stage = EnterContestStages.FinishedError;
    }
  }
  
  void HandleSubmitHorseSaleDataEvent(object resp, string error, object userObject)
  {
    // Only a null response counts as failure here; the response type is not checked.
    if (resp != null)
    {
      // The response was successful.
      statusMessage = TextManager.GetText("Entering \n") + contest.Title + TextManager.GetText("...");
      apiClient.EnterContestAsync(contest.Id, pedigree.guid);
      stage = EnterContestStages.EnterContest;
    }
    else
    {
      statusMessage = error;
      stage = EnterContestStages.FinishedError;
    }
  }
  
  void HandleEnterContestEvent(object resp, string error, object userObject)
  {
    EnterContestResponse response = resp as EnterContestResponse;
    if (response != null)
    {
      // With comments allowed, success waits for HandleCreateChatEvent; otherwise the flow
      // finishes here.
      if (commentsAllowed)
      {
        apiClient.CreateHorseCommentsChatAsync(pedigree.guid);
        statusMessage = "I entered " + contest.Title + ", almost ready...";
      }
      else
      {
        statusMessage = "I entered " + contest.Title + "!";
        stage = EnterContestStages.FinishedSuccess;
      }
    }
    else
    {
      statusMessage = error;
      stage = EnterContestStages.FinishedError;
    }
  }
  
  /// <summary>
  /// Final step of the comments path; reaching FinishedSuccess needs a CreateChatResponse.
  /// </summary>
  void HandleCreateChatEvent(object resp, string error, object userObject)
  {
    CreateChatResponse response = resp as CreateChatResponse;
    if (response != null)
    {
      statusMessage = "I entered " + contest.Title + "!";
      stage = EnterContestStages.FinishedSuccess;
    }
    else
    {
      statusMessage = error;
      stage = EnterContestStages.FinishedError;
    }
  }
  
}
