/// <summary>
/// Child indexes of the course design list's menu node.
/// </summary>
public static class GameMenuTypes {
	public const int CreateCourse = 1;
}
