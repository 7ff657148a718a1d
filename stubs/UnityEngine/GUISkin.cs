// Stand-in for Unity's GUISkin (engine not available here): a set of plain styles; the vertical scrollbar is 15
// pixels wide as in Unity's default skin.
namespace UnityEngine
{
	public sealed class GUISkin : ScriptableObject
	{
		public GUIStyle box { get; set; } = new GUIStyle();
		public GUIStyle button { get; set; } = new GUIStyle { alignment = TextAnchor.MiddleCenter };
		public GUIStyle label { get; set; } = new GUIStyle { wordWrap = true };
		public GUIStyle textField { get; set; } = new GUIStyle();
		public GUIStyle verticalScrollbar { get; set; } = new GUIStyle { fixedWidth = 15 };
		public GUIStyle[] customStyles { get; set; } = new GUIStyle[0];
	}
}
