using UnityEngine;

/// <summary>
/// The paint brush: colour, hardness from 0 to 1 and size in pixels.
/// </summary>
public struct Brush {
	public Color color;
	public float hardness;
	public float size;
}
