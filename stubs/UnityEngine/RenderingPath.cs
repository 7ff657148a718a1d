// Stand-in for Unity's RenderingPath (engine not available here).
namespace UnityEngine
{
	public enum RenderingPath
	{
		Forward = 1
	}
}
