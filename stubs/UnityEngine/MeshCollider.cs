// Stand-in for Unity's MeshCollider (engine not available here): rays test the triangles of its shared
// mesh (giving triangleIndex and the uv at the hit); sweeps and overlaps use the mesh bounds box.
// Without a mesh it is hit by nothing.
namespace UnityEngine
{
	public sealed class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }

		internal override Bounds WorldBounds()
		{
			Mesh mesh = sharedMesh;
			return mesh == null ? base.WorldBounds() : WorldBox(transform, mesh.bounds.min, mesh.bounds.max, 0f);
		}

		internal override float Distance(Vector3 point)
		{
			Mesh mesh = sharedMesh;
			return mesh == null ? float.PositiveInfinity : BoxDistance(mesh.bounds.min, mesh.bounds.max, point);
		}

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
		}

		internal override bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Mesh mesh = sharedMesh;
			if (mesh == null)
				return false;
			if (radius > 0f)
				return CastBox(mesh.bounds.min, mesh.bounds.max, origin, direction, radius, maxDistance, out hit);
			Transform t = transform;
			Vector3 s = t.lossyScale;
			if (s.x == 0f || s.y == 0f || s.z == 0f)
				return false;
			// In mesh space the ray keeps its parameter, so distances stay in world units.
			Quaternion inverse = Quaternion.Inverse(t.rotation);
			Vector3 o = Divide(inverse * (origin - t.position), s), d = Divide(inverse * direction, s);
			Vector3[] v = mesh.m_Vertices;
			float best = maxDistance, bu = 0f, bv = 0f;
			int found = -1, index = 0, i0 = 0, i1 = 0, i2 = 0;
			Vector3 normal = Vector3.zero;
			foreach (int[] sub in mesh.m_SubMeshes)
			{
				for (int i = 0; i + 2 < sub.Length; i += 3, index++)
				{
					Vector3 p0 = v[sub[i]], e1 = v[sub[i + 1]] - p0, e2 = v[sub[i + 2]] - p0;
					Vector3 pv = Vector3.Cross(d, e2);
					float det = Vector3.Dot(e1, pv);
					if (Mathf.Abs(det) < 1e-12f)
						continue;
					Vector3 tv = o - p0, qv = Vector3.Cross(tv, e1);
					float u = Vector3.Dot(tv, pv) / det, w = Vector3.Dot(d, qv) / det, distance = Vector3.Dot(e2, qv) / det;
					if (u < 0f || w < 0f || u + w > 1f || distance < 0f || distance > best)
						continue;
					best = distance;
					bu = u;
					bv = w;
					found = index;
					i0 = sub[i];
					i1 = sub[i + 1];
					i2 = sub[i + 2];
					normal = Vector3.Cross(e1, e2);
				}
			}
			if (found < 0)
				return false;
			Vector3 n = (t.rotation * Divide(normal, s)).normalized;
			MakeHit(origin, direction, best, Vector3.Dot(n, direction) > 0f ? -n : n, 0f, out hit);
			hit.m_FaceID = found;
			Vector2[] uv = mesh.m_Uv;
			if (uv.Length == v.Length)
				hit.m_UV = uv[i0] * (1f - bu - bv) + uv[i1] * bu + uv[i2] * bv;
			return true;
		}
	}
}
