/// <summary>
/// The value is sent to the server; the sort button steps through these in declared order.
/// </summary>
public enum SortTypes {
	Id,
	Name,
	Date,
	Type
}
