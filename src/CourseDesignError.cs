/// <summary>
/// Base validation error, holding only a user-facing message string.
/// </summary>
public class CourseDesignError {

	public string Message;

	public CourseDesignError (string message) {
		Message = message;
	}

}
