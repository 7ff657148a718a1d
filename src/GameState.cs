/// <summary>
/// Counts of what the player has, for loops over HorseInfo's numbers.
/// </summary>
public static class GameState {

	public static int NumHorseInfo {
		get { return HorseInfo.HorseNames.Count; }
	}
}
