// Stand-in for Unity's Physics (engine not available here): no simulation runs; the queries test the
// enabled colliders of active objects with real geometry (see Collider). Layer masks are accepted and
// ignored: every collider is on the default layer here.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Physics
	{
		public static float defaultContactOffset { get; set; } = 0.01f;

		static List<Collider> Colliders()
		{
			List<Collider> colliders = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider collider = o as Collider;
				if (collider != null && collider.enabled)
					colliders.Add(collider);
			}
			return colliders;
		}

		// Sweeps a sphere of the radius from each point of the segment p1..p2 (a ray when the radius is
		// 0): the nearest hit of each collider, nearest first.
		static RaycastHit[] Sweep(Vector3 p1, Vector3 p2, float radius, Vector3 direction, float maxDistance)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 d = direction.normalized;
			if (d == Vector3.zero)
				return hits.ToArray();
			float length = Vector3.Distance(p1, p2);
			int samples = radius > 0f && length > 0f ? Mathf.Clamp(Mathf.CeilToInt(length / radius) + 1, 2, 16) : 1;
			foreach (Collider collider in Colliders())
			{
				RaycastHit best = new RaycastHit();
				bool found = false;
				for (int i = 0; i < samples; i++)
				{
					Vector3 origin = samples == 1 ? p1 : Vector3.Lerp(p1, p2, i / (samples - 1f));
					RaycastHit hit;
					if (collider.Cast(origin, d, radius, maxDistance, out hit) && (!found || hit.m_Distance < best.m_Distance))
					{
						best = hit;
						found = true;
					}
				}
				if (found)
					hits.Add(best);
			}
			hits.Sort((a, b) => a.m_Distance.CompareTo(b.m_Distance));
			return hits.ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -5)
		{
			RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = -5)
		{
			return Sweep(ray.origin, ray.origin, 0f, ray.direction, maxDistance);
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = -5)
		{
			return Sweep(origin, origin, 0f, direction, maxDistance);
		}

		public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = -5)
		{
			return Sweep(point1, point2, radius, direction, maxDistance);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider collider in Colliders())
			{
				if (collider.Distance(position) <= radius)
					found.Add(collider);
			}
			return found.ToArray();
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = -5)
		{
			return OverlapSphere(position, radius).Length > 0;
		}
	}
}
