// Stand-in for Unity's Resources (engine not available here): loads files under Root (the Resources folder next
// to the program). A file's resource path is its path minus its last extension ("X.csv" is "X", "X.png.bytes"
// is "X.png"), and a path given with its extension is found too. Images (.png, .jpg) load as Texture2D,
// everything else as TextAsset. Missing art is a blank placeholder named after its path (a texture is blank; an animal,
// tack, arena, fence, waypoint, food, grooming tool, award or palette model is an empty model with an Animator: an
// animal's playing the placeholder controller (missing art, see PlaceholderAnimatorController), an animal's
// "WithColliders" model with a box collider to pick it by, a horse or rider with the bones the game reaches for
// by name, an animal or tack item with a painted skin (a renderer with the material the game finds its coat by, a blank
// texture and a grid mesh with texture coordinates), the others with a MeshRenderer, a fence part with a unit-box mesh
// and collider, the waypoint label with a TextMesh, a brush with its dust); a missing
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
			// A missing image named with its extension (a readable texture, whose bytes the game reads) is a blank texture.
			if ((type == null || type == typeof(Object)) && (path.EndsWith(".png") || path.EndsWith(".jpg")))
				type = typeof(Texture2D);
			// A missing animal, tack, arena, fence, waypoint, food, grooming tool, award or palette model is an empty model
			// with an Animator, kept out of the scene as a prefab is.
			if ((type == null || type == typeof(Object) || type == typeof(GameObject)) && (path.StartsWith("Animals/") || path.StartsWith("Ammunition/")
				|| path.StartsWith("Arena/") || path.StartsWith("Obstacles/") || path.StartsWith("Routes/") || path.StartsWith("Food/")
				|| path.StartsWith("GroomingTools/") || path.StartsWith("Awards/") || path.StartsWith("Palette/")))
			{
				var model = new GameObject(path);
				model.AddComponent<Animator>().runtimeAnimatorController = path.StartsWith("Animals/") ? new PlaceholderAnimatorController() : null;
				if (path.EndsWith("WithColliders"))
					model.AddComponent<BoxCollider>().center = Vector3.up;
				if (!path.StartsWith("Animals/") && !path.StartsWith("Ammunition/"))
					model.AddComponent<MeshRenderer>();
				// A fence part has a size (a unit box), which a wall's rows of bricks are counted by; a label has its text;
				// a brush gives off dust.
				if (path.StartsWith("Obstacles/"))
					model.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one) };
				if (path.StartsWith("Obstacles/"))
					model.AddComponent<BoxCollider>(); // which a horse sees the fence by
				if (path == "Routes/WaypointLabel")
					model.AddComponent<TextMesh>();
				if (path.StartsWith("GroomingTools/"))
					model.AddComponent<ParticleSystem>();
				// A tack item is tagged as such, which the paint screen knows a touched item by.
				if (path.StartsWith("Ammunition/"))
					model.tag = "Ammunition";
				// The parts of the rig the game reaches for by name: a horse's Base, which the rider is mounted on beside the
				// rider marker, its chest, hind quarters and the neck-to-jaw chain with mouth and ears, which photos, grooming
				// and courtship aim at, and a rider's hip, head and eye, and thighs.
				string head = "Armature/Root/Base/Grab1/Vrat7/Vrat6/Vrat5/Vrat4/Vrat3/Vrat2/Vrat1/Glava/";
				string[] rig = path.StartsWith("Animals/Horses/") ? new[] { "Armature/Root/Base/RiderPlaceholder", "Armature/Root/Base/Grab1/Holka",
					"Armature/Root/Base/Grab2/Grab3", head + "G_Chelust/G_Chelust_1", head + "Uho_L", head + "Uho_R" }
					: path.StartsWith("Animals/Humans/") ? new[] { "Genesis/hip/abdomen/abdomen2/chest/neck/head/rEye", "Genesis/hip/lThigh", "Genesis/hip/rThigh" }
					: new string[0];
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
				// An animal or tack model wears its skin on a part named as its mesh: a skinned (animal) or plain renderer whose
				// material has the name the game finds the coat by (a horse's "MaterialKon", a wolf's "Wolf", a rider's
				// "Torso", a tack item's "<item>Material") and a blank texture, over a grid mesh with texture coordinates.
				if (path.StartsWith("Animals/") || path.StartsWith("Ammunition/"))
				{
					var skin = new GameObject("Body");
					PlayerLoop.objects.Remove(skin);
					skin.transform.parent = model.transform;
					Mesh mesh = Grid(path.StartsWith("Animals/") ? 0f : -1f);
					mesh.name = skin.name;
					if (path.StartsWith("Animals/"))
					{
						skin.AddComponent<SkinnedMeshRenderer>().sharedMesh = mesh;
					}
					else
					{
						skin.AddComponent<MeshFilter>().sharedMesh = mesh;
						skin.AddComponent<MeshRenderer>();
					}
					var material = new Material();
					material.name = path.StartsWith("Animals/Horses/") ? "MaterialKon" : path.StartsWith("Animals/Wolves/") ? "Wolf"
						: path.StartsWith("Animals/Humans/") ? "Torso" : Path.GetFileName(path) + "Material";
					material.mainTexture = new Texture2D { name = material.name };
					skin.GetComponent<Renderer>().sharedMaterial = material;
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

		// A 2 m square of 10 cm cells in each upright plane through the model's centre, from the given height up, with
		// texture coordinates over the whole texture: a tap from any side hits it, and a sculpting push finds vertices.
		static Mesh Grid(float bottom)
		{
			const int cells = 20;
			var vertices = new List<Vector3>();
			var normals = new List<Vector3>();
			var uv = new List<Vector2>();
			var triangles = new List<int>();
			for (int plane = 0; plane < 2; plane++)
			{
				for (int i = 0; i <= cells; i++)
				{
					for (int j = 0; j <= cells; j++)
					{
						float u = (float)i / cells, v = (float)j / cells;
						vertices.Add(plane == 0 ? new Vector3(0f, bottom + 2f * v, 2f * u - 1f) : new Vector3(2f * u - 1f, bottom + 2f * v, 0f));
						normals.Add(plane == 0 ? Vector3.right : Vector3.forward);
						uv.Add(new Vector2(u, v));
						if (i < cells && j < cells)
						{
							int corner = vertices.Count - 1, next = corner + cells + 1;
							triangles.AddRange(new[] { corner, corner + 1, next + 1, corner, next + 1, next });
						}
					}
				}
			}
			return new Mesh { vertices = vertices.ToArray(), normals = normals.ToArray(), uv = uv.ToArray(), triangles = triangles.ToArray() };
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
