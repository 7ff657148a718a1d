// Stand-in for the iOS native plug-in's image source (no device here).
public enum ISN_ImageSource {
	Album
}
