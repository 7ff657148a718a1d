// Stand-in for Unity's TerrainCollider (engine not available here): the collider of the Terrain beside it.
// Rays hit the terrain's height surface (taken as going on past its edges); sweeps and overlaps do not test it.
namespace UnityEngine
{
	public sealed class TerrainCollider : Collider
	{
		internal override bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Terrain terrain = GetComponent<Terrain>();
			if (radius > 0f || terrain == null || direction.y == 0f)
				return false;
			// Each step meets the height found under the last point; a few steps settle on gentle slopes.
			float distance = 0f;
			for (int i = 0; i < 4; i++)
				distance = (terrain.GetPosition().y + terrain.SampleHeight(origin + direction * distance) - origin.y) / direction.y;
			return distance >= 0f && distance <= maxDistance && MakeHit(origin, direction, distance, Vector3.up, 0f, out hit);
		}
	}
}
