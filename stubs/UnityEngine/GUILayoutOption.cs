// Stand-in for Unity's GUILayoutOption (engine not available here): a layout hint; GUILayout here ignores hints.
namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal GUILayoutOption()
		{
		}
	}
}
