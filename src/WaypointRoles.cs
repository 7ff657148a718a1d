/// <summary>
/// The names make up image names.
/// </summary>
public enum WaypointRoles {
	None,
	Normal,
	Ordinary,
	Start,
	Finish,
	Jump,
	Obstacle
}
