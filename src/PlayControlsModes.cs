/// <summary>
/// Play control modes; Controller is the only member and the default.
/// </summary>
public enum PlayControlsModes {
	Controller
}
