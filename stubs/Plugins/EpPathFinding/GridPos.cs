// Replacement for the EpPathFinding.cs grid path-finding library (not served here): a cell of the grid.
// The cell's column is x and its row z; y is the ground height at the cell, which the grid fills in.
namespace EpPathFinding.cs {

	public class GridPos {

		public int x;
		public float y;
		public int z;

		public GridPos(int x, int z) {
			this.x = x;
			this.z = z;
		}
	}
}
