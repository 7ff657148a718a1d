/// <summary>
/// The names are read from data files and make up resource paths. The mare paddocks are
/// visited in declared order, so Appaloosa to ShetlandPony follow the paddock circle.
/// </summary>
public enum AnimalBreeds {
	Appaloosa,
	Arabian,
	Hanoverian,
	Mustang,
	Shire,
	Thoroughbred,
	Zebra,
	ShetlandPony,
	Unicorn,
	BelgianDraft,
	Connemara,
	Donkey,
	Fjord,
	Friesian,
	ShowJumpingRider,
	Cowboy,
	SurfRider,
	Jockey,
	Wolf,
	Any,
	All
}
