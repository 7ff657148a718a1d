// Stand-in for Unity's Resources (engine not available here): loads files under Root (the Resources folder next
// to the program). A file's resource path is its path minus its last extension ("X.csv" is "X", "X.png.bytes"
// is "X.png"), and a path given with its extension is found too. Images (.png, .jpg) load as Texture2D,
// everything else as TextAsset. Missing art is a blank placeholder named after its path (an animal, tack, arena,
// fence or waypoint model is an empty model with an Animator, an animal's with the placeholder controller (missing art,
// see PlaceholderAnimatorController) and a box collider to pick it by and, for a
// horse or rider, the bones the game reaches for by name, the last three and a halter with a MeshRenderer, a fence part
// with a unit-box mesh and collider, the waypoint label with a TextMesh); a missing
// prefab, text or anything else is null, as in Unity. An untyped Load takes the type its caller casts the result to.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public sealed class Resources
	{
		static readonly string[] s_Extensions = { "", ".txt", ".csv", ".xml", ".bytes", ".png", ".jpg" };
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
		static readonly Dictionary<string, Type> s_CallerCasts = new Dictionary<string, Type>();

		public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Object Load(string path)
		{
			return Load(path, typeof(Object), new StackFrame(1));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			return Load(path, systemTypeInstance, null);
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T), null);
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return Object.FindObjectsOfType(type);
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (var pair in new List<KeyValuePair<string, Object>>(s_Loaded))
			{
				if (ReferenceEquals(pair.Value, assetToUnload))
				{
					s_Loaded.Remove(pair.Key);
				}
			}
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			s_Loaded.Clear();
			return new AsyncOperation();
		}

		static Object Load(string path, Type type, StackFrame caller)
		{
			string key = Root + "|" + type.FullName + "|" + path;
			Object asset;
			if (s_Loaded.TryGetValue(key, out asset) && asset != null)
			{
				return asset;
			}
			asset = Read(path, type) ?? Placeholder(path, caller == null ? type : CallerCast(caller));
			if (asset != null)
			{
				s_Loaded[key] = asset;
			}
			return asset;
		}

		static Object Read(string path, Type type)
		{
			foreach (string extension in s_Extensions)
			{
				string file = Path.Combine(Root, path + extension);
				if (!File.Exists(file))
				{
					continue;
				}
				string fileExtension = Path.GetExtension(file).ToLowerInvariant();
				bool image = fileExtension == ".png" || fileExtension == ".jpg" || fileExtension == ".jpeg";
				if (!type.IsAssignableFrom(image ? typeof(Texture2D) : typeof(TextAsset)))
				{
					continue;
				}
				byte[] bytes = File.ReadAllBytes(file);
				Object asset;
				if (image)
				{
					var texture = new Texture2D(2, 2);
					if (!texture.LoadImage(bytes))
					{
						continue;
					}
					asset = texture;
				}
				else
				{
					asset = new TextAsset(bytes);
				}
				asset.name = Path.GetFileNameWithoutExtension(file);
				return asset;
			}
			return null;
		}

		static Object Placeholder(string path, Type type)
		{
			// A missing animal, tack, arena, fence or waypoint model is an empty model with an Animator, kept out of the
			// scene as a prefab is.
			if ((type == null || type == typeof(Object) || type == typeof(GameObject)) && (path.StartsWith("Animals/") || path.StartsWith("Ammunition/")
				|| path.StartsWith("Arena/") || path.StartsWith("Obstacles/") || path.StartsWith("Routes/")))
			{
				var model = new GameObject(path);
				model.AddComponent<Animator>().runtimeAnimatorController = path.StartsWith("Animals/") ? new PlaceholderAnimatorController() : null;
				if (path.StartsWith("Animals/"))
					model.AddComponent<BoxCollider>().center = Vector3.up;
				if (!path.StartsWith("Animals/") && (!path.StartsWith("Ammunition/") || path.Contains("/Halter")))
					model.AddComponent<MeshRenderer>();
				// A fence part has a size (a unit box), which a wall's rows of bricks are counted by; a label has its text.
				if (path.StartsWith("Obstacles/"))
					model.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one) };
				if (path.StartsWith("Obstacles/"))
					model.AddComponent<BoxCollider>(); // which a horse sees the fence by
				if (path == "Routes/WaypointLabel")
					model.AddComponent<TextMesh>();
				// The parts of the rig the game reaches for by name: a horse's Base, which the rider is mounted on beside the
				// rider marker, its head and mouth, its neck-to-jaw chain and chest, which photos aim at, and a rider's head and thighs.
				string[] rig = path.StartsWith("Animals/Horses/") ? new[] { "Armature/Root/Base/RiderPlaceholder", "G_Chelust/G_Chelust_1",
					"Armature/Root/Base/Grab1/Vrat7/Vrat6/Vrat5/Vrat4/Vrat3/Vrat2/Vrat1/Glava/G_Chelust", "Armature/Root/Base/Grab1/Holka" }
					: path.StartsWith("Animals/Humans/") ? new[] { "head", "lThigh", "rThigh" } : new string[0];
				foreach (string bones in rig)
				{
					Transform parent = model.transform;
					foreach (string bone in bones.Split('/'))
					{
						Transform child = parent.Find(bone);
						if (child == null)
						{
							child = new GameObject(bone).transform;
							PlayerLoop.objects.Remove(child.gameObject);
							child.parent = parent;
						}
						parent = child;
					}
				}
				PlayerLoop.objects.Remove(model);
				return model;
			}
			if (type == null || type == typeof(Object) || type == typeof(GameObject) || type == typeof(TextAsset)
				|| typeof(Component).IsAssignableFrom(type) || !typeof(Object).IsAssignableFrom(type) || type.IsAbstract)
			{
				return null;
			}
			Object asset;
			if (type.IsAssignableFrom(typeof(Texture2D)))
			{
				asset = new Texture2D();
			}
			else
			{
				try
				{
					asset = (Object)Activator.CreateInstance(type);
				}
				catch (Exception)
				{
					return null;
				}
			}
			asset.name = path;
			return asset;
		}

		// The type of the castclass or isinst right after the caller's call to Load(string) (or after the
		// call the result is passed to, as in Instantiate(Resources.Load(path))); null if there is none.
		static Type CallerCast(StackFrame caller)
		{
			MethodBase method = caller.GetMethod();
			int offset = Math.Max(caller.GetILOffset(), 0);
			string key = method + "@" + method?.DeclaringType + "@" + offset;
			Type cast;
			if (s_CallerCasts.TryGetValue(key, out cast))
			{
				return cast;
			}
			byte[] il = method?.GetMethodBody()?.GetILAsByteArray();
			MethodInfo load = typeof(Resources).GetMethod("Load", 0, new[] { typeof(string) });
			for (int i = offset; il != null && i + 5 <= il.Length; i++)
			{
				if (il[i] != 0x28 || Resolve(() => method.Module.ResolveMethod(BitConverter.ToInt32(il, i + 1), Arguments(method.DeclaringType), Arguments(method))) != load)
				{
					continue;
				}
				int next = i + 5;
				if (next + 5 <= il.Length && il[next] == 0x28)
				{
					next += 5;
				}
				if (next + 5 <= il.Length && (il[next] == 0x74 || il[next] == 0x75))
				{
					cast = Resolve(() => method.Module.ResolveType(BitConverter.ToInt32(il, next + 1), Arguments(method.DeclaringType), Arguments(method)));
				}
				break;
			}
			s_CallerCasts[key] = cast;
			return cast;
		}

		static Type[] Arguments(MemberInfo member)
		{
			var type = member as Type;
			var method = member as MethodBase;
			return type != null && type.IsGenericType ? type.GetGenericArguments() : method != null && method.IsGenericMethod ? method.GetGenericArguments() : null;
		}

		static T Resolve<T>(Func<T> resolve) where T : class
		{
			try
			{
				return resolve();
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
