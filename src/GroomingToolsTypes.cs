/// <summary>
/// The names are tags and resource folder names.
/// </summary>
public enum GroomingToolsTypes {
	Brush
}
