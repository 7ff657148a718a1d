using System;

/// <summary>
/// The level is not clamped here, so values outside 1 to 5 are stored unchanged.
/// </summary>
[Serializable]
public class RideWildHorseSettings : Settings 
{ 
	/// <summary>
	/// Game difficulty level on a scale from 1 to 5, with 5 being the most difficult level.
	/// </summary>
	public int Level = 1;
}
