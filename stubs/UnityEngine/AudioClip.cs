// Stand-in for Unity's AudioClip (engine not available here): a named placeholder; no sound data.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
	}
}
