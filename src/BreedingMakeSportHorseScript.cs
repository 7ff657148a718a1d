/*
 * Registers one locally stored horse as a sport horse on the server through three asynchronous
 * calls, each started from the previous call's event handler. The calls fetch the horse's server
 * metadata, upload horse data built from the pedigree and that metadata, then send the sport horse
 * request. A coroutine starts the chain after freeing unused assets and forcing a collection, and
 * logs in first when no token is held. OnGUI reads only statusMessage and stage: errors replace
 * the message, and after success or failure a Done button goes back.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;
using EvviTor;

public class BreedingMakeSportHorseScript : MenuScriptBase 
{
    /// <summary>
    /// Must be set before Start runs; its name and guid feed every request and status line.
    /// </summary>
    public Pedigree pedigree;

    public override TextAnchor TitleAlignment
    {
        get { return TextAnchor.MiddleCenter; }
    }


    ApiClient apiClient;

    /// <summary>
    /// Only the two Finished values change what OnGUI draws, by adding the Done button.
    /// </summary>
    MakeSportHorseStages stage = MakeSportHorseStages.CheckRequiredHorseDataToUpload;
    string statusMessage = "Sport Horse";

    enum MakeSportHorseStages
    {
        CheckRequiredHorseDataToUpload,
        UploadRequiredHorseData,
        MakeSportHorse,
        FinishedSuccess,
        FinishedError
    }

    void Start()
    {
        base.Start();

        apiClient = gameObject.GetComponent<ApiClient>();
        if (apiClient == null)
        {
            apiClient = gameObject.AddComponent<ApiClient>();
        }

        // Handlers stay subscribed until OnDestroy removes them.
        apiClient.LoginEvent += HandleLoginEvent;
        apiClient.GetHorseMetadataEvent += HandleGetHorseMetadataEvent;
        apiClient.SubmitHorseDataEvent += HandleSubmitHorseDataEvent;
        apiClient.MakeSportHorseEvent += HandleMakeSportHorseEvent;

        stage = MakeSportHorseStages.CheckRequiredHorseDataToUpload;
        StartCoroutine(GetHorseMetadataLoggedInCoroutine());
    }

    void OnDestroy()
    {
        if (apiClient != null)
        {
            apiClient.LoginEvent -= HandleLoginEvent;
            apiClient.GetHorseMetadataEvent -= HandleGetHorseMetadataEvent;
            apiClient.SubmitHorseDataEvent -= HandleSubmitHorseDataEvent;
            apiClient.MakeSportHorseEvent -= HandleMakeSportHorseEvent;
        }
        base.OnDestroy();
    }

    void OnGUI()
    {
        try
        {
            ShowTitleLabelMultiline(statusMessage);

            float w = UIUtils.dialogButtonWidth;

            if ((stage == MakeSportHorseStages.FinishedError) || (stage == MakeSportHorseStages.FinishedSuccess))
            {
                if (GUI.Button(new Rect((Screen.width - w) / 2, 0.7f * Screen.height, w, UIUtils.dialogButtonHeight), TextManager.GetText("Done"), UIUtils.BreedingButtonStyle))
                {
                    DefaultGoBack();
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    IEnumerator GetHorseMetadataLoggedInCoroutine()
    {
        yield return null;
        yield return null;
        // Two frames are yielded before and after each cleanup call, so the first request starts
        // six frames after Start.
        Resources.UnloadUnusedAssets();
        yield return null;
        yield return null;
        GC.Collect();
        yield return null;
        yield return null;
        statusMessage = TextManager.GetText("Please wait...");
        if (string.IsNullOrEmpty(ApiClient.Token))
        {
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

            // Ignores logins that were not started with this type's name.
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
                // A failed login ends the flow; the error text replaces the status title.
                statusMessage = error;
                stage = MakeSportHorseStages.FinishedError;
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    void GetHorseMetadata()
    {
        statusMessage = TextManager.GetText("Getting ") + pedigree.name + TextManager.GetText(" ready \nfor sport horse...");

        apiClient.GetHorseMetadataAsync(pedigree.guid);
    }

    void HandleGetHorseMetadataEvent(object resp, string error, object userObject)
    {
        GetHorseMetadataResponse o = resp as GetHorseMetadataResponse;
        if (o != null)
        {
            stage = MakeSportHorseStages.UploadRequiredHorseData;
            statusMessage = TextManager.GetText("Sending copy of ") + pedigree.name + TextManager.GetText(" pedigree...");
            HorseMetadata horseMetadata = o.Metadata;
            // The upload combines the local pedigree with the server's metadata; the next step
            // starts only when this upload's event reports success.
            HorseData domainHorseData = SyncHorsesScript.CreateHorseDataForUpdatingWeb(pedigree, horseMetadata);
            apiClient.SubmitHorseDataAsync(domainHorseData);
            stage = MakeSportHorseStages.UploadRequiredHorseData;
        }
        else
        {
            statusMessage = error;
            stage = MakeSportHorseStages.FinishedError;
        }
    }

    void HandleSubmitHorseDataEvent(object resp, string error, object userObject)
    {
        SubmitHorseDataResponse o = resp as SubmitHorseDataResponse;
        if (o != null)
        {
            statusMessage = TextManager.GetText("Registering ") + pedigree.name +  TextManager.GetText("\nas sport horse...");
            apiClient.MakeSportHorseAsync(pedigree.guid);
            stage = MakeSportHorseStages.MakeSportHorse;
        }
        else
        {
            statusMessage = error;
            stage = MakeSportHorseStages.FinishedError;
        }
    }

    void HandleMakeSportHorseEvent(object resp, string error, object userObject)
    {
        MakeSportHorseResponse o = resp as MakeSportHorseResponse;
        if (o != null)
        {
            statusMessage = "Success";
            // The local copy is flagged and saved under the horse's name only after the server
            // confirms.
            pedigree.sportHorse = true;
            SpritePackages.SaveAnimalPedigree(pedigree, pedigree.name);
            stage = MakeSportHorseStages.FinishedSuccess;
        }
        else
        {
            statusMessage = error;
            stage = MakeSportHorseStages.FinishedError;
        }
    }

}
