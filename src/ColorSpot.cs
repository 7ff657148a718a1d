/*
 * Groups pixel Points of one color into a spot that can be moved, located and color-averaged.
 * Center and AverageColor are recomputed from the points list on every read and nothing is cached,
 * so edits to the list show up right away.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ColorSpot {
	public Color color;
    public bool blend;

	/// <summary>
	/// Holds Point references, so changing the list or its points changes this spot directly.
	/// </summary>
	public List<Point> points = new List<Point> ();
    public BodyPart bodyPart = BodyPart.None;

    public ColorSpot() {
 
    }
   
	public ColorSpot(Color color) {
		this.color = color;
	}
	
	/// <summary>
	/// Averages the coordinates as floats, then truncates toward zero: points (1,0) and (2,0) give
	/// (1,0). An empty spot gives a black point at (0,0).
	/// </summary>
	public Point Center {
		get {
			if (points.Count == 0) {
				return new Point(0, 0, Color.black);
			} 
			
			float x = 0;
			float y = 0;
			
			foreach (Point point in points) {
				x += point.x;
				y += point.y;
			}
			
			x = x / points.Count;
			y = y / points.Count;
			return new Point((int)x, (int)y, color);
		}
	}

	/// <summary>
	/// Point is a class, so this shifts the shared Point objects themselves.
	/// </summary>
	public void Move (int dx, int dy)
	{
		foreach (Point point in points) {
			point.x += (short)dx;
			point.y += (short)dy;
		}
	}

	/// <summary>
	/// Alpha is not averaged; the result is opaque. An empty spot gives black.
	/// </summary>
	public Color AverageColor {
		get {
			float r = 0;
			float g = 0;
			float b = 0;
			int count = 0;
			
			foreach (Point point in points) {
                Color color = point.color;
				r += color.r;
				g += color.g;
				b += color.b;
				count++;
			}
			
			if (count > 0) {
				r /= count;
				g /= count;
				b /= count;
			}
			
			return new Color(r,g,b);
		}
	}
	
	/// <summary>
	/// Linear scan that matches on coordinates only and ignores point color.
	/// </summary>
	public bool IsInsidePoint(int x, int y) {
		foreach (Point point in points) {
			if (point.x == x && point.y == y) {
				return true;
			}
		}
		
		return false;
	}
	
    public override string ToString ()
    {
		return string.Format ("[ColorSpot color = {0} points = {1} bodyPart = {2}]", color, points.Count, bodyPart);
    }
}
