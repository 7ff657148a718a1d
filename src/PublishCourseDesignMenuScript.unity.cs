/*
 * Guides the player through publishing the selected course design as a small state machine held in
 * publishStage: OnGUI draws the buttons for the current stage, and each press records a choice and
 * moves on. The choices (public play, download and edit rights, comments) and an optional cached
 * screenshot feed UploadCoroutine, which builds a preview image, starts the upload and saves the
 * preview locally. The upload completion handler, followed by comments chat creation when comments
 * are allowed, ends in FinishedSuccess or FinishedError. When no token is held, a login is
 * inserted before the upload and resumes it through HandleLoginEvent.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Xml.Serialization;
using System.Collections.Generic;

public class PublishCourseDesignMenuScript : MenuScriptBase {
		/// <summary>
		/// Shared by all instances and loaded on first use by WhiteTexture; it forms the plain
		/// background behind the preview image.
		/// </summary>
		private static Texture2D whiteTexture;
		
		private static Texture2D WhiteTexture {
				get {
						if (whiteTexture == null) {
								whiteTexture = (Texture2D) Resources.Load(Paths.BuiltInGUITexturePath("WhiteBackground"));
						}
						return whiteTexture;
				}
		}
		
		private ApiClient apiClient;
		
		/// <summary>
		/// Stages advance in declaration order, except that choosing Private skips
		/// ChooseAvailableForDownload; Uploading draws no stage buttons until a handler moves on to
		/// one of the two finished stages.
		/// </summary>
		private enum PublishStages {
				ChoosePrivateOrPublic = 0,
				ChooseAvailableForDownload = 1,
				ChooseCommentsAllowed = 2,
				ChooseScreenshotForPreview = 3,
				Uploading = 4,
				FinishedSuccess = 5,
				FinishedError = 6
		}
		
		private PublishStages publishStage;
		
		/// <summary>
		/// Set by the first stage: true for Public, false for Private.
		/// </summary>
		private bool availableForAllToPlay;
		
		/// <summary>
		/// True only when Public was chosen and the play, save and edit option was then picked.
		/// </summary>
		private bool availableForAllToDownload;
		
		private bool commentsAllowed;
		
		/// <summary>
		/// Names of cached screenshots offered as previews; selectedPreviewImageIndex points into
		/// this list and previewImageTexture holds the loaded image for that index.
		/// </summary>
		private List<string> previewImageNames;
		
		private int selectedPreviewImageIndex;
		
		/// <summary>
		/// Loaded in OnGUI and destroyed whenever the selection changes or the script is destroyed;
		/// while null, UploadCoroutine renders the course plan as the preview instead.
		/// </summary>
		private Texture2D previewImageTexture;
		
		private string statusMessage = string.Empty;
		
		/// <summary>
		/// Cleared on the first GoBack so DefaultGoBack runs at most once, even if back is pressed
		/// again before the scene changes.
		/// </summary>
		private bool back = true;
	
		public PublishCourseDesignMenuScript() {
				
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
				apiClient.UploadCourseDesignEvent += HandleUploadCourseDesignEvent;
				apiClient.CreateChatEvent += HandleCreateChatEvent;
				
				publishStage = PublishStages.ChoosePrivateOrPublic;
				
				previewImageNames = SpritePackages.CachedScreenshotNames;
				
				// With no cached screenshots, the course design's saved preview, if its file
				// exists, is copied into the caches as Preview.jpeg so it is offered as the only
				// choice.
				if (previewImageNames.Count == 0) {
						var previewPath = Paths.PathToCourseDesignPreview(NavigationController.GameParams.SelectedCourseDesign.name);
						var previewImgName = "Preview.jpeg";
						if (SpritePackages.FileExists(previewPath)) {
								SpritePackages.CopyScreenshotToCaches(previewImgName, previewPath);
								previewImageNames.Add(previewImgName);
						}					
				}
				
				//Generating new preview, better delete the local preview cached image
				try {
						// The cache entry is keyed by the design GUID; a failure here is only
						// logged, so the rest of the menu still works.
						var previewImageCachePath = Paths.ListItemImageCachePath(ListItemImageTypes.CourseDesignPreview, NavigationController.GameParams.SelectedCourseDesign.GUID.ToString());
						if (SpritePackages.FileExists(previewImageCachePath)) {
								SpritePackages.FileDelete(previewImageCachePath);
						}
				} catch (Exception ex) {
						Debug.Log(ex);
				}
		}

		private void OnDestroy()
		{
				try {
						if (apiClient != null) {
								apiClient.LoginEvent -= HandleLoginEvent;
								apiClient.UploadCourseDesignEvent -= HandleUploadCourseDesignEvent;
								apiClient.CreateChatEvent -= HandleCreateChatEvent;
						}
						
						if (previewImageTexture != null) {
								// Texture2D objects hold engine memory that is released only
								// through Destroy, not by garbage collection.
								Destroy(previewImageTexture);
								previewImageTexture = null;
						}
						
						base.OnDestroy();
				} catch (Exception ex) {
						Debug.Log(ex);
				}
		}

		private void HandleLoginEvent(System.Object resp, string error, System.Object userObject)
		{
				try {
						if (!this.GetType().ToString().Equals(userObject)) {
								return;
						}
						// A failed login moves to FinishedError, which offers Try Again.
						if (resp != null) {
								Upload();
						} else {
								statusMessage = error;
								publishStage = PublishStages.FinishedError;
						}
				} catch (Exception ex) {
						Debug.Log(ex);
				}
		}
		
		private void HandleUploadCourseDesignEvent(System.Object resp, string error, System.Object userObject)
		{
				var uploadResponse = resp as EvviTor.UploadCourseDesignResponse;
				if (uploadResponse != null) {
						// With comments allowed, a comments chat is created for the design GUID
						// and success waits for HandleCreateChatEvent; otherwise the upload alone
						// completes the publish.
						if (commentsAllowed) {
								statusMessage = "Course design uploaded. Almost ready...";
								apiClient.CreateCourseDesignCommentsChatAsync(NavigationController.GameParams.SelectedCourseDesign.GUID);
						} else {
								statusMessage = "Success";
								publishStage = PublishStages.FinishedSuccess;
						}
				} else {
						statusMessage = error;
						publishStage = PublishStages.FinishedError;
				}
		}
		
		private void HandleCreateChatEvent(System.Object resp, string error, System.Object userObject)
		{
				// Any response not of the expected type, including null, ends in FinishedError.
				var createChatResp = resp as EvviTor.CreateChatResponse;
				if (createChatResp != null) {
						statusMessage = "Success";
						publishStage = PublishStages.FinishedSuccess;
				} else {
						statusMessage = error;
						publishStage = PublishStages.FinishedError;
				}
		}
		
		/// <summary>
		/// Without a token the upload waits for HandleLoginEvent; with one it starts at once.
		/// </summary>
		private void UploadLoggedIn() {
				statusMessage = TextManager.GetText("Please wait...");
				if (string.IsNullOrEmpty(ApiClient.Token)) {
						apiClient.AuthenticateLocalUser(this.GetType().ToString());
				} else {
						Upload();
				}
		}
		
		private void Upload() {
				// Run as a coroutine so the slow image steps are spread over frames and the status
				// text is drawn between them.
				StartCoroutine(UploadCoroutine());
		}
		
		private IEnumerator UploadCoroutine() {
				statusMessage = TextManager.GetText("Preparing screenshot or course plan for preview...");
				// yield return null resumes on the next frame, letting OnGUI draw the new status
				// before the heavy work starts.
				yield return null;

				byte[] previewBytes = null;
				// previewImageTexture is still null when no screenshot was cached, so the course
				// plan is rendered as the preview.
				if (previewImageTexture == null) {
						//upload cours plan blown out to 512x512
						var previewTexBig = CourseDesginExporter.ExportCoursePlan(NavigationController.GameParams.SelectedCourseDesign, 1024);
						yield return null;
						
						// Exported at 1024 and bilinearly scaled to 512 by 512 before PNG
						// encoding; both temporary textures are destroyed once the bytes exist.
						var previewTex = PaintUtils.BilinearScale(previewTexBig, 512, 512);
						yield return null;
						
						previewBytes = previewTex.EncodeToPNG();
						yield return null;
						
						Destroy(previewTexBig);
						Destroy(previewTex);
				} else {
						// A chosen screenshot is scaled by SpritePackages instead, and
						// previewImageTexture is kept for display and for Try Again.
						previewBytes = SpritePackages.MakeCourseDesignPreviewScaled(previewImageTexture);
						yield return null;
				}
				
				
				yield return null;
				statusMessage = TextManager.GetText("Course design \n") + NavigationController.GameParams.SelectedCourseDesign.name + TextManager.GetText("\n is being published, please wait...");
				yield return null;
				// Only the request is started here; its result arrives in
				// HandleUploadCourseDesignEvent.
				apiClient.UploadCourseDesignAsync(NavigationController.GameParams.SelectedCourseDesign.name,
						availableForAllToDownload, availableForAllToPlay, previewBytes);
				yield return null;
				
				// The same bytes are saved as the local preview straight after the upload starts,
				// without waiting for its result.
				SpritePackages.SaveCourseDesignPreview(NavigationController.GameParams.SelectedCourseDesign.name, previewBytes);
				yield return null;
		}		

		private void OnGUI() {
				try {
						ShowTitleLabel(TextManager.GetText("Publish Course Design \n" + NavigationController.GameParams.SelectedCourseDesign.name));
						
						// Stage buttons are placed relative to this height fraction; the
						// screenshot stage lowers it to 0.5 to leave room for the image above
						// them.
						var y0 = 0.4f;
						if (publishStage == PublishStages.ChoosePrivateOrPublic) {
								if (ShowMenuButton(y0, MenuButtonWidthType.Normal, TextManager.GetText("Public (Available for everyone to play)"))) {
										availableForAllToPlay = true;
										publishStage = PublishStages.ChooseAvailableForDownload;
								}
								// Private clears both availability flags and goes straight to the
								// comments question.
								if (ShowMenuButton(y0 + vStep, MenuButtonWidthType.Normal, TextManager.GetText("Private (I will create competition later)"))) {
										availableForAllToPlay = false;
										availableForAllToDownload = false;
										publishStage = PublishStages.ChooseCommentsAllowed;
								}
						} else if (publishStage == PublishStages.ChooseAvailableForDownload) {
								if (ShowMenuButton(y0, MenuButtonWidthType.Normal, TextManager.GetText("Everyone can Play my Course Design"))) {
										availableForAllToDownload = false;
										publishStage = PublishStages.ChooseCommentsAllowed;
								}
								if (ShowMenuButton(y0 + vStep, MenuButtonWidthType.Normal, TextManager.GetText("Everyone can Play, Save and Edit my Course Design"))) {
										availableForAllToDownload = true;
										publishStage = PublishStages.ChooseCommentsAllowed;
								}
						} else if (publishStage == PublishStages.ChooseCommentsAllowed) {
								if (ShowMenuButton(y0, MenuButtonWidthType.Normal, TextManager.GetText("Everyone can post comments about my Course Design"))) {
										commentsAllowed = true;
										publishStage = PublishStages.ChooseScreenshotForPreview;
								}
								if (ShowMenuButton(y0 + vStep, MenuButtonWidthType.Normal, TextManager.GetText("Comments are not allowed"))) {
										commentsAllowed = false;
										publishStage = PublishStages.ChooseScreenshotForPreview;
								}
						} else if (publishStage == PublishStages.ChooseScreenshotForPreview) {
								y0 = 0.5f;
								
								if (previewImageNames.Count > 0) {
										// Loaded only while null, so each selection is read from
										// the cache once and then reused across frames.
										if (previewImageTexture == null) {
												previewImageTexture = SpritePackages.LoadCachedScreenshot(previewImageNames[selectedPreviewImageIndex]);
										}
										
										var previewWidth = 256;
										// The height keeps the image's aspect ratio at a width of
										// 256: a 1024 by 768 screenshot gives round(768 * 256 /
										// 1024) = 192, drawn at half size times GUIScale, so 128
										// by 96 at scale 1.
										var previewHeight = Mathf.RoundToInt(previewImageTexture.height * ( (float) previewWidth / (1.0f * previewImageTexture.width )));
																		
										var arrowButtonWidth = 50f * UIUtils.GUIScale;
										var previewW = previewWidth * 0.5f * UIUtils.GUIScale;
										var previewH = previewHeight * 0.5f * UIUtils.GUIScale;
										
										// Arrows appear only with two or more screenshots; each
										// press destroys the current texture so the next OnGUI
										// pass loads the newly indexed one, and the index never
										// leaves 0 to Count - 1.
										if (previewImageNames.Count > 1) {
												statusMessage = TextManager.GetText("Choose preview");
												//Left scroll button
												if (GUI.Button(new Rect(Screen.width / 2 - previewW / 2f - arrowButtonWidth, 0.4f*Screen.height  + previewH / 2f - UIUtils.dialogButtonHeight / 2f, arrowButtonWidth, UIUtils.dialogButtonHeight), "<", UIUtils.ButtonStyle)) {
														if (selectedPreviewImageIndex > 0) {
																if (previewImageTexture != null) {
																		Destroy(previewImageTexture);
																		previewImageTexture = null;
																}
																
																selectedPreviewImageIndex--;
														}
												}
												
												//Right scroll button
												if (GUI.Button(new Rect(Screen.width / 2 + previewW / 2f, 0.4f*Screen.height + previewH / 2f - UIUtils.dialogButtonHeight / 2f, arrowButtonWidth, UIUtils.dialogButtonHeight), ">", UIUtils.ButtonStyle)) {
														if (selectedPreviewImageIndex < previewImageNames.Count - 1) {
																if (previewImageTexture != null) {
																		Destroy(previewImageTexture);
																		previewImageTexture = null;
																}
																
																selectedPreviewImageIndex++;
														}
												}
										}
										
										if (previewImageTexture != null) {
												var imageRect = new Rect(Screen.width / 2 - previewW / 2f,
														0.4f*Screen.height, 
														previewW, previewH);
												
												// A white box is drawn first and the image is laid
												// over it at 80% opacity, scaled to fit the rect,
												// with the previous GUI colour restored afterwards.
												var boxStyle = new GUIStyle(UIUtils.BoxStyle);
												boxStyle.normal.background = WhiteTexture;
												GUI.Box(imageRect, string.Empty, boxStyle);
												
												var prevColor = GUI.color;
												GUI.color = new Color(1,1,1,0.8f);
												GUI.DrawTexture(imageRect, previewImageTexture, ScaleMode.ScaleToFit, false);
												GUI.color = prevColor;
										}
								}
								
								//Publish button
								if (ShowMenuButton(y0 + 0.32f, MenuButtonWidthType.Normal, TextManager.GetText("Publish!"))) {
										UploadLoggedIn();
										
										// Uploading draws no stage buttons, so Publish cannot be
										// pressed again while the upload runs.
										publishStage = PublishStages.Uploading;
								}
						} else if (publishStage == PublishStages.FinishedError) {
								// Try Again reuses the choices and preview already made.
								if (ShowMenuButton(y0 + 0.32f, MenuButtonWidthType.Normal, TextManager.GetText("Try Again"))) {
										UploadLoggedIn();

										publishStage = PublishStages.Uploading;
								}
								
								//Home button							
								if (ShowIconButton(0.5f * Screen.width - 0.5f * UIUtils.IconButtonWidthHeight, 0.8f * Screen.height, 1f, "HomeButton")) {
										// Home clears the navigation history and reloads the scene
										// that is current after the reset.
										NavigationController.Reset();
										NavigationController.LoadCurrentScene(true);
								}
						} else if (publishStage == PublishStages.FinishedSuccess) {
								//Home button							
								if (ShowIconButton(0.5f * Screen.width - 0.5f * UIUtils.IconButtonWidthHeight, 0.8f * Screen.height, 1f, "HomeButton")) {
										NavigationController.Reset();
										NavigationController.LoadCurrentScene(true);
								}
						}
						// The status label is 480 points times GUIScale wide, centred
						// horizontally, at 60% of screen height.
						var w = 480f  * UIUtils.GUIScale;
						GUI.Label(new Rect((Screen.width - w) / 2, 0.6f * Screen.height, w, UIUtils.dialogButtonHeight * 3.0f), statusMessage, UIUtils.LabelStyleCenteredWhite);
		
						//Back button
						if (NavigationController.CanGoBack && ShowBackIconButton()) {
								GoBack();
						}
				} catch (Exception ex) {
						Debug.Log(ex);
				}
		}
		
		private void GoBack() {
				if (back) {
						back = false;
						DefaultGoBack();
				}
		}
}
