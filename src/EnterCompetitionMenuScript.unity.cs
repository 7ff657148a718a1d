/*
 * Enters the selected horse into the selected competition through a chain of asynchronous
 * ApiClient requests, each started by the completion event of the one before: log in if no token
 * is held, fetch the horse's server metadata, submit the local pedigree merged with that metadata,
 * then join the competition. Start wires the handlers and reads the competition and pedigree from
 * NavigationController.GameParams before starting the chain, so both fields are set before any
 * handler runs. A failure at any step stops the chain and puts the error text into statusMessage,
 * which OnGUI draws each frame next to the back button.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class EnterCompetitionMenuScript : MenuScriptBase {
		
		/// <summary>
		/// Reused from this GameObject when one is already attached, otherwise added in Start; the
		/// handlers are removed in OnDestroy so a client that outlives this component does not call
		/// back into it.
		/// </summary>
		private ApiClient apiClient;
		
		private EvviTor.CompetitionInfoExtended competition;
		
		private Pedigree pedigree;
		
		/// <summary>
		/// Top of the status label as a fraction of screen height: 0.4 places it 40% of the way
		/// down.
		/// </summary>
		private float y0 = 0.4f;
	
		private string statusMessage = string.Empty;
	
		public EnterCompetitionMenuScript() {
				
		}
		
		public override TextAnchor TitleAlignment {
			get {
				return TextAnchor.MiddleCenter;
			}
		}

		private void Start()
		{
				base.Start();
				
				apiClient = this.gameObject.GetComponent<ApiClient>();
				if (apiClient == null) {
						apiClient = this.gameObject.AddComponent<ApiClient>();
				}
				apiClient.LoginEvent += HandleLoginEvent;
				apiClient.GetHorseMetadataEvent += HandleGetHorseMetadataEvent;
				apiClient.SubmitHorseDataEvent += HandleSubmitHorseDataEvent;
				apiClient.JoinCompetitionEvent += HandleJoinCompetitionEvent;
				
				// Precondition: a competition and an animal name must already be selected, since
				// every later step reads competition.Title, competition.Id, pedigree.name or
				// pedigree.guid.
				competition = NavigationController.GameParams.SelectedCompetition;
				
				pedigree = SpritePackages.LoadAnimalPedigree(NavigationController.GameParams.SelectedAnimalName);
												
				// The request chain starts as soon as the menu opens; no button press is needed.
				GetHorseMetadataLoggedIn();
		}

		private void OnDestroy()
		{
				try {
						if (apiClient != null) {
								apiClient.LoginEvent -= HandleLoginEvent;
								apiClient.GetHorseMetadataEvent -= HandleGetHorseMetadataEvent;
								apiClient.SubmitHorseDataEvent -= HandleSubmitHorseDataEvent;
								apiClient.JoinCompetitionEvent -= HandleJoinCompetitionEvent;
						}
						
						base.OnDestroy();
				} catch (Exception ex) {
						Debug.Log(ex);
				}
		}
		
		/// <summary>
		/// A null or empty token means no session yet, so authenticate first and tag the request
		/// with this type's name for HandleLoginEvent to recognise; otherwise go straight to the
		/// metadata request.
		/// </summary>
		private void GetHorseMetadataLoggedIn() {
				statusMessage = TextManager.GetText("Preparing to enter competition...");
				if (string.IsNullOrEmpty(ApiClient.Token)) {
						apiClient.AuthenticateLocalUser(this.GetType().ToString());
				} else {
						GetHorseMetadata();
				}
		}
		
		private void EnterCompetition() {
				statusMessage = string.Format(TextManager.GetText("Entering competition\n{0}\nwith horse {1}..."), competition.Title, pedigree.name);
				apiClient.JoinCompetitionAsync(competition.Id, pedigree.guid, pedigree.name);
		}

		/// <summary>
		/// Login events tagged with a different name are ignored so they do not restart this chain;
		/// a non-null response counts as success and continues with the metadata request.
		/// </summary>
		private void HandleLoginEvent(System.Object resp, string error, System.Object userObject)
		{
				try {
						if (!this.GetType().ToString().Equals(userObject)) {
								return;
						}
						if (resp != null) {
								GetHorseMetadata();
						} else {
								statusMessage = error;
						}
				} catch (Exception ex) {
						Debug.Log(ex);
				}
		}
		
		private void GetHorseMetadata() {
				statusMessage = TextManager.GetText("Getting ") + pedigree.name + TextManager.GetText(" ready \nfor ") +
						competition.Title + TextManager.GetText("...");
				// The result arrives in HandleGetHorseMetadataEvent.
				apiClient.GetHorseMetadataAsync(pedigree.guid);												
		}
		
		private void HandleGetHorseMetadataEvent(System.Object resp, string error, System.Object userObject)
		{
				// A response of any other type, including null, is treated as failure and only
				// shows the error.
				var getMetaResp = resp as EvviTor.GetHorseMetadataResponse;
				if (getMetaResp != null) {
						statusMessage = TextManager.GetText("Sending copy of ") + pedigree.name + TextManager.GetText(" pedigree to \n") + competition.Title + TextManager.GetText("...");
						
						var metadata = getMetaResp.Metadata;
						// The submitted data combines the local pedigree with the metadata just
						// received from the server.
						var horseData = SyncHorsesScript.CreateHorseDataForUpdatingWeb(pedigree, metadata);
						
						apiClient.SubmitHorseDataAsync(horseData);
				} else {
						statusMessage = error;
				}
		}
		
		private void HandleSubmitHorseDataEvent(System.Object resp, string error, System.Object userObject)
		{
				var submitHorseDataResp = resp as EvviTor.SubmitHorseDataResponse;
				// Joining is chained after the submission succeeds, so a rejected submission stops
				// the entry here.
				if (submitHorseDataResp != null) {
						EnterCompetition();
				} else {
						statusMessage = error;
				}
		}
		
		private void HandleJoinCompetitionEvent(System.Object resp, string error, System.Object userObject)
		{
				var joinResp = resp as EvviTor.JoinCompetitionResponse;
				if (joinResp != null) {
						try {
								// The join response carries the course design as XML; it is parsed
								// and stored in GameParams before GoNext so the next scene finds
								// it, and any parse or navigation exception becomes the status
								// text.
								var courseDesign = SpritePackages.LoadCourseDesign(joinResp.CourseDesignXml);
								NavigationController.GameParams.SelectedCourseDesign = courseDesign;
								NavigationController.GoNext();
								
								//this component should be destroyed as soon as next scene is loaded
								//but destroy this component anyway
								DestroyImmediate(this);
						} catch (Exception ex) {
								statusMessage = ex.Message;
						}
				} else {
						statusMessage = error;
				}
		}
		
		private void OnGUI() {
				try {
						ShowTitleLabel(TextManager.GetText("Enter Competition"));
						// Centred label 60% of screen width and four dialog button heights tall,
						// leaving room for the multi-line status texts.
						GUI.Label(new Rect(0.2f * Screen.width, Screen.height * y0, 0.6f * Screen.width, 4.0f * UIUtils.dialogButtonHeight), statusMessage, UIUtils.LabelStyleCenteredWhite);
						
						//Back button
						if (NavigationController.CanGoBack && ShowBackIconButton()) {
								DefaultGoBack();
						}
				} catch (Exception ex) {
						Debug.Log(ex);
				}
		}

}
