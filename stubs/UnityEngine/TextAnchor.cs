// Stand-in for Unity's TextAnchor (engine not available here).
namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerCenter
	}
}
