// Stand-in for Unity's Collision (engine not available here): what an OnCollision message reports.
// No physics step runs here, so the engine raises none on its own.
namespace UnityEngine
{
	public class Collision
	{
		internal Collider m_Collider;
		internal ContactPoint[] m_Contacts = new ContactPoint[0];

		public Collider collider { get { return m_Collider; } }
		public GameObject gameObject { get { return m_Collider != null ? m_Collider.gameObject : null; } }
		public ContactPoint[] contacts { get { return m_Contacts; } }
	}
}
