// Replacement for the EpPathFinding.cs grid path-finding library (not served here): a best-first (A*)
// search over the grid's eight neighbours. A diagonal step may cut past a blocked cell only with
// crossCorner, and needs one free side with crossAdjacentPoint, else both. The path runs from start to
// end, both included, and is empty when the end cannot be reached.
using System;
using System.Collections.Generic;

namespace EpPathFinding.cs {

	public static class JumpPointFinder {

		public static List<GridPos> FindPath(JumpPointParam param) {
			StaticGrid grid = param.grid;
			List<GridPos> path = new List<GridPos>();
			int endX = param.end.x, endZ = param.end.z;
			if (!grid.IsWalkableAt(param.start.x, param.start.z)) {
				return path;
			}
			if (!param.allowEndNodeUnwalkable && !grid.IsWalkableAt(endX, endZ)) {
				return path;
			}

			int startKey = Key(grid, param.start.x, param.start.z);
			Dictionary<int, float> cost = new Dictionary<int, float> { { startKey, 0f } };
			Dictionary<int, int> cameFrom = new Dictionary<int, int>();
			PriorityQueue<int, float> open = new PriorityQueue<int, float>();
			open.Enqueue(startKey, Estimate(param, param.start.x, param.start.z));
			HashSet<int> closed = new HashSet<int>();

			while (open.Count > 0) {
				int current = open.Dequeue();
				if (!closed.Add(current)) {
					continue;
				}
				int x = current % grid.width, z = current / grid.width;
				if (x == endX && z == endZ) {
					for (int key = current; ; key = cameFrom[key]) {
						GridPos position = new GridPos(key % grid.width, key / grid.width);
						position.y = grid.GroundHeightAt(position.x, position.z);
						path.Insert(0, position);
						if (key == startKey) {
							break;
						}
					}
					return path;
				}
				for (int dx = -1; dx <= 1; dx++) {
					for (int dz = -1; dz <= 1; dz++) {
						int nx = x + dx, nz = z + dz;
						bool isEnd = nx == endX && nz == endZ;
						if ((dx == 0 && dz == 0) || !(grid.IsWalkableAt(nx, nz) || (isEnd && nx >= 0 && nz >= 0 && nx < grid.width && nz < grid.height))) {
							continue;
						}
						if (dx != 0 && dz != 0 && !CanStepDiagonally(param, x, z, dx, dz)) {
							continue;
						}
						int next = Key(grid, nx, nz);
						float nextCost = cost[current] + ((dx != 0 && dz != 0) ? 1.41421356f : 1f);
						float known;
						if (cost.TryGetValue(next, out known) && known <= nextCost) {
							continue;
						}
						cost[next] = nextCost;
						cameFrom[next] = current;
						open.Enqueue(next, nextCost + Estimate(param, nx, nz));
					}
				}
			}
			return path;
		}

		private static bool CanStepDiagonally(JumpPointParam param, int x, int z, int dx, int dz) {
			if (param.crossCorner) {
				return true;
			}
			bool sideX = param.grid.IsWalkableAt(x + dx, z);
			bool sideZ = param.grid.IsWalkableAt(x, z + dz);
			return param.crossAdjacentPoint ? (sideX || sideZ) : (sideX && sideZ);
		}

		private static int Key(StaticGrid grid, int x, int z) {
			return z * grid.width + x;
		}

		private static float Estimate(JumpPointParam param, int x, int z) {
			float dx = x - param.end.x, dz = z - param.end.z;
			return (float)Math.Sqrt(dx * dx + dz * dz);
		}
	}
}
