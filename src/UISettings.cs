using System;

/// <summary>
/// User interface and player experience settings.
/// </summary>
[Serializable]
public class UISettings : Settings
{

	/// <summary>
	/// List item sort type for maneuvers.
	/// </summary>
	public SortTypes ListCourseDesignsSortType = SortTypes.Date;

    /// <summary>
    /// List item sort type for tournaments.
    /// </summary>
    public SortTypes ListCompetitionsSortType = SortTypes.Date;

    /// <summary>
    /// Is chat enabled or disabled?
    /// </summary>
    public bool ChatEnabled = true;

    /// <summary>
    /// Have users agreed with Chat EULA?
    /// </summary>
    public bool ChatEulaAccepted;
}
