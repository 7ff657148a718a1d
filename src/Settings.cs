using System;

/// <summary>
/// Settings.
/// </summary>
[Serializable]
public class Settings
{
	/// <summary>
	/// Application settings.
	/// </summary>
	/// <value>The application settings.</value>
	public static ShowJumpingAppSettings AppSettings
	{
		// Each accessor below loads its settings once and caches them in a static field; if
		// loading fails or gives another type, a new default instance is used.
		get
		{
			if (appSettings == null)
				appSettings = SpritePackages.LoadSettings(typeof(ShowJumpingAppSettings)) as ShowJumpingAppSettings;
			
			// This default is not saved, so loading is tried again only after a restart, as the
			// cached instance stays in the static field for the session.
			if (appSettings == null)
				appSettings = new ShowJumpingAppSettings();
			
			return appSettings;
		}
	}
	
	/// <summary>
	/// The application settings.
	/// </summary>
	protected static ShowJumpingAppSettings appSettings;

	/// <summary>
	/// Show jumping game settings.
	/// </summary>
	/// <value>The show jumping settings.</value>
	public static ShowJumpingGameSettings ShowJumpingSettings
	{
		get
		{
			if (showJumpingSettings == null)
				showJumpingSettings = SpritePackages.LoadSettings(typeof(ShowJumpingGameSettings)) as ShowJumpingGameSettings;
			
			// Not saved either; the data is written only when the caller calls Save.
			if (showJumpingSettings == null)
				showJumpingSettings = new ShowJumpingGameSettings();

			return showJumpingSettings;
		}
	}

	/// <summary>
	/// The show jumping settings.
	/// </summary>
	protected static ShowJumpingGameSettings showJumpingSettings;
	
	/// <summary>
	/// Cross country game settings.
	/// </summary>
	/// <value>The cross country settings.</value>
	public static CrossCountryGameSettings CrossCountryGameSettings
	{
		get
		{
			if (crossCountryGameSettings == null)
				crossCountryGameSettings = SpritePackages.LoadSettings(typeof(CrossCountryGameSettings)) as CrossCountryGameSettings;
			
			if (crossCountryGameSettings == null)
				crossCountryGameSettings = new CrossCountryGameSettings();
			
			return crossCountryGameSettings;
		}
	}
	
	/// <summary>
	/// The cross country settings.
	/// </summary>
	protected static CrossCountryGameSettings crossCountryGameSettings;
	
	/// <summary>
	/// Free jumping game settings.
	/// </summary>
	/// <value>The free jumping settings.</value>
	public static FreeJumpingGameSettings FreeJumpingGameSettings
	{
		get
		{
			if (freeJumpingGameSettings == null)
				freeJumpingGameSettings = SpritePackages.LoadSettings(typeof(FreeJumpingGameSettings)) as FreeJumpingGameSettings;
			
			if (freeJumpingGameSettings == null)
				freeJumpingGameSettings = new FreeJumpingGameSettings();

			return freeJumpingGameSettings;
		}
	}

	/// <summary>
	/// The free jumping settings.
	/// </summary>
	protected static FreeJumpingGameSettings freeJumpingGameSettings;

	/// <summary>
	/// Ride wild horse settings.
	/// </summary>
	/// <value>The ride wild horse settings.</value>
	public static RideWildHorseSettings RideWildHorseSettings
	{
		get
		{
			if (rideWildHorseSettings == null)
				rideWildHorseSettings = SpritePackages.LoadSettings(typeof(RideWildHorseSettings)) as RideWildHorseSettings;
			
			if (rideWildHorseSettings == null)
				rideWildHorseSettings = new RideWildHorseSettings();
			
			return rideWildHorseSettings;
		}
	}

	/// <summary>
	/// The ride wild horse settings.
	/// </summary>
	protected static RideWildHorseSettings rideWildHorseSettings;

	/// <summary>
	/// Feedback settings.
	/// </summary>
	/// <value>The feedback settings.</value>
	public static FeedbackSettings FeedbackSettings
	{
		get
		{
			if (feedbackSettings == null)
				feedbackSettings = SpritePackages.LoadSettings(typeof(FeedbackSettings)) as FeedbackSettings;
			
			if (feedbackSettings == null)
            {
				// The first-start date is written right away so it reflects the first launch, not
				// the first later save.
				feedbackSettings = new FeedbackSettings();
                feedbackSettings.dateFirstStarted = System.DateTime.Now;
                feedbackSettings.Save();
            }
			
			return feedbackSettings;
		}
	}
	
