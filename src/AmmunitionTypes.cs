/// <summary>
/// Tack styles; the names are resource folder names.
/// </summary>
public enum AmmunitionTypes {
	Default,
	English,
	Western,
	Christmas,
	Any
}
