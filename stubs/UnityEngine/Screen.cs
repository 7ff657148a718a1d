// Stand-in for Unity's Screen (engine not available here): the screen size the GUI lays out on, set by the start.
namespace UnityEngine
{
	public sealed class Screen
	{
		public static int width { get; set; } = 1024;

		public static int height { get; set; } = 768;

		public static bool fullScreen { get; set; }
	}
}
