/// <summary>
/// Validation error naming an obstacle and a plain waypoint that lie closer than the minimum
/// distance.
/// </summary>
public class CourseDesignDistanceBetweenObstacleAndWaypointError : CourseDesignError {

	public Obstacle ErrorObstacle;
	public Waypoint ErrorWaypoint;

	public CourseDesignDistanceBetweenObstacleAndWaypointError (string message, Obstacle errorObstacle, Waypoint errorWaypoint) : base (message) {
		ErrorObstacle = errorObstacle;
		ErrorWaypoint = errorWaypoint;
	}
		
}
