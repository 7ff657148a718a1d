// Stand-in for Unity's Texture (engine not available here): the base of Texture2D and RenderTexture, with its size.
namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}
}
