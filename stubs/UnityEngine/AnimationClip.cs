// Stand-in for Unity's AnimationClip (engine not available here): a named placeholder; no curves.
namespace UnityEngine
{
	public sealed class AnimationClip : Motion
	{
	}
}
