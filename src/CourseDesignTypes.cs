/// <summary>
/// The value is saved with a design and sent to the server. All and Any are the same value, the
/// first, so that the course design game, which asks for All, lists the designs of every type.
/// Button indexes are the values, so the other members are numbered 1, 2, 3 in declared order.
/// </summary>
public enum CourseDesignTypes {
	Any,
	All = Any,
	ShowJumping,
	CrossCountry,
	FreeJumping
}