	/// <summary>
	/// The feedback settings.
	/// </summary>
	protected static FeedbackSettings feedbackSettings;

	/// <summary>
	/// Controls settings.
	/// </summary>
	/// <value>The controls settings.</value>
	public static ControlsSettings ControlsSettings
	{
		get
		{
			if (controlsSettings == null)
				controlsSettings = SpritePackages.LoadSettings(typeof(ControlsSettings)) as ControlsSettings;
			
			if (controlsSettings == null)
			{
				controlsSettings = new ControlsSettings();
				// Saving now makes the device-dependent Opacity from the constructor persist.
				controlsSettings.Save();
			}
			
			return controlsSettings;
		}
	}
	
	/// <summary>
	/// The controls settings.
	/// </summary>
	protected static ControlsSettings controlsSettings;

	/// <summary>
	/// User interface settings.
	/// </summary>
	/// <value>The user interface settings.</value>
	public static UISettings UISettings
	{
		get
		{
			if (uiSettings == null)
				uiSettings = SpritePackages.LoadSettings(typeof(UISettings)) as UISettings;
			
			if (uiSettings == null)
			{
				uiSettings = new UISettings();
				// Unlike app and game settings, new UI, controls, breeding and skybox defaults are
				// saved at once.
				uiSettings.Save();
			}
			
			return uiSettings;
		}
	}
	
	/// <summary>
	/// The user interface settings.
	/// </summary>
	protected static UISettings uiSettings;
	
	/// <summary>
	/// Breeding time scale settings.
	/// </summary>
	/// <value>The breeding time scale settings.</value>
	public static BreedingTimeScaleSettings BreedingTimeScaleSettings
	{
		get
		{
			if (breedingTimeScaleSettings == null)
				breedingTimeScaleSettings = SpritePackages.LoadSettings(typeof(BreedingTimeScaleSettings)) as BreedingTimeScaleSettings;
			
			if (breedingTimeScaleSettings == null)
			{
				breedingTimeScaleSettings = new BreedingTimeScaleSettings();
				breedingTimeScaleSettings.Save();
			}
			
			return breedingTimeScaleSettings;
		}
	}
	
	/// <summary>
	/// Breeding time scale settings.
	/// </summary>
	protected static BreedingTimeScaleSettings breedingTimeScaleSettings;
	
	/// <summary>
	/// Breeding game settings.
	/// </summary>
	/// <value>The breeding game settings.</value>
	public static BreedingGameSettings BreedingGameSettings
	{
		get
		{
			if (breedingGameSettings == null)
				breedingGameSettings = SpritePackages.LoadSettings(typeof(BreedingGameSettings)) as BreedingGameSettings;
			
			if (breedingGameSettings == null)
			{
				breedingGameSettings = new BreedingGameSettings();
				breedingGameSettings.Save();
			}
			
			return breedingGameSettings;
		}
	}

	/// <summary>
	/// The breeding game settings.
	/// </summary>
	protected static BreedingGameSettings breedingGameSettings;

    /// <summary>
    /// Skybox manager settings.
    /// </summary>
    /// <value>The skybox manager settings.</value>
    public static SkyboxManagerSettings SkyboxManagerSettings
    {
        get
        {
            if (skyboxManagerSettings == null)
                skyboxManagerSettings = SpritePackages.LoadSettings(typeof(SkyboxManagerSettings)) as SkyboxManagerSettings;
            
            if (skyboxManagerSettings == null)
            {
                skyboxManagerSettings = new SkyboxManagerSettings();
                skyboxManagerSettings.Save();
            }
            
            return skyboxManagerSettings;
        }
    }

    /// <summary>
    /// Skybox manager settings.
    /// </summary>
    protected static SkyboxManagerSettings skyboxManagerSettings;

	/// <summary>
	/// Save this instance.
	/// </summary>
	public void Save()
	{
        // Saves through SpritePackages, whose output is read back by LoadSettings using the
        // concrete type.
        SpritePackages.SaveSettings(this);
	}
}
