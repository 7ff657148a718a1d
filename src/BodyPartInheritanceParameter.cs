/// <summary>
/// Breeding looks for "Father" and "Mother" in the names.
/// </summary>
public enum BodyPartInheritanceParameter {
	DonNotCopyBodyParts,
	CopyFatherManeTail,
	CopyMotherManeTail,
	CopyFatherManeTailAndLowerFeetSpots,
	CopyMotherManeTailAndLowerFeetSpots
}
