/// <summary>
/// Validation error raised when a course design contains no obstacles.
/// </summary>
public class CourseDesignNoObstaclesError : CourseDesignError {

	public CourseDesignNoObstaclesError (string message) : base(message) {}

}
