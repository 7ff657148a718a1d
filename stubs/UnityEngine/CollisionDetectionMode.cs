// Stand-in for Unity's CollisionDetectionMode (engine not available here).
namespace UnityEngine
{
	public enum CollisionDetectionMode
	{
		Discrete = 0,
		Continuous = 1
	}
}
