/*
 * Checks a course design against course-building rules and collects each broken rule as a typed
 * error. Verify runs in a fixed order: name and speed first. Next come three hard stops that
 * return false at once: no waypoint array, fewer than three waypoints, and no obstacles. It then
 * checks the start and finish markers, obstacle spacing and bar heights, triple bars in
 * combinations, and, for show jumping, the start and finish line distances. Apart from those stops
 * every check runs, so the list can hold many errors, and the result is true only when it is
 * empty.
 */
using System.Collections.Generic;
using System;

public class CourseDesignVerifier {

	/// <summary>
	/// Minimum distance in meters between an obstacle and its neighboring waypoint or obstacle.
	/// </summary>
	public const float MIN_DISTANCE_TO_OBSTACLE = 7;

	public static bool Verify (CourseDesign courseDesign, out List<CourseDesignError> errorMessages) {

		errorMessages = new List<CourseDesignError> ();

		// name
		if (string.IsNullOrEmpty (courseDesign.name)) {
			errorMessages.Add (new CourseDesignPropertiesError ("Please give name to your design"));
		}

		// speed between 200 and 600
		if (courseDesign.speedMetersPerMinute < 200 || courseDesign.speedMetersPerMinute > 600) {
			errorMessages.Add (new CourseDesignPropertiesError ("Please set acceptable speed"));
		}

		// no waypoints error
		if (courseDesign.waypoints == null) {
			errorMessages.Add (new CourseDesignNoWaypointsError ("No waypoints. Add at least three waypoints."));
			return false;
		}

		// waypoints
		if (courseDesign.waypoints.Length < 3) {
			errorMessages.Add (new CourseDesignNoWaypointsError ("Waypoints are less than three. Add at least three waypoints."));
			return false;
		}

		// obstacles
		if (courseDesign.Obstacles.Length < 1) {
			errorMessages.Add (new CourseDesignNoObstaclesError ("No obstacles. Please select waypoint to make obstacle."));
			return false;
		}

		// start or finish wp is not defined
		if (courseDesign.StartWaypoint == null) {
			// A missing start or finish is reported without stopping the remaining checks; the
			// line distance checks at the end skip a marker that is null.
			errorMessages.Add (new CourseDesignError ("Start waypoint not defined. Please mark the waypoint."));
		}
		if (courseDesign.FinishWaypoint == null) {
			errorMessages.Add (new CourseDesignError ("Finish waypoint not defined. Please mark the waypoint."));
		}

		// obstacles
		for (int i = courseDesign.waypoints.Length - 1; i >= 0; i--) {
			Waypoint waypoint = courseDesign.waypoints [i];

			// Waypoints are walked from last to first, and each obstacle is compared with its
			// previous and next waypoint. A close obstacle pair is therefore met from both ends.
			if (waypoint is Obstacle) {
				var obstacle = waypoint as Obstacle;

				// obstacle 
				if (i > 0) {
					// previous waypoint is close (7) to obstacle
					Waypoint previousWaypoint = courseDesign.waypoints [i - 1];
					if (CourseDesign.Distance (previousWaypoint, waypoint) < MIN_DISTANCE_TO_OBSTACLE) {
						if (previousWaypoint is Obstacle) {
							var previousObstacle = previousWaypoint as Obstacle;
							var errorObstaclesDistance = new CourseDesignDistanceBetweenObstaclesError (
								"Please move obstacle " + previousObstacle.obstacleNumber 
								+ " at least " + MIN_DISTANCE_TO_OBSTACLE + " meters before obstacle " + obstacle.obstacleNumber,
								previousObstacle, obstacle);
							// Contains uses the order-insensitive Equals, so a pair met again from
							// the other obstacle is added once; waypoint errors have no such
							// check.
							if (!errorMessages.Contains (errorObstaclesDistance)) {
								errorMessages.Add (errorObstaclesDistance);
							}
						} else {
							errorMessages.Add (new CourseDesignDistanceBetweenObstacleAndWaypointError ("Please move waypoint " + previousWaypoint.number + 
								" at least " + MIN_DISTANCE_TO_OBSTACLE + " meters before obstacle " + obstacle.obstacleNumber, obstacle, previousWaypoint));
						}						
					}
				}

				if (i < courseDesign.waypoints.Length - 2) {
					// next waypoint is close (7) to obstacle
					Waypoint nextWaypoint = courseDesign.waypoints [i + 1];
					if (CourseDesign.Distance (nextWaypoint, waypoint) < MIN_DISTANCE_TO_OBSTACLE) {
						if (nextWaypoint is Obstacle) {
							var nextObstacle = nextWaypoint as Obstacle;
							var errorObstaclesDistance = new CourseDesignDistanceBetweenObstaclesError (
								"Please move obstacle " + nextObstacle.obstacleNumber	
								+ " at least " + MIN_DISTANCE_TO_OBSTACLE + " meters after obstacle " + obstacle.obstacleNumber,
								obstacle, nextObstacle);
							if (!errorMessages.Contains (errorObstaclesDistance)) {
								errorMessages.Add (errorObstaclesDistance);
							}
						} else {
							errorMessages.Add (new CourseDesignDistanceBetweenObstacleAndWaypointError ("Please move waypoint " + nextWaypoint.number + 
								" at least " + MIN_DISTANCE_TO_OBSTACLE + " meters after obstacle " + obstacle.obstacleNumber, obstacle, nextWaypoint));
						}
					}
				}

				// fence bars
				foreach (Fence fence in obstacle.fences) {
					// only for vertical bars and fillers
					if (fence.fenceType == FenceTypes.VerticalBars || fence.fenceType == FenceTypes.Filler) {
						foreach (Bar bar1 in fence.bars) {
							foreach (Bar bar2 in fence.bars) {
								if (bar1 != bar2) {
									var heightDifference = bar1.height - bar2.height;

									// Every ordered pair of distinct bars is visited, but only a
									// positive difference counts, so each close pair is reported
									// once, with the higher bar first. Example: 1.30 and 1.20
									// differ by 0.10 and are flagged, 1.40 and 1.20 differ by 0.20
									// and pass, and equal heights give 0 and pass.
									if (heightDifference > 0.021f && heightDifference < 0.14850001f) {
										errorMessages.Add (new CourseDesignObstacleBarsError ("Please move bars of obstacle " + obstacle.obstacleNumber + " at " + bar1.height.ToString ("0.00 cm") + " and "  + bar2.height.ToString ("0.00 cm") + " at least " + 0.15f.ToString("0.00 cm") + " from each other", obstacle));
									}
								}
							}
						}
					}
				}
			}
		}

		// triple bar as first in combination
		foreach (Combination combination in courseDesign.Combinations) {
			// Starting at index 1 allows a triple bar in the first position and reports one at any
			// later position.
			for (int i = 1; i < combination.obstacles.Length; i++) {
				var obstacle = combination.obstacles[i];
				if (obstacle.obstacleType == ObstacleTypes.TripleBar) {
					errorMessages.Add (new CourseDesignTripleBarFirstObstacleInCombinationError ("Please change obstacle " + obstacle.obstacleNumber + ". In a combination obstacle a triple bar may only be used as the first element.", obstacle));
				}
			}
		}


		if (courseDesign.type == CourseDesignTypes.ShowJumping) {
			if (courseDesign.StartWaypoint != null) {
				var distance = courseDesign.DistanceFromStartToFirstObstacle;
				// The allowed range is 6 to 15 meters inclusive: 5.5 or 16 are reported, while 6
				// and 15 pass.
				if (distance < 6 || distance > 15) {
					errorMessages.Add (new CourseDesignDistanceStartLineToObstacleError ("Please move the start line. The starting and finishing lines may not be more than 15 m or less than 6 m from the first and last obstacle."));
				}
			}
			if (courseDesign.FinishWaypoint != null) {
				var distance = courseDesign.DistanceFromFinishToLastObstacle;
				if (distance < 6 || distance > 15) {
					errorMessages.Add (new CourseDesignDistanceObstacleToFinishLineError ("Please move the finish line. The starting and finishing lines may not be more than 15 m or less than 6 m from the first and last obstacle."));
				}
			}
		}

		return errorMessages.Count == 0;
	}

}
