/// <summary>
/// Validation error for a triple bar placed after the first element of a combination.
/// </summary>
public class CourseDesignTripleBarFirstObstacleInCombinationError : CourseDesignError {

  public Obstacle ErrorObstacle;

  public CourseDesignTripleBarFirstObstacleInCombinationError (string message, Obstacle errorObstacle) : base (message) {
    ErrorObstacle = errorObstacle;
  }

}
