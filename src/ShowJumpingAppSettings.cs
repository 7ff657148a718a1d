using System;
using UnityEngine;

/// <summary>
/// Show jumping game app settings.
/// </summary>
[Serializable]
public class ShowJumpingAppSettings : Settings
{
    /// <summary>
    /// Default quality level on the iOS platform which is equivalent to genericmobile level.
    /// </summary>
    public const int DefaultQualityLeveliOS = 3;

    /// <summary>
    /// Has essential basic breeding data been loaded in this session?
    /// If not, graphics for items, animals and trainers can be iterated through
    /// and stored in temporary files for faster loading.
    /// </summary>
    public bool AnimalsCreated = false;

    /// <summary>
    /// Gets or sets a value indicating whether to show obstacle approach information (application setting).
    /// </summary>
    /// <value><c>true</c> if show obstacle approach information; otherwise, <c>false</c>.</value>
    public bool ShowObstacleApproachInformation;

    /// <summary>
    /// Gets or sets a value indicating whether to show speed and stride 
    /// length in turns and approaches to fences (application setting).
    /// </summary>
    public bool ShowSpeedAndStrideLength;

	/// <summary>
	/// Gets or sets a value indicating whether to show pause button.
	/// </summary>
	public bool ShowPauseButton;

    /// <summary>
    /// Gets or sets a value indicating whether to record a replay video.
    /// </summary>
    public bool RecordReplayVideo;

    /// <summary>
    /// Gets or sets a value indicating whether a fix for dark scenes is required.
    /// </summary>
    public bool DarkScenesFixRequired;

    /// <summary>
    /// Gets or sets the master sound volume.
    /// </summary>
    /// <value>The master sound volume.</value>
    public float MasterSoundVolume = 0.5f;

    /// <summary>
    /// Gets or sets the music sound volume.
    /// </summary>
    /// <value>The music sound volume.</value>
    public float MusicSoundVolume = 0.5f;
    
    /// <summary>
    /// Color for waypoint rings.
    /// </summary>
    public Color WaypointColor = Color.green;

    /// <summary>
    /// Show waypoints in cross country courses?
    /// </summary>
    public bool ShowWaypoints = true;

    /// <summary>
    /// Quality level on the iOS platform. There can't be an equivalent for all quality levels.
    /// Allowed values 0, 1, 2, 3, 4, 5.
    /// </summary>
    public int UserQualityLeveliOS = DefaultQualityLeveliOS;

    /// <summary>
    /// Date time of last time that cache was cleared.
    /// </summary>
    public DateTime ClearCacheDateTime = DateTime.MinValue;

    /// <summary>
    /// View type for list items for maneuvers.
    /// </summary>
    public ListItemViewTypes ListCourseDesignsViewType = ListItemViewTypes.Details;

    /// <summary>
    /// View type for list items for tournaments.
    /// </summary>
    public ListItemViewTypes ListCompetitionsViewType = ListItemViewTypes.Details;

    /// <summary>
    /// List items selection type for maneuvers.
    /// </summary>
    public ListItemsSelectionType ListCourseDesignsSelectionType;

    /// <summary>
    /// List maneuvers search terms.
    /// </summary>
    public string ListCourseDesignsSearchString;

    /// <summary>
    /// List items selection type for tournaments.
    /// </summary>
    public ListItemsSelectionType ListCompetitionsSelectionType;

    /// <summary>
    /// List tournaments search terms.
    /// </summary>
    public string ListCompetitionsSearchString;
     
    /// <summary>
    /// Player avatar checksum.
    /// </summary>
    public string PlayerAvatarChecksum;
    
    // ========= Windows 8 user profile

    /// <summary>
    /// Player Win8 display name.
    /// </summary>
    public string Win8PlayerDisplayName;

    /// <summary>
    /// Player email received through Win8 user profile API.
    /// </summary>
    public string Win8PlayerEmail;

    /// <summary>
    /// Secret player pin code.
    /// </summary>
    public string Win8PlayerPinCode;

    /// <summary>
    /// Flag indicate if player was authenticated.
    /// </summary>
    /// <value><c>true</c> if win8 player authenticated; otherwise, <c>false</c>.</value>
    public bool Win8PlayerAuthenticated
    {
        // Counts as authenticated only when display name, email and pin code are all non-empty.
        get
        {
            if (String.IsNullOrEmpty(Win8PlayerDisplayName) || 
                String.IsNullOrEmpty(Win8PlayerEmail) || 
                String.IsNullOrEmpty(Win8PlayerPinCode))
                return false;
            return true;
        }
    }

    /// <summary>
    /// Unique player identifier from Win 8 user profile.
    /// </summary>
    /// <value>The win8 player user identifier.</value>
    public string Win8PlayerUserId
    {
        get { return String.Format("{0}[{1}]", Win8PlayerEmail, Win8PlayerPinCode); }
    }
}
