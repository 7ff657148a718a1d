using System;
using UnityEngine;

/// <summary>
/// Free jumping game settings.
/// </summary>
[Serializable]
public class FreeJumpingGameSettings : Settings 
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
        return string.Format("[FreeJumpingGameSettings SelectedCourseDesignName={0}]", SelectedCourseDesignName);
    }
}
