/*
 * Describes one fence of an obstacle: its type, offset, colors, set name and a sorted bar array.
 * InitBars builds bars downward from a top height, MaxBarHeight reports the highest bar or the
 * cross-country height, and Copy duplicates bars and colors.
 */
using System;
using System.Collections.Generic;


[Serializable]
public class Fence {
	public FenceTypes fenceType;
	public float relativeX;
	public Bar[] bars;
	public string[] colors;
	public string fencesSetName;
	public int fenceNumber;
	public float crossCountryHeight = 1f;
	public Fence () {
		fencesSetName = "Set 1";
		fenceNumber = 1;
	}
	
	public static int MaximumNumberOfBarsForFenceType (FenceTypes fenceType) {
		switch (fenceType) {
		case FenceTypes.Bars: return 3;
		case FenceTypes.CrossBars: return 1;
		case FenceTypes.Solid: return 1;
		case FenceTypes.Wall: return 1;
		case FenceTypes.Water: return 0;
		default: return 0;
		}
	}
	
	/// <summary>
	/// Each bar sits 0.2 below the previous one; for example, three bars with a top of 1.4 give
	/// 1.4, 1.2 and 1.0, plus a 0.02 ground bar when requested. The Sort call depends on Bar's
	/// comparison.
	/// </summary>
	public void InitBars (int numberOfBars, float topBarHeight, bool addZeroBar) {
		List<Bar> list = new List<Bar>();
		for (int num=0; num<numberOfBars; num++) {
			Bar bar = new Bar();
			bar.height = topBarHeight - 0.2f*num;
			list.Add(bar);
		}
		
		if (addZeroBar) {
			Bar bar0 = new Bar();
			bar0.height = 0.02f;
			list.Insert(0,bar0);
		}
		
		list.Sort();
		bars = list.ToArray();
	}
	
	/// <summary>
	/// Any fence type whose name contains CrossCountry uses crossCountryHeight instead of bars.
	/// Otherwise the result is 0 with no bars.
	/// </summary>
	public float MaxBarHeight
	{
		get
		{
			if (fenceType.ToString().IndexOf("CrossCountry") >= 0) {
				return crossCountryHeight;
			}else{
				float max = 0;
				foreach (Bar bar in bars) {
					if (bar.height > max) {
						max = bar.height;
					}
				}
				return max;
			}
		}
	}
	
	public void SortBars () {
		List<Bar> list = new List<Bar>();
		list.AddRange(bars);
		list.Sort();
		bars = list.ToArray();
	}
	
	/// <summary>
	/// Produces a deep copy, with bars copied through Bar.Copy and colors copied element by
	/// element.
	/// </summary>
	public Fence Copy()	{
		Fence fence = new Fence();
		fence.bars = new Bar[bars.Length];
		for (int n=0; n<bars.Length; n++) {
			fence.bars[n] = bars[n].Copy();
		}
		fence.fenceNumber = fenceNumber;
		fence.fencesSetName = String.Format("{0}",fencesSetName);
		fence.fenceType = fenceType;
		fence.relativeX = relativeX;
		fence.crossCountryHeight = crossCountryHeight;
		if (colors != null) {
			fence.colors = new string[colors.Length];
			for (int n=0; n<colors.Length; n++) {
				fence.colors[n] = string.Format("{0}",colors[n]);
			}
		}
		return fence;
	}
}
