/// <summary>
/// Pan direction left or right, with None as the zero default.
/// </summary>
public enum PanDirection {
	None,
	Left,
	Right
}
