// Stand-in for Unity's LightType (engine not available here).
namespace UnityEngine
{
	public enum LightType
	{
		Directional = 1,
		Point = 2
	}
}
