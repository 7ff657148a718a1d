// Stand-in for Unity's ScaleMode (engine not available here).
namespace UnityEngine
{
	public enum ScaleMode
	{
		StretchToFill,
		ScaleAndCrop,
		ScaleToFit
	}
}
