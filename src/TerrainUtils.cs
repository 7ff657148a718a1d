using UnityEngine;

public static class TerrainUtils
{
	/// <summary>
	/// Raises (or, with a negative offset, lowers) the active terrain by the offset in metres over
	/// an area given in world x and z. A built game never writes terrain changes back to the
	/// terrain asset, so saveChanges (keep them in the editor) makes no difference here.
	/// </summary>
	public static void AddRelativeTerrainHeight(Rect area, float offset, bool saveChanges)
	{
		Terrain terrain = Terrain.activeTerrain;
		if (terrain == null) {
			return;
		}
		TerrainData data = terrain.terrainData;
		Vector3 terrainPosition = terrain.GetPosition();
		int resolution = data.heightmapResolution;
		// Metres between heightmap samples; heights are stored as a fraction of the terrain height.
		float stepX = data.size.x / (resolution - 1);
		float stepZ = data.size.z / (resolution - 1);
		int x0 = Mathf.Clamp(Mathf.RoundToInt((area.xMin - terrainPosition.x) / stepX), 0, resolution - 1);
		int z0 = Mathf.Clamp(Mathf.RoundToInt((area.yMin - terrainPosition.z) / stepZ), 0, resolution - 1);
		int x1 = Mathf.Clamp(Mathf.RoundToInt((area.xMax - terrainPosition.x) / stepX), 0, resolution - 1);
		int z1 = Mathf.Clamp(Mathf.RoundToInt((area.yMax - terrainPosition.z) / stepZ), 0, resolution - 1);

		float[,] heights = new float[z1 - z0 + 1, x1 - x0 + 1];
		for (int z = z0; z <= z1; z++) {
			for (int x = x0; x <= x1; x++) {
				Vector3 samplePoint = terrainPosition + new Vector3(x * stepX, 0f, z * stepZ);
				heights[z - z0, x - x0] = Mathf.Clamp01((terrain.SampleHeight(samplePoint) + offset) / data.size.y);
			}
		}
		data.SetHeights(x0, z0, heights);
	}
}
