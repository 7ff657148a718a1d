/// <summary>
/// The names are sound file names.
/// </summary>
public enum EffectSoundTypes {
	StartBell,
	BarHit,
	BarHitTerrain,
	Applause,
	FinishApplause,
	Disappointment
}
