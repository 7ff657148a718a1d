// Stand-in for Unity's TextAlignment (engine not available here).
namespace UnityEngine
{
	public enum TextAlignment
	{
		Left,
		Center,
		Right
	}
}
