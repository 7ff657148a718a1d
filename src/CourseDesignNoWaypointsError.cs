/// <summary>
/// Validation error for a design with no waypoints or fewer than three.
/// </summary>
public class CourseDesignNoWaypointsError : CourseDesignError {

  public CourseDesignNoWaypointsError (string message) : base(message) {}

}
