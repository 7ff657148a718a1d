/*
 * Five result orderings with explicit values; DefaultOrderNone is zero.
 */
namespace EvviTor
{
	public enum ResultSortTypes
	{
		DefaultOrderNone = 0,
		ScoreDescending = 1,
		CompetitionOpenDateTimeAscending = 2,
		CompetitionOpenDateTimeDescending = 3,
		NumVotesDescending = 4
	}
}
