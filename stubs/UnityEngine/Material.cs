// Stand-in for Unity's Material (engine not available here): a shader and named colour, texture and
// float properties; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, object> m_Properties = new Dictionary<string, object>();
		// A copy made by Instantiate shares the properties until its first write.
		int m_Owner;

		public Material()
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureScale
		{
			get { object v; return m_Properties.TryGetValue("_MainTex_ST", out v) ? (Vector2)v : new Vector2(1f, 1f); }
			set { Set("_MainTex_ST", value); }
		}

		void Set(string name, object value)
		{
			if (m_Owner != GetInstanceID())
			{
				m_Properties = new Dictionary<string, object>(m_Properties);
				m_Owner = GetInstanceID();
			}
			m_Properties[name] = value;
		}

		public bool HasProperty(string propertyName)
		{
			return m_Properties.ContainsKey(propertyName);
		}

		public Color GetColor(string name)
		{
			object v;
			return m_Properties.TryGetValue(name, out v) ? (Color)v : Color.white;
		}

		public void SetColor(string name, Color value)
		{
			Set(name, value);
		}

		public Texture GetTexture(string name)
		{
			object v;
			return m_Properties.TryGetValue(name, out v) ? (Texture)v : null;
		}

		public void SetTexture(string name, Texture value)
		{
			Set(name, value);
		}
	}
}
