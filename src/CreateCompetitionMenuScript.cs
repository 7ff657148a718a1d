/*
 * A Unity menu component that walks the user through a step-by-step wizard for setting up a
 * competition on the selected course design, then sends it to the server. OnGUI draws only the
 * screen for the current stage. Its buttons fill the shared competition and awardsInfo objects and
 * move stage forward. GoBack moves stage one step back or, from the first and final screens,
 * leaves the menu. During the award steps, coroutines build a preview model in front of the camera
 * while FixedUpdate spins three directional lights around it. Create logs in through ApiClient
 * when no token is held, then creates the competition and, if comments were allowed, a comment
 * chat; each ApiClient event handler moves stage to a success or error screen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using EvviTor;

/// <summary>
/// Start sets up the fields below, including the initial stage, the lights and the ApiClient
/// subscriptions.
/// </summary>
public class CreateCompetitionMenuScript : MenuScriptBase
{
	/// <summary>
	/// Wizard screens in forward order; OnGUI switches on the current value and GoBack maps each
	/// value to the screen before it.
	/// </summary>
	private enum CreateCompetitionStages
	{
		ChoosePrivateOrPublic,
		SetTitle,
		SetMessageToPlayers,
		ChooseOpenDate,
		ChooseCloseDate,
		/// <summary>
		/// Entered only when the chosen close time is earlier than one hour after the open time.
		/// </summary>
		CompetitionDuratonVerify,
		ChooseMaxPlayersAllowed,
		ChooseGameControls,
		ChooseAwardsTrophy,
		ChooseAwardsMedal,
		ChooseAwardsRosette,
		ChooseCommentsAllowed,
		Preview,
		/// <summary>
		/// Set while requests are pending; the ApiClient handlers replace it with FinishedSuccess
		/// or FinishedError.
		/// </summary>
		Uploading,
		FinishedSuccess,
		FinishedError,
	}

	private ApiClient apiClient;
	private EvviTor.CompetitionInfo competition;
	/// <summary>
	/// Award choices; each award number is stored as a byte, and 0 means that award was skipped.
	/// </summary>
	private CompetitionAwardInfo awardsInfo;
	/// <summary>
	/// Text shown on the Uploading, FinishedSuccess and FinishedError screens.
	/// </summary>
	private string statusMessage = string.Empty;
	private CourseDesign courseDesign;
	private CreateCompetitionStages stage;
	/// <summary>
	/// Top offset as a fraction of screen height; most vertical positions in OnGUI are y0 plus a
	/// fraction, multiplied by Screen.height.
	/// </summary>
	private float y0 = 0.05f;
	
	private Texture2D rightArrowButtonTexture;
	private Texture2D leftArrowButtonTexture;
	
	private int currentTrophyIndex = 0;
	/// <summary>
	/// Award numbers the trophy arrows cycle through; currentTrophyIndex always stays inside this
	/// array because the arrow handlers wrap it.
	/// </summary>
	private int[] trophyNumbers = new int[] {1, 2, 3, 4, 5};
	/// <summary>
	/// The award model currently shown; each preview coroutine destroys the previous one before
	/// building, and every step that leaves the award screens destroys it.
	/// </summary>
	private GameObject previewGameObject;
	private Texture2D previewTexture;
	
	private int currentMedalIndex = 0;
	private int currentRosetteIndex = 0;
	private int[] medalNumbers = new int[] {1, 2, 3, 4, 5, 6, 7, 8};
	private int[] rosetteNumbers = new int[] {1, 2, 3};
	
	/// <summary>
	/// Position among the RosetteCountries values, not the enum value itself; PreviewRosette looks
	/// the country up by this position.
	/// </summary>
	private int awardRosetteCountryId;
	
	private bool commentsAllowed;
	
	/// <summary>
	/// Guards the leave-menu path in GoBack so the navigation calls and DestroyImmediate run only
	/// once.
	/// </summary>
	private bool back = true;

    // Lights
    private GameObject mainDirectionalLight;
    private GameObject pointLight;
    private List<GameObject> directionalLights = new List<GameObject>();
    /// <summary>
    /// Captured in Start; the trophy and rosette previews restore the point light to it, and the
    /// medal preview moves the light relative to it.
    /// </summary>
    private Vector3 originalPointLightPosition;
    /// <summary>
    /// Rotation angles in degrees, advanced by FixedUpdate and kept in the range 0 up to 360.
    /// </summary>
    private float xAngle;
    private float yAngle;

	public override TextAnchor TitleAlignment
	{
		get 
		{
			return TextAnchor.MiddleCenter;
		}
	}

	/// <summary>
	/// Maps the arrow index to the award number passed to AwardFactory and stored in awardsInfo.
	/// </summary>
	private int awardTrophyNumber
	{
		get
		{
			return trophyNumbers[this.currentTrophyIndex];
		}
	}

	private int awardMedalNumber
	{
		get
		{
			return medalNumbers[this.currentMedalIndex];
		}
	}
	
	private int awardRosetteNumber
	{
		get
		{
			return rosetteNumbers[this.currentRosetteIndex];
		}
	}

	// Use this for initialization
	private void Start ()
	{
		base.Start();
		
		// textures
		rightArrowButtonTexture = (Texture2D)Resources.Load("GUI/ArrowRight");
		leftArrowButtonTexture = (Texture2D)Resources.Load("GUI/ArrowLeft");
		
		//awards
		awardRosetteCountryId = (int)Settings.ShowJumpingSettings.RosetteCountryId;
		
		// lights
		this.mainDirectionalLight = GameObject.Find("Lights/Directional light");
		// Expects DL1, DL2 and DL3 under Lights; FixedUpdate indexes directionalLights 0 to 2, so
		// all three must exist.
		for (int i = 1; i <= 3; i++) {
            GameObject dLight = GameObject.Find("Lights/DL" + i);
			dLight.GetComponent<Light>().enabled = true;
            this.directionalLights.Add(dLight);
		}
        this.pointLight = GameObject.Find("Lights/Point light");
        this.pointLight.GetComponent<Light>().enabled = true;
        this.originalPointLightPosition = this.pointLight.transform.position;

        // Reuses an ApiClient already on this GameObject or adds one, so a single client serves
        // login, creation and chat.
        apiClient = this.gameObject.GetComponent<ApiClient>();
		if (apiClient == null)
		{
			apiClient = this.gameObject.AddComponent<ApiClient>();
		}

		// OnDestroy removes these three handlers again; removal works with new delegate instances
		// because delegates compare equal by target and method.
		apiClient.LoginEvent += new ApiClient.ApiEventHandler(HandleLoginEvent);
		apiClient.CreateCompetitionEvent += new ApiClient.ApiEventHandler(HandleCreateCompetitionEvent);
		apiClient.CreateChatEvent += new ApiClient.ApiEventHandler(HandleCreateChatEvent);

		stage = CreateCompetitionStages.ChoosePrivateOrPublic;
		competition = new EvviTor.CompetitionInfo();
		awardsInfo = new CompetitionAwardInfo();
		awardsInfo.AwardRosetteCountryId = (byte)awardRosetteCountryId;
		// With no selected course design the ids stay unset, and the title screen says so.
		courseDesign = NavigationController.GameParams.SelectedCourseDesign;
		if (courseDesign != null)
		{
			competition.CourseDesignId = courseDesign.GUID.ToString();
			competition.CourseDesignTypeId = (int)courseDesign.type;
		}
		
		var date = System.DateTime.Now;
        // Rounds the current minute down to a multiple of ten. At 14:47 the integer division 47 /
        // 10 gives 4, so the open time starts at 14:40 with zero seconds.
        competition.OpenDateTime = new System.DateTime(date.Year, date.Month, date.Day, date.Hour, Mathf.RoundToInt((float)(date.Minute / 10)) * 10, 0);
		// Default game controls mode, shown as selected on the controls screen until another
		// button is pressed.
		competition.PlayControlsMode = 1;
        NavigationController.CurrentSearchListItems = null;
    }
	
	/// <summary>
	/// Runs when GoBack's DestroyImmediate removes this component. It unsubscribes from ApiClient
	/// and turns off the lights Start enabled. Exceptions are logged, not thrown.
	/// </summary>
	private void OnDestroy()
	{
		try 
		{
			if (apiClient != null) 
			{
				apiClient.LoginEvent -= new ApiClient.ApiEventHandler(HandleLoginEvent);
				apiClient.CreateCompetitionEvent -= new ApiClient.ApiEventHandler(HandleCreateCompetitionEvent);
                apiClient.CreateChatEvent -= new ApiClient.ApiEventHandler(HandleCreateChatEvent);               

			}
            foreach (GameObject l in this.directionalLights) {
                l.GetComponent<Light>().enabled = false;
            }
            this.pointLight.GetComponent<Light>().enabled = false;
            base.OnDestroy();		
		}
		catch (Exception ex)
		{
			Debug.Log(ex);
		}
	}

    private void FixedUpdate()
    {
        // Each fixed step adds one degree to both angles, wrapping back to 0 on reaching 360.
        this.xAngle += 1f;
        if (this.xAngle >= 360f) this.xAngle = 0f;
        this.yAngle += 1f;
        if (this.yAngle >= 360f) this.yAngle = 0f;
        // The three lights are spread 90 degrees apart in x and 120 in y, so the preview model is
        // lit from steadily changing directions.
        this.directionalLights[0].transform.localRotation = Quaternion.Euler(this.xAngle, this.yAngle, 1f);
        this.directionalLights[1].transform.localRotation = Quaternion.Euler(this.xAngle + 90f, this.yAngle + 120f, 1f);
        this.directionalLights[2].transform.localRotation = Quaternion.Euler(this.xAngle + 180f, this.yAngle + 240f, 1f);
        foreach (GameObject l in this.directionalLights)
        {
            // These lights are on only on the three award screens, where a preview model is shown.
            l.GetComponent<Light>().enabled =  this.stage == CreateCompetitionStages.ChooseAwardsMedal
                || this.stage == CreateCompetitionStages.ChooseAwardsRosette || this.stage == CreateCompetitionStages.ChooseAwardsTrophy;

            // The rosette screen uses much dimmer lights, 0.07 against 0.37 on the trophy and
            // medal screens.
            if (this.stage == CreateCompetitionStages.ChooseAwardsRosette)
            {
                l.GetComponent<Light>().intensity = 0.07f;
            }
            else
            {
                l.GetComponent<Light>().intensity = 0.37f;
            }
        }
    }

    /// <summary>
    /// Runs for every GUI event and draws the title, then the current stage's screen, then the back
    /// icon. A button press changes stage, and the new screen is drawn on the next pass. Any
    /// exception is logged instead of propagating.
    /// </summary>
    private void OnGUI()
    {
        try 
		{
			this.ShowTitleLabel(TextManager.GetText("Create Competition"));
			
			float displayStartY = this.y0 + 0.68f;
			float buttonWidth = PointsForWidth(MenuButtonWidthType.Normal);
			float messageWidth = PointsForWidth(MenuButtonWidthType.Wide);
            
			// Heading area shared by most screens: messageWidth wide, centered horizontally, at y0
			// + vStep of screen height, and three button heights tall.
			Rect centerLabelRect = new Rect(
				(Screen.width - messageWidth) / 2.0f,
				Screen.height * (y0 + vStep),
				messageWidth,
				UIUtils.dialogButtonHeight * 3.0f);

			// Arrow buttons are 24 points scaled by GUIScale, vertically centered and inset by
			// dialogMargin from each side.
			float lrButtonSize = UIUtils.GUIScale * 24.0f;
			Rect leftButtonRect = new Rect(UIUtils.dialogMargin, (Screen.height - lrButtonSize) / 2.0f, lrButtonSize, lrButtonSize);
			Rect rightButtonRect = new Rect(Screen.width - lrButtonSize - UIUtils.dialogMargin, (Screen.height - lrButtonSize) / 2.0f, lrButtonSize, lrButtonSize);
			
			switch (this.stage)
			{
			case (CreateCompetitionStages.ChoosePrivateOrPublic):
				
				float chooseStartY = this.y0 + 0.24f;
				
				// The visibility choice also drives later defaults: private competitions get 3
				// days and 4 players, public ones 7 days and 64 players. The player slider tops
				// out at 32 for private and 128 for public.
				if (ShowMenuButton(chooseStartY, MenuButtonWidthType.Short, TextManager.GetText("Public\n(Available for everyone to play)"), 2))
				{
					this.competition.PrivateCompetition = false;
					this.stage = CreateCompetitionStages.SetTitle;
				}
				if (ShowMenuButton(chooseStartY + 0.24f, MenuButtonWidthType.Short, TextManager.GetText("Private\n(I will invite players later)"), 2))
				{
					this.competition.PrivateCompetition = true;
					this.stage = CreateCompetitionStages.SetTitle;
				}
				
				break;
				
			case (CreateCompetitionStages.SetTitle):

				// A new CompetitionInfo starts with a null Title; the text field below needs a
				// string.
				if (this.competition.Title == null)
				{
					this.competition.Title = string.Empty;
				}
				
				float setTitleStartY = this.y0 + 0.16f;
			
				GUI.Label(centerLabelRect, TextManager.GetText("Competition Title"), UIUtils.LabelStyleCenteredWhite);
				
				GUIStyle tfs = new GUIStyle(UIUtils.TextFieldStyle);
				tfs.wordWrap = true;
				// Naming the field and focusing it on every pass keeps keyboard input going to the
				// title.
				GUI.SetNextControlName("Focus");
				this.competition.Title = GUI.TextField(new Rect((Screen.width - buttonWidth) / 2.0f, Screen.height * setTitleStartY + UIUtils.dialogButtonHeight, buttonWidth, UIUtils.dialogButtonHeight * 2.0f), this.competition.Title, tfs);
				GUI.FocusControl("Focus");
								
				// Caps the title at 100 characters by truncating after each edit.
				if (this.competition.Title.Length > 100)
				{
					this.competition.Title = this.competition.Title.Substring(0, 100);
				}
				
				GUI.Label(new Rect((Screen.width - buttonWidth) / 2.0f, Screen.height * (setTitleStartY + 0.2f), buttonWidth, UIUtils.dialogButtonHeight * 2.0f), this.courseDesign == null ? TextManager.GetText("Course design not selected.") : this.courseDesign.name, UIUtils.LabelStyleCenteredWhite);
				
				if (ShowMenuButton(displayStartY, MenuButtonWidthType.Short, TextManager.GetText("Next"), 2, true))
				{
					// An empty title on Next is filled with a default built from the word
					// Competition and the course name, and the screen stays. The next press, now
					// with a title, moves on to the open date.
					if (string.IsNullOrEmpty(this.competition.Title))
					{
						this.competition.Title = TextManager.GetText("Competition") + (this.courseDesign != null ? (" " + this.courseDesign.name) : string.Empty);
					}
					else
					{
						this.stage = CreateCompetitionStages.ChooseOpenDate;
					}
				}
				
				break;
				
			case (CreateCompetitionStages.SetMessageToPlayers):
				break;
				
			case (CreateCompetitionStages.ChooseOpenDate):
				
				GUI.Label(centerLabelRect, TextManager.GetText("Opening Date and Time"), UIUtils.LabelStyleCenteredWhite);
				// Each picker returns the updated DateTime, so the time picker works on the date
				// just picked.
				competition.OpenDateTime = DateTimePicker.PickDate(new Rect(0.2f * Screen.width, 0.27f * Screen.height, 0.36f * Screen.width, 0.44f * Screen.height), competition.OpenDateTime);
                competition.OpenDateTime = DateTimePicker.PickTime(new Rect(0.6f * Screen.width, 0.44f * Screen.height, 0.3f * Screen.width, Screen.height * hBase), competition.OpenDateTime, 15);
				if (ShowMenuButton(displayStartY, MenuButtonWidthType.Short, TextManager.GetText("Next"), 2, true))
				{
					// Every press of Next here resets the close date and player count to their
					// defaults, so returning to this screen replaces values chosen on the later
					// screens.
					this.competition.CloseDateTime = competition.OpenDateTime.AddDays(competition.PrivateCompetition ? 3 : 7);
					this.competition.MaxPlayersAllowed = competition.PrivateCompetition ? 4 : 64;
					this.stage = CreateCompetitionStages.ChooseCloseDate;
				}
				
				break;

			case (CreateCompetitionStages.ChooseCloseDate):
				
				GUI.Label(centerLabelRect, TextManager.GetText("CLOSING Date and Time"), UIUtils.LabelStyleCenteredWhite);
				competition.CloseDateTime = DateTimePicker.PickDate(new Rect(0.2f * Screen.width, 0.27f * Screen.height, 0.36f * Screen.width, 0.44f * Screen.height), competition.CloseDateTime);
                competition.CloseDateTime = DateTimePicker.PickTime(new Rect(0.6f * Screen.width, 0.44f * Screen.height, 0.3f * Screen.width, Screen.height * hBase), competition.CloseDateTime, 15);
				if (ShowMenuButton(displayStartY, MenuButtonWidthType.Short, TextManager.GetText("Next"), 2, true))
				{
					// Example: opening at 10:00 gives an 11:00 threshold. A close at 10:30 shows
					// the warning screen, while a close at exactly 11:00 passes.
					System.DateTime estimatedClosingTime = this.competition.OpenDateTime.AddHours(1);
					if (estimatedClosingTime > this.competition.CloseDateTime)
					{
						this.stage = CreateCompetitionStages.CompetitionDuratonVerify;
					}
					else
					{
						this.stage = CreateCompetitionStages.ChooseMaxPlayersAllowed;
					}
				}
				
				break;

			case (CreateCompetitionStages.CompetitionDuratonVerify):

				float closeStartY = this.y0 + 0.24f;

				GUI.Label(centerLabelRect, TextManager.GetText("Warning: Your competition duration is less than an hour"), UIUtils.LabelStyleCenteredWhite);

				// Extend sets close to open plus three days and continues. The other choice sets
				// open plus one day and returns to the close date screen for editing.
				if (ShowMenuButton(closeStartY, MenuButtonWidthType.Short, TextManager.GetText("Extend (three days)"), 2, true))
				{
					this.competition.CloseDateTime = competition.OpenDateTime.AddDays(3);
					this.stage = CreateCompetitionStages.ChooseMaxPlayersAllowed;
				}
				if (ShowMenuButton(closeStartY + 0.24f, MenuButtonWidthType.Short, TextManager.GetText("I will choose closing date"), 2, true))
				{
					this.competition.CloseDateTime = competition.OpenDateTime.AddDays(1);
					this.stage = CreateCompetitionStages.ChooseCloseDate;
				}
				break;
			
			case (CreateCompetitionStages.ChooseMaxPlayersAllowed):
				
				GUI.Label(centerLabelRect, TextManager.GetText("Number of Players"), UIUtils.LabelStyleCenteredWhite);
				GUI.Label(new Rect(
					centerLabelRect.x,
					centerLabelRect.y + Screen.height * vStep,
					centerLabelRect.width,
					centerLabelRect.height), this.competition.MaxPlayersAllowed.ToString(), UIUtils.LabelStyleCenteredWhite);
				var guiScale = UIUtils.GUIScale;
	            // The slider is drawn under a scaled GUI matrix, so its rect is divided by
	            // guiScale to land at 15% to 85% of screen width. The matrix is reset right after
	            // so later controls are unscaled.
	            GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one * guiScale);
				// The float slider value is rounded to a whole player count between 2 and the
				// private or public maximum.
				this.competition.MaxPlayersAllowed = Mathf.RoundToInt(GUI.HorizontalSlider(new Rect(Screen.width * 0.15f / guiScale, Screen.height * 0.5f / guiScale, Screen.width * 0.7f / guiScale, Screen.height * hBase / guiScale), this.competition.MaxPlayersAllowed, 2, competition.PrivateCompetition ? 32: 128));
                GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
				
				if (ShowMenuButton(displayStartY, MenuButtonWidthType.Short, TextManager.GetText("Next"), 2, true))
				{
					this.stage = CreateCompetitionStages.ChooseGameControls;
				}

				break;

			case (CreateCompetitionStages.ChooseGameControls):

				GUI.Label(centerLabelRect, TextManager.GetText("Game Controls"), UIUtils.LabelStyleCenteredWhite);
				
				// Keeps the GameControlsType values below Nothing, in the order Enum.GetValues
				// returns. The first kept value gets no button, because buttons use index + 1.
				GameControlsType[] gameControlsTypes = Array.FindAll((GameControlsType[])Enum.GetValues(typeof(GameControlsType)), t => t < GameControlsType.Nothing);
				int buttonsPerRow = 2;
				// Rows for the remaining values, two per row: with five kept values, four buttons
				// fill two rows.
				int numRows = Mathf.CeilToInt((gameControlsTypes.Length - 1) / (1.0f * buttonsPerRow));
				// Rows are drawn from the bottom up; each rect is placed by j, so only the drawing
				// order changes.
				for (var j = numRows - 1; j >= 0; j--)
				{
					for (var i = 0; i < buttonsPerRow; i++)
					{
						var index = j * buttonsPerRow + i;
						
						// Ends the row once index + 1 would run past the array, which happens when
						// an odd number of buttons is offered.
						if (index > (gameControlsTypes.Length - 2))
						{
							break;
						}
						
						var type = gameControlsTypes[index + 1];
						var r = new Rect(
							Screen.width * (0.2f + i * 0.3f),
							Screen.height * (this.y0 + 0.24f + j * vStep * 1.5f),
							Screen.width * 0.3f,
							UIUtils.dialogButtonHeight * 1.5f);
						
						// The button matching PlayControlsMode gets the selected style; pressing
						// another button stores its integer value.
						if (GUI.Button(r, TextManager.GetText(GameControlsUtils.GetTitleString(type)), (int)type != this.competition.PlayControlsMode ? 
							   UIUtils.SegmentedControlStyle : UIUtils.SegmentedControlStyleSelected))
						{
							this.competition.PlayControlsMode = (int)type;
						}
					}
				}
				
				if (ShowMenuButton(displayStartY, MenuButtonWidthType.Short, TextManager.GetText("Next"), 2, true))
				{
                    // Turns off the main light before the award screens so the previews are lit
                    // only by the rotating lights and the point light, then builds the first
                    // trophy preview.
                    this.mainDirectionalLight.GetComponent<Light>().enabled = false;
                    StartCoroutine(this.PreviewTrophy());
                    this.stage = CreateCompetitionStages.ChooseAwardsTrophy;
				}
				break;
				
			case (CreateCompetitionStages.ChooseAwardsTrophy):

				GUI.Label(centerLabelRect, TextManager.GetText("Choose Awards"), UIUtils.LabelStyleCenteredWhite);
				GUIStyle arrowButtonStyle = UIUtils.InvisibleButtonStyle;
				// The arrow texture is drawn as a box, and an invisible button over the same rect
				// takes the click.
				GUI.Box(leftButtonRect, leftArrowButtonTexture, arrowButtonStyle);
				if (GUI.Button(leftButtonRect, string.Empty, arrowButtonStyle))
				{
					// The index wraps: left at 0 jumps to the last trophy (index 4), and right at
					// index 4 jumps back to 0.
					if (this.currentTrophyIndex > 0)
					{
						this.currentTrophyIndex--;
					}
					else
					{
						this.currentTrophyIndex = this.trophyNumbers.Length - 1;
					}
					
					// Each change rebuilds the preview model for the new trophy.
					StartCoroutine(this.PreviewTrophy());
				}
				
				GUI.Box(rightButtonRect, rightArrowButtonTexture, arrowButtonStyle);
				if (GUI.Button(rightButtonRect, string.Empty, arrowButtonStyle))
				{
					if (this.currentTrophyIndex < this.trophyNumbers.Length - 1)
					{
						this.currentTrophyIndex++;
					}
					else
					{
                        this.currentTrophyIndex = 0;
					}

					StartCoroutine(this.PreviewTrophy());
				}

				GUIStyle breedingButtonStyle1 = UIUtils.BreedingButtonStyle;
				// Add stores the trophy number shown; Skip stores 0. Both move to the medal screen
				// and start its preview, which replaces the trophy model.
				if (GUI.Button(new Rect((Screen.width - UIUtils.dialogButtonWidth) / 2.0f, (displayStartY - 0.09f) * Screen.height, UIUtils.dialogButtonWidth, UIUtils.dialogButtonHeight), TextManager.GetText("Add Trophy"), breedingButtonStyle1))
				{
					this.awardsInfo.AwardTrophyNumber = (byte)this.awardTrophyNumber;
                    this.stage = CreateCompetitionStages.ChooseAwardsMedal;
					StartCoroutine(PreviewMedal());
				}

				GUIStyle breedingButtonStyle2 = UIUtils.BreedingButtonStyle;
				if (GUI.Button(new Rect((Screen.width - UIUtils.dialogButtonWidth) / 2.0f, displayStartY * Screen.height, UIUtils.dialogButtonWidth, UIUtils.dialogButtonHeight), TextManager.GetText("Skip"), breedingButtonStyle2))
				{
					this.awardsInfo.AwardTrophyNumber = 0;
                    this.stage = CreateCompetitionStages.ChooseAwardsMedal;
					StartCoroutine(PreviewMedal());
				}
				break;
				
			case (CreateCompetitionStages.ChooseAwardsMedal):

				GUI.Label(centerLabelRect, TextManager.GetText("Choose Awards"), UIUtils.LabelStyleCenteredWhite);
				GUIStyle arrowButtonStyleA = UIUtils.InvisibleButtonStyle;
				GUI.Box(leftButtonRect, leftArrowButtonTexture, arrowButtonStyleA);
				if (GUI.Button(leftButtonRect, string.Empty, arrowButtonStyleA))
				{
					// Same wrapping as the trophy arrows, over eight medals: left at 0 goes to
					// index 7.
					if (this.currentMedalIndex > 0)
					{
						this.currentMedalIndex--;
					}
					else
					{
						this.currentMedalIndex = this.medalNumbers.Length - 1;
					}
					
					StartCoroutine(this.PreviewMedal());
				}
				
				GUI.Box(rightButtonRect, rightArrowButtonTexture, arrowButtonStyleA);
				if (GUI.Button(rightButtonRect, string.Empty, arrowButtonStyleA))
				{
					if (this.currentMedalIndex < this.medalNumbers.Length - 1)
					{
						this.currentMedalIndex++;
					}
					else
					{
                        this.currentMedalIndex = 0;
					}

					StartCoroutine(this.PreviewMedal());
				}

				GUIStyle breedingButtonStyle1A = UIUtils.BreedingButtonStyle;
				if (GUI.Button(new Rect((Screen.width - UIUtils.dialogButtonWidth) / 2.0f, (displayStartY - 0.09f) * Screen.height, UIUtils.dialogButtonWidth, UIUtils.dialogButtonHeight), TextManager.GetText("Add Medal"), breedingButtonStyle1A))
				{
					// Add stores the medal shown and Skip stores 0; both move on to rosettes and
					// rebuild the preview.
					this.awardsInfo.AwardMedalNumber = (byte)this.awardMedalNumber;
                    this.stage = CreateCompetitionStages.ChooseAwardsRosette;
					StartCoroutine(PreviewRosette());
				}
				
				GUIStyle breedingButtonStyle2A = UIUtils.BreedingButtonStyle;
				if (GUI.Button(new Rect((Screen.width - UIUtils.dialogButtonWidth) / 2.0f, displayStartY * Screen.height, UIUtils.dialogButtonWidth, UIUtils.dialogButtonHeight), TextManager.GetText("Skip"), breedingButtonStyle2A))
				{
					this.awardsInfo.AwardMedalNumber = 0;
                    this.stage = CreateCompetitionStages.ChooseAwardsRosette;
					StartCoroutine(PreviewRosette());
				}
				break;
				
			case (CreateCompetitionStages.ChooseAwardsRosette):

				GUI.Label(centerLabelRect, TextManager.GetText("Choose Awards"), UIUtils.LabelStyleCenteredWhite);
				GUIStyle arrowButtonStyleB = UIUtils.InvisibleButtonStyle;
				GUI.Box(leftButtonRect, leftArrowButtonTexture, arrowButtonStyleB);
				if (GUI.Button(leftButtonRect, string.Empty, arrowButtonStyleB))
				{
					// Same wrapping over the three rosette designs.
					if (this.currentRosetteIndex > 0)
					{
						this.currentRosetteIndex--;
					}
					else
					{
						this.currentRosetteIndex = this.rosetteNumbers.Length - 1;
					}
					
					StartCoroutine(this.PreviewRosette());
				}
				
				GUI.Box(rightButtonRect, rightArrowButtonTexture, arrowButtonStyleB);
				if (GUI.Button(rightButtonRect, string.Empty, arrowButtonStyleB))
				{
					if (this.currentRosetteIndex < this.rosetteNumbers.Length - 1)
					{
						this.currentRosetteIndex++;
					}
					else
					{
                        this.currentRosetteIndex = 0;
					}
					
					StartCoroutine(this.PreviewRosette());
				}
				
				// One button per RosetteCountries value; the stored country id is the button's
				// position in this array, not the enum value.
				RosetteCountries[] countries = (RosetteCountries[])Enum.GetValues(typeof(RosetteCountries));
				for (int i = 0; i < countries.Length; i++)
				{
					RosetteCountries country = countries[i];
					GUIStyle breedingButtonStyle = new GUIStyle(UIUtils.BreedingButtonStyle);
					breedingButtonStyle.normal.textColor = UIUtils.BreedingPinkColor;
					
					// The selected country gets blue text, and the others pink.
					if (this.awardsInfo.AwardRosetteCountryId == i)
					{
						breedingButtonStyle = new GUIStyle(UIUtils.BreedingButtonStyle);
						breedingButtonStyle.normal.textColor = UIUtils.BreedingBlueColor;
					}
					
					// Centers the row. Each button is 12% of screen width, so with three countries
					// the row starts at 32% and the buttons sit at 32%, 44% and 56%.
					if (GUI.Button(new Rect(((1 - 0.12f * countries.Length) / 2.0f + i * 0.12f) * Screen.width, (displayStartY - 0.13f) * Screen.height, 0.12f * Screen.width, UIUtils.dialogButtonHeight), country.ToString(), breedingButtonStyle))
					{
						// The choice goes into awardsInfo, into the field PreviewRosette reads,
						// and into Settings so that Start restores it next time. The preview is
						// then rebuilt for the new country.
						this.awardsInfo.AwardRosetteCountryId = (byte)i;
						this.awardRosetteCountryId = i;
						Settings.ShowJumpingSettings.RosetteCountryId = (int)this.awardsInfo.AwardRosetteCountryId;
						StartCoroutine(PreviewRosette());
					}
				}

				GUIStyle breedingButtonStyleB = UIUtils.BreedingButtonStyle;
				if (GUI.Button(new Rect((Screen.width - UIUtils.dialogButtonWidth) / 2.0f, (displayStartY - 0.03f) * Screen.height, UIUtils.dialogButtonWidth, UIUtils.dialogButtonHeight), TextManager.GetText("Add Rosette"), breedingButtonStyleB))
				{
                    // Leaving the award screens turns the main light back on and removes the
                    // preview, because later screens show no model.
                    this.mainDirectionalLight.GetComponent<Light>().enabled = true;
                    this.awardsInfo.AwardRosetteNumber = (byte)this.awardRosetteNumber;
                    this.stage = CreateCompetitionStages.ChooseCommentsAllowed;

					if (this.previewGameObject != null)
					{
						Destroy(this.previewGameObject);
						this.previewGameObject = null;
					}
				}
				
				GUIStyle breedingButtonStyle2B = UIUtils.BreedingButtonStyle;
				if (GUI.Button(new Rect((Screen.width - UIUtils.dialogButtonWidth) / 2.0f, (displayStartY + 0.06f) * Screen.height, UIUtils.dialogButtonWidth, UIUtils.dialogButtonHeight), TextManager.GetText("Skip"), breedingButtonStyle2B))
				{
                    this.mainDirectionalLight.GetComponent<Light>().enabled = true;
                    this.awardsInfo.AwardRosetteNumber = 0;
                    this.stage = CreateCompetitionStages.ChooseCommentsAllowed;

					if (this.previewGameObject != null)
					{
						Destroy(this.previewGameObject);
						this.previewGameObject = null;
					}
				}
				break;

			case (CreateCompetitionStages.ChooseCommentsAllowed):

				float commentsStartY = this.y0 + 0.24f;

				if (ShowMenuButton(commentsStartY, MenuButtonWidthType.Short, TextManager.GetText("Everyone can post comments about my competition"), 2))
				{
					this.commentsAllowed = true;
                    this.stage = CreateCompetitionStages.Preview;
				}
				if (ShowMenuButton(commentsStartY + 0.24f, MenuButtonWidthType.Short, TextManager.GetText("Comments are not allowed"), 2))
				{
					this.commentsAllowed = false;
                    this.stage = CreateCompetitionStages.Preview;
				}

				break;
				
			case (CreateCompetitionStages.Preview):
				
				// Copied on every pass and again on Create, so the competition carries the prize
				// cup image index from awardsInfo.
				this.competition.PrizeCupImageIndex = this.awardsInfo.PrizeCupImageIndex;
				GUI.Label(centerLabelRect, this.competition.Title, UIUtils.LabelStyleCenteredWhite);
				GUI.Label(new Rect(
					centerLabelRect.x,
					centerLabelRect.y + Screen.height * vStep,
					centerLabelRect.width,
					centerLabelRect.height), GameControlsUtils.GetTitleString((GameControlsType)competition.PlayControlsMode), UIUtils.LabelStyleCenteredWhite);
				
				// Shows the player count and the open and close times, using DateTime's default
				// formatting.
				GUI.Label(new Rect(
					centerLabelRect.x,
					centerLabelRect.y + Screen.height * 0.16f,
					centerLabelRect.width,
					centerLabelRect.height * 3), string.Format("{0} Players\n{1} - {2}", this.competition.MaxPlayersAllowed, this.competition.OpenDateTime, this.competition.CloseDateTime), UIUtils.LabelStyleCenteredWhite); 
				
				// Create starts the login or the upload. The stage becomes Uploading right after,
				// and the ApiClient handlers move it on from there.
				if (ShowMenuButton(displayStartY, MenuButtonWidthType.Short, TextManager.GetText("Create!"), 2, true))
				{
					this.competition.PrizeCupImageIndex = this.awardsInfo.PrizeCupImageIndex;
					this.UploadLoggedIn();
                    this.stage = CreateCompetitionStages.Uploading;
				}

				break;

			case (CreateCompetitionStages.Uploading):
				
				GUI.Label(centerLabelRect, this.statusMessage, UIUtils.LabelStyleCenteredWhite);
				
				break;

			case (CreateCompetitionStages.FinishedSuccess):

				GUI.Label(centerLabelRect, this.statusMessage, UIUtils.LabelStyleCenteredWhite);
				
				if (ShowMenuButton(displayStartY, MenuButtonWidthType.Short, TextManager.GetText("Invite Players")))
				{
					// Adds an invite list component, passing this script as its parent and the
					// competition id returned by the server.
					var listPlayersScript = this.gameObject.AddComponent<ListPlayersToInviteToCompetitionMenuScript>();
					listPlayersScript.parentScript = this;
					listPlayersScript.competitionId = competition.Id;
				}
				
				break;

			case (CreateCompetitionStages.FinishedError):

				GUI.Label(centerLabelRect, this.statusMessage, UIUtils.LabelStyleCenteredWhite);
				
				break;
			}
			
			// The back icon is checked after the stage screen on every pass, so it is offered on
			// all screens.
			if (ShowBackIconButton())
			{
				this.GoBack();
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
    }
	
	/// <summary>
	/// Without a token, this logs in first and passes this type's name as the userObject tag;
	/// HandleLoginEvent matches that tag and then calls Upload. With a token, it uploads straight
	/// away.
	/// </summary>
	private void UploadLoggedIn()
	{
		this.statusMessage = TextManager.GetText("Please wait...");
		
		if (string.IsNullOrEmpty(ApiClient.Token))
		{
			this.apiClient.AuthenticateLocalUser(this.GetType().ToString());
		}
		else
		{
			this.Upload();
		}
	}
	
	/// <summary>
	/// The login event may also fire for logins started elsewhere; the tag check ignores those. A
	/// null response is treated as failure, and its error text is shown on the error screen.
	/// </summary>
	private void HandleLoginEvent(object resp, string error, object userObject)
	{
		try
		{
			if (!Equals(this.GetType().ToString(), userObject))
			{
				return;
			}
			
			if (resp != null)
			{
				this.Upload();
			}
			else
			{
				this.statusMessage = error;
                this.stage = CreateCompetitionStages.FinishedError;
			}
		}
		catch (Exception ex)
		{
			Debug.Log(ex);
		}
	}
    
    /// <summary>
    /// The server's answer arrives through HandleCreateCompetitionEvent.
    /// </summary>
    private void Upload()
    {
		this.statusMessage = TextManager.GetText("Competition \n") + competition.Title + TextManager.GetText("\n is being created, please wait...");
		this.apiClient.CreateCompetitionAsync(competition);
    }
    
    /// <summary>
    /// A response of the expected type means success, and the server id is saved for inviting
    /// players. With comments allowed, a second request creates the comment chat and
    /// HandleCreateChatEvent chooses the final screen; otherwise success is shown now.
    /// </summary>
    private void HandleCreateCompetitionEvent(object resp, string error, object userObject)
    {
		EvviTor.CreateCompetitionResponse competitionResponse = resp as EvviTor.CreateCompetitionResponse;
		
		if (competitionResponse != null)
		{
			competition.Id = competitionResponse.CompetitionId;
			
			if (commentsAllowed)
			{
				this.statusMessage = "Competition created. Almost ready...";
				apiClient.CreateCompetitionCommentsChatAsync(competition.Id);
			}
			else
			{
				this.statusMessage = "Success";
                this.stage = CreateCompetitionStages.FinishedSuccess;
			}
		}
		else
		{
			this.statusMessage = error;
            this.stage = CreateCompetitionStages.FinishedError;
		}
    }
    
    /// <summary>
    /// Final step when comments were allowed: a response of the chat response type leads to the
    /// success screen, and anything else to the error screen with its text.
    /// </summary>
    private void HandleCreateChatEvent(object resp, string error, object userObject) 
    {
		EvviTor.CreateChatResponse createChatResponse = resp as EvviTor.CreateChatResponse;
		
		if (createChatResponse != null)
		{
			this.statusMessage = "Success";
            this.stage = CreateCompetitionStages.FinishedSuccess;
		}
		else
		{
			this.statusMessage = error;
            this.stage = CreateCompetitionStages.FinishedError;
		}
    }

	/// <summary>
	/// Each wizard screen returns to the one before it, tearing down or rebuilding the award
	/// preview and main light where needed. The first screen and the uploading and finished screens
	/// break out of the switch instead and leave the menu.
	/// </summary>
	private void GoBack()
	{
		switch (stage)
		{
		case CreateCompetitionStages.ChoosePrivateOrPublic:
			
			break;

		case CreateCompetitionStages.SetTitle:
			
			this.stage = CreateCompetitionStages.ChoosePrivateOrPublic;
			return;
			
		case CreateCompetitionStages.SetMessageToPlayers:
			
			stage = CreateCompetitionStages.ChoosePrivateOrPublic;
			return;
			
		case CreateCompetitionStages.ChooseOpenDate:
			
            stage = CreateCompetitionStages.SetTitle;
			return;
			
		case CreateCompetitionStages.ChooseCloseDate:
			
            stage = CreateCompetitionStages.ChooseOpenDate;
			return;

		case CreateCompetitionStages.CompetitionDuratonVerify:
			
			this.stage = CreateCompetitionStages.ChooseCloseDate;
			return;

		case CreateCompetitionStages.ChooseMaxPlayersAllowed:
			
			// Goes to the close date screen even when this screen was reached without the duration
			// warning.
			this.stage = CreateCompetitionStages.ChooseCloseDate;
			return;
			
		case CreateCompetitionStages.ChooseGameControls:
			
			this.stage = CreateCompetitionStages.ChooseMaxPlayersAllowed;
			return;

		case CreateCompetitionStages.ChooseAwardsTrophy:
			
			if (this.previewGameObject != null)
			{
				Destroy(this.previewGameObject);
				this.previewGameObject = null;
			}
			
            this.mainDirectionalLight.GetComponent<Light>().enabled = true;
            this.stage = CreateCompetitionStages.ChooseGameControls;
			return;
			
		case CreateCompetitionStages.ChooseAwardsMedal:
			
			if (this.previewGameObject != null)
			{
				Destroy(this.previewGameObject);
				this.previewGameObject = null;
			}
			
            // Going back from an award screen destroys the current model and rebuilds the previous
            // screen's model.
            this.stage = CreateCompetitionStages.ChooseAwardsTrophy;
			StartCoroutine(this.PreviewTrophy());
			return;
			
		case CreateCompetitionStages.ChooseAwardsRosette:
			
			if (this.previewGameObject != null)
			{
				Destroy(this.previewGameObject);
				this.previewGameObject = null;
			}
			
            this.stage = CreateCompetitionStages.ChooseAwardsMedal;
			StartCoroutine(this.PreviewMedal());
			return;

		case CreateCompetitionStages.ChooseCommentsAllowed:
			
            this.stage = CreateCompetitionStages.ChooseAwardsRosette;
			StartCoroutine(this.PreviewRosette());
            // The rosette screen expects the main light off, as it was when first reached from the
            // medal screen.
            this.mainDirectionalLight.GetComponent<Light>().enabled = false;
            return;
			
		case CreateCompetitionStages.Preview:
			
            this.stage = CreateCompetitionStages.ChooseCommentsAllowed;
			return;
			
		case CreateCompetitionStages.Uploading:
			
			break;
			
		case CreateCompetitionStages.FinishedSuccess:
			
			break;
			
		case CreateCompetitionStages.FinishedError:
			
			break;
			
		}



		// Pops both navigation stacks and removes this component at once, which runs OnDestroy;
		// the flag stops a second call from repeating this.
		if (this.back)
		{
			this.back = false;
			MenuNavigationPath.NavigationPath.GoBack();
			NavigationController.GoBack();
			DestroyImmediate(this);
		}
	}
	
	/// <summary>
	/// Destroys the current model and waits one frame, since Unity's Destroy is deferred, before
	/// creating the replacement. The trophy is placed 2.2 units in front of the camera and 0.15
	/// below it, turned 180 degrees about y to face the camera and tilted 10 degrees.
	/// </summary>
	private IEnumerator PreviewTrophy()
	{
		if (this.previewGameObject != null)
		{
			Destroy(this.previewGameObject);
			this.previewGameObject = null;
		}
		
		yield return null;


        // Restores the point light in case the medal preview moved it.
        this.pointLight.transform.position = this.originalPointLightPosition;
        if (awardTrophyNumber > 0)
		{
			this.previewGameObject = AwardFactory.LoadAward(AwardTypes.Trophy, awardTrophyNumber, 1, RosetteCountries.Olympics);
			if (this.previewGameObject != null)
			{
				this.previewGameObject.transform.position = Camera.main.transform.position + Camera.main.transform.forward * 2.2f + Vector3.down * 0.15f;
				this.previewGameObject.transform.rotation = Quaternion.Euler(10f, Camera.main.transform.rotation.eulerAngles.y + 180, 0f);
			}
		}

		yield return null;
	}

	/// <summary>
	/// Builds an empty holder 1.2 units in front of the camera and 0.01 up, facing the camera, then
	/// loads three medals of the chosen design as its children.
	/// </summary>
	private IEnumerator PreviewMedal()
	{
		if (this.previewGameObject != null)
		{
			Destroy(this.previewGameObject);
			this.previewGameObject = null;
		}
		
		yield return null;

        // Moves the point light 2.2 units back along the camera's forward direction for the closer
        // medal view.
        this.pointLight.transform.position = this.originalPointLightPosition - 2.2f * Camera.main.transform.forward ;
        if (awardMedalNumber > 0)
        {
			this.previewGameObject = new GameObject();
			if (this.previewGameObject != null)
			{
				this.previewGameObject.transform.position = Camera.main.transform.position + Camera.main.transform.forward * 1.2f - Vector3.down * 0.01f;
				this.previewGameObject.transform.rotation = Quaternion.Euler(0f, Camera.main.transform.rotation.eulerAngles.y + 180, 0f);
			}
			
            for (var i = 1; i <= 3; i++)
            {
                GameObject medal = AwardFactory.LoadAward(AwardTypes.Medal, awardMedalNumber, i, RosetteCountries.Olympics);
                medal.transform.parent = this.previewGameObject.transform;
                // Medals 1, 2 and 3 go to x 0.13, 0 and -0.13, each a little higher and further
                // back: y 0, 0.01 and 0.02, and z 0, -0.075 and -0.15.
                medal.transform.localPosition = new Vector3(0.13f * (2 - i), 0.01f * (i - 1), -0.075f * (i - 1));
                medal.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            }
        }

		yield return null;
    }
	
	/// <summary>
	/// Builds a holder 3 units in front of the camera and 0.25 up, tilted 15 degrees. It gets one
	/// rosette for each color that RosetteColorsOrder lists for the chosen country.
	/// </summary>
	private IEnumerator PreviewRosette()
	{
		if (this.previewGameObject != null)
		{
			Destroy(this.previewGameObject);
			this.previewGameObject = null;
		}
		
		yield return null;

        this.pointLight.transform.position = this.originalPointLightPosition;
        if (awardMedalNumber > 0) {

			this.previewGameObject = new GameObject();
			if (this.previewGameObject != null)
			{
				this.previewGameObject.transform.position = Camera.main.transform.position + Camera.main.transform.forward * 3f - Vector3.down * 0.25f;
				this.previewGameObject.transform.rotation = Quaternion.Euler(15f, Camera.main.transform.rotation.eulerAngles.y + 180, 0f);
			}
			
			// Looks the country up by position among the enum values, matching how the country
			// buttons store it.
			RosetteCountries country = (RosetteCountries)Enum.GetValues(typeof(RosetteCountries)).GetValue(this.awardRosetteCountryId);
			int numRosettes = RosetteColorsOrder.GetRosetteColors(country).Length;
			
			for (var i = 1; i <= numRosettes; i++)
            {
                GameObject medal = AwardFactory.LoadAward(AwardTypes.Rosette, awardRosetteNumber, i, country);
                medal.transform.parent = this.previewGameObject.transform;
				// Spreads the rosettes 0.22 apart around the holder's centre. With three, rosettes
				// 1, 2 and 3 get x 0.22, 0 and -0.22; with two, they get 0.11 and -0.11.
				medal.transform.localPosition = new Vector3(0.22f * ((float)numRosettes / 2 - i + 0.5f), 0f, 0f);
                medal.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            }
		}

		yield return null;
	}

}
