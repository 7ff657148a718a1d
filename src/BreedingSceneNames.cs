/*
 * Maps each scene of the breeding game to its barns and paddocks and to how many horses each can
 * hold, and works out where a horse may be moved. The integer constants are positions in
 * SceneNames, and every switch turns a scene name into that position with a linear search before
 * picking a case. Space checks load each place's saved config through SpritePackages and compare
 * the stored animal count with the static capacity. IsSceneFull sums those capacities over the
 * whole scene and compares them with the merged head count.
 */
using System;
using System.Collections.Generic;

public class BreedingSceneNames
{
    /// <summary>
    /// Each constant must equal the index of the matching name in SceneNames. The switch statements
    /// below find the name's position and compare it with these values, so reordering either side
    /// without the other sends scenes to the wrong case.
    /// </summary>
    public const int BreedingPaddock = 0;
    public const int MaresWithFoalsPaddock = 1;
    public const int MountainPaddock = 2;
    public const int SeasidePaddock = 3;
    public const int ForestPaddock = 4;
    public const int IslandPaddock = 5;
    public const int LovelyPaddock = 6;
    public const int HomePaddock = 7;
    public const int VillagePaddock = 8;
    public const int RiverPaddock = 9;
    public const int CastlePaddock = 10;
    public const int FeedingPaddock = 11;
    public const int RoundPenPaddock = 12;
    public const int MaresAndStallionsBarnPaddock = 13;
    public const int LungingPaddock = 14;
    public const int FunnyPaddock = 15;
    public const int BeautyPaddock = 16;
    public const int HydrotherapyPaddock = 17;
    public const int FlowersPaddock = 18;
    public const int SunnyPaddock = 19;
    public const int MeadowPaddock = 20;
    public const int BigPaddock = 21;
    public const int WashBayPaddock= 22;

    /// <summary>
    /// Each read builds a new list of 23 names, so a caller may change the returned list without
    /// affecting other callers. The loops below read this property again on every iteration.
    /// </summary>
    public static List<string> SceneNames
    {
        get
        {
			List<string> scenes = new List<string>();
			scenes.Add("BreedingPaddock");
			scenes.Add("MaresWithFoalsPaddock");
			scenes.Add("MountainPaddock");
			scenes.Add("SeasidePaddock");
			scenes.Add("ForestPaddock");
			scenes.Add("IslandPaddock");
			scenes.Add("LovelyPaddock");
			scenes.Add("HomePaddock");
			scenes.Add("VillagePaddock");
			scenes.Add("RiverPaddock");
			scenes.Add("CastlePaddock");
			scenes.Add("FeedingPaddock");
            scenes.Add("RoundPenPaddock");
            scenes.Add("MaresAndStallionsBarnPaddock");
            scenes.Add("LungingPaddock");
            scenes.Add("FunnyPaddock");
            scenes.Add("BeautyPaddock");
            scenes.Add("HydrotherapyPaddock");
            scenes.Add("FlowersPaddock");
            scenes.Add("SunnyPaddock");
            scenes.Add("MeadowPaddock");
            scenes.Add("BigPaddock");
            scenes.Add("WashBayPaddock");
            return scenes;
        }
		
    }

    /// <summary>
    /// Resolves through the MaresWithFoalsPaddock constant, so it yields the name at position 1 of
    /// SceneNames.
    /// </summary>
    public static string MaresWithFoalsSceneName
    {
        get
        {
            return SceneNames[MaresWithFoalsPaddock];
        }
    }

