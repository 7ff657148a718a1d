// Stand-in for Unity's CapsuleCollider (engine not available here): a sphere swept along a segment
// for Physics queries, scaled as in Unity (height by the axis scale, radius by the larger other one).
namespace UnityEngine
{
	public sealed class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		// 0: X, 1: Y, 2: Z.
		public int direction { get; set; } = 1;

		void World(out Vector3 a, out Vector3 b, out float r)
		{
			Transform t = transform;
			Vector3 s = Abs(t.lossyScale), axis;
			float along, across;
			if (direction == 0)
			{
				axis = Vector3.right;
				along = s.x;
				across = Mathf.Max(s.y, s.z);
			}
			else if (direction == 2)
			{
				axis = Vector3.forward;
				along = s.z;
				across = Mathf.Max(s.x, s.y);
			}
			else
			{
				axis = Vector3.up;
				along = s.y;
				across = Mathf.Max(s.x, s.z);
			}
			r = radius * across;
			Vector3 c = t.position + t.rotation * Vector3.Scale(center, t.lossyScale);
			Vector3 half = t.rotation * axis * Mathf.Max(height * along * 0.5f - r, 0f);
			a = c - half;
			b = c + half;
		}

		static Vector3 Closest(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a;
			float d = Vector3.Dot(ab, ab);
			return d > 0f ? a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / d) : a;
		}

		internal override Bounds WorldBounds()
		{
			Vector3 a, b;
			float r;
			World(out a, out b, out r);
			return new Bounds((a + b) * 0.5f, Abs(b - a) + new Vector3(r, r, r) * 2f);
		}

		internal override float Distance(Vector3 point)
		{
			Vector3 a, b;
			float r;
			World(out a, out b, out r);
			return Mathf.Max(Vector3.Distance(point, Closest(a, b, point)) - r, 0f);
		}

		internal override bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 a, b;
			float r;
			World(out a, out b, out r);
			r += radius;
			// A sphere that already overlaps the capsule at its origin gets a hit at distance 0
			// with normal -direction, while Unity's Physics.SphereCast skips colliders it starts
			// in. A ray (radius 0) starting inside misses, as in Unity.
			if (Vector3.Distance(origin, Closest(a, b, origin)) <= r)
				return radius > 0f && MakeHit(origin, direction, 0f, -direction, radius, out hit);
			// The body as an infinite cylinder, then the end spheres.
			Vector3 ba = b - a, oa = origin - a;
			float baba = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, direction), baoa = Vector3.Dot(ba, oa);
			float k2 = baba - bard * bard, distance = -1f;
			if (k2 > 1e-9f)
			{
				float k1 = baba * Vector3.Dot(oa, direction) - baoa * bard;
				float k0 = baba * Vector3.Dot(oa, oa) - baoa * baoa - r * r * baba;
				float h = k1 * k1 - k2 * k0;
				if (h < 0f)
					return false;
				float t = (-k1 - Mathf.Sqrt(h)) / k2, y = baoa + t * bard;
				if (y > 0f && y < baba)
					distance = t;
			}
			if (distance < 0f)
			{
				float ta = RaySphere(origin, direction, a, r), tb = RaySphere(origin, direction, b, r);
				distance = ta < 0f ? tb : tb < 0f ? ta : Mathf.Min(ta, tb);
			}
			if (distance < 0f || distance > maxDistance)
				return false;
			Vector3 p = origin + direction * distance;
			return MakeHit(origin, direction, distance, (p - Closest(a, b, p)).normalized, radius, out hit);
		}
	}
}
