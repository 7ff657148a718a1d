// Stand-in for Unity's Motion (engine not available here): base of animation clips.
namespace UnityEngine
{
	public class Motion : Object
	{
	}
}
