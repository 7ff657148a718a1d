/*
 * Runs a step-by-step wizard that builds a horse show contest and sends it to the server through
 * ApiClient. The private stage field drives everything: OnGUI draws the controls of the current
 * stage and moves it forward, GoBack moves it backward or leaves the menu, and FixedUpdate spins
 * the scene lights and dims them during the rosette step. Choices accumulate in the contest
 * object, while the three award steps show a 3D model through coroutines that share
 * previewGameObject. Pressing Create! calls UploadLoggedIn, which uploads at once or logs in
 * first, and the ApiClient event handlers then finish the flow, creating a comment chat first when
 * comments are allowed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BreedingCreateContestMenuScript : MenuScriptBase
{
	/// <summary>
	/// Either an ApiClient already on this GameObject or one added in Start; all server calls and
	/// their result events go through it.
	/// </summary>
	private ApiClient apiClient;
	/// <summary>
	/// Collects every choice made in the wizard and is the object sent to the server.
	/// </summary>
	private EvviTor.ContestInfo contest;
	/// <summary>
	/// Current wizard step; forward moves happen in OnGUI, backward moves in GoBack.
	/// </summary>
	private CreateContestStages stage;
	
	/// <summary>
	/// Text shown in the Uploading, FinishedSuccess and FinishedError stages, written by the upload
	/// and login paths and by the event handlers.
	/// </summary>
	string statusMessage = string.Empty;
	public override TextAnchor TitleAlignment
	{
		get {
			return TextAnchor.MiddleCenter;
		}
	}
	
	private Texture2D rightArrowButtonTexture;
	private Texture2D leftArrowButtonTexture;
	
	private bool privateCompetition;
	
	/// <summary>
	/// Choosable award numbers; the arrow buttons cycle an index through each array with
	/// wrap-around, and the properties below read the selected entry.
	/// </summary>
	private int[] trophyNumbers = new int[]{4,5,6,7};
	private int currentTrophyIndex;
	/// <summary>
	/// The 3D model currently shown by a preview coroutine; each coroutine and several stage
	/// changes destroy it before anything replaces it.
	/// </summary>
	private GameObject previewGameObject;
	/// <summary>
	/// Both textures are created lazily in the ChoosePreviewColor stage and must be destroyed
	/// explicitly because they are runtime objects.
	/// </summary>
	private Texture2D previewBackgroundTexture;
	private Texture2D previewTexture;
	
	private int[] medalNumbers = new int[]{1,2,5,6,7,8,9};
	private int currentMedalIndex;
	
	private int[] rosetteNumbers = new int[]{4,5,6};
	private int currentRosetteIndex;
	private int awardRosetteCountryId;
	
	private bool commentsAllowed;
	
	/// <summary>
	/// The scene's point light; PreviewMedal moves it, and the other previews restore
	/// originalPointLightPosition.
	/// </summary>
	private GameObject pointLight;
	private Vector3 originalPointLightPosition;
	
	private Texture2D colorPickerTexture;
	private bool guiSkinLoaded;
	
	/// <summary>
	/// Makes sure GoBack leaves the menu at most once, even if the back button is hit again before
	/// this component is gone.
	/// </summary>
	private bool back = true;
		
	int awardTrophyNumber
	{
		get {
			return trophyNumbers[currentTrophyIndex];
		}
	}
	
	int awardMedalNumber
	{
		get {
			return medalNumbers[currentMedalIndex];
		}
	}
	
	int awardRosetteNumber
	{
		get {
			return rosetteNumbers[currentRosetteIndex];
		}
	}
		
	List<GameObject> directionalLights = new List<GameObject>();
		
	/// <summary>
	/// Vertical offset, as a fraction of screen height, added to most stage layouts in OnGUI.
	/// </summary>
	float y0 = 0.05f;
				
	// Use this for initialization
	void Start ()
	{
		base.Start();
		
		rightArrowButtonTexture = (Texture2D)Resources.Load("GUI/ArrowRight");
		leftArrowButtonTexture =  (Texture2D)Resources.Load("GUI/ArrowLeft");
				
		// Reuse an ApiClient already on the GameObject so only one exists per object.
		apiClient = gameObject.GetComponent<ApiClient>();
		if (apiClient == null) {
			apiClient = gameObject.AddComponent<ApiClient>();
		}
		
		// These subscriptions are removed in OnDestroy so the client does not call back into a
		// destroyed menu.
		apiClient.LoginEvent += HandleLoginEvent;
		apiClient.CreateContestEvent += HandleContestCreatedEvent;
		apiClient.CreateChatEvent += HandleCreateChatEvent;
				
		// Every run starts at the first step; the enum order matters because HandleLoginEvent
		// compares stages numerically.
		stage = CreateContestStages.ChoosePrivateOrPublic;
				
		// The type name is passed as the user object so that HandleLoginEvent can ignore login
		// results raised for other listeners of the same client.
		apiClient.AuthenticateLocalUser(this.GetType().ToString());
		
		contest = new EvviTor.ContestInfo();
		
		DateTime now = DateTime.Now;
		
		// Minutes are rounded down to a multiple of ten by integer division before the day is
		// added, so at 14:37 the default event time is 14:30 tomorrow.
		contest.EventDateTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, Mathf.RoundToInt(now.Minute/10)*10, 0).AddDays(1);
		// Voting ends one day after the event by default; the event-date step resets this again
		// when Next is pressed.
		contest.EndVotingDateTime = contest.EventDateTime.AddDays(1);
		contest.MaxPlayersAllowed = 16;
		contest.PreviewBackgroundColor = new EvviTor.RGBColor(0f, 0.4f, 0f);
		// The rosette country defaults to the last one saved in settings, stored as an index into
		// the RosetteCountries values.
		contest.AwardRosetteCountryId = Settings.BreedingGameSettings.RosetteCountryId;
		
		// FixedUpdate indexes these three entries directly, so all three lights must be found
		// here.
		directionalLights.Add(GameObject.Find("Lights/DL1"));
		directionalLights.Add(GameObject.Find("Lights/DL2"));
		directionalLights.Add(GameObject.Find("Lights/DL3"));
		
		pointLight = GameObject.Find("Lights/Point light");
		originalPointLightPosition = pointLight.transform.position;
		
		colorPickerTexture = (Texture2D)Resources.Load(Paths.BuiltInGUITexturePath("ColorPicker"));
		
	}
	
	void OnDestroy()
	{
		// Cleanup failures are only logged so destruction of the menu is not interrupted.
		try {
			if (apiClient != null) {
				apiClient.LoginEvent -= HandleLoginEvent;		
				apiClient.CreateContestEvent -= HandleContestCreatedEvent;
				apiClient.CreateChatEvent -= HandleCreateChatEvent;
			}
			
			if (previewTexture != null) {
				Destroy(previewTexture);
				previewTexture = null;
			}
			
			if (previewBackgroundTexture != null) {
				Destroy(previewBackgroundTexture);
				previewBackgroundTexture = null;
			}
			base.OnDestroy();
		} catch (System.Exception ex) {
			Debug.Log(ex);
		}
	}	
	
	float xAngle;
	float yAngle;
	
	void FixedUpdate ()
	{
		// Both angles advance one degree per physics step and wrap to 0 at 360.
		xAngle += 1;
		if (xAngle >= 360) xAngle = 0;
		
		yAngle += 1;
		if (yAngle >= 360) yAngle = 0;
		
		// The second and third lights are offset by 90/180 degrees in x and 120/240 in y, so the
		// three spread around the preview while turning together.
		directionalLights[0].transform.localRotation = Quaternion.Euler(xAngle, yAngle, 1);
		directionalLights[1].transform.localRotation = Quaternion.Euler(xAngle+90, yAngle+120, 1);
		directionalLights[2].transform.localRotation = Quaternion.Euler(xAngle+180, yAngle+240, 1);
		
		foreach (var light in directionalLights) {
			// Lights are dimmed in the rosette step and brightened in every other step, set again
			// on each physics step.
			if (stage == CreateContestStages.ChooseAwardsRosette) {
				light.GetComponent<Light>().intensity = 0.07f;
			} else {
				light.GetComponent<Light>().intensity = 0.37f;
			}
		}
	}
	
	void OnGUI()
	{
		try {
			// OnGUI can run several times per frame, so the skin is loaded just on the first call.
			if (!guiSkinLoaded)
			{
				guiSkinLoaded = true;
				UIUtils.LoadGUISkins("GUI/BreedingGUISkin/BreedingSkin");
			}
			
			// not logged in?
			if (Time.timeSinceLevelLoad > 5.0f && string.IsNullOrEmpty(ApiClient.UserName)) {
				GUI.Label(new Rect(0.0f, UIUtils.dialogMargin, Screen.width, UIUtils.dialogButtonHeight), "Please go to Game Center and log in", UIUtils.LabelStyleCenteredWhite);	
			}
			
			// Shared vertical anchor (fraction of screen height) for the Add, Skip and Done
			// buttons and the rosette country row.
			float pinkTextY = y0 + 0.76f;
			
			GUIStyle labelStylePinkText = new GUIStyle(UIUtils.InvisibleButtonStyle);
			labelStylePinkText.normal.textColor = UIUtils.BreedingPinkColor;
			
			GUIStyle labelStyleBreedingBlueText = new GUIStyle(UIUtils.InvisibleButtonStyle);
			labelStyleBreedingBlueText.normal.textColor = UIUtils.BreedingBlueColor;
			labelStyleBreedingBlueText.fontStyle = FontStyle.Bold;
			
			// These are copies too, so their colour and size changes stay off the shared styles.
			GUIStyle labelStyle = new GUIStyle(UIUtils.InvisibleButtonStyle);
			labelStyle.normal.textColor = Color.white;
			labelStyle.fontSize = Mathf.RoundToInt(labelStylePinkText.fontSize * 1.38f);
			labelStyle.fontStyle = FontStyle.Bold;
			
			GUIStyle datePickerStyle = new GUIStyle(UIUtils.LabelStyleCenteredWhite);
			datePickerStyle.normal.textColor = UIUtils.BreedingBlueColor;
			
			// Unlike the styles above, these two are the shared styles themselves, not copies.
			GUIStyle buttonStyle = UIUtils.InvisibleButtonStyle;
			
			GUIStyle SquareButtonStyle = UIUtils.ButtonSquareStyle;
			
			GUIStyle centeredWhiteText = new GUIStyle(UIUtils.LabelStyleCenteredWhite);
			centeredWhiteText.normal.textColor = UIUtils.BreedingBlueColor;
			
						
			float w = MenuScriptBase.PointsForWidth(MenuButtonWidthType.Normal);
			float ww = MenuScriptBase.PointsForWidth(MenuButtonWidthType.Wide);
			// Common label area one vStep below y0, centered and as wide as a wide menu button.
			Rect labelPosition = new Rect((Screen.width - ww) / 2, Screen.height * (y0 + vStep), ww, UIUtils.dialogButtonHeight*3);
			
			float arrowButtonSize = 24f * UIUtils.GUIScale;
			
			// Arrow buttons are 24 points scaled by GUIScale, vertically centered at the left and
			// right screen edges.
			Rect leftArrowButtonPosition = new Rect(UIUtils.dialogMargin, (Screen.height - arrowButtonSize)/2, arrowButtonSize, arrowButtonSize);
			Rect rightArrowButtonPosition = new Rect(Screen.width - arrowButtonSize - UIUtils.dialogMargin, (Screen.height - arrowButtonSize)/2, arrowButtonSize, arrowButtonSize);
			
			if (stage != CreateContestStages.FinishedSuccess)
			{
				GUIStyle titleStyle = TitleStyle;
				titleStyle.normal.textColor = UIUtils.BreedingBlueColor;
				// Until a title is typed, the localized "Create Horse Show" heading is shown
				// instead.
				GUI.Label(new Rect(Screen.width * hBase, Screen.height * hBase, Screen.width * 0.8f, Screen.height * 0.11f), string.IsNullOrEmpty(contest.Title) ? TextManager.GetText("Create Horse Show") : contest.Title, titleStyle);
			}

			switch (stage)
			{
								
			case CreateContestStages.ChoosePrivateOrPublic:
				float buttonY = y0 + 0.24f;
				if (ShowMenuButton(buttonY, MenuButtonWidthType.Short, TextManager.GetText("Public\n(Available for everyone to play)"), 2))
				{
					privateCompetition = false;
					stage = CreateContestStages.SetTitle;
				}
				if (ShowMenuButton(buttonY + 0.24f, MenuButtonWidthType.Short, TextManager.GetText("Private\n(I will invite players later)"), 2))
				{
					privateCompetition = true;
					stage = CreateContestStages.SetTitle;
				}
				
				Rect p1 = new Rect(0.2f * Screen.width, Screen.height * 0.7f, 0.6f * Screen.width, UIUtils.dialogButtonHeight * 2);
				GUI.Label(p1, "Horse show is a judged exhibition of horses.\nPlayers enter the show with their horses.\nWinner is chosen by voting.", UIUtils.LabelStyleCenteredWhite);
				break;
			case CreateContestStages.SetTitle:
				// A null title becomes empty so the text field below always gets a string.
				if (string.IsNullOrEmpty(contest.Title)) {
					contest.Title = string.Empty;
				}
				
				float titleFieldY = y0 + 0.16f;
				GUI.Label(labelPosition, TextManager.GetText("Horse Show Title"), UIUtils.LabelStyleCenteredWhite);
				
				GUIStyle textStyle = new GUIStyle(UIUtils.TextFieldStyle);
				textStyle.alignment = TextAnchor.MiddleCenter;
				textStyle.wordWrap = true;
				
				// Naming the field and focusing it on every pass keeps keyboard input on the
				// title.
				GUI.SetNextControlName("Focus");
				
				contest.Title = GUI.TextField(new Rect((Screen.width - w)/2, Screen.height * titleFieldY + UIUtils.dialogButtonHeight, w, UIUtils.dialogButtonHeight*2), contest.Title,
					textStyle);
				
				GUI.FocusControl("Focus");
				
				// limit to 100 characters
				if (contest.Title.Length > 100) {
					contest.Title = contest.Title.Substring(0 , 100);
				}
				
				// With an empty title, the first Next press only fills in "Horse Show" and stays
				// here; a second press moves on.
				if (ShowNextButton()) {
					if (string.IsNullOrEmpty(contest.Title)) {
						contest.Title = "Horse Show";
					}
					else {
						stage = CreateContestStages.ChooseEventDate;
					}
				}
				break;
			case CreateContestStages.SetMessageToPlayers:
				break;
			case CreateContestStages.ChooseEventDate:
				
				GUI.Label(labelPosition, TextManager.GetText("EVENT Date and Time\nPlayers should enter the competition before the event starts"), UIUtils.LabelStyleCenteredWhite);
				
				string intervalMsg = DateUtils.DaysIntervalFromDateTimeNowString(contest.EventDateTime);
				
				GUI.Label(new Rect(0.6f * Screen.width, 0.35f * Screen.height, 0.3f * Screen.width, UIUtils.dialogButtonHeight), intervalMsg, UIUtils.LabelStyleCenteredWhite);
				contest.EventDateTime = DateTimePicker.PickDate(new Rect(0.2f * Screen.width, 0.33f * Screen.height, 0.36f * Screen.width, 0.5f * Screen.height),
					contest.EventDateTime,
					labelStylePinkText, labelStyleBreedingBlueText, labelStyle, datePickerStyle, buttonStyle);
				
				contest.EventDateTime = DateTimePicker.PickTime(new Rect(0.625f * Screen.width, 0.44f * Screen.height, 0.25f * Screen.width, hBase * Screen.height), contest.EventDateTime, 15, labelStyle, centeredWhiteText, buttonStyle);
				
				// Runs on every GUI pass, so the event time can never be set earlier than ten
				// minutes from now; choosing 14:40 at 14:37 becomes 14:47.
				if (contest.EventDateTime < DateTime.Now.AddMinutes(10)) {
					contest.EventDateTime = DateTime.Now.AddMinutes(10);
				}
				
				if (ShowNextButton()) {
					
					// Leaving this step always resets the end of voting to one day after the
					// chosen event, discarding an earlier end choice.
					contest.EndVotingDateTime = contest.EventDateTime.AddDays(1);
					
					stage = CreateContestStages.ChooseCloseDate;
				}
				break;
			case CreateContestStages.ChooseCloseDate:
				
				GUIStyle endVotingEventStyle = new GUIStyle(UIUtils.LabelStyleCenteredWhite);
				endVotingEventStyle.normal.textColor = UIUtils.BreedingPinkColor;
				GUI.Label(labelPosition, TextManager.GetText("End of Voting Date and Time\nEnd of voting, time for awards for the winners"), endVotingEventStyle);
				
				string intervalMsg2 = DateUtils.DaysIntervalFromDateTimeNowString(contest.EndVotingDateTime);
				
				GUI.Label(new Rect(0.6f * Screen.width, 0.35f * Screen.height, 0.3f * Screen.width, UIUtils.dialogButtonHeight), intervalMsg2, UIUtils.LabelStyleCenteredWhite);
				contest.EndVotingDateTime = DateTimePicker.PickDate(new Rect(0.2f * Screen.width, 0.33f * Screen.height, 0.36f * Screen.width, 0.5f * Screen.height),
					contest.EndVotingDateTime,
					labelStylePinkText, labelStyleBreedingBlueText, labelStyle, datePickerStyle, buttonStyle);
				
				contest.EndVotingDateTime = DateTimePicker.PickTime(new Rect(0.625f * Screen.width, 0.44f * Screen.height, 0.25f * Screen.width, hBase * Screen.height), contest.EndVotingDateTime, 15, labelStyle, centeredWhiteText, buttonStyle);
								
				// Voting must end at least ten minutes after the event starts; with an event at
				// 20:00, picking 19:00 snaps to 20:10.
				if (contest.EndVotingDateTime < contest.EventDateTime.AddMinutes(10)) {
					contest.EndVotingDateTime = contest.EventDateTime.AddMinutes(10);
				}
				
				if (ShowNextButton()) {
					// Less than an hour of voting sends the user to a confirmation step; in the
					// 20:00 example, 20:10 is before 21:00, so the warning appears.
					if (contest.EventDateTime.AddHours(1) > contest.EndVotingDateTime) {
						stage = CreateContestStages.CompetitionDuratonVerify;
					} else {
						stage = CreateContestStages.ChooseMaxPlayersAllowed;
					}
				}
				break;
			case CreateContestStages.CompetitionDuratonVerify:
				var buttonY2 = y0 + 0.24f;
				GUI.Label(labelPosition, TextManager.GetText("Warning: Your horse show time for voting is less than an hour"), UIUtils.LabelStyleCenteredWhite);
				if (ShowMenuButton(buttonY2, MenuButtonWidthType.Short, TextManager.GetText("Extend (one hour)"), 1))
				{
					// Both answers set the end to exactly one hour after the event; the second one
					// returns to the date picker with that value preselected.
					contest.EndVotingDateTime = contest.EventDateTime.AddHours(1);
					stage = CreateContestStages.ChooseMaxPlayersAllowed;
				}
				if (ShowMenuButton(buttonY2 + 0.24f, MenuButtonWidthType.Short, TextManager.GetText("I will choose date"), 1))
				{
					contest.EndVotingDateTime = contest.EventDateTime.AddHours(1);
					stage = CreateContestStages.ChooseCloseDate;
				}
				break;
			case CreateContestStages.ChooseMaxPlayersAllowed:
				GUI.Label(labelPosition, TextManager.GetText("Maximum number of horses to enter your horse show"), UIUtils.LabelStyleCenteredWhite);
				GUI.Label(new Rect(labelPosition.x, labelPosition.y + vStep * Screen.height, labelPosition.width, labelPosition.height), contest.MaxPlayersAllowed.ToString(), UIUtils.LabelStyleCenteredWhite);
				float ss = UIUtils.GUIScale;
				// The slider is drawn under a matrix scaled by GUIScale, so its rectangle is
				// divided by the scale to keep it at the same screen fractions.
				GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one * ss);
				// The slider value is rounded to a whole number in the range 2 to 24; it starts at
				// 16 from Start.
				contest.MaxPlayersAllowed = Mathf.RoundToInt(GUI.HorizontalSlider(new Rect(Screen.width * 0.15f / ss, Screen.height * 0.5f / ss, Screen.width * 0.7f / ss, Screen.height * hBase / ss), contest.MaxPlayersAllowed, 2, 24));
				// The matrix is reset so the Next button and later controls are not scaled twice.
				GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
				if (ShowNextButton()) {
					
					stage = CreateContestStages.ChooseAwardsTrophy;
					// Entering the trophy step starts its 3D preview; each arrow press below
					// restarts it for the new index.
					StartCoroutine(PreviewTrophy());
				}
				break;
			case CreateContestStages.ChooseAwardsTrophy:
				
				GUI.Label(labelPosition, TextManager.GetText("Choose Awards"), UIUtils.LabelStyleCenteredWhite);
				GUI.Box(leftArrowButtonPosition, leftArrowButtonTexture, buttonStyle);
				if (GUI.Button(leftArrowButtonPosition, string.Empty, buttonStyle))
				{
					// Index wrap-around: pressing left at the first entry jumps to the last, and
					// right at the last jumps to the first.
					if (currentTrophyIndex > 0) {
						currentTrophyIndex--;
					} else {
						currentTrophyIndex = trophyNumbers.Length-1;
					}
					StartCoroutine(PreviewTrophy());
				}
				GUI.Box(rightArrowButtonPosition, rightArrowButtonTexture, buttonStyle);
				if (GUI.Button(rightArrowButtonPosition, string.Empty, buttonStyle))
				{
					if (currentTrophyIndex < trophyNumbers.Length-1) {
						currentTrophyIndex++;
					} else {
						currentTrophyIndex = 0;
					}
					StartCoroutine(PreviewTrophy());
				}
				if (GUI.Button(new Rect((Screen.width - UIUtils.dialogButtonWidth)/2, (pinkTextY-0.09f) * Screen.height, UIUtils.dialogButtonWidth, UIUtils.dialogButtonHeight), TextManager.GetText("Add Trophy"), UIUtils.BreedingButtonStyle))
				{
					contest.AwardTrophyNumber = awardTrophyNumber;
					stage = CreateContestStages.ChooseAwardsMedal;
					StartCoroutine(PreviewMedal());
				}
				if (GUI.Button(new Rect((Screen.width - UIUtils.dialogButtonWidth)/2, pinkTextY * Screen.height, UIUtils.dialogButtonWidth, UIUtils.dialogButtonHeight), TextManager.GetText("Skip"), UIUtils.BreedingButtonStyle))
				{
					// Skip stores 0 instead of a listed trophy number before moving on to medals.
					contest.AwardTrophyNumber = 0;
					stage = CreateContestStages.ChooseAwardsMedal;
					StartCoroutine(PreviewMedal());
				}
				break;
			case CreateContestStages.ChooseAwardsMedal:
				
				GUI.Label(labelPosition, TextManager.GetText("Choose Awards"), UIUtils.LabelStyleCenteredWhite);
				GUI.Box(leftArrowButtonPosition, leftArrowButtonTexture, buttonStyle);
				if (GUI.Button(leftArrowButtonPosition, string.Empty, buttonStyle))
				{
					if (currentMedalIndex > 0) {
						currentMedalIndex--;
					} else {
						currentMedalIndex = medalNumbers.Length-1;
					}
					StartCoroutine(PreviewMedal());
				}
				GUI.Box(rightArrowButtonPosition, rightArrowButtonTexture, buttonStyle);
				if (GUI.Button(rightArrowButtonPosition, string.Empty, buttonStyle))
				{
					if (currentMedalIndex < medalNumbers.Length-1) {
						currentMedalIndex++;
					} else {
						currentMedalIndex = 0;
					}
					StartCoroutine(PreviewMedal());
				}
				if (GUI.Button(new Rect((Screen.width - UIUtils.dialogButtonWidth)/2, (pinkTextY-0.09f) * Screen.height, UIUtils.dialogButtonWidth, UIUtils.dialogButtonHeight), TextManager.GetText("Add Medal"), UIUtils.BreedingButtonStyle))
				{
					contest.AwardMedalNumber = awardMedalNumber;
					stage = CreateContestStages.ChooseAwardsRosette;
					StartCoroutine(PreviewRosette());
				}
				if (GUI.Button(new Rect((Screen.width - UIUtils.dialogButtonWidth)/2, pinkTextY * Screen.height, UIUtils.dialogButtonWidth, UIUtils.dialogButtonHeight), TextManager.GetText("Skip"), UIUtils.BreedingButtonStyle))
				{
					contest.AwardMedalNumber = 0;
					stage = CreateContestStages.ChooseAwardsRosette;
					StartCoroutine(PreviewRosette());
				}
				break;
			case CreateContestStages.ChooseAwardsRosette:
				
				GUI.Label(labelPosition, TextManager.GetText("Choose Awards"), UIUtils.LabelStyleCenteredWhite);
				GUI.Box(leftArrowButtonPosition, leftArrowButtonTexture, buttonStyle);
				if (GUI.Button(leftArrowButtonPosition, string.Empty, buttonStyle))
				{
					if (currentRosetteIndex > 0) {
						currentRosetteIndex--;
					} else {
						currentRosetteIndex = rosetteNumbers.Length-1;
					}
					StartCoroutine(PreviewRosette());
				}
				GUI.Box(rightArrowButtonPosition, rightArrowButtonTexture, buttonStyle);
				if (GUI.Button(rightArrowButtonPosition, string.Empty, buttonStyle))
				{
					if (currentRosetteIndex < rosetteNumbers.Length-1) {
						currentRosetteIndex++;
					} else {
						currentRosetteIndex = 0;
					}
					StartCoroutine(PreviewRosette());
				}
				// One button is drawn for each RosetteCountries value, each 12% of the screen wide
				// and centered as a row; with four values the row spans 0.26 to 0.74 of the width.
				RosetteCountries[] values = (RosetteCountries[])System.Enum.GetValues(typeof(RosetteCountries));
				for(int i = 0; i<values.Length; ++i) {
					RosetteCountries value = values[i];       
					GUIStyle buttonS = new GUIStyle(UIUtils.BreedingButtonStyle);
					buttonS.normal.textColor = UIUtils.BreedingPinkColor;
					// The selected country is drawn in blue, all others in pink; the comparison
					// uses the loop index, matching how the id is stored.
					if (contest.AwardRosetteCountryId == i) {
						buttonS = new GUIStyle(UIUtils.BreedingButtonStyle);
						buttonS.normal.textColor = UIUtils.BreedingBlueColor;
					}
					if (GUI.Button(new Rect(((1-0.12f * values.Length)/2 + i * 0.12f) * Screen.width, (pinkTextY-0.13f) * Screen.height, 0.12f * Screen.width, UIUtils.dialogButtonHeight), value.ToString(), buttonS))
					{
						contest.AwardRosetteCountryId = i;
						// The choice is also saved in settings so the next contest starts with
						// this country.
						Settings.BreedingGameSettings.RosetteCountryId = contest.AwardRosetteCountryId;
						StartCoroutine(PreviewRosette());
					}
				}
				if (GUI.Button(new Rect((Screen.width - UIUtils.dialogButtonWidth)/2, (pinkTextY-0.03f) * Screen.height, UIUtils.dialogButtonWidth, UIUtils.dialogButtonHeight), TextManager.GetText("Add Rosette"), UIUtils.BreedingButtonStyle))
				{
					contest.AwardRosetteNumber = awardRosetteNumber;
					stage = CreateContestStages.ChooseCommentsAllowed;
					// Later steps show no 3D model, so the preview is removed when leaving this
					// step either way.
					if (previewGameObject != null) {
						Destroy(previewGameObject);
						previewGameObject = null;
					}
				}
				if (GUI.Button(new Rect((Screen.width - UIUtils.dialogButtonWidth)/2, (pinkTextY+0.06f) * Screen.height, UIUtils.dialogButtonWidth, UIUtils.dialogButtonHeight), TextManager.GetText("Skip"), UIUtils.BreedingButtonStyle))
				{
					contest.AwardRosetteNumber = 0;
					stage = CreateContestStages.ChooseCommentsAllowed;
					if (previewGameObject != null) {
						Destroy(previewGameObject);
						previewGameObject = null;
					}
				}
				break;
			case CreateContestStages.ChooseCommentsAllowed:
				var buttonY3 = y0 + 0.24f;
				if (ShowMenuButton(buttonY3, MenuButtonWidthType.Short, TextManager.GetText("Everyone can post comments about my horse show"), 2))
				{
					commentsAllowed = true;
					stage = CreateContestStages.ChoosePreviewColor;
				}
				if (ShowMenuButton(buttonY3 + 0.24f, MenuButtonWidthType.Short, TextManager.GetText("Comments are not allowed"), 2))
				{
					commentsAllowed = false;
					stage = CreateContestStages.ChoosePreviewColor;
				}
				break;
			case CreateContestStages.ChoosePreviewColor:
				
				GUI.Label(labelPosition, TextManager.GetText("Choose Preview Color"), UIUtils.LabelStyleCenteredWhite);
				// The background texture is rebuilt whenever it was destroyed, which happens after
				// each color pick below.
				if (previewBackgroundTexture == null) {
					var bgColor = new Color(contest.PreviewBackgroundColor.R, contest.PreviewBackgroundColor.G, contest.PreviewBackgroundColor.B);
					previewBackgroundTexture = UIUtils.TextureWithColor(bgColor);
				}
				// The award preview image is built once and reused; GoBack from the comments step
				// destroys it so changed awards are rendered again.
				if (previewTexture == null) {
					var values2 = (RosetteCountries[])System.Enum.GetValues(typeof(RosetteCountries));
					// AwardRosetteCountryId is used as a position in the enum's value array, not
					// as the enum's numeric value.
					RosetteCountries country = (RosetteCountries)values2.GetValue(contest.AwardRosetteCountryId);
					previewTexture = AwardFactory.CreateContestPreview(contest.AwardTrophyNumber, contest.AwardMedalNumber, contest.AwardRosetteNumber, country, false);
				}
				
				// Height keeps the texture's aspect ratio at 38% of screen width; a 512x256
				// texture on a 1024-wide screen gives 389.12 wide and 194.56 high.
				float previewTextureHeight = 0.38f * Screen.width * previewTexture.height / previewTexture.width;
				
				Rect previewRect = new Rect(0.18f * Screen.width, 0.3f * Screen.height, 0.38f * Screen.width, previewTextureHeight);
				
				GUI.DrawTexture(previewRect, previewBackgroundTexture, ScaleMode.StretchToFill);
				
				GUI.DrawTexture(previewRect, previewTexture);
				
				Color color;
	     		// The color picker is a square whose side equals the preview height, placed right
	     		// of the preview.
	     		bool ret = ColorPicker.PickColor(new Rect(0.58f * Screen.width, 0.3f * Screen.height, previewTextureHeight, previewTextureHeight), colorPickerTexture, out color);
				
				if (ret) {
					contest.PreviewBackgroundColor.R = color.r;
					contest.PreviewBackgroundColor.G = color.g;
					contest.PreviewBackgroundColor.B = color.b;
					
					// Destroying the old background makes the next GUI pass recreate it in the new
					// color.
					if (previewBackgroundTexture != null) {
						Destroy(previewBackgroundTexture);
						previewBackgroundTexture = null;
					}
				}
				
				if (GUI.Button(new Rect((Screen.width - UIUtils.dialogButtonWidth)/2, pinkTextY * Screen.height, UIUtils.dialogButtonWidth, UIUtils.dialogButtonHeight), TextManager.GetText("Create!"), UIUtils.BreedingButtonStyle)) {
					// Upload starts before the stage changes; HandleLoginEvent accepts both
					// ChoosePreviewColor and Uploading, so a login result arriving before or after
					// the change still uploads.
					UploadLoggedIn();
					stage = CreateContestStages.Uploading;
				}
				break;
			case CreateContestStages.Uploading:
				// Preview textures are no longer needed once uploading begins.
				if (previewTexture != null) {
					Destroy(previewTexture);
					previewTexture = null;
				}
				if (previewBackgroundTexture != null) {
					Destroy(previewBackgroundTexture);
					previewBackgroundTexture = null;
				}
				GUI.Label(labelPosition, statusMessage, UIUtils.LabelStyleCenteredWhite);
				break;
			case CreateContestStages.FinishedSuccess:
				GUIStyle congratsTextStyle = new GUIStyle(UIUtils.LabelStyleCenteredWhite);
				congratsTextStyle.normal.textColor = UIUtils.BreedingBlueColor;
				GUI.Label(new Rect(Screen.width * hBase, Screen.height * hBase, Screen.width * 0.8f, Screen.height * 0.11f), TextManager.GetText("Congratulations!"), congratsTextStyle);
				
				GUI.Label(labelPosition, statusMessage, UIUtils.LabelStyleCenteredWhite);
				if (ShowMenuButton(pinkTextY-0.13f, MenuButtonWidthType.Short, TextManager.GetText("Invite Players"))) {
					// The invite menu reads the contest id from the contest stored in
					// NavigationController by HandleContestCreatedEvent.
					ListPlayersToInviteToContestMenuScript listPlayers = gameObject.AddComponent<ListPlayersToInviteToContestMenuScript>();
					listPlayers.parentScript = this;
					listPlayers.contestId = NavigationController.GameParams.SelectedContest.Id;
				}
				break;
			case CreateContestStages.FinishedError:
				GUI.Label(labelPosition, statusMessage, UIUtils.LabelStyleCenteredWhite);
				break;
			}
			
			// In the success stage the back icon is replaced: public contests get a Done button,
			// private ones keep only Invite Players.
			if (stage == CreateContestStages.FinishedSuccess) {
				
				if (!privateCompetition) {
					if (GUI.Button(new Rect((Screen.width - UIUtils.dialogButtonWidth)/2, pinkTextY * Screen.height, UIUtils.dialogButtonWidth, UIUtils.dialogButtonHeight), TextManager.GetText("Done"), UIUtils.BreedingButtonStyle)) {
						GoBack();
					}
				}
			}
			else if (ShowBackIconButton())
			{
				GoBack();
			}
		} catch (System.Exception ex) {
			Debug.Log(ex);
		}
	}
	
	void UploadLoggedIn()
	{
		// Without a user name the message asks for a Game Center login instead of waiting.
		statusMessage = !string.IsNullOrEmpty(ApiClient.UserName) ? TextManager.GetText("Please wait...") : TextManager.GetText("Please log in with Game Center");
		
		// Without a token, the upload is deferred until HandleLoginEvent receives a successful
		// login.
		if (string.IsNullOrEmpty(ApiClient.Token)) {
			apiClient.AuthenticateLocalUser(this.GetType().ToString());
		} else {
			Upload();
		}
	}
	
	void HandleLoginEvent(object resp, string error, object userObject)
	{
		try {
			// Login results for any other listener, identified by a different user object, are
			// ignored.
			if (!this.GetType().ToString().Equals(userObject)) {
				return;
			}
			
			if (resp != null) {
				// Relies on the enum order: only a login completing at or after the preview-color
				// step triggers the upload; earlier successes change nothing.
				if ((int)stage >= (int)CreateContestStages.ChoosePreviewColor) {
					Upload();
				}
			} else {
				// A failed login ends the wizard in the error stage with the server's message,
				// whatever step it happened in.
				statusMessage = error;
				stage = CreateContestStages.FinishedError;
			}
		} catch (System.Exception ex) {
			Debug.Log(ex);
		}
	}
	
	void Upload()
	{
		statusMessage = TextManager.GetText("Competition \n") + contest.Title + TextManager.GetText("\n is being created, please wait...");
		
		// The privacy choice from the first step selects which create call is made; the result
		// arrives in HandleContestCreatedEvent.
		if (privateCompetition) {
			apiClient.CreatePrivateContestAsync(contest);
		} else {
			apiClient.CreatePublicContestAsync(contest);
		}
	}
	
	void HandleContestCreatedEvent(object resp, string error, object userObject)
	{
		// A response of any other type, or null, is treated as failure and shows the error text.
		EvviTor.CreateContestResponse response = resp as EvviTor.CreateContestResponse;
		
		if (response != null) {
			// Copies the submitted contest fields plus the new server id, creator name and
			// creation time into an extended record for the rest of the game.
			var newContest = new EvviTor.ContestInfoExtended();
			
			newContest.AwardMedalNumber = contest.AwardMedalNumber;
			newContest.AwardRosetteCountryId = contest.AwardRosetteCountryId;
			newContest.AwardRosetteNumber = contest.AwardRosetteNumber;
			newContest.AwardTrophyNumber = contest.AwardTrophyNumber;
			newContest.CreatedByPlayerDisplayName = ApiClient.UserName;
			newContest.DateCreated = DateTime.Now;
			newContest.Description = contest.Description;
			newContest.EndVotingDateTime = contest.EndVotingDateTime;
			newContest.EventDateTime = contest.EventDateTime;
			newContest.Id = response.ContestId;
			newContest.MaxPlayersAllowed = contest.MaxPlayersAllowed;
			newContest.PreviewBackgroundColor = contest.PreviewBackgroundColor;
			newContest.PreviewBytes = contest.PreviewBytes;
			newContest.PreviewImageIndex = contest.PreviewImageIndex;
			newContest.Title = contest.Title;
			
			// Stored globally so the invite menu and other screens can find the contest just
			// created.
			NavigationController.GameParams.SelectedContest = newContest;
			
			// With comments allowed, the stage stays at Uploading until HandleCreateChatEvent
			// reports the chat result.
			if (commentsAllowed) {
				statusMessage = "Competition created. Almost ready...";
				
				apiClient.CreateContestCommentsChatAsync(newContest.Id);
			} else {
				statusMessage = "Your competition " + contest.Title + " was successfully created!";
				stage = CreateContestStages.FinishedSuccess;
			}
		} else {
			statusMessage = error;
			stage = CreateContestStages.FinishedError;
		}
	}
	
	void HandleCreateChatEvent(object resp, string error, object userObject)
	{
		// The final step of the comments path: success or failure here decides the finished stage.
		var response = resp as EvviTor.CreateChatResponse;
		
		if (response != null) {
			statusMessage = "Your competition " + contest.Title + " was successfully created!";
			stage = CreateContestStages.FinishedSuccess;
		} else {
			statusMessage = error;
			stage = CreateContestStages.FinishedError;
		}
	}
			
	bool ShowNextButton()
	{
		// Draws the shared Next icon centered at 90% of screen height and returns whether it was
		// pressed this pass.
		return ShowIconButtonCentered(Screen.width/2, 0.9f * Screen.height, 1f, "BreedingGUISkin/Next");
	}
	
	void GoBack()
	{
		// Mirrors the forward moves in OnGUI; each case also cleans up or restarts the preview the
		// target step needs.
		switch (stage)
		{
		case CreateContestStages.SetTitle:
			stage = CreateContestStages.ChoosePrivateOrPublic;
			break;
		case CreateContestStages.SetMessageToPlayers:
			stage = CreateContestStages.SetTitle;
			break;
		case CreateContestStages.ChooseEventDate:
			stage = CreateContestStages.SetTitle;
			break;
		case CreateContestStages.ChooseCloseDate:
			stage = CreateContestStages.ChooseEventDate;
			break;
		case CreateContestStages.CompetitionDuratonVerify:
			stage = CreateContestStages.ChooseCloseDate;
			break;
		case CreateContestStages.ChooseMaxPlayersAllowed:
			// Going back from the player count returns to the end-date picker, not to the duration
			// warning.
			stage = CreateContestStages.ChooseCloseDate;
			break;
		case CreateContestStages.ChooseAwardsTrophy:
			if  (previewGameObject != null) {
				Destroy(previewGameObject);
				previewGameObject = null;
			}
			stage = CreateContestStages.ChooseMaxPlayersAllowed;
			break;
		case CreateContestStages.ChooseAwardsMedal:
			if  (previewGameObject != null) {
				Destroy(previewGameObject);
				previewGameObject = null;
			}
			stage = CreateContestStages.ChooseAwardsTrophy;
			// Each award step going back restarts the preview of the step it returns to, since the
			// previous model was just destroyed.
			StartCoroutine(PreviewTrophy());
			break;
		case CreateContestStages.ChooseAwardsRosette:
			if  (previewGameObject != null) {
				Destroy(previewGameObject);
				previewGameObject = null;
			}
			stage = CreateContestStages.ChooseAwardsMedal;
			StartCoroutine(PreviewMedal());
			break;
		case CreateContestStages.ChooseCommentsAllowed:
			// Textures are dropped so a changed award choice produces a new preview image in the
			// color step.
			if (previewTexture != null) {
				Destroy(previewTexture);
				previewTexture = null;
			}
			if (previewBackgroundTexture != null) {
				Destroy(previewBackgroundTexture);
				previewBackgroundTexture = null;
			}
			stage = CreateContestStages.ChooseAwardsRosette;
			StartCoroutine(PreviewRosette());
			break;
		case CreateContestStages.ChoosePreviewColor:
			stage = CreateContestStages.ChooseCommentsAllowed;
			break;
		case CreateContestStages.ChoosePrivateOrPublic:
		case CreateContestStages.Uploading:
		case CreateContestStages.FinishedSuccess:
		case CreateContestStages.FinishedError:
			// The first, uploading and finished stages leave the menu, and this component removes
			// itself immediately after navigating back.
			if (back) {
				back = false;
				NavigationController.GoBack();
				DestroyImmediate(this);
			}
			break;
		}
	}
	
	IEnumerator PreviewTrophy()
	{
		// Every preview coroutine starts by removing the current model and waiting one frame,
		// giving the destroy time to take effect before a new model appears.
		if (previewGameObject != null) {
			Destroy(previewGameObject);
			previewGameObject = null;
		}
		yield return null;
		
		pointLight.transform.position = originalPointLightPosition;
		
		if (awardTrophyNumber > 0) {
			previewGameObject = AwardFactory.LoadAward(AwardTypes.Trophy, awardTrophyNumber, 1, RosetteCountries.Olympics);
			if (previewGameObject != null) {
				// The trophy is placed 2.2 units in front of the camera and 0.25 below, turned to
				// face the camera and tilted 10 degrees.
				previewGameObject.transform.position = Camera.main.transform.position + Camera.main.transform.forward * 2.2f + Vector3.down * 0.25f;
				previewGameObject.transform.rotation = Quaternion.Euler(10, Camera.main.transform.rotation.eulerAngles.y + 180, 0);
			}
		}
		
		yield return null;
	}
	
	IEnumerator PreviewMedal()
	{
		if (previewGameObject != null) {
			Destroy(previewGameObject);
			previewGameObject = null;
		}
		yield return null;
		
		// For medals the point light is moved 2.2 units back along the camera's view direction
		// from its original spot.
		pointLight.transform.position = originalPointLightPosition - 2.2f * Camera.main.transform.forward;
			
		if (awardMedalNumber > 0) {
			previewGameObject = new GameObject();
			if (previewGameObject != null) {
				// An empty parent 1.2 units ahead and 0.05 up (minus down is up) holds the three
				// medals.
				previewGameObject.transform.position = Camera.main.transform.position + Camera.main.transform.forward * 1.2f - Vector3.down * 0.05f;
				previewGameObject.transform.rotation = Quaternion.Euler(0, Camera.main.transform.rotation.eulerAngles.y + 180, 0);
			}
			for(int i=1; i <= 3; ++i) {
				GameObject medal = AwardFactory.LoadAward(AwardTypes.Medal, awardMedalNumber, i, RosetteCountries.Olympics);
				medal.transform.parent = previewGameObject.transform;
					
				// Medals 1, 2 and 3 go to x 0.13, 0, -0.13, rise by 0.01 and step back by 0.075
				// each, so they stand staggered.
				medal.transform.localPosition = new Vector3(0.13f * (2-i), 0.01f * (i-1), -0.075f * (i-1));
					
				medal.transform.localRotation = Quaternion.Euler(0, 0, 0);
			}
		}
		
		yield return null;
	}
	
	IEnumerator PreviewRosette()
	{
		if (previewGameObject != null) {
			Destroy(previewGameObject);
			previewGameObject = null;
		}
		yield return null;
		
		pointLight.transform.position = originalPointLightPosition;
		
		if (awardMedalNumber > 0) {
			previewGameObject = new GameObject();
			if (previewGameObject != null) {
				// The rosette parent sits 3 units ahead, 0.15 up, tilted 15 degrees toward the
				// camera.
				previewGameObject.transform.position = Camera.main.transform.position + Camera.main.transform.forward * 3 - Vector3.down * 0.15f;
				previewGameObject.transform.rotation = Quaternion.Euler(15, Camera.main.transform.rotation.eulerAngles.y + 180, 0);
			}
			
			var values = (RosetteCountries[])System.Enum.GetValues(typeof(RosetteCountries));
			var country = (RosetteCountries)values.GetValue(contest.AwardRosetteCountryId);
			
			// The number of rosettes comes from the chosen country's color list.
			var numRosettes = RosetteColorsOrder.GetRosetteColors(country).Length;
			
			for(int i=1; i <= numRosettes; ++i) {
				GameObject medal = AwardFactory.LoadAward(AwardTypes.Rosette, awardRosetteNumber, i, country);
				medal.transform.parent = previewGameObject.transform;
					
				// Offsets center the row on the parent; with three rosettes, x is 0.22, 0 and
				// -0.22.
				medal.transform.localPosition = new Vector3(0.22f * (numRosettes/2f-(i-0.5f)), 0, 0);
					
				medal.transform.localRotation = Quaternion.Euler(0, 0, 0);
			}
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Declaration order matters: HandleLoginEvent compares stages numerically against
	/// ChoosePreviewColor.
	/// </summary>
	private enum CreateContestStages
	{
		ChoosePrivateOrPublic,
		SetTitle,
		SetMessageToPlayers,
		ChooseEventDate,
		ChooseCloseDate,
		CompetitionDuratonVerify,
		ChooseMaxPlayersAllowed,
		ChooseAwardsTrophy,
		ChooseAwardsMedal,
		ChooseAwardsRosette,
		ChooseCommentsAllowed,
		ChoosePreviewColor,
		Uploading,
		FinishedSuccess,
		FinishedError
	}
}
