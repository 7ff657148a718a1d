// Stand-in for Unity's Scene (engine not available here): a handle to a loaded scene (see SceneManager); its root
// objects are the root GameObjects created while it was active or while its sceneLoaded ran.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal int handle;

		public string name
		{
			get
			{
				string n;
				return SceneManager.loaded.TryGetValue(handle, out n) ? n : null;
			}
		}

		public bool isLoaded { get { return SceneManager.loaded.ContainsKey(handle); } }

		public bool IsValid() { return isLoaded; }

		public GameObject[] GetRootGameObjects()
		{
			int h = handle;
			return PlayerLoop.objects.FindAll(go => go.transform.parentTransform == null && go.scene == h).ToArray();
		}

		public static bool operator ==(Scene lhs, Scene rhs) { return lhs.handle == rhs.handle; }

		public static bool operator !=(Scene lhs, Scene rhs) { return lhs.handle != rhs.handle; }

		public override bool Equals(object other) { return other is Scene && ((Scene)other).handle == handle; }

		public override int GetHashCode() { return handle; }
	}
}
