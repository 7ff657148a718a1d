// Stand-in for Unity's SphereCollider (engine not available here): a sphere for Physics queries, its
// radius scaled by the largest axis of the lossy scale, as in Unity.
namespace UnityEngine
{
	public sealed class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		void World(out Vector3 c, out float r)
		{
			Transform t = transform;
			Vector3 s = Abs(t.lossyScale);
			c = t.position + t.rotation * Vector3.Scale(center, t.lossyScale);
			r = radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z));
		}

		internal override Bounds WorldBounds()
		{
			Vector3 c;
			float r;
			World(out c, out r);
			return new Bounds(c, new Vector3(r, r, r) * 2f);
		}

		internal override float Distance(Vector3 point)
		{
			Vector3 c;
			float r;
			World(out c, out r);
			return Mathf.Max(Vector3.Distance(point, c) - r, 0f);
		}

		internal override bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 c;
			float r;
			World(out c, out r);
			if (Vector3.Distance(origin, c) <= r + radius)
				return radius > 0f && MakeHit(origin, direction, 0f, -direction, radius, out hit);
			float distance = RaySphere(origin, direction, c, r + radius);
			if (distance < 0f || distance > maxDistance)
				return false;
			return MakeHit(origin, direction, distance, (origin + direction * distance - c).normalized, radius, out hit);
		}
	}
}
