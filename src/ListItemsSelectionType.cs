/// <summary>
/// The value is the index of the top left button: 0 Local, 1 My Web, 2 Web.
/// </summary>
public enum ListItemsSelectionType {
	Local,
	MyWeb,
	Web
}
