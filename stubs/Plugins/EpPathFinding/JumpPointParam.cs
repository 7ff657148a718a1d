// Replacement for the EpPathFinding.cs grid path-finding library (not served here): what to search.
namespace EpPathFinding.cs {

	public class JumpPointParam {

		public readonly StaticGrid grid;
		public readonly GridPos start;
		public readonly GridPos end;
		public readonly bool allowEndNodeUnwalkable;
		public readonly bool crossCorner;
		public readonly bool crossAdjacentPoint;
		/// <summary>
		/// Unread here, since the search always estimates straight-line distance; the library
		/// follows this mode.
		/// </summary>
		public readonly HeuristicMode heuristic;

		public JumpPointParam(StaticGrid grid, GridPos start, GridPos end, bool allowEndNodeUnwalkable, bool crossCorner, bool crossAdjacentPoint, HeuristicMode heuristic) {
			this.grid = grid;
			this.start = start;
			this.end = end;
			this.allowEndNodeUnwalkable = allowEndNodeUnwalkable;
			this.crossCorner = crossCorner;
			this.crossAdjacentPoint = crossAdjacentPoint;
			this.heuristic = heuristic;
		}
	}
}
