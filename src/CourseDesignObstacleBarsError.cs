/// <summary>
/// Validation error for bars of one obstacle set too close in height.
/// </summary>
public class CourseDesignObstacleBarsError : CourseDesignError {

	public Obstacle ErrorObstacle;

	public CourseDesignObstacleBarsError (string message, Obstacle errorObstacle) : base(message) {
		ErrorObstacle = errorObstacle;
	}

}
