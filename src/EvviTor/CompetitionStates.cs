/*
 * Competition states with explicit values; All is zero, then Ongoing, Forthcoming, Finished.
 */
namespace EvviTor
{
	public enum CompetitionStates
	{
		All = 0,
		Ongoing = 1,
		Forthcoming = 2,
		Finished = 3
	}
}
