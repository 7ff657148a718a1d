// Stand-in for Unity's RenderSettings (engine not available here): holds the scene render settings.
namespace UnityEngine
{
	public sealed class RenderSettings : Object
	{
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static bool fog { get; set; }
		public static Material skybox { get; set; }
	}
}
