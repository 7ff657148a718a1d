// Stand-in for Unity's ColorSpace (engine not available here).
namespace UnityEngine
{
	public enum ColorSpace
	{
		Gamma = 0
	}
}
