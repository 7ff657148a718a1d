// Stand-in for Unity's ColorSpace (engine not available here).
namespace UnityEngine
{
	public enum ColorSpace
	{
		Uninitialized = -1,
		Gamma = 0,
		Linear = 1
	}
}
