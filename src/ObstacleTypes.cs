/// <summary>
/// The names are shown and make up image paths.
/// </summary>
public enum ObstacleTypes {
	Vertical,
	Oxer,
	TripleBar,
	CrossRail,
	Wall,
	Hogsback,
	Filler,
	Fan,
	OpenWater,
	Liverpool,
	Joker,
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
