// Stand-in for Unity's Renderer (engine not available here): holds the materials and settings; nothing
// is drawn. Reading material(s) gives the renderer its own copies, as in Unity.
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];
		// The materials this renderer copied for itself (a copy made by Instantiate owns none).
		Material[] m_Instances = new Material[0];
		int m_Owner;

		public bool enabled { get; set; } = true;
		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				Material[] materials = m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1];
				materials[0] = value;
				m_Materials = materials;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		public Material material
		{
			get
			{
				if (m_Materials.Length == 0)
				{
					Material created = new Material();
					created.name = "Default-Material (Instance)";
					m_Materials = new Material[] { created };
					m_Instances = new Material[] { created };
					m_Owner = GetInstanceID();
				}
				return Own(0);
			}
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_Materials.Length; i++)
					Own(i);
				return (Material[])m_Materials.Clone();
			}
			set { sharedMaterials = value; }
		}

		public Bounds bounds
		{
			get
			{
				Mesh mesh = RenderedMesh();
				if (mesh == null)
					return new Bounds(transform.position, Vector3.zero);
				Bounds local = mesh.bounds;
				return Collider.WorldBox(transform, local.min, local.max, 0f);
			}
		}

		internal virtual Mesh RenderedMesh()
		{
			MeshFilter filter = GetComponent<MeshFilter>();
			return filter != null ? filter.sharedMesh : null;
		}

		Material Own(int index)
		{
			if (m_Owner != GetInstanceID())
			{
				m_Instances = new Material[0];
				m_Owner = GetInstanceID();
			}
			Material m = m_Materials[index];
			if (m == null || System.Array.IndexOf(m_Instances, m) >= 0)
				return m;
			Material copy = Object.Instantiate(m);
			copy.name = m.name + " (Instance)";
			Material[] materials = (Material[])m_Materials.Clone();
			materials[index] = copy;
			m_Materials = materials;
			Material[] instances = new Material[m_Instances.Length + 1];
			m_Instances.CopyTo(instances, 0);
			instances[m_Instances.Length] = copy;
			m_Instances = instances;
			return copy;
		}
	}
}
