// Stand-in for Unity's WrapMode (engine not available here).
namespace UnityEngine
{
	public enum WrapMode
	{
	}
}
