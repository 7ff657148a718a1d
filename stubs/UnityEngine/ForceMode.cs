// Stand-in for Unity's ForceMode (engine not available here).
namespace UnityEngine
{
	public enum ForceMode
	{
		Impulse = 1
	}
}
