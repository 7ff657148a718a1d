/// <summary>
/// Three award kinds; Trophy is value zero and so the default.
/// </summary>
public enum AwardTypes {
	Trophy,
	Medal,
	Rosette
}
