using System;
using UnityEngine;

/// <summary>
/// Breeding game settings.
/// </summary>
[Serializable]
public class BreedingGameSettings : Settings
{
    /// <summary>
    /// The name of the selected scene.
    /// </summary>
    public string SelectedSceneName;
    
    /// <summary>
    /// The breed of the selected mare on the breeding paddock.
    /// </summary>
    public AnimalBreeds SelectedMareBreedOnBreedingPaddock = AnimalBreeds.Appaloosa;
    
    /// <summary>
    /// The 1-based barn number for the selected mare on the breeding paddock.
    /// </summary>
    public int SelectedBarnNumberOnBreedingPaddock = 1;
    
    /// <summary>
    /// The 1-based stall number in the barn for the selected mare on the breeding paddock.
    /// </summary>
    public int SelectedStallNumberInBarnOnBreedingPaddock = 1;
    
    /// <summary>
    /// Id of a country with a palette of colors for rendering breed and foal ribbons.
    /// </summary>
    public int RosetteCountryId;

    /// <summary>
    /// Only the scene name is included, so log lines stay short.
    /// </summary>
    public override string ToString()
    {
        return string.Format("[BreedingGameSettings SelectedSceneName = {0}]", SelectedSceneName);
    }
}
