// Stand-in for Unity's CharacterInfo (engine not available here): the glyph fields PaintUtils reads.
namespace UnityEngine
{
	public struct CharacterInfo
	{
		public Rect uv;
		public bool flipped;
		public float width;
	}
}
