/// <summary>
/// The names are button labels and are parsed back from them.
/// </summary>
public enum CameraPresetTypes {
	None,
	Auto,
	Custom,
	Rider,
	Game,
	Route,
	Side,
	SideDn,
	SideUp,
	SideRight,
	SideRightDn,
	SideRightUp,
	Front,
	FrontDn,
	FrontUp,
	Back,
	BackDn,
	BackUp
}
