// Stand-in for Unity's YieldInstruction (engine not available here): the base of what a coroutine can wait for.
namespace UnityEngine
{
	public class YieldInstruction
	{
	}
}
