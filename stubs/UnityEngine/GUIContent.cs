// Stand-in for Unity's GUIContent (engine not available here).
namespace UnityEngine
{
	public class GUIContent
	{
		public string text { get; set; }

		public GUIContent(string text)
		{
			this.text = text;
		}
	}
}
