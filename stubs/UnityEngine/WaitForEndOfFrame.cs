// Stand-in for Unity's WaitForEndOfFrame (engine not available here): a coroutine resumes after the frame's OnGUI.
namespace UnityEngine
{
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}
}
