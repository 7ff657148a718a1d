// Stand-in for Unity's BoxCollider (engine not available here): an oriented box for Physics queries.
namespace UnityEngine
{
	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override Bounds WorldBounds()
		{
			return WorldBox(transform, center - size * 0.5f, center + size * 0.5f, 0f);
		}

		internal override float Distance(Vector3 point)
		{
			return BoxDistance(center - size * 0.5f, center + size * 0.5f, point);
		}

		internal override bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, out RaycastHit hit)
		{
			return CastBox(center - size * 0.5f, center + size * 0.5f, origin, direction, radius, maxDistance, out hit);
		}
	}
}
