/// <summary>
/// Validation error for a finish line badly placed relative to the last obstacle.
/// </summary>
public class CourseDesignDistanceObstacleToFinishLineError : CourseDesignError {

	public CourseDesignDistanceObstacleToFinishLineError (string message) : base (message) {}

}
