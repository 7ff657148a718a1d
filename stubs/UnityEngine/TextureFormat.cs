// Stand-in for Unity's TextureFormat (engine not available here): the formats the game creates textures with.
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4
	}
}
