// Replacement for the EpPathFinding.cs grid path-finding library (not served here): the distance
// estimate of the search.
namespace EpPathFinding.cs {

	public enum HeuristicMode {
		EUCLIDEAN
	}
}
