/// <summary>
/// Regions of the body mask.
/// </summary>
public enum BodyPart {
	None,
	Unknown,
	All,
	Body,
	Border,
	Head,
	Neck,
	Horn,
	Horns,
	Eyes,
	BrowFur,
	Snout,
	Cheek,
	Muzzle,
	Mane,
	Tail,
	LBack1,
	RBack1,
	LBack2,
	RBack2,
	LBack3,
	RBack3,
	LBack4,
	RBack4,
	FrontLeftFootLower,
	FrontRightFootLower,
	RearLeftFootLower,
	RearRightFootLower
}
