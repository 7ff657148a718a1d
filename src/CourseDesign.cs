/*
 * Holds a serializable course layout: an ordered waypoint array holding plain waypoints, Obstacle
 * entries and start and finish roles, plus separate decorations and course settings. Queries
 * filter waypoints by runtime type or role and walk the array in order, so array order is the
 * route. Distance properties follow that order from the start role toward the finish role, and
 * CalculateTimeAllowedSeconds turns such a distance and a speed into seconds. Combinations and
 * FindAllCombinationObstacles group obstacles by the number Obstacle.DecodeObstacleNumber returns.
 * Editing methods replace the waypoints array and renumber the entries so each number matches its
 * position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


/// <summary>
/// XmlInclude registers Obstacle, Decoration and the other listed types so XmlSerializer can write
/// and read subclass instances held in the Waypoint-typed arrays.
/// </summary>
[Serializable]
[XmlInclude(typeof(CameraPresetTypes))]
[XmlInclude(typeof(Bar))]
[XmlInclude(typeof(ActionTypes))]
[XmlInclude(typeof(Decoration))]
[XmlInclude(typeof(CourseDesignTypes))]
[XmlInclude(typeof(Size))]
[XmlInclude(typeof(FenceTypes))]
[XmlInclude(typeof(ObstacleTypes))]
[XmlInclude(typeof(Obstacle))]
[XmlInclude(typeof(Waypoint))]
[XmlInclude(typeof(Fence))]
public class CourseDesign {
	public Guid GUID;
	public string author;
	public string name;
	public string description;
	public CourseDesignTypes type = CourseDesignTypes.ShowJumping;
	public string dateCreated;
	public string dateModified;
	public float timeAllowedSeconds;
	public float timeLimitSeconds;
	public float speedMetersPerMinute = 350f;
	public float heightMeters = 1f;
	public Size size = new Size(120f,75f);
	public Waypoint[] waypoints;
	public Decoration[] decorations;
	public string imageName;
	public float imageX;
	public float imageZ;
	public float imageScaleX = 1f, imageScaleZ = 1f;
	public string terrainTextureName;
	public string sceneName;
	public float baseX, baseZ;
	public bool training = false;
	public Arena arena;

	/// <summary>
	/// Each construction gets a new GUID. The arrays start empty rather than null because
	/// StartWaypoint, Obstacles and the distance properties iterate them without a null check.
	/// </summary>
	public CourseDesign () {
		GUID = Guid.NewGuid();
		dateCreated = DateTime.Now.ToString("u");
		waypoints = new Waypoint[0];
		decorations = new Decoration[0];
	}

	public string ArenaName
	{
		get
		{
			if (arena != null) {
				return arena.name;
			}
			return null;
		}
	}

	public bool IsIndoor
	{
		get
		{
			return (arena != null && arena.type == ArenaTypes.Indoor);
		}
	}

	[NonSerialized]
	public bool downloaded = false;

	/// <summary>
	/// Unknown types fall back to the show jumping values; for example, cross country gives 520
	/// metres per minute, or 31.2 km/h once applied to waypoints.
	/// </summary>
	public static float DefaultSpeedForCourseDesign(CourseDesignTypes type) {
		switch (type) {
		case CourseDesignTypes.ShowJumping: return 350f;
		case CourseDesignTypes.CrossCountry: return 520f;
		case CourseDesignTypes.FreeJumping: return 300f;
		default: return 350f;
		}
	}

	public static float DefaultHeightForCourseDesign(CourseDesignTypes type) {
		switch (type) {
		case CourseDesignTypes.ShowJumping: return 1.5f;
		case CourseDesignTypes.CrossCountry: return 1.2f;
		case CourseDesignTypes.FreeJumping: return 1f;
		default: return 1.5f;
		}
	}

	/// <summary>
	/// The show jumping size also matches the field's initial value.
	/// </summary>
	public static Size DefaultSizeForCourseDesign(CourseDesignTypes type) {
		switch (type) {
		case CourseDesignTypes.ShowJumping: return new Size(120f,75f);
		case CourseDesignTypes.CrossCountry: return new Size(1500f,1500f);
		case CourseDesignTypes.FreeJumping: return new Size(100f,60f);
		default: return new Size(120f,75f);
		}
	}

	/// <summary>
	/// Decoration derives from Waypoint, so both arrays concatenate into one list, with waypoints
	/// first.
	/// </summary>
	public Waypoint[] AllWaypointsObstaclesAndDecorations
	{
		get
		{
			List<Waypoint> list = new List<Waypoint>();
			list.AddRange(waypoints);
			list.AddRange(decorations);
			return list.ToArray();
		}
	}

	/// <summary>
	/// Takes the largest MaxFenceHeight over Obstacle entries and stays 0 when there are none.
	/// </summary>
	public float MaxObstacleHeight
	{
		get
		{
			float max = 0f;
			if (waypoints != null) {
				foreach (Waypoint wpt in waypoints) {
					if (wpt is Obstacle) {
						Obstacle obstacle = wpt as Obstacle;
						float height = obstacle.MaxFenceHeight;
						if (height > max)
							max = height;
					}
				}
			}
			return max;
		}
	}
	
	public void ApplySpeedToWaypoints() {
		// Converts meters per minute to the waypoints' kilometres per hour, e.g. 350 gives 21.
		float speedKmPerHour = speedMetersPerMinute * 60f / 1000f;
		if (waypoints != null) {
			foreach (Waypoint wpt in waypoints) {
				wpt.speed = speedKmPerHour;
			}
		}
	}
	

	/// <summary>
	/// Counts every Obstacle entry, so a combination of three elements adds three.
	/// </summary>
	public int NumEfforts
	{
		get
		{
			int count = 0;
			if (waypoints != null) {
				foreach (Waypoint wpt in waypoints) {
					if (wpt is Obstacle) {
						count ++;
					}
				}
			}
			
			return count;
		}
	}


	/// <summary>
	/// Returns the decoded number of the last Obstacle in array order, so elements sharing one
	/// number count once. This equals the obstacle count only when numbers rise along the array.
	/// </summary>
	public int NumObstacles
	{
		get
		{
			if (waypoints != null) {
				for (int n=waypoints.Length-1; n>=0; n--) {
					Waypoint wpt = waypoints[n];
					if (wpt is Obstacle) {
						Obstacle obstacle = wpt as Obstacle;
						string suffix;
						return Obstacle.DecodeObstacleNumber(obstacle.obstacleNumber,out suffix);
					}
				}
			}
			return 0;
		}
	}

	/// <summary>
	/// Returns the first match in array order, or null.
	/// </summary>
	public Waypoint StartWaypoint {
		get
		{
			foreach (Waypoint wpt in waypoints) {
				if (wpt.waypointRole == WaypointRoles.Start) {
					return wpt;
				}
			}
			return null;
		}
	}
	
	public Waypoint FinishWaypoint {
		get
		{
			foreach (Waypoint wpt in waypoints) {
				if (wpt.waypointRole == WaypointRoles.Finish) {
					return wpt;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Starts summing at the first Start-role waypoint and stops after adding the segment that
	/// reaches the first Obstacle-role waypoint. The stop uses the role, not the runtime type. With
	/// no start it returns 0.
	/// </summary>
	public float DistanceFromStartToFirstObstacle {
		get
		{
			float distance = 0f;
			bool foundStart = false;
			Waypoint prevWpt = null;
			foreach (Waypoint wpt in waypoints) {
				if (wpt.waypointRole == WaypointRoles.Start) {
					foundStart = true;
				}
				if (foundStart) {
					if (prevWpt != null) {
						distance += Vector3.Distance(prevWpt.Position,wpt.Position);
					}
					if (wpt.waypointRole == WaypointRoles.Obstacle) {
						break;
					}
					prevWpt = wpt;
				}
			}
			return distance;
		}
	}

	/// <summary>
	/// Mirrors the property above by walking backward from the last Finish-role waypoint and
	/// stopping after adding the segment that reaches an Obstacle-role waypoint.
	/// </summary>
	public float DistanceFromFinishToLastObstacle {
		get
		{
			float distance = 0f;
			bool foundFinish = false;
			Waypoint nextWpt = null;
			for (int n=waypoints.Length-1; n>=0; n--) {
				Waypoint wpt = waypoints[n];
				if (wpt.waypointRole == WaypointRoles.Finish) {
					foundFinish = true;
				}
				if (foundFinish) {
					if (nextWpt != null) {
						distance += Vector3.Distance(nextWpt.Position,wpt.Position);
					}
					if (wpt.waypointRole == WaypointRoles.Obstacle) {
						break;
					}
					nextWpt = wpt;
				}
			}
			return distance;
		}
	}

	/// <summary>
	/// Measures on the x-z plane only and returns a double. The properties here use
	/// Vector3.Distance on Position instead.
	/// </summary>
	public static double Distance (Waypoint wpt1, Waypoint wpt2) {
		return Math.Sqrt( (wpt2.x-wpt1.x)*(wpt2.x-wpt1.x) + (wpt2.z-wpt1.z)*(wpt2.z-wpt1.z) );
	}

	/// <summary>
	/// Sums consecutive segments from the first Start waypoint until a segment ends on a Finish.
	/// For example, start, then 30 m to a jump, then 40 m to the finish gives 70. Without a finish
	/// it runs to the array end, and without a start it returns 0.
	/// </summary>
	public float DistanceBetweenStartAndFinishMeters
	{
		get
		{
			bool foundStart = false;
			double distMeters = 0;
			int n1 = waypoints.Length;
			for (int n=0; n<n1; n++) {
				Waypoint wpt = waypoints[n];
				if (wpt.waypointRole == WaypointRoles.Start) {
					foundStart = true;
				}
				if (foundStart && n < n1-1) {
					Waypoint wpt2 = waypoints[n+1];
					distMeters += Vector3.Distance(wpt.Position,wpt2.Position);
					if (wpt2.waypointRole == WaypointRoles.Finish) {
						break;
					}
				}
			}
			return (float)distMeters;
		}
	}


	/// <summary>
	/// Example: 700 m at 350 m/min gives 60 * 700 / 350 = 120 s. A zero or negative speed returns 0
	/// instead of dividing.
	/// </summary>
	public static float CalculateTimeAllowedSeconds (float DistanceBetweenStartAndFinishMeters, float speedMetersPerMinute) {
		if (speedMetersPerMinute > 0) {
			return 60f * DistanceBetweenStartAndFinishMeters / speedMetersPerMinute;
		} else {
			return 0;
		}
	}
		
	/// <summary>
	/// Filters by runtime type and keeps the route order.
	/// </summary>
	public Obstacle[] Obstacles {
		get
		{
			List<Obstacle> list = new List<Obstacle>();
			foreach (Waypoint wpt in waypoints) {
				if (wpt is Obstacle) {
					list.Add((Obstacle)wpt);
				}
			}
			return list.ToArray();
		}
	}

	/// <summary>
	/// Collects obstacles whose decoded suffix is non-empty. A new group starts whenever the
	/// decoded number differs from the current group's Number. Unsuffixed obstacles are skipped
	/// without ending the group, so suffixed numbers 3, 3, then 5, 5 form two groups even with a
	/// plain 4 between them.
	/// </summary>
	public Combination[] Combinations
	{
		get
		{
			List<Combination> list = new List<Combination>();
			
			Combination prevCombination = null;
			
			foreach (Obstacle wpt in Obstacles) {
				string decodedSuffix;
				int num = Obstacle.DecodeObstacleNumber(wpt.obstacleNumber, out decodedSuffix);
				if (!String.IsNullOrEmpty(decodedSuffix)) {
					if (prevCombination != null) {
						if (prevCombination.Number != num) {
							prevCombination = new Combination();
							list.Add(prevCombination);
						}
					} else {
						prevCombination = new Combination();
						list.Add(prevCombination);
					}
					prevCombination.Add(wpt);
				}
			}

			return list.ToArray();
		}
	}
	
	/// <summary>
	/// Matches on the decoded number alone and ignores the suffix, so the given obstacle is counted
	/// itself when it is in the course. Returns null unless at least two match.
	/// </summary>
	public Combination FindAllCombinationObstacles (Obstacle obstacle) {
		List<Obstacle> list = new List<Obstacle>();

		string decodedSuffix;
		int num = Obstacle.DecodeObstacleNumber(obstacle.obstacleNumber,out decodedSuffix);

		foreach (Obstacle obst in Obstacles) {
			if (num == Obstacle.DecodeObstacleNumber(obst.obstacleNumber,out decodedSuffix)) {
				list.Add(obst);
			}
		}
		
		if (list.Count > 1) {
			Combination comb = new Combination();
			comb.obstacles = list.ToArray();
			return comb;
		}
		return null;
	}
	
	/// <summary>
	/// Counts fences per set name across all obstacles and returns the most used name. On a tie,
	/// the first key to reach the count in dictionary enumeration wins; with no fences it returns
	/// "Set 1".
	/// </summary>
	public string MainFencesSetName
	{
		get
		{
			Dictionary<string, int> setNames = new Dictionary<string, int>();
		
			foreach (Obstacle wpt in Obstacles) {
				foreach (Fence fence in wpt.fences) {
					if (!setNames.ContainsKey(fence.fencesSetName)) {
						setNames.Add(fence.fencesSetName,1);
					} else {
						setNames[fence.fencesSetName] = setNames[fence.fencesSetName] + 1;
					}
				}
			}
			
			string commonSetName = "Set 1";
			int maxCount = 0;
			foreach (string setName in setNames.Keys) {
				if (setNames[setName] > maxCount) {
					commonSetName = setName;
					maxCount = setNames[setName];
				}
			}
			
			return commonSetName;
		}
	}

	/// <summary>
	/// The list holds the same objects as the arrays, so the shift applies in place to waypoints
	/// and decorations.
	/// </summary>
	public void Translate (float x, float z) {
		foreach (Waypoint wpt in AllWaypointsObstaclesAndDecorations) {
			wpt.x += x;
			wpt.z += z;
		}
	}

	/// <summary>
	/// Inserts a plain waypoint before the one at index. It goes midway between that waypoint and
	/// its predecessor, or, at index 0, 3.65 units ahead along that waypoint's y-axis heading. The
	/// index must refer to an existing entry, so this cannot append at the end.
	/// </summary>
	public Waypoint InsertWaypointAtIndex(int index) {
		Waypoint wpt1 = waypoints[index];
		float angle = wpt1.angle;
		Vector3 position;
		if (index == 0) {
			position = wpt1.Position + Quaternion.Euler(0f, angle, 0f) * Vector3.forward * 3.65f; 
		} else {
			position = ( wpt1.Position + waypoints[index-1].Position ) / 2f;
		}
		Waypoint wpt = new Waypoint();
		wpt.x = position.x;
		wpt.z = position.z;
		List<Waypoint> list = new List<Waypoint>();
		list.AddRange(waypoints);
		list.Insert(index,wpt);
		waypoints = list.ToArray();
		FixWaypointNumbers();
		return wpt;
	}

	/// <summary>
	/// Numbers are 1-based array positions.
	/// </summary>
	public void FixWaypointNumbers() {
		for (int n=0; n<waypoints.Length; n++) {
			waypoints[n].number = n + 1;
		}
	}
	
	/// <summary>
	/// Replaces each obstacle in place, keeping its number, angle and position. Its role becomes
	/// None and its fences are dropped.
	/// </summary>
	public void ConvertAllObstaclesToWaypoints() {
		for (int n=0; n<waypoints.Length; n++) {
			if (waypoints[n] is Obstacle) {
				waypoints[n] = ConvertObstacleToWaypoint((waypoints[n] as Obstacle));
			}
		}
	}
	
	public static Waypoint ConvertObstacleToWaypoint(Obstacle obstacle)
	{
		Waypoint wpt = new Waypoint();
		wpt.number = obstacle.number;
		wpt.angle = obstacle.angle;
		wpt.x = obstacle.x;
		wpt.z = obstacle.z;
		wpt.waypointRole = WaypointRoles.None;
		return wpt;
	}
	
	/// <summary>
	/// Acts only with two or more waypoints. It then overwrites the first or last entry's role when
	/// no start or finish exists.
	/// </summary>
	public void AddStartAndFinishIfNotExist() {
		if (waypoints.Length > 1) {
			if (StartWaypoint == null) {
				waypoints[0].waypointRole = WaypointRoles.Start;
			}
			if (FinishWaypoint == null) {
				waypoints[waypoints.Length-1].waypointRole = WaypointRoles.Finish;
			}
		}
	}

	/// <summary>
	/// Keeps distinct color arrays as judged by ColorUtils.Equals, in first-seen order. It stores
	/// the fence's own array rather than a copy.
	/// </summary>
	public List<string[]> GetAllFenceColorSchemes()
	{
		 List<string[]> list = new List<string[]>();
		 foreach (Obstacle obst in Obstacles) {
			foreach (Fence fence in obst.fences) {
				if (fence.colors != null && fence.colors.Length > 0) {
					bool found = false;
					foreach (string[] cols in list) {
						if (ColorUtils.Equals(fence.colors,cols)) {
							found = true;
							break;
						}
					}
					if (!found) {
						list.Add(fence.colors);
					}
				}
			}
		}
		return list;
	}
}
