// Stand-in for Unity's GUIUtility (engine not available here): the control ids the game clears.
namespace UnityEngine
{
	public class GUIUtility
	{
		public static int hotControl { get; set; }
		public static int keyboardControl { get; set; }
	}
}
