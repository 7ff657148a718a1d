/// <summary>
/// Returns a per-country array of rosette colours. The arrays range from six to ten entries, so a
/// caller indexing into the result has to stay within the length of the returned array.
/// </summary>
public class RosetteColorsOrder {

	public RosetteColorsOrder ()
	{
	}
	
	/// <summary>
	/// The arrays are shared static instances returned by reference, so changing an element changes
	/// it for every later lookup.
	/// </summary>
	static RosetteColors[] Australia = new RosetteColors[] {RosetteColors.Blue, RosetteColors.Red, RosetteColors.White, RosetteColors.Green, RosetteColors.Yellow, RosetteColors.Brown};
	static RosetteColors[] Canada = new RosetteColors[] {RosetteColors.Red, RosetteColors.Blue, RosetteColors.White, RosetteColors.Yellow, RosetteColors.Green, RosetteColors.Pink, RosetteColors.Purple, RosetteColors.Brown, RosetteColors.Orange, RosetteColors.Mauve};
	static RosetteColors[] France = new RosetteColors[] {RosetteColors.Red, RosetteColors.Blue, RosetteColors.White, RosetteColors.Yellow, RosetteColors.PaleGreen, RosetteColors.Pink, RosetteColors.Violet, RosetteColors.Brown, RosetteColors.Orange, RosetteColors.Mauve};
	static RosetteColors[] Netherlands = new RosetteColors[] {RosetteColors.Orange, RosetteColors.Red, RosetteColors.White, RosetteColors.Blue, RosetteColors.Green, RosetteColors.Pink};
	static RosetteColors[] NewZealand = new RosetteColors[] {RosetteColors.Red, RosetteColors.Blue, RosetteColors.Yellow, RosetteColors.Green, RosetteColors.Pink, RosetteColors.Purple};
	static RosetteColors[] UK = new RosetteColors[] {RosetteColors.Red, RosetteColors.Blue, RosetteColors.Yellow, RosetteColors.Green, RosetteColors.Pink, RosetteColors.Purple, RosetteColors.PaleGreen, RosetteColors.Tan, RosetteColors.Brown, RosetteColors.Gray};
	static RosetteColors[] USA = new RosetteColors[] {RosetteColors.Blue, RosetteColors.Red, RosetteColors.Yellow, RosetteColors.White, RosetteColors.Pink, RosetteColors.Green, RosetteColors.Purple, RosetteColors.Brown, RosetteColors.Gray, RosetteColors.LightBlue};
	/// <summary>
	/// Olympics is the only table that starts with metal colours: Gold, Silver, Bronze.
	/// </summary>
	static RosetteColors[] Olympics = new RosetteColors[] {RosetteColors.Gold, RosetteColors.Silver, RosetteColors.Bronze, RosetteColors.Blue, RosetteColors.Red, RosetteColors.Green, RosetteColors.Orange, RosetteColors.Violet};
	
	/// <summary>
	/// Any RosetteCountries value without its own case falls back to Olympics, the same country
	/// AwardFactory.LoadAward falls back to.
	/// </summary>
	public static RosetteColors[] GetRosetteColors(RosetteCountries country) {
		switch (country)
		{
		case RosetteCountries.AU:
			return Australia;
		case RosetteCountries.CA:
			return Canada;
		case RosetteCountries.FR:
			return France;
		case RosetteCountries.NL:
			return Netherlands;
		case RosetteCountries.NZ:
			return NewZealand;
		case RosetteCountries.Olympics:
			return Olympics;
		case RosetteCountries.UK:
			return UK;
		case RosetteCountries.USA:
			return USA;
		default:
			return Olympics;
		}
	}
}
