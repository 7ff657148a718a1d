// Stand-in for Unity's RaycastHit (engine not available here): what Physics reports about one hit.
namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Vector3 m_Point;
		internal float m_Distance;
		internal Collider m_Collider;
		internal Vector2 m_UV;
		internal int m_FaceID;

		public Vector3 point { get { return m_Point; } }
		public float distance { get { return m_Distance; } }
		public Collider collider { get { return m_Collider; } }
		public Vector2 textureCoord { get { return m_UV; } }
		public int triangleIndex { get { return m_FaceID; } }
	}
}
