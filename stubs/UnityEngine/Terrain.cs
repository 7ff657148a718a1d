// Stand-in for Unity's Terrain (engine not available here): its TerrainData and height sampling;
// nothing is drawn. The active terrain is the first enabled one of an active object.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Terrain : Behaviour
	{
		public TerrainData terrainData { get; set; } = new TerrainData();

		public static Terrain activeTerrain
		{
			get
			{
				Terrain[] terrains = activeTerrains;
				return terrains.Length > 0 ? terrains[0] : null;
			}
		}

		public static Terrain[] activeTerrains
		{
			get
			{
				List<Terrain> terrains = new List<Terrain>();
				foreach (Object o in FindObjectsOfType(typeof(Terrain)))
				{
					Terrain terrain = o as Terrain;
					if (terrain != null && terrain.enabled)
						terrains.Add(terrain);
				}
				return terrains.ToArray();
			}
		}

		public Vector3 GetPosition()
		{
			return transform.position;
		}

		// The terrain height under the point, relative to the terrain's position as in Unity.
		public float SampleHeight(Vector3 worldPosition)
		{
			TerrainData data = terrainData;
			if (data == null)
				return 0f;
			Vector3 local = worldPosition - GetPosition(), size = data.size;
			return data.Interpolate(size.x != 0f ? local.x / size.x : 0f, size.z != 0f ? local.z / size.z : 0f);
		}
	}
}
