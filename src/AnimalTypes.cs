/// <summary>
/// The names are the animals' tags and folder names.
/// </summary>
public enum AnimalTypes {
	Horse,
	Human,
	Wolf,
	Any
}
