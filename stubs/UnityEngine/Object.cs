// Stand-in for Unity's Object (engine not available here): the base of every engine object. A destroyed object
// compares equal to null; Destroy takes effect at the end of the frame (or after its delay), DestroyImmediate at
// once; Instantiate copies a whole GameObject hierarchy with a member-wise copy of each component.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		int id = ++nextId;
		string objectName = string.Empty;
		internal bool destroyed;
		internal bool dying;

		public string name
		{
			get
			{
				Component c = this as Component;
				return c != null && (object)c.go != null ? c.go.name : objectName;
			}
			set
			{
				Component c = this as Component;
				if (c != null && (object)c.go != null)
					c.go.name = value;
				else
					objectName = value;
			}
		}

		public int GetInstanceID() { return id; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			if (IsNull(x) || IsNull(y))
				return IsNull(x) && IsNull(y);
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj))
				PlayerLoop.destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj) || obj.dying)
				return;
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if (c is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			obj.dying = true;
			if (go != null)
			{
				// Every script hears OnDestroy while its siblings are still there, as in Unity.
				Component[] comps = go.components.FindAll(comp => !(comp is Transform)).ToArray();
				foreach (Component comp in comps)
					SendDestroyMessages(comp);
				foreach (Transform child in go.transform.children.ToArray())
					DestroyImmediate(child.gameObject);
				foreach (Component comp in comps)
				{
					go.components.Remove(comp);
					comp.destroyed = true;
				}
				Transform parent = go.transform.parentTransform;
				if (parent != null)
					parent.children.Remove(go.transform);
				PlayerLoop.objects.Remove(go);
				go.transform.destroyed = true;
			}
			else if (c != null)
			{
				SendDestroyMessages(c);
				c.go.components.Remove(c);
			}
			obj.destroyed = true;
		}

		static void SendDestroyMessages(Component c)
		{
			c.dying = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && mb.awoken)
			{
				if (mb.enabled)
					PlayerLoop.Send(mb, "OnDisable");
				PlayerLoop.Send(mb, "OnDestroy");
			}
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
				go = ((Component)target).gameObject;
			// A child hands its whole root hierarchy to the kept scene here, whereas Unity accepts
			// only root GameObjects, or components on them, and warns for any other.
			if (go != null)
				go.transform.Root().gameObject.scene = SceneManagement.SceneManager.KeptHandle;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in PlayerLoop.objects)
			{
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c))
						found.Add(c);
			}
			return found.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static Object Instantiate(Object original)
		{
			if (IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component c = original as Component;
			if (go == null && c == null)
			{
				Object copy = original.CloneObject();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			if (go == null)
				go = c.gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(go, null, map);
			clone.name = go.name + "(Clone)";
			clone.transform.localPosition = go.transform.position;
			clone.transform.localRotation = go.transform.rotation;
			foreach (Object o in map.Values)
				if (o is Component && !(o is Transform))
					Repoint((Component)o, map);
			foreach (Object o in map.Values)
				if (o is MonoBehaviour)
					PlayerLoop.Awaken((MonoBehaviour)o);
			return c == null ? clone : map[c];
		}

		// A copy of a plain object (textures, meshes, materials...); an area may override it to copy deeper.
		internal virtual Object CloneObject()
		{
			Object copy = (Object)MemberwiseClone();
			copy.id = ++nextId;
			copy.destroyed = copy.dying = false;
			return copy;
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject clone = new GameObject(source.name);
			clone.tag = source.tag;
			Transform t = clone.transform, st = source.transform;
			map[source] = clone;
			map[st] = t;
			if (parent != null)
			{
				t.parentTransform = parent;
				parent.children.Add(t);
			}
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform)
					continue;
				// Every field is copied as it stands, private and non-serialized ones included.
				// Reference fields other than Object references, Object arrays and List<T> stay
				// shared with the original. Unity's Instantiate differs: it copies only serialized
				// fields and gives serializable nested classes their own copies.
				Component copy = (Component)c.CloneObject();
				copy.go = clone;
				MonoBehaviour mb = copy as MonoBehaviour;
				if (mb != null)
					mb.started = mb.awoken = false;
				clone.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in st.children)
				CloneTree(child.gameObject, t, map);
			return clone;
		}

		// Fields of the copy that point into the copied hierarchy are pointed at the copies; lists are not shared.
		static void Repoint(Component copy, Dictionary<Object, Object> map)
		{
			for (Type type = copy.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
			{
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = f.GetValue(copy);
					Object o = value as Object;
					Object mapped;
					if (o != null && map.TryGetValue(o, out mapped))
						f.SetValue(copy, mapped);
					else if (value is Object[])
					{
						Array items = (Array)((Array)value).Clone();
						for (int i = 0; i < items.Length; i++)
							if (items.GetValue(i) is Object && map.TryGetValue((Object)items.GetValue(i), out mapped))
								items.SetValue(mapped, i);
						f.SetValue(copy, items);
					}
					else if (value is IList && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
					{
						IList items = (IList)Activator.CreateInstance(f.FieldType, value);
						for (int i = 0; i < items.Count; i++)
							if (items[i] is Object && map.TryGetValue((Object)items[i], out mapped))
								items[i] = mapped;
						f.SetValue(copy, items);
					}
				}
			}
		}
	}
}