    /// <summary>
    /// Uses an ordinal, case-sensitive comparison. A null or unknown name yields -1, so callers
    /// must check the result before using it as an index.
    /// </summary>
    public static int SceneIndex(string sceneName)
    {
        for (int i = 0; i < SceneNames.Count; i++)
        {
            if (string.Equals(SceneNames[i], sceneName))
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Finds the scene's position, then returns a fresh list of its barn names. Cases that return
    /// an empty list have no barns, and an unrecognized name falls through to an empty list.
    /// AnimalNamesInSceneBarns joins the scene and barn names with a dot to form config keys.
    /// </summary>
    public static List<string> BarnNamesInScene(string sceneName)
    {
        for (int i = 0; i < SceneNames.Count; i++)
        {
            if (string.Equals(SceneNames[i], sceneName))
            {
                switch (i)
                {
                    // The only scene with two barns; at 9 stalls each it holds 18 horses in barns.
                    case BreedingPaddock:
                        return new List<string>() { "StallionsBarn1", "StallionsBarn2" };
                    case MaresWithFoalsPaddock:
                        return new List<string>() { "MaresWithFoalsBarn" };
                    case MountainPaddock:
                        return new List<string>() { "MountainBarn" };
                    case SeasidePaddock:
                        return new List<string>() { "SeasideBarn" };
                    case ForestPaddock:
						return new List<string>() { };
                    case IslandPaddock:
						return new List<string>() { };
                    case LovelyPaddock:
                        return new List<string>() { "LovelyBarn" };
                    case HomePaddock:
                        return new List<string>() { "Home" };
                    case VillagePaddock:
						return new List<string>() { };
                    case RiverPaddock:
						return new List<string>() { };
                    case CastlePaddock:
                        return new List<string> ();
                    case MaresAndStallionsBarnPaddock:
                        return new List<string>() { "MaresWithFoalsBarn" };
                    case RoundPenPaddock:
                        return new List<string> ();
                    case FeedingPaddock:
                        return new List<string> ();
                    case LungingPaddock:
                        return new List<string> ();
                    case HydrotherapyPaddock:
                        return new List<string> ();
                    case BeautyPaddock:
                        return new List<string> ();
                    case FunnyPaddock:
                        return new List<string> ();
                    case FlowersPaddock:
                        return new List<string> ();
                    case SunnyPaddock:
                        return new List<string> ();
                    case MeadowPaddock:
                        return new List<string> ();
                    case BigPaddock:
                        return new List<string> ();
                    case WashBayPaddock:
                        return new List<string> ();
                }
            }
        }

        return new List<string>();
    }

    /// <summary>
    /// Gives the capacity of one barn, not of the whole scene; IsSceneFull multiplies it by the
    /// number of barns. Unknown names and scenes without barns give 0.
    /// </summary>
    public static int NumStallsPerBarnInScene(string sceneName)
    {
        for (int i = 0; i < SceneNames.Count; i++)
        {
            if (string.Equals(SceneNames[i], sceneName))
            {
                switch (i)
                {
                    case BreedingPaddock:
                        return 9;
                    case MaresWithFoalsPaddock:
                        return 8;
                    case MountainPaddock:
                        return 9;
                    case SeasidePaddock:
                        return 9;
                    case ForestPaddock:
                        return 0;
                    case IslandPaddock:
                        return 0;
                    case LovelyPaddock:
                        return 10;
                    case HomePaddock:
                        return 1;
                    case VillagePaddock:
                        return 0;
                    case RiverPaddock:
                        return 0;
                    case CastlePaddock:
                        return 0;
                    case MaresAndStallionsBarnPaddock:
                        return 10;
                    case RoundPenPaddock:
                        return 0;
                    case FeedingPaddock:
                        return 0;
                    case LungingPaddock:
                        return 0;
                    case HydrotherapyPaddock:
                        return 0;
                    case BeautyPaddock:
                        return 0;
                    case FunnyPaddock:
                        return 0;
                    case FlowersPaddock:
                        return 0;
                    case SunnyPaddock:
                        return 0;
                    case MeadowPaddock:
                        return 0;
                    case BigPaddock:
                        return 0;
                    case WashBayPaddock:
                        return 0;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Mirrors BarnNamesInScene for paddocks. Most open scenes have a single paddock named
    /// "Paddock". Scenes that return an empty list hold horses only in barns, and unknown names
    /// also get an empty list.
    /// </summary>
    public static List<string> PaddockNamesInScene(string sceneName)
    {
        for (int i = 0; i < SceneNames.Count; i++)
        {
            if (string.Equals(SceneNames[i], sceneName))
            {
                switch(i)
                {
                    // These names are breeds rather than the generic "Paddock", and each one also
                    // forms the paddock half of a config key.
                    case BreedingPaddock:
                        return new List<string>() { "Appaloosas", "Arabians", "Hanoverians", "Mustangs", "Shires", "Thoroughbreds", "Zebras", "ShetlandPonies"}; 
                    case MaresWithFoalsPaddock:
						return new List<string>() {};
                    case MountainPaddock:
						return new List<string>() {};
                    case SeasidePaddock:
						return new List<string>() {};
                    case ForestPaddock:
						return new List<string>() {"Paddock"};
                    case IslandPaddock:
						return new List<string>() {"Paddock"};
                    case LovelyPaddock:
						return new List<string>() {};
                    case HomePaddock:
						return new List<string>() {};
                    case VillagePaddock:
						return new List<string>() {"Paddock"};
                    case RiverPaddock:
						return new List<string>() {"Paddock"};
                    case CastlePaddock:
						return new List<string>() {"Paddock"};
                    case MaresAndStallionsBarnPaddock:
                        return new List<string>() { };
                    case RoundPenPaddock:
                        return new List<string>() {"Paddock"};
                    case FeedingPaddock:
						return new List<string>() {"Paddock"};
                    // Three round paddocks of 1 place each, so this scene holds 3 horses.
                    case LungingPaddock:
						return new List<string>() { "RoundPaddock1", "RoundPaddock2", "RoundPaddock3"};
                    case HydrotherapyPaddock:
						return new List<string>() {"Paddock"};
                    case BeautyPaddock:
						return new List<string>() {"Paddock"};
                    case FunnyPaddock:
						return new List<string>() {"Paddock"};
                    case FlowersPaddock:
						return new List<string>() {"Paddock"};
                    case SunnyPaddock:
						return new List<string>() {"Paddock"};
                    case MeadowPaddock:
						return new List<string>() {"Paddock"};
                    case BigPaddock:
						return new List<string>() {"Paddock"};
                    case WashBayPaddock:
						return new List<string>() {"Paddock"};
                }
            }
        }

        return new List<string>();
    }

    /// <summary>
    /// Horse places per paddock, applied to every paddock in the scene. For example,
    /// BreedingPaddock with 8 paddocks gives 80 places.
    /// </summary>
    public static int NumPlacesPerPaddockInScene(string sceneName)
    {
        for (int i = 0; i < SceneNames.Count; i++)
        {
            if (string.Equals(SceneNames[i], sceneName))
            {
                switch (i)
                {
                    case BreedingPaddock:
                        return 10;
                    case MaresWithFoalsPaddock:
                        // Scenes without paddocks return 0 here, so paddocks add nothing to their
                        // capacity.
                        return 0;
                    case MountainPaddock:
                        return 0;
                    case SeasidePaddock:
                        return 0;
                    case ForestPaddock:
                        return 10;
                    case IslandPaddock:
                        return 10;
                    case LovelyPaddock:
                        return 0;
                    case HomePaddock:
                        return 0;
                    case VillagePaddock:
                        return 10;
                    case RiverPaddock:
                        return 10;
                    case CastlePaddock:
                        return 10;
                    case MaresAndStallionsBarnPaddock:
                        return 0;
                    case RoundPenPaddock:
                        return 1;
                    case FeedingPaddock:
                        return 8;
                    case LungingPaddock:
                        return 1;
                    case HydrotherapyPaddock:
                        return 1;
                    case BeautyPaddock:
                        return 8;
                    case FunnyPaddock:
                        return 8;
                    case FlowersPaddock:
                        return 10;
                    case SunnyPaddock:
                        return 10;
                    case MeadowPaddock:
                        return 10;
                    case BigPaddock:
                        // BigPaddock has a single paddock, so its whole capacity is 300.
                        return 300;
                    case WashBayPaddock:
                        return 8;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Reads the saved place config for each barn and keeps the barn only while its stored animal
    /// count is strictly below the per-barn stall limit. Example: in BreedingPaddock a barn with 8
    /// names (limit 9) is listed, and one with 9 is not. Scenes without barns return an empty list
    /// without loading anything.
    /// </summary>
    public static List<string> BarnsWithSpaceAvailableToAddHorse(string sceneName)
    {
        List<string> barns = new List<string>();
        foreach (string barnName in BarnNamesInScene(sceneName))
        { 
            SceneConfig sceneConfig = SpritePackages.LoadPlaceConfig(sceneName, barnName);
            int numAnimalsInBarn = sceneConfig.sceneAnimalNames.Length;
            int maxAnimalsForBarn = NumStallsPerBarnInScene(sceneName);
            if (maxAnimalsForBarn > numAnimalsInBarn)
            {
                barns.Add(barnName);
            }
        }

        return barns;
    }

    /// <summary>
    /// Applies the same test as for barns, against NumPlacesPerPaddockInScene. For example, a
    /// lunging round paddock holding 1 horse is already at its limit of 1 and is left out.
    /// </summary>
    public static List<string> PaddocksWithSpaceAvailableToAddHorse(string sceneName)
    {
        List<string> paddocks = new List<string>();
        foreach (string paddockName in PaddockNamesInScene(sceneName))
        { 
            SceneConfig sceneConfig = SpritePackages.LoadPlaceConfig(sceneName, paddockName);
            int numAnimalsInPaddock = sceneConfig.sceneAnimalNames.Length;
            int maxAnimalsForPaddock = NumPlacesPerPaddockInScene(sceneName);
            if (maxAnimalsForPaddock > numAnimalsInPaddock)
            {
                paddocks.Add(paddockName);
            }
        }

        return paddocks;
    }

    /// <summary>
    /// Queries every scene in SceneNames order and keeps only those with at least one free place.
    /// The scene names are unique, so Add never meets a duplicate key. A scene with nothing free is
    /// left out rather than mapped to an empty list.
    /// </summary>
    public static Dictionary<string, List<string>> ScenesAndPlacesAvailableToMoveHorse(Gender gender, bool isBreedingMature)
    {
        Dictionary<string, List<string>> availableScenesAndPlaces = new Dictionary<string,List<string>>();
        foreach (string sceneName in SceneNames)
        {
            List<string> places = PlacesAvailableToMoveHorse(sceneName, gender, isBreedingMature);
            if (places.Count > 0)
            {
                availableScenesAndPlaces.Add(sceneName, places);
            }
        }

        return availableScenesAndPlaces;
    }

    /// <summary>
    /// Decides by scene first, then by horse. BreedingPaddock takes only breeding-mature horses:
    /// mares go to its breed paddocks, and every other gender goes to its stallion barns.
    /// MaresWithFoalsPaddock never takes a horse. Any other scene offers its free paddocks first,
    /// then its free barns.
    /// </summary>
    public static List<string> PlacesAvailableToMoveHorse(string sceneName, Gender gender, bool isBreedingMature)
    {
        if (string.Equals("BreedingPaddock", sceneName))
        {
            // Cannot move a breeding holder to the breeding paddock
            // only in paddocks and then only if mature
            if (isBreedingMature)
            {
                // Female
                if (gender == Gender.Female)
                {
                    // Check for space in paddocks
                    List<string> availablePlaces = PaddocksWithSpaceAvailableToAddHorse(sceneName);
                    if (availablePlaces.Count > 0)
                    {
                        return availablePlaces;
                    }
                }
                else
                {
                    // Male
                    // Check for space in barns
                    List<string> availablePlaces = BarnsWithSpaceAvailableToAddHorse(sceneName);
                    if (availablePlaces.Count > 0)
                    {
                        return availablePlaces;
                    }
                }
            }
        }
		else if (!string.Equals("MaresWithFoalsPaddock", sceneName))
        {
            // Cannot move a horse into the mares and foals paddock in this version
            List<string> availablePlaces = new List<string>();

            // Check for space in paddocks
            List<string> paddockPlacesAvailable = PaddocksWithSpaceAvailableToAddHorse(sceneName);
            if (paddockPlacesAvailable.Count > 0)
            {
                availablePlaces.AddRange(paddockPlacesAvailable);
            }

            // Check for space in barns
            List<string> barnsPlacesAvailable = BarnsWithSpaceAvailableToAddHorse(sceneName);
            if (barnsPlacesAvailable.Count > 0)
            {
                availablePlaces.AddRange(barnsPlacesAvailable);
            }

            if (availablePlaces.Count > 0)
            {
                return availablePlaces;
            }
        }

        // Reached when nothing fits, including an immature horse for BreedingPaddock and every
        // call for MaresWithFoalsPaddock.
        return new List<string>();
    }

    /// <summary>
    /// Loads only each barn's config, keyed as "Scene.Barn" (for example
    /// "BreedingPaddock.StallionsBarn1"), and gathers animal names in first-seen order. A missing
    /// config or name array is skipped, and a horse listed in two barns appears once.
    /// </summary>
    public static List<string> AnimalNamesInSceneBarns(string sceneName)
    {
        List<string> animalNamesList = new List<string>();
        foreach (string barnName in BarnNamesInScene(sceneName))
        {
            // don't load assets, just load config
            SceneConfig sceneConfig = SpritePackages.LoadSceneConfig(sceneName + "." + barnName);
            if (sceneConfig != null)
            {
                if (sceneConfig.sceneAnimalNames != null)
                {
                    foreach (string name in sceneConfig.sceneAnimalNames)
                    {
                        if (!animalNamesList.Contains(name))
                        {
                            animalNamesList.Add(name);
                        }
                    }
                }
            }
        }

        return animalNamesList;
    }	

    /// <summary>
    /// Paddock counterpart of AnimalNamesInSceneBarns, with keys such as
    /// "BreedingPaddock.Arabians".
    /// </summary>
    public static List<string> AnimalNamesInScenePaddocks(string sceneName)
    {
        List<string> animalNamesList = new List<string>();
        foreach (string paddockName in PaddockNamesInScene(sceneName))
        { 
            // don't load assets, just load config
            SceneConfig sceneConfig = SpritePackages.LoadSceneConfig(sceneName + "." + paddockName);
            if (sceneConfig != null)
            {
                if (sceneConfig.sceneAnimalNames != null)
                {
                    foreach(string name in sceneConfig.sceneAnimalNames)
                    {
                        if (!animalNamesList.Contains(name))
                        {
                            animalNamesList.Add(name);
                        }
                    }
                }
            }
        }

        return animalNamesList;
    }	

	/// <summary>
	/// Merges three sources in order: the scene-level config loaded under the bare scene name, then
	/// the barns, then the paddocks. Duplicates are dropped by a linear Contains check, so a horse
	/// named in several sources is counted once and keeps its first position.
	/// </summary>
	public static List<string> AnimalNamesInSceneBarnsAndPaddocks(string sceneName){
		List<string> animalNamesList = new List<string>();
		
		// don't load assets, just load config
		SceneConfig sceneConfig = SpritePackages.LoadSceneConfig(sceneName);
		if (sceneConfig != null)
		{
			if (sceneConfig.sceneAnimalNames != null)
			{
				foreach(string name in sceneConfig.sceneAnimalNames)
				{
					if (!animalNamesList.Contains(name))
					{
						animalNamesList.Add(name);
					}
				}
			}
		}
		
		
		List<string> animalNamesInBarns = AnimalNamesInSceneBarns(sceneName);
		foreach (string name in animalNamesInBarns)
		{
			if (!animalNamesList.Contains(name))
			{
				animalNamesList.Add(name);
			}
		}
		
		List<string> animalNamesInPaddocks = AnimalNamesInScenePaddocks(sceneName);
		foreach (string name in animalNamesInPaddocks)
		{
			if (!animalNamesList.Contains(name))
			{
				animalNamesList.Add(name);
			}
		}
		
		return animalNamesList;
		
	}
	
    /// <summary>
    /// Capacity is stalls per barn times the number of barns plus places per paddock times the
    /// number of paddocks; for BreedingPaddock that is 2 × 9 + 8 × 10 = 98. The head count also
    /// includes names from the scene-level config.
    /// </summary>
    public static bool IsSceneFull(string sceneName)
    {
		int numHorsesInScene = AnimalNamesInSceneBarnsAndPaddocks(sceneName).Count;
		
        int maxHorsesInScene = 0;
		
        foreach (string barnName in BarnNamesInScene(sceneName))
        {
			maxHorsesInScene += NumStallsPerBarnInScene(sceneName);
        }
		
        foreach (string paddockName in PaddockNamesInScene(sceneName))
        {
			maxHorsesInScene += NumPlacesPerPaddockInScene(sceneName);
        }       
					
        // Uses >= so a scene at exactly its capacity counts as full. A scene with no barns or
        // paddocks, or an unknown name, has capacity 0 and therefore always reports full.
        return numHorsesInScene >= maxHorsesInScene;
    }

    /// <summary>
    /// Returns false for every name.
    /// </summary>
    public static bool IsSceneLocked(string sceneName)
    {
        return false;
    }
}
