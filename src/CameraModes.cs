/// <summary>
/// Three camera modes, pan, tilt and zoom; Pan is zero, the default.
/// </summary>
public enum CameraModes {
	Pan,
	Tilt,
	Zoom
}
