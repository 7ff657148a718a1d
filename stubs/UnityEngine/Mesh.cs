// Stand-in for Unity's Mesh (engine not available here): real vertex, normal, uv and triangle arrays
// (copied in and out, as in Unity), sub-meshes and bounds. Nothing is uploaded or drawn.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		// The arrays are replaced, never written in place, so a copy made by Instantiate stays apart.
		internal Vector3[] m_Vertices = new Vector3[0];
		internal Vector3[] m_Normals = new Vector3[0];
		internal Vector2[] m_Uv = new Vector2[0];
		internal int[][] m_SubMeshes = { new int[0] };

		public Bounds bounds { get; set; }
		public int subMeshCount { get { return m_SubMeshes.Length; } }

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set
			{
				m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
				RecalculateBounds();
			}
		}

		public Vector3[] normals
		{
			get { return (Vector3[])m_Normals.Clone(); }
			set { m_Normals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_Uv.Clone(); }
			set { m_Uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}

		public int[] triangles
		{
			get
			{
				int length = 0;
				foreach (int[] sub in m_SubMeshes)
					length += sub.Length;
				int[] all = new int[length];
				int at = 0;
				foreach (int[] sub in m_SubMeshes)
				{
					sub.CopyTo(all, at);
					at += sub.Length;
				}
				return all;
			}
			set
			{
				m_SubMeshes = new int[][] { value == null ? new int[0] : (int[])value.Clone() };
				RecalculateBounds();
			}
		}

		public int[] GetTriangles(int submesh)
		{
			return (int[])m_SubMeshes[submesh].Clone();
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Vector3 min = m_Vertices[0], max = m_Vertices[0];
			foreach (Vector3 v in m_Vertices)
			{
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}
	}
}
