/*
 * Supplies the built-in game content: animal types and breeds, per-breed model scaling and speed
 * coefficients, and the lists of scenes, ammunition, terrain assets, course designs, fence sets
 * and decorations. Most lists come from text assets loaded through Unity's Resources at paths
 * given by Paths. ReadLinesAtPath turns a comma-separated file into rows after a header line, and
 * ReadListAtPath turns a file into one trimmed name per non-blank line. The properties keep no
 * state and build a new collection on every get, so each access re-reads its asset. The texture
 * loaders fall back to a default image, and LoadFoodItem instantiates a food prefab with a random
 * variant and tint.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

//
// This class contains all the built in asset names
//
public class BuiltInSpritePackages
{
	/*--------------------------------------------
     * Animals
    ---------------------------------------------*/

	public static List<String> GetAnimalTypes ()
    {
        // Names come back in declaration order, and removing Any leaves every other AnimalTypes
        // name as a selectable type.
        List<String> types = new List<String>();
        types.AddRange(Enum.GetNames(typeof(AnimalTypes)));
        types.Remove(Enum.GetName(typeof(AnimalTypes), AnimalTypes.Any));
        
        return types;
    }

    /// <summary>
    /// Each call returns a new list. A type without a case here, such as Any, gets null rather than
    /// an empty list, so callers must check before iterating.
    /// </summary>
    public static List<AnimalBreeds> GetAnimalBreedsOfType(AnimalTypes type)
    {
        switch (type)
        {
            case AnimalTypes.Horse:
                return new List<AnimalBreeds> {
                    AnimalBreeds.Appaloosa, AnimalBreeds.Arabian, AnimalBreeds.Hanoverian, AnimalBreeds.Mustang, AnimalBreeds.Shire,
                    AnimalBreeds.Thoroughbred, AnimalBreeds.Zebra, AnimalBreeds.ShetlandPony, AnimalBreeds.Unicorn};

            case AnimalTypes.Human :
                return new List<AnimalBreeds> {
                    AnimalBreeds.ShowJumpingRider, AnimalBreeds.Cowboy, AnimalBreeds.SurfRider, AnimalBreeds.Jockey};

            case AnimalTypes.Wolf:
                return new List<AnimalBreeds> {
                    AnimalBreeds.Wolf };

            default:
                return null;
        }
    }

    /// <summary>
    /// Vector3 is a struct, so localScale is a copy that is scaled and returned. Non-horse types
    /// and breeds without a case come back unchanged. For example, Arabian with (1, 1, 1) gives
    /// (0.93, 0.93, 0.89), so z shrinks more than x and y. Hanoverian, Thoroughbred and
    /// BelgianDraft keep their size.
    /// </summary>
    public static Vector3 LocalScaleModel(AnimalTypes type, AnimalBreeds breed, Vector3 localScale)
    {
        if (type == AnimalTypes.Horse)
        {
            switch (breed)
            {
                case AnimalBreeds.Appaloosa :
                    localScale.x = localScale.x * 0.95f; localScale.y = localScale.y * 0.95f; localScale.z = localScale.z * 0.95f;
                    break;

                case AnimalBreeds.Arabian : 
                    localScale.x = localScale.x * 0.93f; localScale.y = localScale.y * 0.93f; localScale.z = localScale.z * 0.89f;
                    break;

                case AnimalBreeds.Hanoverian : 
                    break;

                case AnimalBreeds.Mustang : 
                    localScale.x = localScale.x * 0.97f; localScale.y = localScale.y * 0.97f; localScale.z = localScale.z * 0.97f;
                    break;

                case AnimalBreeds.Shire : 
                    localScale.x = localScale.x * 1.2f; localScale.y = localScale.y * 1.2f; localScale.z = localScale.z * 1.2f;
                    break;

                case AnimalBreeds.Thoroughbred : 
                    localScale.x = localScale.x * 1f; localScale.y = localScale.y * 1f; localScale.z = localScale.z * 1f;
                    break;

                case AnimalBreeds.Zebra : 
                    localScale.x = localScale.x * 0.95f; localScale.y = localScale.y * 0.95f; localScale.z = localScale.z * 0.95f;
                    break;

                case AnimalBreeds.ShetlandPony : 
                    localScale.x = localScale.x * 0.7f; localScale.y = localScale.y * 0.7f; localScale.z = localScale.z * 0.7f;
                    break;

                case AnimalBreeds.Unicorn : 
                    localScale.x = localScale.x * 0.96f; localScale.y = localScale.y * 0.96f; localScale.z = localScale.z * 0.96f;
                    break;

                case AnimalBreeds.BelgianDraft : 
                    localScale.x = localScale.x * 1f; localScale.y = localScale.y * 1f; localScale.z = localScale.z * 1f;
                    break;

                case AnimalBreeds.Connemara : 
                    localScale.x = localScale.x * 0.8f; localScale.y = localScale.y * 0.8f; localScale.z = localScale.z * 0.8f;
                    break;

                case AnimalBreeds.Donkey : 
                    localScale.x = localScale.x * 0.82f; localScale.y = localScale.y * 0.82f; localScale.z = localScale.z * 0.82f;
                    break;

                case AnimalBreeds.Fjord : 
                    localScale.x = localScale.x * 0.85f; localScale.y = localScale.y * 0.85f; localScale.z = localScale.z * 0.85f;
                    break;

                case AnimalBreeds.Friesian : 
                    localScale.x = localScale.x * 0.95f; localScale.y = localScale.y * 0.95f; localScale.z = localScale.z * 0.95f;
                    break;

            }
        }

        return localScale;
    }

    /// <summary>
    /// The type is not checked. Every breed other than the three listed gets 1, which leaves a
    /// value unchanged when it is used as a multiplier.
    /// </summary>
    public static float CrossCountrySpeedBoostCoeff(AnimalBreeds breed)
    {
        switch (breed)
        {
            case AnimalBreeds.Arabian : 
                return 1.08f;

            case AnimalBreeds.Hanoverian : 
                return 1.005f;
                
            case AnimalBreeds.Thoroughbred : 
                return 1.025f ;
                
            default :
                return 1f;
        }
    }

    /// <summary>
    /// A missing list asset logs a warning and yields an empty list, not null.
    /// </summary>
    public static List<Pedigree> BuiltInAnimalsTypesForScene(String sceneName)
    {
        List<Pedigree> pedigrees = new List<Pedigree>();
                
        String listPath = Paths.PathToBuiltInSceneAnimalsList(sceneName);
        
        TextAsset textAsset = (TextAsset)Resources.Load(listPath, typeof(TextAsset));
        
        if (textAsset == null)
        {
            Debug.LogWarning(listPath + " does not exist");
            return pedigrees;
        }        
        
        String allText = textAsset.text;
        String[] lines = allText.Split('\n');

        for (int i = 0; i < lines.Length; i++)
        {
            // The first line is dropped whatever it holds, so a data row placed there is lost.
            if (i < 1) continue; // Skip the first line (`type,breed,gender,number,scaleModel`)
            String line = lines[i];
            
            if (line.StartsWith("//") || line.StartsWith(";")) 
                continue; // Skip comments
            
            // Fields are not trimmed. With CRLF line endings the carriage return stays on the last
            // field, and float.Parse accepts it as trailing white space when the scale is the
            // fifth and final column.
            String[] lineComponents = line.Split(','); // it will consist of type, breed, gender, number and scale
            
            // Blank lines and rows with fewer than five fields are skipped silently, and extra
            // columns are ignored. A malformed enum name or number makes Enum.Parse or Int32.Parse
            // throw, which stops the whole load.
            if (lineComponents.Length >= 5)
            {
                AnimalTypes animalType = (AnimalTypes)Enum.Parse(typeof(AnimalTypes), lineComponents[0]);
                AnimalBreeds breed = (AnimalBreeds)Enum.Parse(typeof(AnimalBreeds), lineComponents[1]);
                Gender gender = (Gender)Enum.Parse(typeof(Gender), lineComponents[2]);
                int number = Int32.Parse(lineComponents[3]);
                // The scale is parsed with the invariant culture, so a decimal point parses
                // the same on every device.
                float scale = float.Parse(lineComponents[4], CultureInfo.InvariantCulture);
                
                Pedigree p = new Pedigree();
                p.CreateRootPedigree(null, gender, animalType, breed, number, scale);
                pedigrees.Add(p);
            }
        }

        return pedigrees;
    }

    /*--------------------------------------------
     * Scenes // Course Designs // Terrain Assets
    ---------------------------------------------*/

    public static List<String> MyHorsesSceneNames
    {
        // These scene names are fixed in code rather than read from an asset.
        get{
            List<String> names = new List<String>();
            
            names.Add("Barn");
            names.Add("Paddock");
            names.Add("Lawn 1");
            names.Add("Lawn 2");
        
            return names;
        }
    }
    
    public static List<String> ShowJumpingPaddockSceneNames
    {
        get{
            List<String> names = new List<String>();
            
            names.Add("AppaloosaPaddock");
            names.Add("ArabianPaddock");
            names.Add("HanoverianPaddock");
            names.Add("MustangPaddock");
            names.Add("ShetlandPonyPaddock");
            names.Add("ShirePaddock");
            names.Add("ThoroughbredPaddock");
            names.Add("UnicornPaddock");
            names.Add("ZebraPaddock");
            names.Add("SportHorsesPaddock");

            return names;
        }
    }
    
    /// <summary>
    /// Each get re-reads the ammunition list. Columns are type, item type, model number, texture
    /// number and gender, in that order.
    /// </summary>
    public static List<AmmunitionInfo> BuiltInAmmunitionList
    {
        get
        {
            List<AmmunitionInfo> ammunitionList = new List<AmmunitionInfo>();

            List<String[]> lines = ReadLinesAtPath(Paths.BuiltInAmmunitionAtStartupListPath);
            
            foreach (String[] line in lines) 
            {
                // Rows with fewer than five fields are skipped. Values that fail to parse throw
                // instead of being skipped.
                if (line.Length < 5)
                {
                    continue;
                }
                
                AmmunitionInfo ammoInfo = AmmunitionInfo.CreateAmmunitionInfo();
                
                ammoInfo.AmmunitionType = (AmmunitionTypes)Enum.Parse(typeof(AmmunitionTypes), line[0]);
                ammoInfo.AmmunitionItemType = (AmmunitionItemTypes)Enum.Parse(typeof(AmmunitionItemTypes), line[1]);
                ammoInfo.ModelNumber = Int32.Parse(line[2]);
                ammoInfo.TextureNumber = Int32.Parse(line[3]);
                ammoInfo.SuitableForGender = (Gender)Enum.Parse(typeof(Gender), line[4]);
                
                ammunitionList.Add(ammoInfo);
            }

            return ammunitionList;
        }
    }
	
    /// <summary>
    /// The first line is treated as a header and dropped. Lines starting with // or ; and
    /// whitespace-only lines are skipped, and the remaining lines are split on commas without
    /// trimming. For example, "type,breed\nHorse,Arabian\n" splits into "type,breed",
    /// "Horse,Arabian" and "", which gives one row: Horse, Arabian.
    /// </summary>
    public static List<String[]> ReadLinesAtPath(String path)
    {
        List<String[]> lines = new List<String[]>();
        
        TextAsset textAsset = (TextAsset)Resources.Load(path, typeof(TextAsset));
        String[] allLines = textAsset.text.Split('\n');

        for (int i = 0; i < allLines.Length; i++)
        {
            if (i < 1) continue; // Skip the first line `type,...`
            String line = allLines[i];
            
            if (line.StartsWith("//") || line.StartsWith(";")) 
                continue; // Skip comments
            
            // A trailing newline leaves an empty last element after Split. This check drops it,
            // along with lines holding only a carriage return.
            if (string.IsNullOrEmpty(line.Trim()))
                continue;

            String[] lineComponents = line.Split(',');
            lines.Add(lineComponents);
        }

        return lines;
    }

    /// <summary>
    /// Unlike ReadLinesAtPath, there is no header or comment skipping here: every non-blank line,
    /// the first included, becomes a name. For example, "A\r\nB\r\n" gives A and B.
    /// </summary>
    public static List<String> ReadListAtPath(String path)
    {
        TextAsset textAsset = (TextAsset)Resources.Load(path, typeof(TextAsset));
        String[] allLines = textAsset.text.Split('\n');

        List<String> list = new List<String>();

        for (int i = 0; i < allLines.Length; i++)
        {
            // New line or carriage return is possible in the end, we trim it off
            String name = allLines[i].Trim();
            if (!string.IsNullOrEmpty(name))
                list.Add(name);
        }
        
        return list;
    }
    
    public static List<String> CourseDesignImagesList
    {
        get {
    	    return ReadListAtPath(Paths.CourseDesignImagesListPath);
        }
    }
    
 	/// <summary>
 	/// Besides the paddock scenes, this list adds Jumping and Aquarium.
 	/// </summary>
 	public static List<String> ShowJumpingAndCrossCountryScenesNames
    {
        get{
            List<String> names = new List<String>();
            
            names.Add("Jumping");
            
            names.Add("AppaloosaPaddock");
            names.Add("ArabianPaddock");
            names.Add("HanoverianPaddock");
            names.Add("MustangPaddock");
            names.Add("ShirePaddock");
            names.Add("ThoroughbredPaddock");
            names.Add("ZebraPaddock");
            names.Add("ShetlandPonyPaddock");
            names.Add("UnicornPaddock");
            names.Add("SportHorsesPaddock");
            
            names.Add("Aquarium");

            return names;
        }
    }
    
    /// <summary>
    /// The first column is the asset name and the second its scale, parsed with the invariant
    /// culture. Each row needs at least two fields. Dictionary.Add throws if a name appears twice
    /// in the file.
    /// </summary>
    public static Dictionary<String, float> TerrainAssetNamesWithScale
    {
        get
        {
            Dictionary<String, float> dict = new Dictionary<String, float>();

            List<String[]> lines = ReadLinesAtPath(Paths.BuiltInTerrainAssetsListPath);
            foreach (String[] line in lines) {
                dict.Add(line[0], float.Parse(line[1], CultureInfo.InvariantCulture));
            }
            
            return dict;
        }
    }
    
    /// <summary>
    /// Reads the same file as TerrainAssetNamesWithScale but only the first column, so the scale
    /// column is never parsed here.
    /// </summary>
    public static List<String> TerrainAssetNames
    {
        get
        {
            List<String> names = new List<String>();
            List<String[]> lines = ReadLinesAtPath(Paths.BuiltInTerrainAssetsListPath);
            foreach (String[] line in lines) {
                names.Add(line[0]);
            }
            
            return names;
        }
    }
    
	public static List<String> CourseDesignsList
	{
        get{
            return ReadListAtPath(Paths.BuiltInCourseDesignsListPath);
        }
    }

    public static List<String> FencesSetsList(CourseDesignTypes courseDesignType)
    {
        // Free jumping has no fence-set list of its own and uses the show jumping one.
        if (courseDesignType == CourseDesignTypes.FreeJumping)
        {
        	courseDesignType = CourseDesignTypes.ShowJumping;
        }

        return ReadListAtPath(Paths.BuiltInFencesSetsListPath(courseDesignType));
    }

    public static List<String> DecorationsList
    {
        get{
            return ReadListAtPath(Paths.BuiltInDecorationsListPath);
        }
    }

    public static Texture2D CoursePlanObstacleImage(ObstacleTypes obstacleType)
    {
        // Resources.Load returns null for a missing asset, so an obstacle type without its own
        // image falls back to the Vertical obstacle image.
        Texture2D image = (Texture2D)Resources.Load(Paths.BuiltInCoursePlanObstacleImagePath(obstacleType));
        if (image == null)
        {
            image = (Texture2D)Resources.Load(Paths.BuiltInCoursePlanObstacleImagePath(ObstacleTypes.Vertical));
        }
        return image;
    }
    
    public static Texture2D CoursePlanWaypointImage(WaypointTypes waypointType, WaypointRoles waypointRole)
    {
        // A missing type and role combination falls back to the plain Point image with no role.
        Texture2D image = (Texture2D)Resources.Load(Paths.BuiltInCoursePlanWaypointImagePath(waypointType, waypointRole));
        if (image == null)
        {
            image = (Texture2D)Resources.Load(Paths.BuiltInCoursePlanWaypointImagePath(WaypointTypes.Point, WaypointRoles.None));
        }
        return image;
    }

    public static Texture2D CoursePlanDecorationImage()
    {
        Texture2D image = (Texture2D)Resources.Load(Paths.BuiltInCoursePlanDecorationImagePath());
        return image;
    }

    /*--------------------------------------------
     * Food item
    ---------------------------------------------*/
    
    public static GameObject LoadFoodItem(FoodItemTypes type, bool highQuality)
    {
        // Cookies have numbered prefab variants, so the base path gets a random suffix of 1 to 3.
        String prefabPath = Paths.PathToFoodItem(type);
                            
        if (type == FoodItemTypes.Cookie)
        {
            // Random.value lies in [0, 1], so 0.5 + value * 3 lies in [0.5, 3.5], and rounding can
            // give 0 to 4. The clamp keeps the index in 1 to 3. For example, value 0.4 gives 1.7,
            // which rounds to 2.
            int idx = Mathf.Clamp(Mathf.RoundToInt(0.5f + UnityEngine.Random.value * 3), 1, 3);
            prefabPath += "" + idx;
        }
            
        UnityEngine.Object pobject = null;
        String prefab_HQ_Path = null;
        // The HQ variant is tried first. If it does not exist, pobject stays null and the standard
        // prefab is loaded instead. Without highQuality the HQ path is never tried.
        if (highQuality)
        {
            prefab_HQ_Path = prefabPath + "HQ";
            pobject = (UnityEngine.Object)Resources.Load(prefab_HQ_Path);
        }

        if (pobject == null)
        {
            pobject = (UnityEngine.Object)Resources.Load(prefabPath);
        }
            
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(pobject);
        go.tag = "Food";
         
        if (type == FoodItemTypes.Apple || type == FoodItemTypes.Pear)
        {
            // One random draw picks the tint. At 0.4 or below the colors stay as they are, about
            // 40% of the time. Above 0.8 every material becomes a fixed orange that keeps its
            // alpha. In between, each material is reddened. Renderer.materials returns
            // per-renderer copies, so the shared materials are not changed.
            float rnd = UnityEngine.Random.value;
            if (rnd > 0.4f)
            {
                Material[] materials = go.GetComponent<Renderer>().materials;
                foreach (Material m in materials)
                {
                    if (rnd > 0.8f)
                    {
                        m.color = new Color(1f, 0.6f, 0.2f, m.color.a);
                    }
                    else
                    {
                        // Each material gets its own random amount added to red, clamped to 1,
                        // while green, blue and alpha stay the same.
                        m.color = new Color(Mathf.Clamp(m.color.r + UnityEngine.Random.value, 0, 1), m.color.g, m.color.b, m.color.a);
                    }
                }
            }
        }
        
        // The added FoodItem component carries the food type on the spawned object.
        FoodItem fi = go.AddComponent<FoodItem>();
        fi.type = type;
        
        return go;
    }
}
