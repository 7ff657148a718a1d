/// <summary>
/// A country id is the position in this order, sent to the server and saved in settings.
/// </summary>
public enum RosetteCountries {
	AU,
	CA,
	FR,
	NL,
	NZ,
	Olympics,
	UK,
	USA
}
