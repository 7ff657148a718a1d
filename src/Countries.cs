/// <summary>
/// Country list with Denmark as its only member and default value.
/// </summary>
public enum Countries {
	Denmark
}
