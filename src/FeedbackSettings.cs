using System;

/// <summary>
/// Feedback effectiveness settings.
/// </summary>
[Serializable]
public class FeedbackSettings : Settings
{
    /// <summary>
    /// Gets or sets date when the app was first started.
    /// </summary>
    /// <value>The date first started.</value>
    public DateTime dateFirstStarted;
    
    /// <summary>
    /// Leaves dateFirstStarted at DateTime.MinValue; Settings.FeedbackSettings sets it to now only
    /// when no saved settings load.
    /// </summary>
    public FeedbackSettings()
    {
    }
    
    /// <summary>
    /// Gets a value indicating whether feedback was asked in current version of the app.
    /// </summary>
    /// <value><c>true</c> if feedback asked current version; otherwise, <c>false</c>.</value>
    public bool FeedbackAskedCurrentVersion
    {
        // Only the 1.4 flag backs the current-version property; the older flags are kept as
        // separate serialized fields and are not read here.
        get { return feedbackAskedVer14; }
        set { feedbackAskedVer14 = value; }
    }	
    
    /// <summary>
    /// Has feedback been asked in app version 1.1?
    /// </summary>
    public bool feedbackAsked;
    
    /// <summary>
    /// Has feedback been asked in app version 1.2? To ask for feedback again, change app version.
    /// </summary>
    public bool feedbackAskedVer11;
    
    /// <summary>
    /// Has feedback been asked in app version 1.3? To ask for feedback again, change app version.
    /// </summary>
    public bool feedbackAskedVer13;
    
    /// <summary>
    /// Has feedback been asked in app version 1.4? To ask for feedback again, change app version.
    /// </summary>
    public bool feedbackAskedVer14;
}
