// Stand-in for Unity's SceneManager (engine not available here): scenes have no content; the start builds a scene's
// objects in its sceneLoaded handler. A load takes place at the end of the frame: a single load destroys every root
// object not kept by DontDestroyOnLoad, the new scene becomes the active one, then sceneLoaded is raised; an additive
// load only adds the scene. Objects created while sceneLoaded runs belong to the loaded scene.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public class SceneManager
	{
		internal const int KeptHandle = -1;
		internal static readonly Dictionary<int, string> loaded = new Dictionary<int, string>();
		static readonly List<KeyValuePair<string, LoadSceneMode>> pending = new List<KeyValuePair<string, LoadSceneMode>>();
		static int active, creating, lastHandle;
		static string firstScene;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		internal static int CreationHandle { get { return creating != 0 ? creating : active; } }

		public static Scene GetActiveScene() { return new Scene { handle = active }; }

		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.isLoaded)
				return false;
			active = scene.handle;
			return true;
		}

		public static void LoadScene(string sceneName) { pending.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, LoadSceneMode.Single)); }

		public static void LoadScene(int sceneBuildIndex)
		{
			if (sceneBuildIndex == 0 && firstScene != null)
				LoadScene(firstScene);
			else
				Debug.LogError("Scene with build index " + sceneBuildIndex + " is not known here.");
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			pending.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));
			return new AsyncOperation();
		}

		public static bool UnloadScene(string sceneName)
		{
			foreach (KeyValuePair<int, string> s in loaded)
				if (s.Value == sceneName)
					return UnloadScene(new Scene { handle = s.Key });
			return false;
		}

		// As in Unity, the last loaded scene cannot be unloaded.
		public static bool UnloadScene(Scene scene)
		{
			if (!scene.isLoaded || loaded.Count < 2)
				return false;
			foreach (GameObject go in scene.GetRootGameObjects())
				Object.DestroyImmediate(go);
			loaded.Remove(scene.handle);
			if (active == scene.handle)
				foreach (int h in loaded.Keys)
					active = h;
			return true;
		}

		internal static void LoadPending()
		{
			while (pending.Count > 0)
			{
				KeyValuePair<string, LoadSceneMode> load = pending[0];
				pending.RemoveAt(0);
				if (firstScene == null)
					firstScene = load.Key;
				Scene scene = new Scene { handle = ++lastHandle };
				if (load.Value == LoadSceneMode.Single)
				{
					foreach (GameObject go in PlayerLoop.objects.ToArray())
						if (go.transform.parentTransform == null && go.scene != KeptHandle)
							Object.DestroyImmediate(go);
					loaded.Clear();
					active = scene.handle;
					Time.levelLoadTime = Time.time;
				}
				loaded[scene.handle] = load.Key;
				creating = scene.handle;
				try
				{
					if (sceneLoaded != null)
						sceneLoaded(scene, load.Value);
				}
				catch (Exception e)
				{
					Debug.LogError(e);
				}
				finally
				{
					creating = 0;
				}
			}
		}
	}
}
