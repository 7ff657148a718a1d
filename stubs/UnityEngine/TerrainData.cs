// Stand-in for Unity's TerrainData (engine not available here): the terrain size and a real heightmap
// (heights 0..1 of size.y, indexed [z, x]), flat 0 by default.
namespace UnityEngine
{
	public sealed class TerrainData : Object
	{
		float[,] m_Heights = new float[33, 33];

		public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);

		public int heightmapResolution { get { return m_Heights.GetLength(0); } }

		public void SetHeights(int xBase, int yBase, float[,] heights)
		{
			float[,] copy = (float[,])m_Heights.Clone();
			for (int y = 0; y < heights.GetLength(0); y++)
				for (int x = 0; x < heights.GetLength(1); x++)
					copy[yBase + y, xBase + x] = Mathf.Clamp01(heights[y, x]);
			m_Heights = copy;
		}

		// The height at a point given as a fraction 0..1 of the size in x and z, bilinear between samples.
		internal float Interpolate(float u, float v)
		{
			int last = m_Heights.GetLength(0) - 1;
			float fx = Mathf.Clamp01(u) * last, fz = Mathf.Clamp01(v) * last;
			int x = Mathf.Min((int)fx, last - 1), z = Mathf.Min((int)fz, last - 1);
			float tx = fx - x, tz = fz - z;
			float bottom = Mathf.Lerp(m_Heights[z, x], m_Heights[z, x + 1], tx);
			float top = Mathf.Lerp(m_Heights[z + 1, x], m_Heights[z + 1, x + 1], tx);
			return Mathf.Lerp(bottom, top, tz) * size.y;
		}
	}
}
