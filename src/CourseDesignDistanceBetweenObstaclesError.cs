/// <summary>
/// Validation error for two obstacles that are too close together. Equality ignores order, so (A,
/// B) equals (B, A); the verifier relies on this through Contains to report each close pair once.
/// </summary>
public class CourseDesignDistanceBetweenObstaclesError : CourseDesignError {

	public Obstacle ErrorObstacle1;
	public Obstacle ErrorObstacle2;

	public CourseDesignDistanceBetweenObstaclesError (string message, Obstacle errorObstacle1, Obstacle errorObstacle2) : base (message) {
		ErrorObstacle1 = errorObstacle1;
		ErrorObstacle2 = errorObstacle2;
	}

	public override bool Equals (object obj) {
		var other = obj as CourseDesignDistanceBetweenObstaclesError;
		if (other == null) return false;
		return (other.ErrorObstacle1 == ErrorObstacle1 && other.ErrorObstacle2 == ErrorObstacle2) || (other.ErrorObstacle1 == ErrorObstacle2 && other.ErrorObstacle2 == ErrorObstacle1);
	}

	public override int GetHashCode () {
		return base.GetHashCode ();
	}

}
