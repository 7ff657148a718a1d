// Stand-in for Unity's FontStyle (engine not available here).
namespace UnityEngine
{
	public enum FontStyle
	{
		Normal,
		Bold,
		Italic
	}
}
