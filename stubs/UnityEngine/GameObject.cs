// Stand-in for Unity's GameObject (engine not available here): a named, tagged holder of real component instances
// in a Transform hierarchy; Find searches the live objects by name or by path ("A/B").
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal int scene;
		readonly Transform t;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			scene = SceneManagement.SceneManager.CreationHandle;
			t = new Transform();
			t.go = this;
			components.Add(t);
			PlayerLoop.objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }

		public string tag { get; set; } = "Untagged";

		public Transform transform { get { return t; } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.type) == null)
					AddComponent(r.type);
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour)
				PlayerLoop.Awaken((MonoBehaviour)c);
			return c;
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			// Capsule and Cylinder get a MeshCollider here, unlike Unity, which gives them a
			// CapsuleCollider; the filter and renderer are left without a mesh or material,
			// whereas Unity fills in the primitive's mesh and default material.
			go.AddComponent(type == PrimitiveType.Cube ? typeof(BoxCollider) : type == PrimitiveType.Sphere ? typeof(SphereCollider) : typeof(MeshCollider));
			return go;
		}

		public static GameObject Find(string name)
		{
			string[] path = name.Split('/');
			foreach (GameObject go in PlayerLoop.objects)
			{
				Transform at = go.transform;
				int i = path.Length - 1;
				while (i >= 0 && at != null && at.gameObject.name == path[i])
				{
					at = at.parentTransform;
					i--;
				}
				if (i < 0 || (i == 0 && path[0].Length == 0 && at == null))
					return go;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] found = FindGameObjectsWithTag(tag);
			return found.Length > 0 ? found[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that is not defined gives an empty array here, and null from
			// FindGameObjectWithTag, unlike Unity, which throws.
			return PlayerLoop.objects.FindAll(go => go.tag == tag).ToArray();
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T)
					return (T)(object)c;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				if (c.GetType().Name == type || c.GetType().FullName == type)
					return c;
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			T[] found = GetComponentsInChildren<T>();
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
				if (c is T)
					found.Add((T)(object)c);
			return found.ToArray();
		}

		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			Collect(t, found);
			return found.ToArray();
		}

		static void Collect<T>(Transform at, List<T> found)
		{
			found.AddRange(at.gameObject.GetComponents<T>());
			foreach (Transform child in at.children)
				Collect(child, found);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed)
					received |= PlayerLoop.Send((MonoBehaviour)c, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}
}
