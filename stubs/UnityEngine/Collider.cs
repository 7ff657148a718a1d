// Stand-in for Unity's Collider (engine not available here): the base of the colliders that Physics
// tests with real geometry in world space (the transform's position, rotation and lossy scale).
// Also holds the shared box geometry used by the colliders and renderers.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Bounds bounds { get { return WorldBounds(); } }

		internal virtual Bounds WorldBounds()
		{
			return new Bounds(transform.position, Vector3.zero);
		}

		// Sweeps a sphere of the given radius (0: a ray) from origin along the unit direction and gives
		// the nearest hit within maxDistance. A sweep that starts overlapping hits at distance 0; a ray
		// that starts inside a solid shape does not hit it, as in Unity.
		internal virtual bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			return false;
		}

		// The distance from the point to the collider, 0 inside.
		internal virtual float Distance(Vector3 point)
		{
			return float.PositiveInfinity;
		}

		internal bool MakeHit(Vector3 origin, Vector3 direction, float distance, Vector3 normal, float radius, out RaycastHit hit)
		{
			hit = new RaycastHit();
			hit.m_Collider = this;
			hit.m_Distance = distance;
			hit.m_Point = origin + direction * distance - normal * radius;
			hit.m_FaceID = -1;
			return true;
		}

		// The local box min..max scaled by the lossy scale: centre and half size in the rotated frame.
		static void ScaledBox(Transform t, Vector3 min, Vector3 max, out Vector3 center, out Vector3 half)
		{
			Vector3 s = t.lossyScale;
			Vector3 a = Vector3.Scale(min, s), b = Vector3.Scale(max, s);
			center = (a + b) * 0.5f;
			half = Abs(b - a) * 0.5f;
		}

		internal static Vector3 Abs(Vector3 v)
		{
			return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
		}

		// The world axis-aligned bounds of the local box min..max, grown by pad.
		internal static Bounds WorldBox(Transform t, Vector3 min, Vector3 max, float pad)
		{
			Vector3 c, h;
			ScaledBox(t, min, max, out c, out h);
			Quaternion q = t.rotation;
			Vector3 e = Abs(q * new Vector3(h.x, 0f, 0f)) + Abs(q * new Vector3(0f, h.y, 0f)) + Abs(q * new Vector3(0f, 0f, h.z));
			return new Bounds(t.position + q * c, (e + new Vector3(pad, pad, pad)) * 2f);
		}

		internal float BoxDistance(Vector3 min, Vector3 max, Vector3 point)
		{
			Transform t = transform;
			Vector3 c, h;
			ScaledBox(t, min, max, out c, out h);
			Vector3 q = Abs(Quaternion.Inverse(t.rotation) * (point - t.position) - c) - h;
			return new Vector3(Mathf.Max(q.x, 0f), Mathf.Max(q.y, 0f), Mathf.Max(q.z, 0f)).magnitude;
		}

		// Slab test against the local box min..max (oriented in world space), grown by radius.
		internal bool CastBox(Vector3 min, Vector3 max, Vector3 origin, Vector3 direction, float radius, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Transform t = transform;
			Vector3 c, h;
			ScaledBox(t, min, max, out c, out h);
			Quaternion inverse = Quaternion.Inverse(t.rotation);
			Vector3 o = inverse * (origin - t.position) - c, d = inverse * direction;
			float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, hh = { h.x + radius, h.y + radius, h.z + radius };
			float near = float.NegativeInfinity, far = float.PositiveInfinity, side = 0f;
			int axis = 0;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(dd[i]) < 1e-12f)
				{
					if (Mathf.Abs(oo[i]) > hh[i])
						return false;
					continue;
				}
				float t1 = (-hh[i] - oo[i]) / dd[i], t2 = (hh[i] - oo[i]) / dd[i], s = -1f;
				if (t1 > t2)
				{
					float x = t1;
					t1 = t2;
					t2 = x;
					s = 1f;
				}
				if (t1 > near)
				{
					near = t1;
					axis = i;
					side = s;
				}
				far = Mathf.Min(far, t2);
			}
			if (near > far || far < 0f || near > maxDistance)
				return false;
			if (near < 0f)
				return radius > 0f && MakeHit(origin, direction, 0f, -direction, radius, out hit);
			Vector3 n = axis == 0 ? new Vector3(side, 0f, 0f) : axis == 1 ? new Vector3(0f, side, 0f) : new Vector3(0f, 0f, side);
			return MakeHit(origin, direction, near, t.rotation * n, radius, out hit);
		}

		// The distance along the unit direction to a sphere, negative for a miss.
		internal static float RaySphere(Vector3 origin, Vector3 direction, Vector3 center, float radius)
		{
			Vector3 oc = origin - center;
			float b = Vector3.Dot(oc, direction), h = b * b - (Vector3.Dot(oc, oc) - radius * radius);
			return h < 0f ? -1f : -b - Mathf.Sqrt(h);
		}
	}
}
