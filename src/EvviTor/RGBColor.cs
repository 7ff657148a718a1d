/*
 * Serializable colour with float channels; alpha defaults to 1, so the parameterless constructor
 * gives opaque black.
 */
using System;

namespace EvviTor
{
	/// <summary>
	/// Class implements a serializable RGBColor.
	/// </summary>
	[Serializable]
	public class RGBColor
	{
		public float R = 0f;
		public float G = 0f;
		public float B = 0f;
		public float A = 1f;

		public RGBColor () { }
		public RGBColor (float r, float g, float b) { R = r; G = g; B = b; }
		public RGBColor (float r, float g, float b, float a) { R = r; G = g; B = b; A = a; }

		/// <summary>
		/// HTML Color String (HEX: #RRGGBB)
		/// </summary>
		public override string ToString ()
		{
			// Each channel is scaled by 255 and rounded to even, so 0.5 gives 127.5, then 128,
			// then hex 80; alpha is left out, and channels outside 0 to 1 break the two-digit
			// width.
			return string.Format (
				"#{0:X2}{1:X2}{2:X2}",
				Convert.ToInt16 (R * 255),
				Convert.ToInt16 (G * 255),
				Convert.ToInt16 (B * 255)
			);
		}
	}
}
