/// <summary>
/// Six menu button widths; Micro is zero and so the default.
/// </summary>
public enum MenuButtonWidthType {
	Micro,
	Mini,
	Short,
	Normal,
	Wide,
	ScreenWide
}
