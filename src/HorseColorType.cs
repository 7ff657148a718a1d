/// <summary>
/// Three base coat colours; Chestnut is zero and so the default.
/// </summary>
public enum HorseColorType {
	Chestnut,
	Black,
	White
}
