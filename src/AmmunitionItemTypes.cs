/// <summary>
/// Kinds of tack. The names are resource folder names and menu labels; None is the default
/// that marks "not read yet".
/// </summary>
public enum AmmunitionItemTypes {
	None,
	Any,
	Bridle,
	Reins,
	Halter,
	Helmet,
	Hat,
	Saddle,
	Boots
}
