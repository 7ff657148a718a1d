/// <summary>
/// The view button steps through these in declared order.
/// </summary>
public enum ListItemViewTypes {
	List,
	Details,
	Icons,
	IconsWithDetailsOverlay
}
