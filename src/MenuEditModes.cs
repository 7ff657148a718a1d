/// <summary>
/// Three menu edit modes; NoEdit is zero and so the default.
/// </summary>
public enum MenuEditModes {
	NoEdit,
	EditButtonVisible,
	EditOnly
}
