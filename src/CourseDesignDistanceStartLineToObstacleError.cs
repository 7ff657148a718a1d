/// <summary>
/// Validation error for a start line badly placed relative to the first obstacle.
/// </summary>
public class CourseDesignDistanceStartLineToObstacleError : CourseDesignError {

	public CourseDesignDistanceStartLineToObstacleError (string message) : base (message) {}

}
