// Stand-in for Unity's GUIText (engine not available here): holds its text and material; nothing is drawn.
namespace UnityEngine
{
	public sealed class GUIText : GUIElement
	{
		Material m_Material;

		public string text { get; set; }

		public Material material
		{
			get { return m_Material ?? (m_Material = new Material()); }
		}
	}
}
