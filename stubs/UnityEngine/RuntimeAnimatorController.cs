// Stand-in for Unity's RuntimeAnimatorController (engine not available here): a named placeholder.
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
	}
}
