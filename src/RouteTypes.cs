public enum RouteTypes {
	Mandatory,
	Auto,
	Free,
	FreeForward
}
