// Stand-in for Unity's AsyncOperation (engine not available here): returned by the asynchronous loads, which finish
// by the end of the frame; the game never reads it.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
	}
}
