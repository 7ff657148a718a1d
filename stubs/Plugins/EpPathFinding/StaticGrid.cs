// Replacement for the EpPathFinding.cs grid path-finding library (not served here): a grid laid on the
// ground at (originX, originZ), scale cells a unit. A cell is free when a sphere of horseRadius standing
// on the ground there touches no collider but those of gameObjectToIgnore.
using UnityEngine;

namespace EpPathFinding.cs {

	public class StaticGrid {

		public float originX;
		public float originZ;
		public int scale = 1;
		public float horseRadius;
		public GameObject gameObjectToIgnore;

		public readonly int width;
		public readonly int height;
		private readonly bool?[,] walkable;

		public StaticGrid(int width, int height, bool[][] matrix) {
			this.width = width;
			this.height = height;
			walkable = new bool?[width, height];
			if (matrix != null) {
				for (int x = 0; x < width; x++) {
					for (int z = 0; z < height; z++) {
						walkable[x, z] = matrix[x][z];
					}
				}
			}
		}

		public bool IsWalkableAt(int x, int z) {
			if (x < 0 || z < 0 || x >= width || z >= height) {
				return false;
			}
			if (walkable[x, z] == null) {
				walkable[x, z] = IsFree(x, z);
			}
			return walkable[x, z].Value;
		}

		public float GroundHeightAt(int x, int z) {
			Terrain terrain = Terrain.activeTerrain;
			if (terrain == null) {
				return 0f;
			}
			return terrain.SampleHeight(WorldPoint(x, z, 0f)) + terrain.GetPosition().y;
		}

		private Vector3 WorldPoint(int x, int z, float y) {
			return new Vector3(originX + (float)x / scale, y, originZ + (float)z / scale);
		}

		private bool IsFree(int x, int z) {
			Vector3 centre = WorldPoint(x, z, GroundHeightAt(x, z) + horseRadius + 0.05f);
			foreach (Collider collider in Physics.OverlapSphere(centre, horseRadius)) {
				if (gameObjectToIgnore == null || !collider.transform.IsChildOf(gameObjectToIgnore.transform)) {
					return false;
				}
			}
			return true;
		}
	}
}
