/// <summary>
/// Bars is the default fence of an obstacle. The names make up resource paths.
/// </summary>
public enum FenceTypes {
	Bars,
	VerticalBars,
	CrossBars,
	Pole,
	Solid,
	Filler,
	Wall,
	Water,
	CrossCountryArrowhead,
	CrossCountryFan,
	CrossCountryLogJump,
	CrossCountryOxer,
	CrossCountryPostAndRail,
	CrossCountryRollTop,
	CrossCountryCoop,
	CrossCountrySkiJump,
	CrossCountryChair,
	CrossCountryWall
}
