/// <summary>
/// The names are sound folder and file names.
/// </summary>
public enum AnimalSoundTypes {
	Neigh,
	StallionNeigh,
	FoalNeigh,
	HoofHit
}
