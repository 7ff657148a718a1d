// Stand-in for Unity's AnimatorUpdateMode (engine not available here).
namespace UnityEngine
{
	public enum AnimatorUpdateMode
	{
		Normal = 0,
		AnimatePhysics = 1
	}
}
