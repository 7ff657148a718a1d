/// <summary>
/// The names make up the pressed control textures' names.
/// </summary>
public enum GestureDirection {
	SpeedAndDirection,
	Up,
	UpLeft,
	UpRight,
	Down,
	DownLeft,
	DownRight
}
