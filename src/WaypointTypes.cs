/// <summary>
/// The names make up resource names.
/// </summary>
public enum WaypointTypes {
	Point,
	Line,
	Cube,
	Through
}
