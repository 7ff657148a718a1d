using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/**
 * Load and create animals and herd
 */
public class HerdFactory : MonoBehaviour
{
    public static Vector3 Test = new Vector3(0, 0, 0);

    public static float EVENT_BROADCAST_MAX_DISTANCE = 40;
    public static float FOOD_TREE_FOOD_FALL_DISTANCE = 6;

    public static Vector3 horsesHerdCenter = new Vector3(500f, 0, 500f);
    public static Vector3 wolvesHerdCenter = new Vector3(600f, 0, 500f);
    public static Vector3 humansHerdCenter = new Vector3(400f, 0, 500f);

	public static List<GameObject> herd = new List<GameObject>();
    public static bool herdCreated = false;

    void Start()
    {
        // Find the position of the herd centers
        horsesHerdCenter = transform.FindChild("Horses").position;
        // Each centre's height is snapped to the terrain under its child transform.
        horsesHerdCenter.y = TerrainSensoryData.SampleHeight(horsesHerdCenter);

        wolvesHerdCenter = transform.FindChild("Wolves").position;
        wolvesHerdCenter.y = TerrainSensoryData.SampleHeight(wolvesHerdCenter);

        humansHerdCenter = transform.FindChild("Humans").position;
        humansHerdCenter.y = TerrainSensoryData.SampleHeight(humansHerdCenter);
    }

