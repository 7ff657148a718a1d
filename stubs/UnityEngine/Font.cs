// Stand-in for Unity's Font (engine not available here): no glyphs, so text drawn into pixels with it comes out empty.
namespace UnityEngine
{
	public sealed class Font : Object
	{
		Material m_Material;

		public Material material
		{
			get
			{
				if (m_Material == null)
				{
					m_Material = new Material();
					m_Material.mainTexture = new Texture2D(1, 1);
				}
				return m_Material;
			}
		}

		public bool GetCharacterInfo(char ch, out CharacterInfo info)
		{
			info = new CharacterInfo();
			return false;
		}
	}
}
