/// <summary>
/// Validation error for invalid course properties such as the name or speed.
/// </summary>
public class CourseDesignPropertiesError : CourseDesignError {

	public CourseDesignPropertiesError (string message) : base(message) {}

}
