// Stand-in for Unity's RigidbodyInterpolation (engine not available here).
namespace UnityEngine
{
	public enum RigidbodyInterpolation
	{
		None = 0
	}
}
