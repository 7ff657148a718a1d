// Stand-in for Unity's AnimatorCullingMode (engine not available here).
namespace UnityEngine
{
	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
		CullUpdateTransforms = 1
	}
}
