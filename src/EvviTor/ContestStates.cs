/*
 * Contest phases Enter, Voting and Finished, plus All, with explicit values zero to three.
 */
namespace EvviTor
{
	public enum ContestStates
	{
		All = 0,
		Enter = 1,
		Voting = 2,
		Finished = 3
	}
}
