// Stand-in for Unity's PrimitiveType (engine not available here).
namespace UnityEngine
{
	public enum PrimitiveType
	{
		Sphere = 0,
		Cube = 3
	}
}
