/// <summary>
/// Coat colour modifiers; None is zero and so the default value.
/// </summary>
public enum HorseColorModifier {
	None,
	Bay,
	Grey,
	SilverDappleOrFlaxen,
	Sooty
}
