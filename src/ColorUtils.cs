/*
 * Converts between hex colour strings and Unity colours, and compares two arrays of such strings
 * element by element.
 */
using UnityEngine;
using System;

public class ColorUtils {

	public static UnityEngine.Color ColorFromString(string s)
	{
		// Expects one leading character, which is skipped, then six hex digits; e.g. "#FF8000"
		// gives r 1, g 128/255 (about 0.502), b 0.
		var redString = s.Substring(1, 2);
		var greenString = s.Substring(3, 2);
		var blueString = s.Substring(5, 2);
		float r = System.Convert.ToInt32(redString, 16) / 255f;
		float g = System.Convert.ToInt32(greenString, 16) / 255f;
		float b = System.Convert.ToInt32(blueString, 16) / 255f;
		return new UnityEngine.Color(r, g, b);
	}

	public static string StringFromColor(UnityEngine.Color color)
	{
		return string.Format("#{0:X2}{1:X2}{2:X2}", Convert.ToInt16(color.r * 255), Convert.ToInt16(color.g * 255), Convert.ToInt16(color.b * 255));
	}

	/// <summary>
	/// Two null arrays count as equal; entries are compared ordinally and case-sensitively, so
	/// "#ff0000" and "#FF0000" differ.
	/// </summary>
	public static bool Equals(string[] colors1, string[] colors2)
	{
		if (colors1 == null && colors2 == null)
			return true;

		if ((colors1 == null && colors2 != null) ||
			(colors1 != null && colors2 == null))
			return false;

		if (colors1.Length != colors2.Length)
			return false;

		for (int i = 0; i < colors1.Length; i++) {
			if (!string.Equals(colors1[i], colors2[i]))
				return false;
		}

		return true;
	}

}
