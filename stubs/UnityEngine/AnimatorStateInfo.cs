// Stand-in for Unity's AnimatorStateInfo (engine not available here): the state a layer of an
// Animator is in.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		int m_FullPath;
		float m_NormalizedTime;

		internal AnimatorStateInfo(int fullPathHash, float normalizedTime)
		{
			m_FullPath = fullPathHash;
			m_NormalizedTime = normalizedTime;
		}

		public int fullPathHash { get { return m_FullPath; } }
		public float normalizedTime { get { return m_NormalizedTime; } }
	}
}
