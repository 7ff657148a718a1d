// Stand-in for Unity's DeviceType (engine not available here).
namespace UnityEngine
{
	public enum DeviceType
	{
		Handheld = 1,
		Desktop = 3
	}
}
