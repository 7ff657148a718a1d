/// <summary>
/// The names make up rosette resource names.
/// </summary>
public enum RosetteColors {
	Gold,
	Silver,
	Bronze,
	Blue,
	Red,
	Yellow,
	White,
	Green,
	Pink,
	Purple,
	Orange,
	Brown,
	Mauve,
	PaleGreen,
	Violet,
	Tan,
	Gray,
	LightBlue
}
