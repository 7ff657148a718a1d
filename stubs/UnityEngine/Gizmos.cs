// Stand-in for Unity's Gizmos (engine not available here): gizmos are editor drawing, so nothing is drawn.
namespace UnityEngine
{
	public sealed class Gizmos
	{
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void DrawGUITexture(Rect screenRect, Texture texture)
		{
		}
	}
}
