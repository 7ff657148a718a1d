// Stand-in for Unity's ThreadPriority (engine not available here): the priority a WWW request is given; it changes nothing here.
namespace UnityEngine
{
	public enum ThreadPriority
	{
		Low = 0
	}
}
