using UnityEngine;

public static class QualityUtils
{
	/// <summary>
	/// Switches to the quality level at the index in QualitySettings.names.
	/// </summary>
	public static void ApplyQualityLevel(int level)
	{
		QualitySettings.SetQualityLevel(level);
	}
}
