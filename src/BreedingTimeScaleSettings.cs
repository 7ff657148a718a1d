using System;

/// <summary>
/// Breeding time scale settings.
/// </summary>
[Serializable]
public class BreedingTimeScaleSettings : Settings
{
    /// <summary>
    /// The time scale.
    /// </summary>
    public float timeScale = 30.05f;

    /// <summary>
    /// The last time that growth was applied to horses.
    /// </summary>
    public DateTime lastTimeGrowthApplied = DateTime.MinValue;
	
	/// <summary>
	/// The names of horses that grew up before growth was applied the last time.
	/// These horses do not get points for growing up.
	/// </summary>
	public string[] grownUpHorseNamesToIgnore = new string[0];

    /// <summary>
    /// With the default scale of 30.05, one real second is 30.05 game seconds, and 10 real seconds
    /// are 300.5 game seconds.
    /// </summary>
    public float GameSecondsFromRealSeconds(float realSeconds)
    {
        return realSeconds * this.timeScale;
    }

    public float GameMonthsFromRealMonths(float realMonths)
    {
        return realMonths * this.timeScale;
    }

    /// <summary>
    /// Divides by timeScale, so a saved scale of zero gives infinity or NaN rather than an
    /// exception.
    /// </summary>
    public float RealSecondsFromGameSeconds(float gameSeconds)
    {
        return gameSeconds / this.timeScale;
    }

    /// <summary>
    /// The parameter holds game months despite its name; 30.05 game months at the default scale is
    /// one real month.
    /// </summary>
    public float RealMonthsFromGameMonths(float realMonths)
    {
        return realMonths / timeScale;
    }

    public override string ToString()
    {
        return string.Format("[BreedingTimeScaleSettings timeScale={0}]", timeScale);
    }
}
