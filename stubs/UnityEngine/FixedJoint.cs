// Stand-in for Unity's FixedJoint (engine not available here).
namespace UnityEngine
{
	public sealed class FixedJoint : Joint
	{
	}
}
