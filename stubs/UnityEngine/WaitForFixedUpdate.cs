// Stand-in for Unity's WaitForFixedUpdate (engine not available here): a coroutine resumes after the next FixedUpdate.
namespace UnityEngine
{
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}
}
