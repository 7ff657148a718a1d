/*
 * Seeds the animal store on first run with the default horse, the cowboy rider, three donkeys and
 * one western bridle entry. Other scripts look these animals up through the name arrays.
 */
using UnityEngine;

public class CreateRideAnimalsScript : MonoBehaviour {

    public const string defaultHorseName = "Horse";	
	public static string[] defaultRiderNames = new string[] { "Cowboy" };
	
	public static string[] defaultDonkeyNames = new string[] { "Donkey 1", "Doneky 2", "Donkey 3" };
	
	public static void CreateDefaultGameAnimals () {
		
		// The horse name acts as a marker: once it is stored, none of these animals or the bridle
		// are created again.
		if (!SpritePackages.AnimalNames.Contains(defaultHorseName)) {
			AnimalFactory.CreateAnimal (AnimalTypes.Horse, AnimalBreeds.Appaloosa, Gender.Male, null, 1, defaultHorseName, 1.0f);
			AnimalFactory.CreateAnimal (AnimalTypes.Human, AnimalBreeds.Cowboy, Gender.Male, null, 1, defaultRiderNames[0], 1.0f);
			AnimalFactory.CreateAnimal (AnimalTypes.Horse, AnimalBreeds.Donkey, Gender.Male, null, 1, defaultDonkeyNames[0], 1.0f);
			AnimalFactory.CreateAnimal (AnimalTypes.Horse, AnimalBreeds.Donkey, Gender.Male, null, 2, defaultDonkeyNames[1], 1.0f);
			AnimalFactory.CreateAnimal (AnimalTypes.Horse, AnimalBreeds.Donkey, Gender.Male, null, 3, defaultDonkeyNames[2], 1.0f);

			AmmunitionInfo ai = new AmmunitionInfo();
			ai.AmmunitionItemType = AmmunitionItemTypes.Bridle;
			ai.AmmunitionType = AmmunitionTypes.Western;
			ai.ModelNumber = 0;
			ai.SuitableForGender = Gender.Undefined;
			ai.TextureNumber = 1;
			ai.GUID = System.Guid.NewGuid();

			// Builds the name from the type, item type and texture number, here "Western Bridle
			// 1". The bridle is saved only if no entry with that name exists yet.
			string name = string.Concat(ai.AmmunitionType," ",ai.AmmunitionItemType," ",ai.TextureNumber);
			
			if (SpritePackages.LoadAmmunitionInfo(name)==null) {
				ai.Name = name;
				SpritePackages.SaveAmmunitionInfo(ai, name);
			}
		}

	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
