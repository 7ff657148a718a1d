// Stand-in for Unity's MeshFilter (engine not available here): holds the mesh; reading mesh gives
// this filter its own copy, as in Unity.
namespace UnityEngine
{
	public sealed class MeshFilter : Component
	{
		Mesh m_Mesh;
		// The id of the filter that made m_Mesh its own copy (a copy made by Instantiate does not own it).
		int m_Owner;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set { m_Mesh = value; m_Owner = 0; }
		}

		public Mesh mesh
		{
			get
			{
				if (m_Mesh != null && m_Owner != GetInstanceID())
				{
					string name = m_Mesh.name;
					m_Mesh = Object.Instantiate(m_Mesh);
					m_Mesh.name = name + " Instance";
					m_Owner = GetInstanceID();
				}
				return m_Mesh;
			}
			set { m_Mesh = value; m_Owner = GetInstanceID(); }
		}
	}
}
