// Stand-in for Unity's GUIStyleState (engine not available here).
namespace UnityEngine
{
	public sealed class GUIStyleState
	{
		public Texture2D background { get; set; }
		public Color textColor { get; set; }
	}
}
