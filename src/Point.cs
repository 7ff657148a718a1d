/*
 * A pixel with short coordinates and a color. Equality and hashing use only its position.
 */
using UnityEngine;

public class Point {
	public short x;
	public short y;

	public Color32 color;

	public Point (int x, int y, Color32 color)
	{
		// Values outside the short range wrap when cast.
		this.x = (short)x;
		this.y = (short)y;
		this.color = color;
	}

	public override bool Equals (object obj)
	{
		Point other = obj as Point;
		if (other != null) {
			return other.x == x && other.y == y;
		}
		return false;
	}

	public override int GetHashCode ()
	{
		// Ignores color, which keeps the hash consistent with Equals.
		return x * 1000000 + y;
	}

	public override string ToString ()
	{
		return "(" + x + ", " + y + " )";
	}
}
