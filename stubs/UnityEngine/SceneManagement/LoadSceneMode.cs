// Stand-in for Unity's LoadSceneMode (engine not available here).
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}
}
