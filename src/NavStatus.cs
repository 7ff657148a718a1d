/// <summary>
/// The value is the child index of the next menu; Selection goes to the only child.
/// </summary>
public enum NavStatus {
	Selection
}
