using System.Collections.Generic;

/// <summary>
/// The player's horses by number, from 1 to GameState.NumHorseInfo, in the order SpritePackages
/// lists them.
/// </summary>
public static class HorseInfo {

	public static List<string> HorseNames {
		get { return SpritePackages.GetAnimalNamesOfType(AnimalTypes.Horse); }
	}

	public static Pedigree GetHorsePedigree(int number) {
		return SpritePackages.LoadAnimalPedigree(HorseNames[number - 1]);
	}

	public static float GetCurrentAge(int number) {
		return GetHorsePedigree(number).age;
	}
}
