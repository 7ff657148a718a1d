/// <summary>
/// Arena kinds; Indoor is the only member, so it is also the default.
/// </summary>
public enum ArenaTypes {
	Indoor
}
