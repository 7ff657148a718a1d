/// <summary>
/// Two grayscale map variants, Light at zero, the default, and Dark.
/// </summary>
public enum GrayscaleMapType {
	Light,
	Dark
}
