/// <summary>
/// Breeding looks for "Father" and "Mother" in the names.
/// </summary>
public enum SpotInheritanceParameter {
	DoNotCopySpots,
	CopyAllFatherSpots,
	CopyAllMotherSpots,
	CopySomeFatherSpots,
	CopySomeMotherSpots,
	MixSomeMotherAndSomeFatherSpots
}
