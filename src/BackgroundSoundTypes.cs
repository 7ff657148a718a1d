/// <summary>
/// Set in the Inspector; the name is the sound file name.
/// </summary>
public enum BackgroundSoundTypes {
}