    /**
	 * Destroy all animals in the herd
	 */
    public static void DestroyHerd()
    {
        // An exception is only logged. If one is thrown mid-loop, the list is not cleared.
        try
        {
            if (herd != null)
            {
                foreach (var animal in herd)
                {
                    AnimalFactory.DestroyAnimal(animal);
                }
                herd.Clear();
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    /**
	 * Create the herd
	 */
    public void CreateHerd()
    {
        // Load the built-in animals
        List<string> names = GameController.mainGameController.GameAnimals;
        StartCoroutine(CreateHerd(names));
    }

    public IEnumerator CreateHerd(List<string> names)
    {
        // This stays false until all phases below finish: animals, tack and riders, leaders, and
        // run-away goals.
        herdCreated = false;

        // Create the herd
        herd = new List<GameObject>();

        // Create the animals and the components in the scene
        foreach (var name in names)
        {
            Debug.Log(name);
            AddAnimal(name);
            yield return null;
        }

        yield return null;

        // Load the ammunition and other items
        foreach (var name in names)
        {
            string riderName = null;
            if (GameController.mainGameController != null && GameController.mainGameController.AnimalRiderDictionary != null && GameController.mainGameController.AnimalRiderDictionary.ContainsKey(name))
            {
                 riderName = GameController.mainGameController.AnimalRiderDictionary[name];
            }
            
            bool hasAmmunition = GameController.mainGameController != null && GameController.mainGameController.AnimalsWithAmmunition != null && GameController.mainGameController.AnimalsWithAmmunition.Contains(name);

            // Build the items
            if (hasAmmunition)
            {
                // Get the game parameters
                GameParameters gameParameters = NavigationController.GameParams;

                // Check whether the rider will only wear a hat
                bool helmetNotHat = true;

                if (!string.IsNullOrEmpty(riderName))
                {
                    Pedigree riderPedigree = SpritePackages.LoadAnimalPedigree(riderName);

                    // This is a cowboy, don't wear a helmet
                    if (riderPedigree.animalBreed == AnimalBreeds.Cowboy && !string.IsNullOrEmpty(gameParameters.SelectedHatName))
                    {
                        helmetNotHat = false;
                    }

                    // There is a hat but no helmet, wear the hat
                    else if (string.IsNullOrEmpty(gameParameters.SelectedHelmetName) && !string.IsNullOrEmpty(gameParameters.SelectedHatName))
                    {
                        helmetNotHat = false;   
                    }
                }

                // Make the animal and tack
                IEnumerator ammunitionAndMount = AmmunitionAndMountHerdAnimal(
                        name, 
                        riderName,
                        helmetNotHat ? gameParameters.SelectedHelmetName : gameParameters.SelectedHatName, 
                        !string.IsNullOrEmpty(gameParameters.SelectedBridleName) ? gameParameters.SelectedBridleName : gameParameters.SelectedHalterName,
                        gameParameters.SelectedSaddleName,
                        gameParameters.SelectedBootsName);
                // The nested enumerator is stepped by hand, so the tack for each animal finishes
                // within this coroutine before the next name is handled.
                while (ammunitionAndMount.MoveNext())
                {
                    yield return null;
                }
            }
            yield return null;
        }

        // Make all the animals of the different types follow a leader
        foreach (AnimalTypes type in Enum.GetValues(typeof(AnimalTypes)))
        {
            string herdLeaderName = SpritePackages.GetHerdLeaderName(type);
            MakeHerdLeader(type, herdLeaderName);
            yield return null;
        }

        yield return null;

        // Animals should run away from others
        CreateRunAwayGoals();

        yield return null;

        herdCreated = true;
    }

    private static float DefaultRadiusForHerdOfType(AnimalTypes type)
    {
        switch (type)
        {
            case AnimalTypes.Wolf:
                return 25; 
            case AnimalTypes.Human:
                return 15; 
            default:
                return 100f;
        }
    }

    /**
	 * Get the radius of a herd: the larger, the more animals
	 */
    private static float RadiusForHerdOfType(AnimalTypes type)
    {
        float defaultRadius = DefaultRadiusForHerdOfType(type);
        float herdRadius = defaultRadius;
        if (herd.Count > 2)
        {
            // The radius grows with the square root of the whole herd count above two, counting
            // every type. For example, a wolf radius of 25 with 6 animals gives 25 * sqrt(4) = 50.
            herdRadius = defaultRadius * Mathf.Sqrt(herd.Count - 2);
        }
        return herdRadius;
    }

    /**
	 * Load an animal
     * @param name Name of animal
	 */
    public static GameObject AddAnimal(string name)
    {
        Pedigree pedigree = SpritePackages.LoadAnimalPedigree(name);
        if (pedigree == null)
        {
            Debug.Log("No pedigree for animal " + name);
            return null;
        }
        
        Vector3 herdCenter;
        switch (pedigree.animalType)
        {
            case AnimalTypes.Wolf:
                herdCenter = wolvesHerdCenter;
                break;
            case AnimalTypes.Human:
                herdCenter = humansHerdCenter;
                break;
            default:
                herdCenter = horsesHerdCenter;
                break;
        }

        // Animals are placed within three quarters of the default radius. For a wolf that is 25 *
        // 0.75 = 18.75, so each axis offset falls within about ±9.4 of the centre.
        float defaultRadius = DefaultRadiusForHerdOfType(pedigree.animalType) * 0.75f;
        return AddAnimal(name, pedigree.animalType, herdCenter, defaultRadius);
    }


    /**
	 * Add an animal to the herd
     * @param name Name of animal
     * @param animalType Animal type
     * @param herdCenter Center of the herd
     * @param herdRadius Radius of the herd
	 */
    public static GameObject AddAnimal(string name, AnimalTypes animalType, Vector3 herdCenter, float herdRadius)
    {
        // Instantiate the horse model
        GameObject gameObject = AnimalFactory.LoadAnimal(name, false, false);

        // Find the position
        Vector3 animalPosition = new Vector3(herdCenter.x, herdCenter.y, herdCenter.z);

        // Try to find a random position so that the animal does not intersect a structure
        bool positionFound = false;
        const int maxFindPositionAttempts = 600;
        for (int i = 0; i < maxFindPositionAttempts; i += 1)
        {
            positionFound = true;

            // Animal position is randomized around the herd center
            animalPosition = new Vector3(
                                herdCenter.x + (UnityEngine.Random.value - 0.5f) * herdRadius,
                                herdCenter.y,
                                herdCenter.z + (UnityEngine.Random.value - 0.5f) * herdRadius);

            // The height is taken from the terrain before the overlap test, so the sphere sits at
            // ground level and the terrain itself is among the hits.
            animalPosition = new Vector3(animalPosition.x, TerrainSensoryData.SampleHeight(animalPosition), animalPosition.z);

            // Intersects a building
            Collider[] colliders = Physics.OverlapSphere(animalPosition, 5);
            foreach (Collider collider in colliders)
            {
                // Terrain and floor colliders are ignored. Any other collider within 5 units
                // rejects the spot and a new one is tried.
                if (string.Equals(collider.gameObject.tag, "Terrain") || string.Equals(collider.gameObject.tag, "Floor"))
                {
                    continue;
                }

                positionFound = false;
                break;
            }

            if (positionFound)
            {
                break;
            }
        }
        // After 600 failed tries the last random spot is used anyway, and only a warning is
        // logged.
        if (!positionFound)
        {
            Debug.Log("WARNING: No position found for animal in herd");
        }

        // Set the position
        gameObject.transform.position = animalPosition;
        gameObject.transform.rotation = Quaternion.Euler(0, UnityEngine.Random.value * 360F, 0);

        // Get the animal component
        AnimalBehavior animalBehavior = (AnimalBehavior)gameObject.GetComponent("AnimalBehavior");

        // The animals are aware of the other members of the herd
        animalBehavior.animal.sensoryInput.herd = herd;

        // Also the animals are aware of the food in the world
        FoodField foodField = Terrain.activeTerrain.GetComponent<FoodField>();
        if (foodField != null)
        {
            if (animalType == AnimalTypes.Horse)
            {
                // Horses should be attracted to hay
                animalBehavior.animal.sensoryInput.foodItems = foodField.foodItems;

                // Horses should also be attracted to other horses
                FoodItem foodItem = gameObject.AddComponent<FoodItem>();
                foodItem.type = FoodItemTypes.Horse;
            }

            // Wolves should also be attracted to other members of the herd
            else if (animalType == AnimalTypes.Wolf)
            {
                // Wolves get the shared herd list itself, so animals added later are also seen as
                // food.
                animalBehavior.animal.sensoryInput.foodItems = herd;
            }
        }
            
        // Add the animal to the herd
        herd.Add(gameObject);

        // Animals should run away from other members of the hers
        CreateRunAwayGoals();

        // Broadcast action events to tell other animals how to react
        animalBehavior.AnimalActionFinished += new AnimalBehavior.AnimalActionFinishedHandler(AnyAnimalDidAction);

        return gameObject;
    }

    /**
	 * Broadcast any animal action event to the whole herd so that other animals can react
	 */
    public static void AnyAnimalDidAction(AnimalActionEventArgs args)
    {
        // Broadcast action events to other animals in the herd
        foreach (var herdAnimal in herd)
        {
            // The sender is skipped by name, so any other animal with the same name gets no event
            // either. Only animals closer than 40 units react.
            if (!string.Equals(herdAnimal.name, args.animal.Name)
                && Vector3.Distance(herdAnimal.transform.position, args.animal.GetPosition()) < EVENT_BROADCAST_MAX_DISTANCE)
            {
                AnimalBehavior herdAnimalBehavior = herdAnimal.GetComponent<AnimalBehavior>();
                if (herdAnimalBehavior != null)
                {
                    herdAnimalBehavior.OtherAnimalDidAction(args);
                }
            }
        }

        // Interact with the field
        if (args.actionType == ActionTypes.Kick || args.actionType == ActionTypes.Jumping)
        {
            // Only kicks and jumps within 6 units of a tree drop its fruit.
            FoodField foodField = Terrain.activeTerrain.GetComponent<FoodField>();
            if (foodField != null)
            {
                // Check whether the animal is close to any of the trees
                foreach (var food in foodField.trees)
                {
                    float distance = Vector3.Distance(food.transform.position, args.animal.GetPosition());
                    if (distance < FOOD_TREE_FOOD_FALL_DISTANCE)
                    {
                        // Make the food fall
                        foreach (Transform child in food.transform)
                        {
                            GameObject item = child.gameObject;
                            FoodItem foodItem = item.GetComponent<FoodItem>();
                            if (foodItem != null)
                            {
                                // Fruit is placed 0.1 above the sampled terrain height and then
                                // becomes available as food.
                                child.transform.position = new Vector3(child.transform.position.x, TerrainSensoryData.SampleHeight(child.transform.position) + 0.1f, child.transform.position.z);
                                foodField.foodItems.Add(item);
                            }
                        }
                    }
                }
            }
        }

        // Check for collisions
        if (GameController.mainGameController != null)
        {
            GameController.mainGameController.AnimalDidAction(args);
        }
    }
        
    /**
	 * Delete an animal from the herd
	 */
    public void DeleteAnimal(string nameToDelete)
    {
        List<string> names = SpritePackages.AnimalNames;
        GameObject gameObjectToDelete = null;
        for (int i = 0; i < herd.Count; i += 1)
        {
            GameObject gameObject = herd[i];
            if (string.Equals(gameObject.name, nameToDelete))
            {
                gameObjectToDelete = gameObject;
                // Only the first animal with a matching name is removed from the list.
                herd.RemoveAt(i);
                break;
            }
        }

        // Select another one and delete
        if (names.Count > 0)
        {
            // Selection moves to the first known animal before the deleted object is destroyed.
            SelectAnimalAsync(names[0], this, false);
        }

        if (gameObjectToDelete != null)
        {
            UnityEngine.Object.DestroyObject(gameObjectToDelete);
            gameObjectToDelete = null;
        }

        // Delete custom animal
        SpritePackages.DeleteDirectoryRecursive(Paths.PathToCustomAnimal(nameToDelete));
    }

    /**
	 * Select an animal asynchronously
     * @param selected Animal to select
	 */
    public static void SelectAnimalAsync(
        string selectedAnimalName, 
        MonoBehaviour thisScript,
        bool makeControlsMinimizable)
    {
        thisScript.StartCoroutine(SelectAnimal(selectedAnimalName, makeControlsMinimizable));
    }

    public static IEnumerator SelectAnimal(string selectedAnimalName, bool makeControlsMinimizable)
    {
        Pedigree pedigree = SpritePackages.LoadAnimalPedigree(selectedAnimalName);
        if (pedigree == null)
        {
            Debug.Log("Cannot select " + selectedAnimalName + " because it does not exist");

            yield return null;
            yield break;
        }

        NavigationController.GameParams.SelectedAnimalName = selectedAnimalName;

        AnimalTypes selectedAnimalType = pedigree.animalType;

        yield return null;

        // This should select the animal only
        foreach (var obj in herd)
        {
            AnimalBehavior animalBehavior = (AnimalBehavior)obj.GetComponent("AnimalBehavior");
            if (obj.name.Equals(selectedAnimalName))
            {
                animalBehavior.AddControlsScript(makeControlsMinimizable);
                animalBehavior.animal.backgroundAnimal = false;

                yield return null;

                // Make the camera follow the horse
                ZoomAndPanScene zoomScript = (ZoomAndPanScene)Camera.main.GetComponent("ZoomAndPanScene");
                if (zoomScript != null && zoomScript.currentTarget != obj.transform)
                {
                    zoomScript.setTarget(obj.transform);

                    // Outside jumping, cross-country, free jumping and dressage games, the camera
                    // distance is capped at 12.
                    if (NavigationController.GameParams.SelectedGameType != GameTypes.Jumping &&
                        NavigationController.GameParams.SelectedGameType != GameTypes.CrossCountry &&
                        NavigationController.GameParams.SelectedGameType != GameTypes.FreeJumping &&
                        NavigationController.GameParams.SelectedGameType != GameTypes.Dressage &&
                        zoomScript.currentCameraPreset.distance > 12)
                    {
                        zoomScript.currentCameraPreset.distance = 12;
                    }
                }

                yield return null;
            }
            else
            {
                animalBehavior.animal.backgroundAnimal = true;
                animalBehavior.RemoveControlsScript();
            }

            yield return null;
        }

        // Make the animal the leader of the herd
        MakeHerdLeader(selectedAnimalType, selectedAnimalName);

        yield return null;
    }

    /**
	 * Make animal the leader of the herd so that the rest of the members follow it
	 */
    public static void MakeHerdLeader(AnimalTypes type, string herdLeaderName)
    {    
        // Mark as the leader of the type
        SpritePackages.SetHerdLeaderName(herdLeaderName, type);

        // Get the game object
        GameObject herdLeaderGameObject = GetHerdAnimalGameObject(herdLeaderName);
        if (herdLeaderGameObject == null)
        {
            Debug.LogWarning("Herd leader with name " + herdLeaderName + " of type " + type + " is null");
        }

        float herdRadius = RadiusForHerdOfType(type);
        foreach (var animalGameObject in GetHerdAnimalsOfType(type))
        {
            AnimalBehavior animalBehavior = (AnimalBehavior)animalGameObject.GetComponent("AnimalBehavior");

            // If the leader is not in the herd, no animal of this type follows anyone.
            if (animalGameObject.name.Equals(herdLeaderName) || herdLeaderGameObject == null)
            {
                animalBehavior.animal.followGoal = null;
            }
            else
            {
                animalBehavior.animal.followGoal = new FollowGoal(herdLeaderGameObject);
                // The minimum distance is between 10 and 10 + radius / 4. A radius of 100 gives 10
                // to 35. The side offset lies in [-5, 5].
                animalBehavior.animal.followGoal.minDistance = 10 + UnityEngine.Random.value * herdRadius / 4;
                animalBehavior.animal.followGoal.maxDistance = herdRadius;
                animalBehavior.animal.followGoal.sideOffset = 5 - 10 * UnityEngine.Random.value;
            }
        }
    }

    /*
	 * Dismount all the animals
	 */
    public static IEnumerator DismountAllHerdAnimals(MonoBehaviour parentScript)
    {
        // Capture animals to enumerate over. This is so that if an element is removed from the original herd object, the enumeration in this loop does not throw an exception
        List<GameObject> animals = new List<GameObject>();
        animals.AddRange(herd);

        for (int i = 0; i < animals.Count; i += 1)
        {
            GameObject animalGameObject = animals[i];
            AnimalBehavior animalBehavior = animalGameObject.GetComponent<AnimalBehavior>();
            if (animalBehavior.animal.IsMounted)
            {
                string animalName = animalGameObject.name;
                // Animals are dismounted one after another, each waiting for the previous one to
                // finish.
                yield return parentScript.StartCoroutine(DismountHerdAnimal(animalName));
            }
        }

        yield return null;
    }

    /**
	 * Add ammunition, mount, weapon to an animal
	 */
	public static IEnumerator AmmunitionAndMountHerdAnimal(string animalName, string riderName, string helmetOrHatName, string bridleOrHalterName, string saddleName, string bootsName)
    {
        GameObject animalGameObject = GetHerdAnimalGameObject (animalName);
        Pedigree animalPedigree = animalGameObject.GetComponent<AnimalInfoComponent>().pedigree;

        // Load and apply boots
        GameObject bootsGameObject = AmmunitionFactory.LoadAmmunitionItem(bootsName, false, animalPedigree.animalBreed);
        if (bootsGameObject != null)
        {
            AmmunitionFactory.BootsAnimal(animalGameObject, bootsGameObject);
        }
        yield return null;

        // Load and apply bridle
        AmmunitionInfo bridleOrHalterAmmunitionInfo = SpritePackages.LoadAmmunitionInfo(bridleOrHalterName);
        if (bridleOrHalterAmmunitionInfo != null)
        {
            GameObject bridleOrHalterGameObject = AmmunitionFactory.LoadAmmunitionItem(bridleOrHalterName, false, animalPedigree.animalBreed);
            if (bridleOrHalterGameObject != null)
            {
                if (bridleOrHalterAmmunitionInfo.AmmunitionItemType == AmmunitionItemTypes.Bridle)
                {
                    AmmunitionFactory.BridleAnimal(animalGameObject, bridleOrHalterGameObject);

                    yield return null;

                    // Reins are loaded from the bridle's ammunition type and model number. They
                    // are attached only if the bridle texture loads.
                    GameObject reinsGameObject = AmmunitionFactory.LoadAmmunitionItem(bridleOrHalterAmmunitionInfo.AmmunitionType, AmmunitionItemTypes.Reins, bridleOrHalterAmmunitionInfo.ModelNumber, animalPedigree.animalBreed);
                    if (reinsGameObject != null)
                    {
                        bool isCustomTexture;
                        Texture2D bridleTexture = AmmunitionFactory.LoadTextureAmmunition(bridleOrHalterAmmunitionInfo, false, out isCustomTexture);
                        if (bridleTexture != null)
                        {
                            AmmunitionFactory.ApplyTextureToAmmunitionItem(bridleTexture, reinsGameObject);
                            AmmunitionFactory.AddReinsToBridle(bridleOrHalterGameObject, reinsGameObject);
                        }
                    }

                   yield return null;
                }
                else
                {
                    AmmunitionFactory.HalterAnimal(animalGameObject, bridleOrHalterGameObject);
                    yield return null;
                }
            }
        }

        // Load and apply saddle
        GameObject saddleGameObject = AmmunitionFactory.LoadAmmunitionItem(saddleName, false, animalPedigree.animalBreed);
        if (saddleGameObject != null)
        {
            AmmunitionFactory.SaddleAnimal(animalGameObject, saddleGameObject);
        }
        yield return null;

        // Load and apply helmet to rider if one is selected
        if (!string.IsNullOrEmpty(riderName))
        {
            // A new rider object is created each time, not taken from the herd.
            GameObject riderGameObject = AnimalFactory.LoadAnimal(riderName, false, false);
            Pedigree riderPedigree = riderGameObject != null ? riderGameObject.GetComponent<AnimalInfoComponent>().pedigree : null;
            yield return null;

            if (riderGameObject != null)
            {
                GameObject helmetGameObject = AmmunitionFactory.LoadAmmunitionItem(helmetOrHatName, false, riderPedigree.animalBreed);
                if (helmetGameObject != null)
                {
                    AmmunitionFactory.HelmetRider(riderGameObject, helmetGameObject);
                }
                yield return null;

                // Mount animal
                AmmunitionFactory.MountAnimal(animalGameObject, saddleGameObject, riderGameObject);
            }
        }

        yield return null;

        Debug.Log ("AmmunitionAndMountHerdAnimal complete");
    }

    /**
	 * Dismount an animal
	 */
    public static IEnumerator DismountHerdAnimal(string animalName)
    {
        GameObject animalGameObject = GetHerdAnimalGameObject (animalName);

        yield return null;

        Animal animal = animalGameObject.GetComponent<AnimalBehavior>().animal;

        yield return null;

        if (animal.IsMounted)
        {
            AmmunitionFactory.DismountAnimal(animalGameObject);

            yield return null;
        }

        AmmunitionFactory.UnSaddleAnimal(animalGameObject);

        yield return null;

        AmmunitionFactory.UnBridleAnimal(animalGameObject);

        yield return null;

        AmmunitionFactory.UnBootsAnimal(animalGameObject);

        yield return null;
    }

    /**
	 * Animals should run away from others
	 */
    public static void CreateRunAwayGoals()
    {
        List<GameObject> wolves = GetHerdAnimalsOfType(AnimalTypes.Wolf);
        List<GameObject> horses = GetHerdAnimalsOfType(AnimalTypes.Horse);

        foreach (var animalGameObject in horses)
        {
            RunAwayGoal runAwayGoal = new RunAwayGoal(wolves);
            // The side offset lies in [-2.5, 2.5]. Only the horse leader gets a minimum distance
            // of 18.
            runAwayGoal.sideOffset = 2.5f - 5 * UnityEngine.Random.value;

            // The herd leader should pull away
            if (string.Equals(animalGameObject.name, SpritePackages.GetHerdLeaderName(AnimalTypes.Horse)))
            {
                runAwayGoal.minDistance = 18;
            }

            AnimalBehavior animalBehavior = animalGameObject.GetComponent<AnimalBehavior>();
            animalBehavior.animal.runAwayGoal = runAwayGoal;
        }
    }
    /*
	 * Get the selected animal
	 */
    public static GameObject GetSelectedAnimal()
    {
        return GetHerdAnimalGameObject(NavigationController.GameParams.SelectedAnimalName);
    }

    /*
	 * Get the animals with a certain type
	 */
    public static List<GameObject> GetHerdAnimalsOfType(AnimalTypes type)
    {
        List<GameObject> animals = new List<GameObject>();
        foreach (var gameObject in herd)
        {
            // The type is read from the tag, so this depends on the tag equalling the type name.
            // Destroyed objects test as false and are skipped.
            if (gameObject && gameObject.tag == type.ToString())
            {
                animals.Add(gameObject);
            }
        }
        return animals;
    }

    /*
	 * Get the the animal game ojbect for a given name
	 */
    public static GameObject GetHerdAnimalGameObject(string name)
    {
        foreach (var gameObject in herd)
        {
            if (gameObject != null && string.Equals(gameObject.name, name))
            {
                return gameObject;
            }
        }
        return null;
    }

    /*
	 * Get the the animal for a given name
	 */
    public static Animal GetHerdAnimal(string name)
    {
        GameObject gameObject = GetHerdAnimalGameObject(name);
        if (gameObject == null)
        {
            return null;
        }
        return gameObject.GetComponent<AnimalBehavior>().animal;
    }

    /**
	 * Debug animal information
	 */
    public static void PrintHerdInfo()
    {
        Debug.Log("Herd");
        foreach (var gameObject in herd)
        {
            AnimalBehavior animalBehavior = gameObject.GetComponent<AnimalBehavior>();
            Animal animal = animalBehavior.animal;
            ControlsScript controlsScript = animalBehavior.GetControlsScript();
            Debug.Log(
                gameObject.name +
                " controls = " + controlsScript + 
                " background animal = " + animal.backgroundAnimal + 
                " follow = " + animal.followGoal);
        }
    }

    /**
	 * Persist the number of horses loaded
	 */
    public static int NumberOfAnimalsLoadedSuccessfully
    {
        get
        {
            // PlayerPrefs returns 0 when the key has never been set.
            return PlayerPrefs.GetInt("NumberOfAnimalsLoadedSuccessfully");
        }
        set
        {
            PlayerPrefs.SetInt("NumberOfAnimalsLoadedSuccessfully", value);
        }
    }

    /// <summary>
    /// The value is stored as 1 or 0, since PlayerPrefs holds no booleans.
    /// </summary>
    public static bool CrashedOnLoad
    {
        get
        {
            return PlayerPrefs.GetInt("CrashedOnLoad") > 0;
        }
        set
        {
            PlayerPrefs.SetInt("CrashedOnLoad", value ? 1 : 0);
        }
    }

    /*
	 * Determine whether all the animals are loaded
	 */
    public static bool AllAnimalsLoaded
    {
        get
        {
            // This compares only counts, not names.
            return herd.Count >= SpritePackages.AnimalNames.Count;
        }
    }

    /**
	 * Check whether a stallion exists in the herd
	 */
    public static bool StallionForBreedingExistsInHerd
    {
        get
        {
            foreach (var gameObject in herd)
            {
                Animal animal = gameObject.GetComponent<AnimalBehavior>().animal;
                if (animal.IsBreedingMature && animal.IsAdultMale)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /**
	 * Check whether a mare exists in the herd
	 */
    public static bool MareForBreedingExistsInHerd
    {
        get
        {
            foreach (var gameObject in herd)
            {
                Animal animal = gameObject.GetComponent<AnimalBehavior>().animal;
                if (animal.IsBreedingMature && animal.IsAdultFemale)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
