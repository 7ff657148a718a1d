/*
 * Models one course obstacle as an array of Fence objects, with static per-type tables for allowed
 * types, fence kinds, bar counts, top-bar heights, lengths and spread limits. InitFences builds
 * the fences from three of those tables, which it indexes by the same fence position. Every
 * obstacle type therefore has to return arrays of equal length from FenceTypesForObstacleType,
 * BarCountsForObstacleType and TopBarHeightForObstacleType. UpdateFencesPositions then spreads the
 * fences across obstacleSpread, and the read-only properties summarise the result. The static
 * helpers split labels such as "4b" into a number and a letter suffix.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Obstacle : Waypoint {
	
	/// <summary>
	/// Height drop between neighbouring fences: 0.2.
	/// </summary>
	const float STEP = 2f/10;
	
	public ObstacleTypes obstacleType;
	/// <summary>
	/// Distance from the first fence to the last. For OpenWater, Description reports this value
	/// instead of a height.
	/// </summary>
	public float obstacleSpread;
	public Fence[] fences;
	public string obstacleNumber = string.Empty;
	
	public Obstacle () {
		
	}
	
	/// <summary>
	/// An unlisted course type gets an empty array.
	/// </summary>
	public static ObstacleTypes[] ObstacleTypesForCourseType (CourseDesignTypes courseType) {
		switch (courseType) {
		case CourseDesignTypes.ShowJumping:
		case CourseDesignTypes.FreeJumping:
			return new ObstacleTypes[] {
				ObstacleTypes.Vertical,
				ObstacleTypes.Oxer,
				ObstacleTypes.TripleBar,
				ObstacleTypes.CrossRail,
				ObstacleTypes.Wall,
				ObstacleTypes.Hogsback,
				ObstacleTypes.Filler,
				ObstacleTypes.Fan,
				ObstacleTypes.OpenWater,
				ObstacleTypes.Liverpool,
				ObstacleTypes.Joker,
			};
		case CourseDesignTypes.CrossCountry:
			return new ObstacleTypes[] {
				ObstacleTypes.CrossCountryArrowhead,
				ObstacleTypes.CrossCountryFan,
				ObstacleTypes.CrossCountryLogJump,
				ObstacleTypes.CrossCountryOxer,
				ObstacleTypes.CrossCountryPostAndRail,
				ObstacleTypes.CrossCountryRollTop,
				ObstacleTypes.CrossCountryCoop,
				ObstacleTypes.CrossCountrySkiJump,
				ObstacleTypes.CrossCountryChair,
				ObstacleTypes.CrossCountryWall,
			};
		default:
			return new ObstacleTypes[0];
		}
	}
	
	/// <summary>
	/// The array length is the fence count. Arrays made with new FenceTypes[n] hold the enum's
	/// default (zero) value in every slot.
	/// </summary>
	public static FenceTypes[] FenceTypesForObstacleType (ObstacleTypes obstacleType) {
		switch (obstacleType) {

		case ObstacleTypes.CrossRail:
			return new FenceTypes[] { FenceTypes.CrossBars };
		
		case ObstacleTypes.Fan:
			return new FenceTypes[1];
		
		case ObstacleTypes.Filler:
			return new FenceTypes[] { FenceTypes.Filler };
		
		case ObstacleTypes.Hogsback:
			return new FenceTypes[3];

		case ObstacleTypes.Joker:
			return new FenceTypes[1];
		
		case ObstacleTypes.Liverpool:
			return new FenceTypes[] { FenceTypes.Bars, FenceTypes.Water };
		
		case ObstacleTypes.OpenWater:
			return new FenceTypes[] { FenceTypes.Water };
		
		case ObstacleTypes.Oxer:
			return new FenceTypes[2];
		
		case ObstacleTypes.TripleBar:
			return new FenceTypes[3];
		
		case ObstacleTypes.Vertical:
			return new FenceTypes[1];
		
		case ObstacleTypes.Wall:
			return new FenceTypes[] { FenceTypes.Wall };
		
		case ObstacleTypes.CrossCountryArrowhead:
			return new FenceTypes[] { FenceTypes.CrossCountryArrowhead };
		
		case ObstacleTypes.CrossCountryFan:
			return new FenceTypes[] { FenceTypes.CrossCountryFan };
		
		case ObstacleTypes.CrossCountryLogJump:
			return new FenceTypes[] { FenceTypes.CrossCountryLogJump };
		
		case ObstacleTypes.CrossCountryOxer:
			return new FenceTypes[] { FenceTypes.CrossCountryOxer };
		
		case ObstacleTypes.CrossCountryPostAndRail:
			return new FenceTypes[] { FenceTypes.CrossCountryPostAndRail };
		
		case ObstacleTypes.CrossCountryRollTop:
			return new FenceTypes[] { FenceTypes.CrossCountryRollTop };
		
		case ObstacleTypes.CrossCountryCoop:
			return new FenceTypes[] { FenceTypes.CrossCountryCoop };
		
		case ObstacleTypes.CrossCountrySkiJump:
			return new FenceTypes[] { FenceTypes.CrossCountrySkiJump };
		
		case ObstacleTypes.CrossCountryChair:
			return new FenceTypes[] { FenceTypes.CrossCountryChair };
		
		case ObstacleTypes.CrossCountryWall:
			return new FenceTypes[] { FenceTypes.CrossCountryWall };

		default:
			return new FenceTypes[1];
		}	
	}
	
	/// <summary>
	/// Each entry is the bar count for the fence at the same index. For example, Liverpool gets 4
	/// bars on its first fence and none on its water fence.
	/// </summary>
	public static int[] BarCountsForObstacleType (ObstacleTypes obstacleType) {
		switch (obstacleType) {

		case ObstacleTypes.CrossRail:
			return new int[] { 1 };
				
		case ObstacleTypes.Fan:
			return new int[] { 3 };
				
		
		case ObstacleTypes.Filler:
			return new int[] { 3 };
				
		
		case ObstacleTypes.Hogsback:
			return new int[] { 1, 1, 1 };
				
		
		case ObstacleTypes.Joker:
			return new int[] { 1 };
				
		
		case ObstacleTypes.Liverpool:
			return new int[] { 4, 0 };
				
		
		case ObstacleTypes.OpenWater:
			return new int[] { 0 };
				
		
		case ObstacleTypes.Oxer:
			return new int[] { 3, 1 };
				
		
		case ObstacleTypes.TripleBar:
			return new int[] { 2, 1, 1 };
				
		
		case ObstacleTypes.Vertical:
			return new int[] { 4 };
				
		
		case ObstacleTypes.Wall:
			return new int[] { 1 };

		case ObstacleTypes.CrossCountryArrowhead:
			return new int[] { 0 };
		
		case ObstacleTypes.CrossCountryFan:
			return new int[] { 0 };
		
		case ObstacleTypes.CrossCountryLogJump:
			return new int[] { 0 };
		
		case ObstacleTypes.CrossCountryOxer:
			return new int[] { 0 };
		
		case ObstacleTypes.CrossCountryPostAndRail:
			return new int[] { 0 };
		
		case ObstacleTypes.CrossCountryRollTop:
			return new int[] { 0 };
		
		case ObstacleTypes.CrossCountryCoop:
			return new int[] { 0 };
		
		case ObstacleTypes.CrossCountrySkiJump:
			return new int[] { 0 };
		
		case ObstacleTypes.CrossCountryChair:
			return new int[] { 0 };
		
		case ObstacleTypes.CrossCountryWall:
			return new int[] { 0 };

		default:
			return new int[] { 3 };
		}	
	}
	
	/// <summary>
	/// Heights are per fence. A TripleBar with topHeight 1.4 gives 1.0, 1.2 and 1.4, rising toward
	/// the last fence. A Hogsback with 1.4 gives 1.2, 1.4 and 1.2, so the peak is in the middle.
	/// </summary>
	public static float[] TopBarHeightForObstacleType (ObstacleTypes obstacleType, float topHeight) {
		switch (obstacleType) {

		case ObstacleTypes.CrossRail:
			return new float[] { topHeight };
		
		case ObstacleTypes.Fan:
			return new float[] { topHeight };
		
		case ObstacleTypes.Filler:
			return new float[] { topHeight };
		
		case ObstacleTypes.Hogsback:
			return new float[] { 
				topHeight - STEP,
				topHeight,
				topHeight - STEP,
			};
		
		case ObstacleTypes.Joker:
			return new float[] { topHeight, };
		
		case ObstacleTypes.Liverpool:
			return new float[] { topHeight, 0 };
		
		case ObstacleTypes.OpenWater:
			return new float[] { 0 };
		
		case ObstacleTypes.Oxer:
			return new float[] { 
				topHeight, 
				topHeight, 
			};
		
		case ObstacleTypes.TripleBar:
			return new float[] { 
				topHeight - 4f/10, 
				topHeight - STEP, 
				topHeight, 
			};
		
		case ObstacleTypes.Vertical:
			return new float[] { topHeight, };
		
		case ObstacleTypes.Wall:
			return new float[] { topHeight, };

		case ObstacleTypes.CrossCountryArrowhead:
			return new float[] { topHeight };
		
		case ObstacleTypes.CrossCountryFan:
			return new float[] { topHeight };
		
		case ObstacleTypes.CrossCountryLogJump:
			return new float[] { topHeight };
		
		case ObstacleTypes.CrossCountryOxer:
			return new float[] { topHeight };
		
		case ObstacleTypes.CrossCountryPostAndRail:
			return new float[] { topHeight };
		
		case ObstacleTypes.CrossCountryRollTop:
			return new float[] { topHeight };
		
		case ObstacleTypes.CrossCountryCoop:
			return new float[] { topHeight };
		
		case ObstacleTypes.CrossCountrySkiJump:
			return new float[] { topHeight };
		
		case ObstacleTypes.CrossCountryChair:
			return new float[] { topHeight };
		
		case ObstacleTypes.CrossCountryWall:
			return new float[] { topHeight };

		default:
			return new float[] { topHeight };
		}	
	}
	
	/// <summary>
	/// OpenWater returns 3 and Liverpool returns 2. CrossRail, Fan, Filler, Joker and unlisted
	/// types return 0, and every other listed type returns 1.
	/// </summary>
	public static float DefaultLengthForObstacleType (ObstacleTypes obstacleType) {
		switch (obstacleType) {

		case ObstacleTypes.CrossRail:
			return (0);
		
		case ObstacleTypes.Fan:
			return (0);
		
		case ObstacleTypes.Filler:
			return (0);
		
		case ObstacleTypes.Hogsback:
			return (1);
		
		case ObstacleTypes.Joker:
			return (0);
		
		case ObstacleTypes.Liverpool:
			return (2);
		
		case ObstacleTypes.OpenWater:
			return (3);
		
		case ObstacleTypes.Oxer:
			return (1);
		
		case ObstacleTypes.TripleBar:
			return (1);
		
		case ObstacleTypes.Vertical:
			return (1);
		
		case ObstacleTypes.Wall:
			return (1);

		case ObstacleTypes.CrossCountryArrowhead:
			return (1);
		
		case ObstacleTypes.CrossCountryFan:
			return (1);
		
		case ObstacleTypes.CrossCountryLogJump:
			return (1);
		
		case ObstacleTypes.CrossCountryOxer:
			return (1);
		
		case ObstacleTypes.CrossCountryPostAndRail:
			return (1);
		
		case ObstacleTypes.CrossCountryRollTop:
			return (1);
		
		case ObstacleTypes.CrossCountryCoop:
			return (1);
		
		case ObstacleTypes.CrossCountrySkiJump:
			return (1);
		
		case ObstacleTypes.CrossCountryChair:
			return (1);
		
		case ObstacleTypes.CrossCountryWall:
			return (1);

		default:
			return (0);
		}	
	}
	
	/// <summary>
	/// Replaces any existing fences. Each fence gets its type, bar count and top-bar height from
	/// the position-aligned tables. A Joker is forced to one bar. A zero bar is requested only for
	/// fence 0 when that fence's type is Bars and the obstacle is not a Joker. Every fence stores
	/// the full obstacle height as its crossCountryHeight.
	/// </summary>
	public void InitFences (float obstacleHeight, bool addZeroBar) {
		FenceTypes[] fenceTypes = FenceTypesForObstacleType (obstacleType);
		fences = new Fence[fenceTypes.Length];
		for (int i=0; i<fenceTypes.Length; i++) {
			var fence = new Fence();
			fence.fenceType = fenceTypes[i];
			int barCount = BarCountsForObstacleType (obstacleType)[i];
			if (obstacleType == ObstacleTypes.Joker) {
				barCount = 1;
			}
			float topBarHeight = TopBarHeightForObstacleType (obstacleType, obstacleHeight)[i];
			fence.InitBars (barCount, topBarHeight, addZeroBar && (i == 0 && fence.fenceType == FenceTypes.Bars && obstacleType != ObstacleTypes.Joker));
			fence.crossCountryHeight = obstacleHeight;
			fences[i] = fence;
		}
		// The Liverpool branch of UpdateFencesPositions resets only fence 1, so this -0.5 offset
		// on the bar fence survives the call below.
		if (obstacleType == ObstacleTypes.Liverpool) {
			fences[0].relativeX = -0.5f;
		}
		UpdateFencesPositions ();
	}

	/// <summary>
	/// Requires at least one fence. It appends a copy of fence 0 numbered 2 and shifted by +0.33.
	/// That copy lands at index 2 or later, which the Liverpool branch of UpdateFencesPositions
	/// never touches.
	/// </summary>
	public void AddOxerToLiverpool () {
		var fenceList = new List<Fence> ();
		fenceList.AddRange(fences);
		var oxer = fences[0].Copy ();
		oxer.fenceNumber = 2;
		oxer.relativeX += 0.33f;
		fenceList.Add (oxer);
		fences = fenceList.ToArray();
	}
	
	/// <summary>
	/// Fences are spaced evenly and centred on zero. Example: 3 fences with spread 2 give i*2/2 -
	/// 1, which is -1, 0 and 1. A single fence stays at 0, which avoids dividing by Length-1 = 0.
	/// </summary>
	public void UpdateFencesPositions () {
		if (obstacleType == ObstacleTypes.Liverpool) {
			fences[1].relativeX = 0f;
		} else {
			for (int i=0; i<fences.Length; i++) {
				var fence = fences[i];
				if (fences.Length > 1) {
					fence.relativeX = i * obstacleSpread / (fences.Length-1) - obstacleSpread/2;
				} else {
					fence.relativeX = 0;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns 0 when there are no fences or every bar height is at or below 0.
	/// </summary>
	public float MaxFenceHeight {
		get {
			float maxHeight = 0f;
			foreach (Fence fence in fences) {
				float h = fence.MaxBarHeight;
				if (h > maxHeight) {
					maxHeight = h;
				}
			}
			return maxHeight;
		}
	}
	
	/// <summary>
	/// A water fence counts as spread even when it is the only fence, as with OpenWater. Otherwise
	/// an obstacle has spread only when it has more than one fence.
	/// </summary>
	public bool HasSpread {
		get {
			foreach (Fence fence in fences) {
				if (fence.fenceType == FenceTypes.Water) {
					return true;
				}
			}
			return fences.Length > 1;
		}
	}
	
	/// <summary>
	/// Upper limit for obstacleSpread: 4.5 for OpenWater, 2.2 for TripleBar and 2 for everything
	/// else.
	/// </summary>
	public float MaximumSpread {
		get {
			if (obstacleType == ObstacleTypes.Liverpool) {
				return 2f;
			}
			if (obstacleType == ObstacleTypes.OpenWater) {
				return 4.5f;
			}
			if (obstacleType == ObstacleTypes.TripleBar) {
				return 2.2f;
			}
			return 2f;
		}
	}
	
	/// <summary>
	/// Only OpenWater has a non-zero lower limit, 2.
	/// </summary>
	public float MinimumSpread {
		get {
			if (obstacleType == ObstacleTypes.OpenWater) {
				return 2f;
			}
			return 0f;
		}
	}
	
	/// <summary>
	/// The method scans right to left. Every digit is prepended to the number, wherever it sits,
	/// and only the rightmost non-digit becomes the suffix. "12b" and "b12" both give 12 with
	/// suffix "b", and "1a2" gives 12 with suffix "a". With no digits, int.TryParse fails and
	/// writes 0, so the result is 0 rather than -1.
	/// </summary>
	public static int DecodeObstacleNumber (string s, out string combinationSuffix) {
		string numberString = string.Empty;
		combinationSuffix = string.Empty;
		for (int i=s.Length-1; i>=0; i--) {
			string c = s[i].ToString();
			if ("0123456789".Contains (c)) {
				numberString = c + numberString;
			} else if (string.IsNullOrEmpty (combinationSuffix)) {
				combinationSuffix = c;
			}
		}

		int number = -1;
		int.TryParse (numberString, out number);
		return number;
	}
	
	/// <summary>
	/// Returns the letter after the suffix in the lowercase alphabet, for example "a" gives 'b'.
	/// </summary>
	public static char NextCombinationSuffix (string suffix) {
		string alphabet = "abcdefghijklmnopqrstuvwxyz";
		int index = alphabet.IndexOf (suffix);
		return alphabet[index+1];
	}

	public override string ToString ()
	{
		return string.Format ("Obstacle {0}", obstacleNumber);
	}

	/// <summary>
	/// OpenWater shows its spread, and other types show their tallest bar. The label is the type
	/// name with course-type text removed and spaces added, followed by the value to two decimals;
	/// for example, 1.3 is printed as "1.30 m".
	/// </summary>
	public string Description {
		get {
			float fenceHeight = obstacleType == ObstacleTypes.OpenWater ? obstacleSpread : MaxFenceHeight;
			string fenceTypeLabel = UIUtils.RemoveCourseTypeFromString (((ObstacleTypes)obstacleType).ToString ());
			return string.Format ("{0} {1:0.00} m", UIUtils.AddSpacesToSentence (fenceTypeLabel, true), fenceHeight);
		}
	}
}
