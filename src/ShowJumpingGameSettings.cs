using System;

/// <summary>
/// Show jumping game settings.
/// </summary>
[Serializable]
public class ShowJumpingGameSettings : Settings 
{
    /// <summary>
    /// Name of the selected course design (item definition).
    /// </summary>
    public string SelectedCourseDesignName;
    
    /// <summary>
    /// Name of the horse.
    /// </summary>
    public string SelectedHorseName;
    
    /// <summary>
    /// Name of the rider.
    /// </summary>
    public string SelectedRiderName;
    
    /// <summary>
    /// Name of the helmet.
    /// </summary>
    public string SelectedHelmetName;

    /// <summary>
    /// Name of the top hat.
    /// </summary>
    public string SelectedHatName;

    /// <summary>
    /// Name of the bridle.
    /// </summary>
    public string SelectedBridleName;

    /// <summary>
    /// Name of the reins.
    /// </summary>
    public string SelectedReinsName;

    /// <summary>
    /// Name of the saddle.
    /// </summary>
    public string SelectedSaddleName;

    /// <summary>
    /// Name of the boots.
    /// </summary>
    public string SelectedBootsName;
    
    /// <summary>
    /// Name of the halter.
    /// </summary>
    public string SelectedHalterName;
    
    /// <summary>
    /// Game controls type (kind of controls used).
    /// </summary>
    public GameControlsType SelectedGameControlsType = GameControlsType.JumpControls;

    /// <summary>
    /// Have default resources (competitions and courses) been assigned before breeding?
    /// </summary>
    public bool AmmunitionDefaultsAssigned = false;

    /// <summary>
    /// Have default resources (competitions and courses) been assigned before breeding (at version 15.0)?
    /// </summary>
    public bool AmmunitionDefaultsAssigned15 = false;

    /// <summary>
    /// Have course design previews been copied from packages or downloaded since version 30.0?
    /// </summary>
    public bool CourseDesignPreviewsCopied = false;

    /// <summary>
    /// Id of a country with a palette of colors for rendering breed and foal ribbons.
    /// </summary>
    public int RosetteCountryId;

    /// <summary>
    /// Only the course, horse, rider and controls type are logged.
    /// </summary>
    public override string ToString()
    {
        return string.Format("[ShowJumpingGameSettings SelectedCourseDesignName={0}, SelectedHorseName={1}, SelectedRiderName={2}, SelectedGameControlsType={3}]", SelectedCourseDesignName, SelectedHorseName, SelectedRiderName, SelectedGameControlsType);
    }
}
