/*
 * Builds the locations the game reads and writes, as static string properties and methods with no
 * instance state. There are three families: forward-slash relative paths for bundled assets,
 * filesystem paths under Unity's persistent data folder (user content, caches, settings, logs)
 * joined with the platform separator, and web URLs under a download root. Higher-level helpers
 * compose lower ones. For example, an animal texture path starts from the animal-type folder, adds
 * the breed folder and then a file name, and its cached and web variants prefix that same relative
 * part with the cache folder or the download root. Some getters create their directory when it is
 * missing, so reading them touches the disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Holds only static members; nothing here keeps state between calls except the folders some
/// getters create on disk.
/// </summary>
public class Paths
{
    /// <summary>
    /// Wraps the running platform's separator; user-content paths use it, while built-in asset
    /// paths keep '/'.
    /// </summary>
    public static char DirectorySeparatorChar
    {
        get
        {
            return Path.DirectorySeparatorChar;
        }
    }

    //---------- Path Components ----------

    public static string PersistentDataPath
    {
        get
        {
            // Unity's per-user writable folder; user content and caches are built on top of it.
            String s = Application.persistentDataPath;
            return s;
        }
    }

    /// <summary>
    /// Returns the same folder as PersistentDataPath, so Animals, Scenes, Settings and the other
    /// user folders sit directly inside persistent data.
    /// </summary>
    public static string UserContentPath
    {
        get
        {
            String s = Application.persistentDataPath;
            return s;
        }
    }

    public static string CachesPath
    {
        get
        {
            // Mixes separators: the platform character before "Application Support" and a literal
            // '/' before "Content"; the Cached* methods below turn every '/' into the platform
            // character afterwards.
            String s = Application.persistentDataPath + DirectorySeparatorChar +
                       "Application Support";
            s = s + "/Content";
            // Runs on every read, so callers can write into the folder at once;
            // Directory.CreateDirectory also creates missing parents, and the log line appears
            // only when the folder was absent.
            if (!Directory.Exists(s))
            {
                Debug.Log("Creating caches path: " + s);
                Directory.CreateDirectory(s);
            }

            return s;
        }
    }

    /// <summary>
    /// Root of every download URL below; callers append '/'-joined relative paths that repeat the
    /// bundled-asset layout.
    /// </summary>
    public static string WebSiteDownloadsUrl
    {
        get { return "http://www.horsegame.example/games/ShowJumping/download/content"; }
    }

    //---------- Animals ----------

    public static string PathToBuiltInAnimalType(AnimalTypes animalType)
    {
        // Examples: Horse gives "Animals/Horses" (enum name plus "s"), Human gives
        // "Animals/Humans", Wolf gives "Animals/Wolves".
        String type = "Animals";
        switch (animalType)
        {
            // Spelled out because the enum name plus "s" would not give this plural.
            case AnimalTypes.Wolf:
                return type + "/Wolves";
            case AnimalTypes.Human:
                return type + "/" + AnimalTypes.Human + "s";
            // Any animal type not listed above also falls through here and shares the horse
            // folder.
            case AnimalTypes.Horse:
            default:
                return type + "/" + AnimalTypes.Horse + "s";
        }
    }

    public static string PathToBuiltInAnimal(AnimalTypes animalType, AnimalBreeds animalBreed)
    {
        // Appends the breed enum's name as a subfolder, e.g. "Animals/Horses/<Breed>".
        return PathToBuiltInAnimalType(animalType) + "/" + animalBreed;
    }

    public static string PathToBuiltInAnimalModel3D(AnimalTypes animalType, AnimalBreeds animalBreed, Gender gender,
        float growthCoefficient, bool withColliders)
    {
        // The model name and the prefab name are computed separately because humans nest the
        // prefab inside a folder named after the model; a horse foal of breed B without colliders
        // gives "Animals/Horses/B/BFoal".
        String pathToAnimal = PathToBuiltInAnimal(animalType, animalBreed);
        String model3DName = BuiltInModel3DName(animalType, animalBreed, gender, growthCoefficient, withColliders);
        String name = BuiltInModelPrefabName(animalType, model3DName, withColliders);
        if (animalType == AnimalTypes.Human)
        {
            return pathToAnimal + "/" + model3DName + "/" + name;
        }
        else
        {
            return pathToAnimal + "/" + name;
        }
    }

    // This has to be consistent with methods in Paths, AnimModel3D
    private static string BuiltInModel3DName(AnimalTypes animalType, AnimalBreeds animalBreed, Gender gender,
        float growthCoefficient, bool withColliders)
    {
        // The growth coefficient is reduced to an integer level, and that level chooses the model
        // variant below.
        int growthLevel = GrowthManager.GrowthLevel(growthCoefficient);
        String model3DName = null;
        if (animalType == AnimalTypes.Horse)
        {
            // For horses, level 0 appends "Foal" to the breed name and level 1 uses the breed name
            // alone.
            switch (growthLevel)
            {
                case 0:
                    model3DName = animalBreed + "Foal";
                    break;
                case 1:
                    model3DName = animalBreed.ToString();
                    break;
            }
        }
        else if (animalType == AnimalTypes.Human)
        {
            // Human names depend on gender as well as growth level, so they are built by a
            // separate helper.
            model3DName = BuiltInHumanModelName(animalBreed, gender, growthLevel);
        }
        else if (animalType == AnimalTypes.Wolf)
        {
            // Wolves and other types use the breed name whatever the gender or growth.
            model3DName = animalBreed.ToString();
        }
        else
        {
            model3DName = animalBreed.ToString();
        }

        return model3DName;
    }

    private static string BuiltInModelPrefabName(AnimalTypes animalType, String modelName3D, bool withColliders)
    {
        // Suffixes build on the model name, e.g. "BFoal" with colliders becomes
        // "BFoalWithColliders".
        String name = modelName3D;
        if (withColliders)
        {
            name += "WithColliders";
        }

        // Humans without colliders get "WithHair". A collider variant only gets "WithColliders",
        // so a name never carries both suffixes.
        if (animalType == AnimalTypes.Human && !withColliders)
        {
            name += "WithHair";
        }

        return name;
    }

    private static String BuiltInHumanModelName(AnimalBreeds animalBreed, Gender gender, int growthLevel)
    {
        String model3DName = null;
        String genderStr = null; // Possibly empty if gender is Man
        // Level 0 picks the child names "Boy"/"Girl"; levels 1 and 2 share the adult naming.
        switch (growthLevel)
        {
            case 0:
                genderStr = gender == Gender.Male ? "Boy" : "Girl";
                model3DName = animalBreed + genderStr;
                break;
            case 1:
            case 2:
                if (gender == Gender.Male)
                {
                    genderStr = "";
                }
                else
                {
                    genderStr = "Female";
                }

                model3DName = animalBreed.ToString() + genderStr;
                break;
        }

        // Moves the gender word in front of "Rider": a name such as "AbcRiderGirl" becomes
        // "AbcGirlRider". For adult males genderStr is empty, so "Rider" is replaced by itself and
        // nothing changes.
        model3DName = model3DName.Replace(string.Format("Rider{0}", genderStr), string.Format("{0}Rider", genderStr));
        return model3DName;
    }

    public static string PathToBuiltInAnimalPregnancyMesh(AnimalTypes animalType, AnimalBreeds animalBreed)
    {
        String pathToAnimal = PathToBuiltInAnimal(animalType, animalBreed);
        // Fixed arguments (female, coefficient 1, no colliders) choose the model name, and the
        // mesh file is that name plus "Pregnant.mesh".
        String model3DName = BuiltInModel3DName(animalType, animalBreed, Gender.Female, 1, false);
        String meshName = model3DName + "Pregnant.mesh";
        // Humans again get an extra folder named after the model, matching
        // PathToBuiltInAnimalModel3D.
        if (animalType == AnimalTypes.Human)
        {
            return pathToAnimal + "/" + model3DName + "/" + meshName;
        }
        else
        {
            return pathToAnimal + "/" + meshName;
        }
    }

    //--------------------- Sounds ---------------------

    public static string BuiltInSoundPath(AnimalSoundTypes soundType, AnimalTypes animalType, AnimalBreeds animalBreed,
        int number)
    {
        // The sound type appears twice, as folder and as file prefix: type T and number 2 give
        // "<animal folder>/Sounds/T/T2".
        String folderName = soundType.ToString();
        String relativePath = PathToBuiltInAnimal(animalType, animalBreed) + "/Sounds" + "/" + soundType + "/" +
                              folderName + number;

        return relativePath;
    }

    //--------------------- Textures ---------------------

    public static string BuiltInTexture3DName(AnimalBreeds animalBreed, int textureNumber, int textureSize)
    {
        // Breed B, texture 2, size 512 gives "B2_512.png".
        return animalBreed + textureNumber.ToString() + "_" + textureSize.ToString() + ".png";
    }

    public static string BuiltInTexturePath(AnimalTypes animalType, AnimalBreeds animalBreed, int textureNumber,
        int textureSize)
    {
        // Places the texture file directly in the breed folder, e.g.
        // "Animals/Horses/B/B2_512.png".
        return PathToBuiltInAnimal(animalType, animalBreed) + "/" +
               BuiltInTexture3DName(animalBreed, textureNumber, textureSize);
    }

    public static string BuiltInMultiTexturePath(AnimalTypes animalType, AnimalBreeds animalBreed, Gender gender,
        float growthCoefficient, int textureNumber, String textureName)
    {
        // Multi-texture files live in the ".images" folder built by RelativeMultiTexturePath. The
        // readable variant below joins the same way and takes a name that includes its extension.
        return RelativeMultiTexturePath(animalType, animalBreed, gender, growthCoefficient, textureNumber) + "/" +
               textureName;
    }

    public static string BuiltInReadableMultiTexturePath(AnimalTypes animalType, AnimalBreeds animalBreed,
        Gender gender, float growthCoefficient, int textureNumber, String textureNameWithExtension)
    {
        return RelativeMultiTexturePath(animalType, animalBreed, gender, growthCoefficient, textureNumber) + "/" +
               textureNameWithExtension;
    }

    public static string BuiltInMultiTexturesListPath(AnimalTypes animalType, AnimalBreeds animalBreed, Gender gender,
        float growthCoefficient, int textureNumber)
    {
        // A file named "List" sits in the same ".images" folder as the textures it belongs to.
        return RelativeMultiTexturePath(animalType, animalBreed, gender, growthCoefficient, textureNumber) + "/" +
               "List";
    }

    public static string BuiltInHornTexturePath(AnimalTypes animalType, AnimalBreeds animalBreed, int textureNumber)
    {
        // Horn textures carry no size: breed B, texture 3 gives "B3_Horn.png" in the breed folder.
        return PathToBuiltInAnimal(animalType, animalBreed) + "/" + animalBreed.ToString() + textureNumber.ToString() +
               "_Horn.png";
    }

    public static string BuiltInBreedingCsvPath(AnimalTypes animalType)
    {
        // Breeding data is shared by the whole animal type in its "_Breeding" folder, not kept per
        // breed.
        return PathToBuiltInAnimalType(animalType) + "/" + "_Breeding/Breeding.csv";
    }

    public static string BuiltInTextureMaskPath(AnimalTypes animalType, int textureSize)
    {
        // The mask name ends with the texture size and has no extension, e.g.
        // "Animals/Horses/_Breeding/TextureMask_512".
        return PathToBuiltInAnimalType(animalType) + "/" + "_Breeding/TextureMask_" + textureSize;
    }

    public static string BuiltInGrayscaleTextureMapDescriptionsPath(AnimalTypes animalType)
    {
        return PathToBuiltInAnimalType(animalType) + "/" + "_Breeding/" + "GrayscaleTextureMaps.csv";
    }

    public static string PathToCustomAnimals
    {
        get
        {
            // Folder for user animals, joined with the platform separator unlike the built-in
            // paths.
            String s = UserContentPath + DirectorySeparatorChar + "Animals";
            return s;
        }
    }

    public static string PathToCustomAnimal(String animalName)
    {
        String s = PathToCustomAnimals + DirectorySeparatorChar + animalName;
        return s;
    }

    public static string PathToCustomAnimalMesh(String animalName, String meshName)
    {
        return PathToCustomAnimal(animalName) + DirectorySeparatorChar + meshName + ".mesh"; // assumption: ".mesh"
    }

    public static string PathToCustomAnimalTexture(String animalName, bool textureIsOriginalTexture)
    {
        // Each custom animal keeps two textures side by side: the original and the working
        // "texture.png".
        return PathToCustomAnimal(animalName) + DirectorySeparatorChar +
               (textureIsOriginalTexture ? "OriginalTexture.png" : "texture.png");
    }

    public static string PathToCustomAnimalMultiTexture(String animalName, bool textureIsOriginalTexture,
        String textureNameWithExtension)
    {
        // The original copy gets "Original" prefixed straight onto the name: "eyes.png" becomes
        // "Originaleyes.png".
        return PathToCustomAnimal(animalName) + DirectorySeparatorChar +
               (textureIsOriginalTexture ? "Original" + textureNameWithExtension : textureNameWithExtension);
    }

    public static string InfoPathToCustomAnimal(String animalName)
    {
        // Animal metadata is stored as "pedigree.xml" inside the animal's own folder.
        return PathToCustomAnimal(animalName) + DirectorySeparatorChar + "pedigree.xml";
    }

    public static string PathToCustomAnimalPregnancy(String animalName)
    {
        // The "Pregnancy" subfolder holds the father's pedigree, texture and mesh files defined
        // below.
        return PathToCustomAnimal(animalName) + DirectorySeparatorChar + "Pregnancy";
    }

    public static string InfoPathToCustomAnimalPregnancyFather(String animalName)
    {
        return PathToCustomAnimalPregnancy(animalName) + DirectorySeparatorChar + "fatherPedigree.xml";
    }

    public static string PathToCustomAnimalPregnancyFatherTexture(String animalName)
    {
        return PathToCustomAnimalPregnancy(animalName) + DirectorySeparatorChar + "fatherTexture.png";
    }

    public static string PathToCustomAnimalPregnancyFatherMesh(String animalName, String meshName)
    {
        return PathToCustomAnimalPregnancy(animalName) + DirectorySeparatorChar + meshName + ".mesh";
    }

    public static string CachedTexturePath(AnimalTypes animalType, AnimalBreeds animalBreed, int textureNumber,
        int textureSize)
    {
        // For Horse, breed B, texture 2, size 512 this is cache +
        // "/Animals/Horses/B/B2_512.png.bytes"; ".bytes" follows ".png", and the Replace then
        // turns every '/' into the platform separator, including the one inside CachesPath.
        String path = CachesPath + "/" + PathToBuiltInAnimal(animalType, animalBreed) + "/" +
                      BuiltInTexture3DName(animalBreed, textureNumber, textureSize) + ".bytes";
        return path.Replace("/", DirectorySeparatorChar.ToString());
    }

    public static string CachedMultiTexturePath(AnimalTypes animalType, AnimalBreeds animalBreed, Gender gender,
        float growthCoefficient, int textureNumber, String textureNameWithExtension)
    {
        // Same relative path as the multi-texture web URL below, placed under the cache folder and
        // normalized to the platform separator.
        String path = CachesPath + "/" +
                      RelativeMultiTexturePath(animalType, animalBreed, gender, growthCoefficient, textureNumber) +
                      "/" + textureNameWithExtension;
        return path.Replace("/", DirectorySeparatorChar.ToString());
    }

    public static string CachedTextureWebUrl(AnimalTypes animalType, AnimalBreeds animalBreed, int textureNumber,
        int textureSize)
    {
        // Uses the same relative part as CachedTexturePath but keeps '/' and has no ".bytes"
        // suffix.
        return WebSiteDownloadsUrl + "/" + PathToBuiltInAnimal(animalType, animalBreed) + "/" +
               BuiltInTexture3DName(animalBreed, textureNumber, textureSize);
    }

    public static string CachedTextureWebUrl(AnimalTypes animalType, AnimalBreeds animalBreed, Gender gender,
        float growthCoefficient, int textureNumber, String textureNameWithExtension)
    {
        // Overload for multi-texture files; the relative part matches CachedMultiTexturePath.
        return WebSiteDownloadsUrl + "/" +
               RelativeMultiTexturePath(animalType, animalBreed, gender, growthCoefficient, textureNumber) + "/" +
               textureNameWithExtension;
    }

    private static string RelativeMultiTexturePath(AnimalTypes animalType, AnimalBreeds animalBreed, Gender gender,
        float growthCoefficient, int textureNumber)
    {
        // Humans only: breed B, model name M and texture 3 give "Animals/Humans/B/M/M3.images".
        // The model name is computed twice, both times without colliders.
        if (animalType == AnimalTypes.Human)
        {
            return PathToBuiltInAnimal(animalType, animalBreed) + "/" +
                   BuiltInModel3DName(animalType, animalBreed, gender, growthCoefficient, false) + "/" +
                   BuiltInModel3DName(animalType, animalBreed, gender, growthCoefficient, false) + textureNumber +
                   ".images";
        }
        else
        {
            throw new NotImplementedException("RelativeMultiTexturePath");
        }
    }

    public static string PathToTexturesSortOrderList(AnimalTypes animalType)
    {
        // One sort-order file per animal type, next to the breed folders.
        return PathToBuiltInAnimalType(animalType) + "/" + "TexturesSortOrder.csv";
    }

    public static string PathToCustomAnimalPreviewPicture(String animalName)
    {
        return PathToCustomAnimal(animalName) + DirectorySeparatorChar + "Preview.jpg";
    }

    public static string PathToCustomAnimalPortraitPicture(String animalName)
    {
        return PathToCustomAnimal(animalName) + DirectorySeparatorChar + "Portrait.jpg";
    }

    public static string PathToCustomAnimalPortraitPictureSmall(String animalName)
    {
        return PathToCustomAnimal(animalName) + DirectorySeparatorChar + "PortraitSmall.jpg";
    }

    //---------- Ammunition ----------

    public static string BuiltInAmmunitionPath(AmmunitionTypes type)
    {
        // Gives "Ammunition/<Type>", the root for the item and texture paths below.
        return "Ammunition/" + type;
    }

    public static string BuiltInAmmunitionItemPath(AmmunitionTypes type, AmmunitionItemTypes itemType, int modelNumber)
    {
        String folderPath = BuiltInAmmunitionPath(type) + "/" + itemType;
        if (modelNumber > 0)
        {
            folderPath += modelNumber;
        }

        return folderPath;
    }

    public static string BuiltInAmmunitionItemPath(AmmunitionTypes type, AmmunitionItemTypes itemType, int modelNumber,
        AnimalBreeds optionalAnimalBreed)
    {
        String folderPath = BuiltInAmmunitionPath(type) + "/" + itemType;
        if (modelNumber > 0)
        {
            folderPath += modelNumber;
        }

        // Same folder as the overload above, plus "_" and the breed name.
        return folderPath + "_" + optionalAnimalBreed;
    }

    public static string BuiltInAmmunitionAtStartupListPath
    {
        get { return "Scenes/Ammunition.csv"; }
    }

    public static string BuiltInAmmunitionItemTextureName(AmmunitionTypes type, AmmunitionItemTypes itemType,
        int textureNumber)
    {
        // Concatenates type, item type and number with no separators, e.g. "<Type><Item>3".
        return type + itemType.ToString() + textureNumber.ToString();
    }

    public static string BuiltInAmmunitionItemTexturePath(AmmunitionTypes type, AmmunitionItemTypes itemType,
        int textureNumber)
    {
        AmmunitionItemTypes itemTypeToUse = itemType;
        // Reins reuse the bridle's texture folder; only the folder changes, the texture name below
        // still uses Reins.
        if (itemType == AmmunitionItemTypes.Reins)
        {
            itemTypeToUse = AmmunitionItemTypes.Bridle;
        }

        // For Reins texture 3 this gives
        // "Ammunition/<Type>/Base/Bridle/Bridle.images/<Type>Reins3".
        return BuiltInAmmunitionPath(type) + "/Base" + "/" + itemTypeToUse + "/" + itemTypeToUse + ".images" + "/" +
               BuiltInAmmunitionItemTextureName(type, itemType, textureNumber);
    }

    public static string BuiltInAmmunitionItemReadableTexturePath(AmmunitionTypes type, AmmunitionItemTypes itemType,
        int textureNumber)
    {
        AmmunitionItemTypes itemTypeToUse = itemType;
        if (itemType == AmmunitionItemTypes.Reins)
        {
            itemTypeToUse =
                AmmunitionItemTypes.Bridle;
        }

        // Same path as BuiltInAmmunitionItemTexturePath with ".jpg" appended.
        return BuiltInAmmunitionPath(type) + "/Base" + "/" + itemTypeToUse + "/" + itemTypeToUse + ".images" + "/" +
               BuiltInAmmunitionItemTextureName(type, itemType, textureNumber) + ".jpg";
    }

    public static string CachedTextureWebUrl(AmmunitionTypes type, AmmunitionItemTypes itemType, int textureNumber,
        int modelNumber)
    {
        // Uses the model-specific item folder from BuiltInAmmunitionItemPath, not the "Base"
        // folder used by the bundled texture paths.
        return WebSiteDownloadsUrl + "/" + BuiltInAmmunitionItemPath(type, itemType, modelNumber) + "/" +
               BuiltInAmmunitionItemTextureName(type, itemType, textureNumber) + ".jpg";
    }

    public static string CachedTexturePath(AmmunitionTypes type, AmmunitionItemTypes itemType, int textureNumber,
        int modelNumber)
    {
        // The same relative part as the web URL above, under the cache folder and normalized to
        // the platform separator.
        String path = CachesPath + "/" + BuiltInAmmunitionItemPath(type, itemType, modelNumber) + "/" +
                      BuiltInAmmunitionItemTextureName(type, itemType, textureNumber) + ".jpg";
        return path.Replace("/", DirectorySeparatorChar.ToString());
    }

    public static string PathToAmmunition
    {
        get
        {
            // Custom ammunition items each get a folder here holding "Ammunition.xml" and their
            // textures.
            String s = UserContentPath + DirectorySeparatorChar + "Ammunition";
            return s;
        }
    }

    public static string PathToAmmunitionItem(String ammunitionName)
    {
        return PathToAmmunition + DirectorySeparatorChar + ammunitionName;
    }

    public static string PathToAmmunitionItemInfo(String ammunitionName)
    {
        return PathToAmmunitionItem(ammunitionName) + DirectorySeparatorChar + "Ammunition.xml";
    }

    public static string PathToCustomAmmunitionTexture(String ammunitionName, bool textureIsOriginalTexture)
    {
        return PathToAmmunitionItem(ammunitionName) + DirectorySeparatorChar +
               (textureIsOriginalTexture ? "OriginalTexture.png" : "texture.png");
    }

    //---------- Awards ----------

    public static string PathToBuiltinAwards
    {
        get { return "Awards"; }
    }

    public static string PathToBuiltinAward(AwardTypes type, int awardSetNumber, int competitionPlaceNumber,
        RosetteCountries rosetteCountry)
    {
        // Type Medal with set 2 gives "Awards/Medal/Medal2"; the type appears as folder and as
        // name prefix.
        String containingFolderName = String.Format("{0}/{1}/{2}{3}", PathToBuiltinAwards, type, type,
            awardSetNumber);
        String awardName = null;
        if (type == AwardTypes.Medal)
        {
            // Only places 1 to 3 name a medal. Other places leave awardName null, which
            // concatenates as empty, so the path ends with "/".
            switch (competitionPlaceNumber)
            {
                case 1:
                    awardName = "GoldMedal";
                    break;
                case 2:
                    awardName = "SilverMedal";
                    break;
                case 3:
                    awardName = "BronzeMedal";
                    break;
            }
        }
        else if (type == AwardTypes.Rosette)
        {
            // The color order depends on the country, and the 1-based place indexes into it.
            // Places past the end of the list leave awardName null.
            RosetteColors[] rosetteColors = RosetteColorsOrder.GetRosetteColors(rosetteCountry);
            if (competitionPlaceNumber <= rosetteColors.Length)
            {
                awardName = "Rosette" + awardSetNumber + rosetteColors[competitionPlaceNumber - 1];
            }
        }
        else if (type == AwardTypes.Trophy)
        {
            // Trophies exist only for place 1 or below.
            if (competitionPlaceNumber <= 1)
            {
                awardName = "Trophy" + awardSetNumber + "";
            }
        }

        return containingFolderName + "/" + awardName;
    }

    public static string PathToBuiltinAwardPreviewImage(AwardTypes type, int awardSetNumber, int competitionPlaceNumber,
        RosetteCountries rosetteCountry)
    {
        // "Preview" is appended straight onto the award name, e.g. ".../Medal1/GoldMedalPreview".
        return PathToBuiltinAward(type, awardSetNumber, competitionPlaceNumber, rosetteCountry) + "Preview";
    }

    //---------- Grooming Tools ----------

    public static string PathToBuiltInGroomingTools
    {
        get { return "GroomingTools"; }
    }

    public static string PathToBuiltInGroomingToolsOfType(GroomingToolsTypes type)
    {
        return PathToBuiltInGroomingTools + "/" + type;
    }

    public static string PathToBuiltInGroomingTool(GroomingToolsTypes type, String name)
    {
        // The tool's name is used as both folder and asset: "GroomingTools/<Type>/N/N".
        return PathToBuiltInGroomingTools + "/" + type + "/" + name + "/" + name;
    }

    // ---------- Scenes ----------

    public static string PathToBuiltInSceneAnimalsList(String sceneName)
    {
        // The scene name and "Animals.csv" are joined with no separator:
        // "Scenes/<scene>Animals.csv".
        return "Scenes/" + sceneName + "Animals.csv";
    }

    public static string PathToScenes
    {
        get
        {
            String s = UserContentPath + DirectorySeparatorChar + "Scenes";
            return s;
        }
    }

    public static string PathToScene(String sceneName)
    {
        String s = PathToScenes + DirectorySeparatorChar + sceneName;
        return s;
    }

    public static string ConfigPathForScene(String sceneName)
    {
        // Each user scene folder holds "scene.xml" and "CameraPreset.xml".
        return PathToScene(sceneName) + DirectorySeparatorChar + "scene.xml";
    }

    public static string PathToCameraPresetForScene(String sceneName)
    {
        return PathToScene(sceneName) + DirectorySeparatorChar + "CameraPreset.xml";
    }

    //---------- Terrain ----------

    public static string BuiltInTerrainAssetsPath
    {
        get { return "Terrain"; }
    }

    public static string BuiltInTerrainAssetsListPath
    {
        // List files here and elsewhere have no extension, e.g. "Terrain/List".
        get { return BuiltInTerrainAssetsPath + "/List"; }
    }

    public static string BuiltInTerrainAssetPath(String name)
    {
        return BuiltInTerrainAssetsPath + "/" + name;
    }

    public static string BuiltInTerrainSoundsPath
    {
        get { return BuiltInTerrainAssetsPath + "/Sounds"; }
    }

    public static string BuiltInSoundPath(EffectSoundTypes type, int number)
    {
        // Type T and number 3 give "Terrain/Sounds/Effects/T3"; the background overload below uses
        // "Background" instead.
        return BuiltInTerrainSoundsPath + "/Effects/" + type + number;
    }

    public static string BuiltInSoundPath(BackgroundSoundTypes type, int number)
    {
        return BuiltInTerrainSoundsPath + "/Background/" + type + number;
    }

    public static string CachedTerrainSoundsPath
    {
        // Cached terrain sounds sit in a "Sounds" folder directly under the cache folder.
        get { return CachesPath + DirectorySeparatorChar + "Sounds"; }
    }

    public static string CachedSoundsPathOfType(Type type)
    {
        String typeFolderName = String.Empty;
        // Any type other than EffectSoundTypes, not only BackgroundSoundTypes, gets "Background".
        if (type == typeof(EffectSoundTypes))
        {
            typeFolderName = "Effects";
        }
        else // type == typeof(BackgroundSoundTypes)
        {
            typeFolderName = "Background";
        }

        return CachedTerrainSoundsPath + DirectorySeparatorChar + typeFolderName;
    }

    public static string CachedSoundPath(EffectSoundTypes type, int number)
    {
        // Effect type T, number 3 gives cache + "/Sounds/Effects/T3.mp3", built with the platform
        // separator.
        return CachedSoundsPathOfType(typeof(EffectSoundTypes)) + DirectorySeparatorChar + type + number + ".mp3";
    }

    public static string CachedSoundPath(BackgroundSoundTypes type, int number)
    {
        return CachedSoundsPathOfType(typeof(BackgroundSoundTypes)) + DirectorySeparatorChar + type + number + ".mp3";
    }

    public static string CachedSoundWebUrl(EffectSoundTypes type, int number)
    {
        // The web layout "Sounds/Effects/T3.mp3" has the same relative part as the cached file
        // path.
        return WebSiteDownloadsUrl + "/Sounds/Effects/" + type + number + ".mp3";
    }


    public static string CachedSoundWebUrl(BackgroundSoundTypes type, int number)
    {
        return WebSiteDownloadsUrl + "/Sounds/Background/" + type + number + ".mp3";
    }

    //---------- File Names ----------

    public static string PathToBuiltInScenePreview(String sceneName)
    {
        return "Scenes/Preview/" + sceneName;
    }

    // Arenas
    public static string PathToArenas
    {
        get { return "Arena"; }
    }

    public static string PathToArena(String name, CourseDesignTypes courseDesignType, bool training,
        bool semiTransparent)
    {
        // Design D with training and semi-transparent set gives
        // "Arena/<name>/DTrainingFacilitySemiTransparent"; without both flags it is
        // "Arena/<name>/DFacility".
        String path = PathToArenas + "/" + name + "/" + courseDesignType + (training ? "Training" : String.Empty) +
                      "Facility";
        if (semiTransparent)
        {
            path += "SemiTransparent";
        }

        return path;
    }

    public static string PathToArenasList
    {
        get { return PathToArenas + "/List"; }
    }

    public static string PathToCourseDesigns
    {
        get
        {
            // User course designs each get a folder here holding the design XML, its autosave and
            // a preview.
            String s = UserContentPath + DirectorySeparatorChar + "Course Designs";
            return s;
        }
    }

    public static string PathToCourseDesign(String name)
    {
        String s = PathToCourseDesigns + DirectorySeparatorChar + name;
        return s;
    }

    public static string PathToCourseDesignXML(String name)
    {
        String s = PathToCourseDesign(name) + DirectorySeparatorChar + "CourseDesign.xml";
        return s;
    }

    public static string PathToCourseDesignAutoSaveXML(String name)
    {
        String s = PathToCourseDesign(name) + DirectorySeparatorChar + "AutoSave.xml";
        return s;
    }

    public static string PathToCourseDesignPreview(String name)
    {
        String s = PathToCourseDesign(name) + DirectorySeparatorChar + "Preview.jpeg";
        return s;
    }

    //--------------------------------- Obstacles ---------------------------------

    // Waypoints

    public static string BuiltInWaypointPath(WaypointTypes waypointType)
    {
        // Gives "Routes/<Type>Waypoint".
        return "Routes/" + waypointType + "Waypoint";
    }

    public static string BuiltInStartFinishWaypointPath(CourseDesignTypes courseDesignType, string setName)
    {
        // Waypoints in the Free Jumping are the same as in Show Jumping
        if (courseDesignType == CourseDesignTypes.FreeJumping)
        {
            courseDesignType = CourseDesignTypes.ShowJumping;
        }

        // Result is "<set folder>/LineWaypointStartFinish", always the Line waypoint type;
        // BuiltInFencesSetPath repeats the Free Jumping remap.
        return BuiltInFencesSetPath(courseDesignType, setName) + "/" + WaypointTypes.Line + "WaypointStartFinish";
    }

    public static string BuiltInWaypointLabelPath
    {
        get { return "Routes/WaypointLabel"; }
    }

    // Fences

    public static string BuiltInFencesPath(CourseDesignTypes courseDesignType)
    {
        // Obstacles in the Free Jumping are the same as in Show Jumping
        if (courseDesignType == CourseDesignTypes.FreeJumping)
        {
            courseDesignType = CourseDesignTypes.ShowJumping;
        }

        // After the remap Free Jumping resolves to the Show Jumping folder, e.g.
        // "Obstacles/Fences/ShowJumping".
        return "Obstacles/Fences/" + courseDesignType;
    }

    public static string BuiltInFencesSetsListPath(CourseDesignTypes courseDesignType)
    {
        return BuiltInFencesPath(courseDesignType) + "/" + "List";
    }

    public static string BuiltInFencesSetPath(CourseDesignTypes courseDesignType, String setName)
    {
        // Obstacles in the Free Jumping are the same as in Show Jumping
        if (courseDesignType == CourseDesignTypes.FreeJumping)
        {
            courseDesignType = CourseDesignTypes.ShowJumping;
        }

        return BuiltInFencesPath(courseDesignType) + "/" + setName;
    }

    public static string BuiltInFencePath(CourseDesignTypes courseDesignType, String setName, FenceTypes fenceType,
        int fenceNumber)
    {
        // Obstacles in the Free Jumping are the same as in Show Jumping
        if (courseDesignType == CourseDesignTypes.FreeJumping)
        {
            courseDesignType = CourseDesignTypes.ShowJumping;
        }

        // Cross bars reuse the Bars assets, so both give "<set folder>/Bars/<number>/Fence".
        if (fenceType == FenceTypes.CrossBars)
        {
            fenceType = FenceTypes.Bars;
        }

        return BuiltInFencesSetPath(courseDesignType, setName) + "/" + fenceType + "/" + fenceNumber + "/" + "Fence";
    }

    public static string BuiltInBarPath(CourseDesignTypes courseDesignType, String setName, FenceTypes fenceType,
        int fenceNumber)
    {
        // Obstacles in the Free Jumping are the same as in Show Jumping
        if (courseDesignType == CourseDesignTypes.FreeJumping)
        {
            courseDesignType = CourseDesignTypes.ShowJumping;
        }

        if (fenceType == FenceTypes.CrossBars)
        {
            fenceType = FenceTypes.Bars;
        }

        // The bar asset sits in the same numbered folder as its fence, named "Bar".
        return BuiltInFencesSetPath(courseDesignType, setName) + "/" + fenceType + "/" + fenceNumber + "/" + "Bar";
    }

    public static string BuiltInWallBrickPath(CourseDesignTypes courseDesignType, String setName, int fenceNumber)
    {
        // Obstacles in the Free Jumping are the same as in Show Jumping
        if (courseDesignType == CourseDesignTypes.FreeJumping)
        {
            courseDesignType = CourseDesignTypes.ShowJumping;
        }

        // Walls have no fence-type remap; bricks and top bricks sit in "<set
        // folder>/Wall/<number>".
        return BuiltInFencesSetPath(courseDesignType, setName) + "/" + FenceTypes.Wall + "/" + fenceNumber + "/Brick";
    }

    public static string BuiltInWallTopBrickPath(CourseDesignTypes courseDesignType, String setName, int fenceNumber)
    {
        // Obstacles in the Free Jumping are the same as in Show Jumping
        if (courseDesignType == CourseDesignTypes.FreeJumping)
        {
            courseDesignType = CourseDesignTypes.ShowJumping;
        }

        return BuiltInFencesSetPath(courseDesignType, setName) + "/" + FenceTypes.Wall + "/" + fenceNumber +
               "/TopBrick";
    }


    // Cups

    public static string BuiltInCupsLeftPath
    {
        // Cups always come from the Show Jumping fences folder, whatever course design is in use.
        get { return BuiltInFencesPath(CourseDesignTypes.ShowJumping) + "/CupsLeft"; }
    }

    public static string BuiltInCupsRightPath
    {
        get { return BuiltInFencesPath(CourseDesignTypes.ShowJumping) + "/CupsRight"; }
    }

    // Decoration

    public static string BuiltInDecorationsPath
    {
        get { return "Obstacles/Decorations"; }
    }

    public static string BuiltInDecorationsListPath
    {
        get { return BuiltInDecorationsPath + "/List"; }
    }

    public static string BuiltInDecorationPath(String name)
    {
        // Folder and asset share the decoration's name: "Obstacles/Decorations/N/N".
        return BuiltInDecorationsPath + "/" + name + "/" + name;
    }

    // CourseDesign images

    public static string CourseDesignImagesListPath
    {
        // Refers to BuiltInCourseDesignImagesPath defined further down, giving
        // "Games/Jumping/CourseDesign/Images/List".
        get { return BuiltInCourseDesignImagesPath + "/List"; }
    }

    public static string BuiltInCoursePlanObstacleImagesPath
    {
        get { return "Obstacles/CoursePlanImages"; }
    }

    public static string BuiltInCoursePlanWaypointImagesPath
    {
        get { return BuiltInCoursePlanObstacleImagesPath + "/Waypoints"; }
    }

    public static string BuiltInCoursePlanDecorationImagesPath
    {
        get { return BuiltInCoursePlanObstacleImagesPath + "/Decorations"; }
    }

    public static string BuiltInCoursePlanObstacleImagePath(ObstacleTypes obstacleType)
    {
        return BuiltInCoursePlanObstacleImagesPath + "/" + obstacleType;
    }

    public static string BuiltInCoursePlanWaypointImagePath(WaypointTypes waypointType, WaypointRoles waypointRole)
    {
        String imageName = waypointRole.ToString();
        // Ordinary waypoints are pictured by their type; any other role uses the role's name as
        // the image name.
        if (waypointRole == WaypointRoles.Ordinary)
        {
            imageName = waypointType.ToString();
        }

        return BuiltInCoursePlanWaypointImagesPath + "/" + imageName;
    }

    public static string BuiltInCoursePlanDecorationImagePath()
    {
        return BuiltInCoursePlanDecorationImagesPath + "/" + "Decoration";
    }

    public static string BuiltInCourseDesignsPath
    {
        get { return "Games/Jumping/CourseDesign/CourseDesigns"; }
    }

    public static string BuiltInCourseDesignsListPath
    {
        get { return BuiltInCourseDesignsPath + "/List"; }
    }

    public static string BuiltInCourseDesignImagesPath
    {
        get { return "Games/Jumping/CourseDesign/Images"; }
    }

    public static string BuiltInCourseDesignImagePath(String imageName)
    {
        return BuiltInCourseDesignImagesPath + "/" + imageName;
    }

    public static string CachedCourseDesignImagesPath
    {
        // The cached folder repeats the bundled relative layout under the cache folder.
        get { return CachesPath + DirectorySeparatorChar + BuiltInCourseDesignImagesPath; }
    }

    public static string CachedCourseDesignImagePath(String imageName)
    {
        return CachedCourseDesignImagesPath + DirectorySeparatorChar + imageName + ".png";
    }

    public static string CachedCourseDesignImageWebUrl(String imageName)
    {
        // Figure, en and em dashes become '-', and spaces become "%20": "A – B" turns into
        // "A%20-%20B". No other characters are escaped.
        String adaptedName = imageName
            .Replace('‒', '-')
            .Replace('–', '-')
            .Replace('—', '-')
            .Replace(" ", "%20");
        return WebSiteDownloadsUrl + "/CourseDesign/Images/" + adaptedName + ".png";
    }

    public static string CustomCourseDesignImagesPath
    {
        get
        {
            // Custom course-design images are kept under the cache folder, not under user content.
            return CachesPath + DirectorySeparatorChar + "Games" + DirectorySeparatorChar + "Jumping" +
                   DirectorySeparatorChar + "CourseDesignCustomImages";
        }
    }

    public static string CustomCourseDesignImagePath(String imageName)
    {
        return CustomCourseDesignImagesPath + DirectorySeparatorChar + imageName + ".png";
    }

    //---------- Food ----------

    public static string ModelNameForFood(FoodItemTypes type)
    {
        return type.ToString();
    }

    public static string PathToFoodItem(FoodItemTypes type)
    {
        // Food prefabs are named after the enum value: "Food/<Type>".
        return "Food/" + ModelNameForFood(type);
    }

    //---------- Equitation ----------

    public static string PathToPalette
    {
        get { return "Palette/Palette"; }
    }

    //---------- Help ----------

    public static string BuiltInHelpPath
    {
        get { return "Help"; }
    }

    public static string BuiltInCourseDesignerHelpPath
    {
        // The language is appended with no separator: "Help/CourseDesignerHelp<language>".
        get { return BuiltInHelpPath + "/CourseDesignerHelp" + TextManager.SupportedLanguage; }
    }

    public static string BuiltInAppHelpPath
    {
        get
        {
            // App.IsJumpyHorse chooses between two help folder names, and the language is appended
            // as above.
            return BuiltInHelpPath + (!App.IsJumpyHorse ? "/ShowJumpingHelp" : "/JumpyHorse3DHelp") +
                   TextManager.SupportedLanguage;
        }
    }

    //---------- Best things ----------

    public static string PathToBestScores
    {
        get
        {
            String s = UserContentPath + DirectorySeparatorChar + "Best Scores";
            return s;
        }
    }

    public static string PathToBestScore(Type scoreClassType)
    {
        // Concatenating a Type uses Type.ToString(), the namespace-qualified name, so each score
        // class gets its own folder.
        return PathToBestScores + DirectorySeparatorChar + scoreClassType;
    }

    public static string PathToBestScore(Type scoreClassType, string subType)
    {
        // Sub-type S gives "<class folder>/S-Score.xml".
        return PathToBestScore(scoreClassType) + DirectorySeparatorChar + subType + "-Score.xml";
    }

    //---------- Settings ----------

    public static string PathToSettings
    {
        get
        {
            String s = UserContentPath + DirectorySeparatorChar + "Settings";
            return s;
        }
    }

    public static string PathToSetting(Type settingClassType)
    {
        // One XML file per settings class, named by its namespace-qualified type name.
        return PathToSettings + DirectorySeparatorChar + settingClassType + ".xml";
    }

    //---------- Motion Data ----------

    public static string PathToMotionData(String animalName)
    {
        String s = PathToCustomAnimal(animalName) + DirectorySeparatorChar + "MotionData";
        // Creates the folder on demand; CreateDirectory also creates the animal's own folder if
        // that is missing.
        if (!Directory.Exists(s))
        {
            Directory.CreateDirectory(s);
        }

        return s;
    }

    public static string PathToStrideData(String animalName)
    {
        String s = PathToCustomAnimal(animalName) + DirectorySeparatorChar + "StrideData.xml";
        return s;
    }

    public static string PathToBuiltInStrideData(AnimalTypes animalType)
    {
        // Built-in stride data is per animal type, e.g. "Animals/Horses/StrideData".
        String s = PathToBuiltInAnimalType(animalType) + "/StrideData";
        return s;
    }

    //---------- UI ----------

    public static string BuiltInGUITexturePath(string textureName)
    {
        return "GUI/" + textureName;
    }

    public static string BuiltInGUIControlsTexturePath(string textureName)
    {
        return "GUI/Controls/" + textureName;
    }

    public static string BuiltInEmoticonPath(int index)
    {
        // The index is zero-based, so index 0 gives "GUI/Emoticons/Emoticon1".
        return BuiltInGUITexturePath("Emoticons/Emoticon" + (index + 1));
    }

    public static string PathToUserPictures
    {
        get
        {
            // The operating system's pictures folder, resolved by .NET.
            String s = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
            return s;
        }
    }

    public static string PathToAppPictures
    {
        get
        {
            String s = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
            // Joins with '/' and the app name, then creates the folder if missing.
            s = s + "/" + App.Name;
            if (!Directory.Exists(s))
            {
                Directory.CreateDirectory(s);
            }

            return s;
        }
    }

    public static string PathToCachedScreenshots
    {
        get { return CachesPath + DirectorySeparatorChar + "CachedScreenshots"; }
    }

    public static string PathToCachedScreenshot(string name)
    {
        return PathToCachedScreenshots + DirectorySeparatorChar + name;
    }

    public static string ListItemImagesCachePath
    {
        get
        {
            // Reading this creates the cache folder (via CachesPath) and this subfolder if they
            // are missing.
            String s = CachesPath + DirectorySeparatorChar + "ListItemImageCaches";
            if (!Directory.Exists(s))
            {
                Directory.CreateDirectory(s);
            }

            return s;
        }
    }

    public static string ListItemImagesCachesPath(ListItemImageTypes imageType)
    {
        // Builds the chain: cache folder, "ListItemImageCaches", then one folder per image type,
        // each created if missing.
        String s = ListItemImagesCachePath + DirectorySeparatorChar + imageType;
        if (!Directory.Exists(s))
        {
            Directory.CreateDirectory(s);
        }

        return s;
    }

    public static string ListItemImageCachePath(ListItemImageTypes imageType, string name)
    {
        // The file itself is not created; only its folders are ensured by the call above.
        return ListItemImagesCachesPath(imageType) + DirectorySeparatorChar + name + ".jpeg";
    }

    //---------- Log ----------

    public static string PathToLogFiles
    {
        get
        {
            String s = UserContentPath + DirectorySeparatorChar + "Logs";
            return s;
        }
    }

    public static string PathToCurrentLogFile
    {
        // The single current log file, "Log.txt" inside the Logs folder.
        get { return PathToLogFiles + DirectorySeparatorChar + "Log.txt"; }
    }

    // Utility

    public static string GetValidFileName(string fileName)
    {
        // The invalid set comes from the platform: on Windows "a:b?" becomes "a_b_", while
        // Unix-like systems reject far fewer characters.
        char[] invalidChars = System.IO.Path.GetInvalidFileNameChars();
        foreach (char invalidChar in invalidChars)
        {
            fileName = fileName.Replace(invalidChar, '_');
        }

        return fileName;
    }
}
