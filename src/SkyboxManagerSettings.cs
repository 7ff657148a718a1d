using System;

/// <summary>
/// The settings for skybox manager.
/// </summary>
[Serializable]
public class SkyboxManagerSettings : Settings
{
    /// <summary>
    /// In-game hour of day to make the game look bright enough.
    /// </summary>
    public const int DEFAULT_HOUR = 13;

    /// <summary>
    /// Multiplier of standard light intensity that normalizes overexposure
    /// caused by DEFAULT_HOUR not being equal to zero.
    /// </summary>
    public const float DEFAULT_LIGHT_INTENSITY_MULTIPLIER = 1f;

    /// <summary>
    /// Chosen hour of day.
    /// </summary>
    public float hourOfDay = DEFAULT_HOUR;

    /// <summary>
    /// Chosen level for lights.
    /// </summary>
    public float lightIntensityMultiplier = DEFAULT_LIGHT_INTENSITY_MULTIPLIER;

    /// <summary>
    /// Gives both skybox values for logging.
    /// </summary>
    public override string ToString()
    {
        return string.Format("[SkyboxManagerSettings hourOfDay={0}, lightIntensityMultiplier={1}]", hourOfDay, lightIntensityMultiplier);
    }
}
