using System;
using UnityEngine;

/// <summary>
/// Cross country game settings.
/// </summary>
[Serializable]
public class CrossCountryGameSettings : Settings 
{ 
    /// <summary>
    /// Name of the selected course design (item definition).
    /// </summary>
    public string SelectedCourseDesignName;

    /// <summary>
    /// Gives the selected course name for logging.
    /// </summary>
    public override string ToString()
    {
        return string.Format("[CrossCountryGameSettings SelectedCourseDesignName={0}]", SelectedCourseDesignName);
    }
}
