/*
 * Builds, loads, saves and removes animals, both as Unity game objects and as per-animal files on
 * disk. Creation builds a Pedigree and hands it to SpritePackages for saving. Loading instantiates
 * a prefab chosen from the pedigree, then scales it, adds mesh vertex offsets and pregnancy
 * deformation, assigns textures (one main texture for horses, one texture per material for humans)
 * and attaches components that depend on the load mode. Textures are looked up as a custom file
 * first, then a built-in file, then a cached one, each tried at the requested width and then at
 * half of it. State shared across calls is the static ignore list and the AnimalSavedEvent that
 * the SaveAnimal coroutine raises once it finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using EvviTor;

public class AnimalFactory
{
    /// <summary>
    /// LoadMultiTextureForAnimal tests these substrings against the lowercased texture name, so
    /// entries must be lowercase to match. The list is static and mutable, so a change affects
    /// every later load.
    /// </summary>
    public static List<string> PartsOfTextureNamesToIgnoreLowercase = new List<string>{"lashes", "eyes"};
    
    /// <summary>
    /// Receives the name the animal was saved under.
    /// </summary>
    public delegate void AnimalSavedEventHandler(string animalName);
    /// <summary>
    /// Raised only at the end of the SaveAnimal coroutine, after all its files are written. The
    /// other save methods do not raise it.
    /// </summary>
    public static event AnimalSavedEventHandler AnimalSavedEvent;

    /// <summary>
    /// Square edge length, in pixels, used when loading animal textures. Handheld devices get 2048
    /// only when the iOS quality level is above 4, for example 5 gives 2048 and 4 gives 1024. All
    /// other device types always get 2048.
    /// </summary>
    public static int DeviceTextureSize {
        get {
            if (SystemInfo.deviceType == DeviceType.Handheld)
            {
                if (Settings.AppSettings.UserQualityLeveliOS > 4)
                    return 2048;
                else
                    return 1024;
            }
            else
                return 2048;                        
        }
    }

    /// <summary>
    /// Skinned mesh renderers are searched first and plain mesh renderers second. The first
    /// material whose name fits the type rule is returned: horse and wolf names are matched
    /// case-sensitively, human names are lowercased before looking for "torso". Any other type, or
    /// no match, gives null. Unity's renderer.materials hands back per-renderer material instances,
    /// so a texture assigned to the result changes only this object.
    /// </summary>
    public static Material GetMainTexturedMaterial(GameObject animal, AnimalTypes animalType)
    {
        Renderer[] renderers = animal.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (Renderer renderer in renderers)
        {
            foreach (Material material in renderer.materials)
            {
                if (animalType == AnimalTypes.Horse && material.name.Contains("MaterialKon"))
                    return material;
                else if (animalType == AnimalTypes.Wolf && material.name.Contains("Wolf"))
                    return material;
                else if (animalType == AnimalTypes.Human && material.name.ToLower().Contains("torso"))
                    return material;
            }
        }
        // This pass runs only when no skinned material matched, so skinned renderers take
        // precedence.
        renderers = animal.GetComponentsInChildren<MeshRenderer>();
        foreach (Renderer renderer in renderers)
        {
            foreach (Material material in renderer.materials)
            {
                if (animalType == AnimalTypes.Horse && material.name.Contains("MaterialKon"))
                    return material;
                else if (animalType == AnimalTypes.Wolf && material.name.Contains("Wolf"))
                    return material;
                else if (animalType == AnimalTypes.Human && material.name.ToLower().Contains("torso"))
                    return material;
            }
        }
        return null;
    }
    
    /// <summary>
    /// Keeps every material that has a main texture, skinned renderers first. Several materials may
    /// point at the same texture, and LoadMultiTextureForAnimal handles that with a per-name cache.
    /// </summary>
    public static List<Material> GetTexturedMaterials(GameObject animal)
    {
        List<Material> list = new List<Material>();

        Renderer[] renderers = animal.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (Renderer renderer in renderers)
        {
            foreach (Material material in renderer.materials)
            {
                if (material.mainTexture != null)
                {
                    list.Add(material);
                }
            }
        }

        renderers = animal.GetComponentsInChildren<MeshRenderer>();
        foreach (Renderer renderer in renderers)
        {
            foreach (Material material in renderer.materials)
            {
                if (material.mainTexture != null)
                {
                    list.Add(material);
                }
            }
        }

        return list;
    }
    
    /// <summary>
    /// Returns each distinct main texture name once, sorted with the default string comparer.
    /// Materials without a texture are skipped.
    /// </summary>
    public static List<string> GetTextureNames(List<Material> materials)
    {
        List<string> list = new List<string>();

        foreach (Material material in materials)
        {
            if (material.mainTexture != null &&
                !list.Contains(material.mainTexture.name)
               )
            {
                list.Add(material.mainTexture.name);
            }
        }
        
        list.Sort();
        
        return list;
    }

    /// <summary>
    /// Returns null when there is no texture. Inside LoadMultiTextureForAnimal the materials come
    /// from GetTexturedMaterials, which only keeps textured materials, so null does not reach the
    /// ToLower call there.
    /// </summary>
    private static string GetTextureName(Material material)
    {
        if (material.mainTexture != null)
        {
            return material.mainTexture.name;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Texture bytes are written twice: once as the original copy (true) and once as the working
    /// copy (false) that LoadTextureForAnimal reads. With null or empty bytes nothing is written,
    /// and textureNumber alone decides the built-in texture. The method returns false if the
    /// pedigree save fails.
    /// </summary>
    public static bool CreateAnimal(AnimalTypes animalType, AnimalBreeds animalBreed, Gender gender, byte[] animalTextureBytes, int textureNumber, string name, float growth)
    {
        // Logs the byte count when bytes are supplied, otherwise the texture number.
        Debug.Log("CreateAnimal name = " + name + ", texture = " + (animalTextureBytes == null ? textureNumber : animalTextureBytes.Length) + ", breed = " + animalBreed + ", type = " + animalType);
        
        if (animalTextureBytes != null && animalTextureBytes.Length > 0)
        {
            SaveAnimalTexture(animalTextureBytes, name, true);
            SaveAnimalTexture(animalTextureBytes, name, false);
        }

        Pedigree pedigree = new Pedigree();
        
        pedigree.guid = System.Guid.NewGuid();
        pedigree.name = name;
        pedigree.textureNumber = textureNumber;

        pedigree.animalType = animalType;
        pedigree.animalBreed = animalBreed;
        pedigree.foaled = DateTime.Now;
        // Gender and growth are assigned after ApplyBreedDefaults, so the caller's values win over
        // anything that call sets.
        pedigree.ApplyBreedDefaults();
        pedigree.gender = gender;
        pedigree.growth = growth;
        
        bool workDone = SpritePackages.SaveAnimalPedigree(pedigree, name);
        if (!workDone)
        {
            Debug.Log("Failed saving pedigree " + pedigree);
            return false;
        }

        // Asset unloading and a full garbage collection run only after a successful save.
        Resources.UnloadUnusedAssets();
        GC.Collect();
        return true;
    }
    
    /// <summary>
    /// Unlike CreateAnimal, this reads animalTextureBytes.Length directly, so the bytes array and
    /// both parent pedigrees must be non-null. It returns the saved pedigree, or null if saving
    /// fails.
    /// </summary>
    public static Pedigree CreateChildAnimal (AnimalTypes animalType, AnimalBreeds animalBreed, Gender gender, byte[] animalTextureBytes, int textureNumber, string name, float growth, Pedigree fatherPedigree, Pedigree motherPedigree)
    {
        Debug.Log("CreateAnimal name = " + name + ", texture = " + animalTextureBytes.Length + ", breed = " + animalBreed + ", type = " + animalType);
        
        if (animalTextureBytes.Length > 0)
        {
            SaveAnimalTexture(animalTextureBytes, name, true);
            SaveAnimalTexture(animalTextureBytes, name, false);
        }
        
        // Starting value: the mother's custom breed when the child's breed differs from the
        // father's, otherwise the father's.
        string customBreed = animalBreed != fatherPedigree.animalBreed ? motherPedigree.customAnimalBreed : fatherPedigree.customAnimalBreed;
        // When both parents share a breed, a non-empty custom breed wins, and the father's is
        // checked last so it overrides. Example: the mother has a custom breed and the father's is
        // empty, so the mother's is kept. If both are set, the father's is used.
        if (motherPedigree.animalBreed == fatherPedigree.animalBreed)
        {
            if (!string.IsNullOrEmpty(motherPedigree.customAnimalBreed))
            {
                customBreed = motherPedigree.customAnimalBreed;
            }
            if (!string.IsNullOrEmpty(fatherPedigree.customAnimalBreed))
            {
                customBreed = fatherPedigree.customAnimalBreed;
            }
        }

        Pedigree pedigree = new Pedigree();
        
        pedigree.guid = System.Guid.NewGuid();
        pedigree.name = name;
        pedigree.textureNumber = textureNumber;

        pedigree.animalType = animalType;
        pedigree.animalBreed = animalBreed;
        pedigree.customAnimalBreed = customBreed;
        pedigree.foaled = DateTime.Now;
        pedigree.ApplyBreedDefaults();
        pedigree.gender = gender;
        pedigree.age = 1f / 365;
        pedigree.growth = growth;
        
        // One random weight w is shared by all three scale axes and both stats. That keeps the
        // child's proportions consistent: w = 0 copies the mother, w = 1 copies the father.
        float w = UnityEngine.Random.value;
        float mutationOfPercent = 0.1f;
        pedigree.customScaleX = Mathf.Lerp(motherPedigree.customScaleX, fatherPedigree.customScaleX, w);
        pedigree.customScaleY = Mathf.Lerp(motherPedigree.customScaleY, fatherPedigree.customScaleY, w);
        pedigree.customScaleZ = Mathf.Lerp(motherPedigree.customScaleZ, fatherPedigree.customScaleZ, w);
        // Noise is 0.1 × (0.5 − r) with r in [0,1], so it lies in [−0.05, 0.05]. Example: mother
        // 1.0, father 1.2, w = 0.25 gives 1.05; then r = 0.1 adds 0.04, so the result is 1.09. The
        // value is not clamped.
        pedigree.agility = Mathf.Lerp(motherPedigree.agility, fatherPedigree.agility, w) + mutationOfPercent * (0.5f - UnityEngine.Random.value);
        pedigree.strength = Mathf.Lerp(motherPedigree.strength, fatherPedigree.strength, w) + mutationOfPercent * (0.5f - UnityEngine.Random.value);
        
        // The child keeps references to both parent pedigrees and starts with no pregnancy.
        pedigree.motherPedigree = motherPedigree;
        pedigree.fatherPedigree = fatherPedigree;
        pedigree.pregnancy = null;
        // Breeder and owner are both set to the current user name, passed through the XML
        // sanitizer.
        pedigree.breededBy = XmlUtils.SanitizeXmlString(ApiClient.UserName);
        pedigree.ownerName = XmlUtils.SanitizeXmlString(ApiClient.UserName);

        bool workDone = SpritePackages.SaveAnimalPedigree(pedigree, name);
        if (!workDone)
        {
            Debug.Log("Failed saving pedigree " + pedigree);
            return null;
        }

        Resources.UnloadUnusedAssets();
        GC.Collect();
        return pedigree;
    }

    /// <summary>
    /// Coroutine that must run through StartCoroutine. It writes an animal received as HorseData
    /// into the local folder, one payload per step with a frame yield between steps, so file IO is
    /// spread over frames. Null or empty payloads are skipped. When it ends it raises
    /// AnimalSavedEvent.
    /// </summary>
    public static IEnumerator SaveAnimal(HorseData data, string animalName)
    {
        // Defers all work to the next frame.
        yield return null;
        
        Pedigree pedigree = (Pedigree)SerializationUtils.Deserialize(typeof(Pedigree), data.Pedigree);
            
        pedigree.name = animalName;
        // Ownership is reassigned to the current user, whatever the received data says.
        pedigree.ownerName = ApiClient.UserName;

        // create animal folder
        String path = Paths.PathToCustomAnimal(animalName);
        // File.WriteAllBytes does not create directories, so the animal folder must exist before
        // any payload is written.
        if ( ! Directory.Exists(path))
            Directory.CreateDirectory(path);

        // save pedigree
        SpritePackages.SaveAnimalPedigree(pedigree, animalName);
        yield return null;
        // save mesh
        if (!IsNullOrEmpty(data.Mesh))
            File.WriteAllBytes(Paths.PathToCustomAnimalMesh(animalName, "Horse"), data.Mesh);
        yield return null;
        // save portrait picture
        if (!IsNullOrEmpty(data.PortraitPicture))
            File.WriteAllBytes(Paths.PathToCustomAnimalPortraitPicture(animalName), data.PortraitPicture);
        yield return null;
        // save pregnancy
        if (pedigree.pregnancy != null)
        {
            // create folder
            String pregnancyPath = Paths.PathToCustomAnimalPregnancy(animalName);
            if ( ! Directory.Exists(pregnancyPath))
                Directory.CreateDirectory(pregnancyPath);
        }
        // save father mesh
        if ( ! IsNullOrEmpty(data.PregnancyFolderFatherMesh))
            File.WriteAllBytes(Paths.PathToCustomAnimalPregnancyFatherMesh(animalName, "Horse"), data.PregnancyFolderFatherMesh);
        yield return null;
        // save father pedigree
        if ( ! IsNullOrEmpty(data.PregnancyFolderFatherPedigree))
            File.WriteAllBytes(Paths.InfoPathToCustomAnimalPregnancyFather(animalName), data.PregnancyFolderFatherPedigree);
        yield return null;
        // save father texture
        if (!IsNullOrEmpty(data.PregnancyFolderFatherTexture))
            File.WriteAllBytes(Paths.PathToCustomAnimalPregnancyFatherTexture(animalName), data.PregnancyFolderFatherTexture);
        yield return null;
        // save preview picture
        if (!IsNullOrEmpty(data.PreviewPicture))
            File.WriteAllBytes(Paths.PathToCustomAnimalPreviewPicture(animalName), data.PreviewPicture);
        yield return null;
        // save texture
        if ( ! IsNullOrEmpty(data.Texture))
        {
            // The received texture becomes both the original copy and the working copy, so
            // RestoreOriginalTexture can later return to it.
            File.WriteAllBytes(Paths.PathToCustomAnimalTexture(animalName, true), data.Texture);
            yield return null;
            File.WriteAllBytes(Paths.PathToCustomAnimalTexture(animalName, false), data.Texture);
        }
        yield return null;
        // The event is null when nothing has subscribed.
        if (AnimalSavedEvent != null)
        {
            AnimalSavedEvent(animalName);
        }
    }

    /// <summary>
    /// Loads the pedigree from disk and passes null overrides, so the texture and mesh offsets also
    /// come from disk.
    /// </summary>
    public static GameObject LoadAnimal(string name, bool forPaintReadableTexturesUnscaledMesh,  bool idlePose)
    {
        Pedigree pedigree = SpritePackages.LoadAnimalPedigree(name);
        return LoadAnimal(pedigree, forPaintReadableTexturesUnscaledMesh, idlePose, null, null);
    }
    
    /// <summary>
    /// Instantiates and sets up an animal from its pedigree. forPaintReadableTexturesUnscaledMesh
    /// skips scaling and pregnancy and loads readable textures. idlePose swaps in the paint
    /// animator controller. Either flag skips behaviour components. A non-null mainTexture or
    /// meshes replaces the disk lookup for the horse texture or the vertex offsets. Returns null
    /// when the prefab is missing.
    /// </summary>
    public static GameObject LoadAnimal(Pedigree pedigree, bool forPaintReadableTexturesUnscaledMesh, bool idlePose, Texture2D mainTexture, Dictionary<string, Vector3[]> meshes)
    {
        // The flag is true only when both mode flags are false. Example: (false, false) gives 1,
        // which is true; any flag set gives 0, which is false. The value only selects the prefab
        // path.
        int paintOrUnscaledInt = forPaintReadableTexturesUnscaledMesh || idlePose ? 0 : 1;
        bool paintOrUnscaled = paintOrUnscaledInt == 1;
        string prefabPath = Paths.PathToBuiltInAnimalModel3D(pedigree.animalType, pedigree.animalBreed, pedigree.gender, pedigree.growth, paintOrUnscaled);
        
        // Resources.Load returns null when nothing exists at the path. That case is logged and
        // null is returned before anything is instantiated.
        UnityEngine.Object model = Resources.Load(prefabPath);
        if (model == null)
        {
            Debug.LogError("3D model at path " + prefabPath + " is NULL");
            return null;
        }
        GameObject animalGameObject = (GameObject)GameObject.Instantiate(model);
        
        // Humans and paint-mode loads keep the prefab's own scale.
        if (pedigree.animalType != AnimalTypes.Human && !forPaintReadableTexturesUnscaledMesh)
        {
            ScaleAnimalGameObject(animalGameObject, pedigree);
        }
        
        animalGameObject.name = pedigree.name;
        // The tag is the type name, for example "Horse". Unity throws when the tag is not defined
        // in the project's tag list.
        animalGameObject.tag = pedigree.animalType.ToString();
        
        // Customized offsets are applied before pregnancy, so pregnancy deformation is added on
        // top of the customized vertices.
        LoadAndApplyCustomizedMeshes(pedigree.name, animalGameObject, meshes);
        
        // Pregnancy deformation appears only above 5% progress and never in paint mode.
        if (forPaintReadableTexturesUnscaledMesh == false && pedigree.pregnancy != null && pedigree.pregnancy.progress01 > 0.05f) {
            LoadAndApplyPregnancy(pedigree.animalType, pedigree.animalBreed, animalGameObject, pedigree.pregnancy.progress01);
        }

        List<Texture2D> loadedMultiTextures = null;
        
        // Horses get one main texture and humans get a texture per material. Other types keep
        // their prefab textures.
        if (pedigree.animalType == AnimalTypes.Horse)
        {
            // texture
            Material mainTexturedMaterial = GetMainTexturedMaterial(animalGameObject, pedigree.animalType);
            if (mainTexturedMaterial != null)
            {
                // The material's current texture is destroyed before its replacement is assigned.
                // If no override is given and LoadTextureForAnimal returns null, the material ends
                // up without a texture.
                if (mainTexturedMaterial.mainTexture != null)
                {
                    // destroy previous texture
                    GameObject.Destroy(mainTexturedMaterial.mainTexture);
                }
                if (mainTexture != null)
                {
                    mainTexturedMaterial.mainTexture = mainTexture;
                }
                else
                {
                    mainTexturedMaterial.mainTexture = LoadTextureForAnimal(pedigree, forPaintReadableTexturesUnscaledMesh);
                }
            }
            
            // The unicorn horn is found by the object name "Horn". Its texture is loaded at 256
            // pixels, with a fallback to 128 in the path.
            if (pedigree.animalBreed == AnimalBreeds.Unicorn) {
                GameObject horn = GameObjectUtils.SearchHierarchy(animalGameObject, "Horn");
                if (horn != null) {
                    MeshRenderer hornMeshRenderer = horn.GetComponent<MeshRenderer>();
                    Material hornMaterial = hornMeshRenderer.material;
                    String hornTexturePath = Paths.BuiltInHornTexturePath(pedigree.animalType, pedigree.animalBreed, pedigree.textureNumber);
                    Texture2D hornTexture = LoadTexture(hornTexturePath, 256, forPaintReadableTexturesUnscaledMesh, true);
                    hornMaterial.mainTexture = hornTexture;
                }
            }
        }
        else if (pedigree.animalType == AnimalTypes.Human)
        {
            List<Material> texturedMaterials = GetTexturedMaterials(animalGameObject);
            // The textures loaded here are handed to AnimalInfoComponent below, so they can be
            // destroyed with the object.
            LoadMultiTextureForAnimal(pedigree, texturedMaterials, forPaintReadableTexturesUnscaledMesh, out loadedMultiTextures);
        }
        
        // Added only to horses below the growth switch level, after scaling and mesh changes.
        // CollectIdlePoseBonesScaleInfo runs at once, on the pose just built.
        if (pedigree.animalType == AnimalTypes.Horse && pedigree.growth < GrowthManager.GROWTH_MODEL_SWITCH_LEVEL)
        {
            GenericAnimationCorrector generalAnimationCorrector = animalGameObject.AddComponent<GenericAnimationCorrector>();
            generalAnimationCorrector.CollectIdlePoseBonesScaleInfo();
        }
        
        // The prefab root is expected to carry an Animator, because speed is set on it in every
        // mode.
        Animator animator = animalGameObject.GetComponent<Animator>();
        if (idlePose)
        {
            // Inside this branch idlePose is true, so the name resolves to the type followed by
            // PaintAnimatorController, for example HorsePaintAnimatorController, loaded from the
            // type's built-in folder.
            string animatorControllerName = idlePose == false ? String.Format("{0}AnimatorController", pedigree.animalType) : String.Format("{0}PaintAnimatorController", pedigree.animalType);
            string animatorControllerPath = Paths.PathToBuiltInAnimalType(pedigree.animalType) + "/" + animatorControllerName;
            RuntimeAnimatorController runtimeAnimatorController = (RuntimeAnimatorController)GameObject.Instantiate(Resources.Load(animatorControllerPath));
            animator.runtimeAnimatorController = runtimeAnimatorController;
            animator.updateMode = AnimatorUpdateMode.AnimatePhysics;
        }
        // Agility scales animation playback directly: agility 1.2 plays 20% faster than 1.0.
        animator.speed = pedigree.agility;
        
        if (pedigree.animalType == AnimalTypes.Horse && !idlePose)
        {
            animalGameObject.AddComponent<EatIKScript>();
        }

        if (animalGameObject == null)
        {
            Debug.Log("No model for " + pedigree.name + " of type " + pedigree.animalType + " breed " + pedigree.animalBreed);
            return null;
        }

        // For horses and other non-human types, loadedMultiTextures is still null here.
        AnimalInfoComponent animalInfoComponent = animalGameObject.AddComponent<AnimalInfoComponent>();
        animalInfoComponent.pedigree = pedigree;
        animalInfoComponent.texturesToDestroyOnDestroy = loadedMultiTextures;
        
        // AnimalBehavior, collider forwarding and AnimalBrain are attached only to non-human
        // animals loaded with neither mode flag set.
        if (pedigree.animalType != AnimalTypes.Human)
        {
            if (!forPaintReadableTexturesUnscaledMesh && !idlePose)
            {
                AnimalBehavior animalBehavior = animalGameObject.AddComponent<AnimalBehavior>();
                animalBehavior.animal = Animal.CreateAnimalOfType(pedigree.animalType);
                animalBehavior.animal.gameObject = animalGameObject;

                // Every child collider gets a forwarding script whose enter, stay and exit events
                // go to the single AnimalBehavior, so a hit on any bone collider reaches it.
                Collider[] colliders = animalGameObject.GetComponentsInChildren<Collider>();
                foreach (Collider collider in colliders)
                {
                    ArmatureColliderEventScript armatureScript = collider.gameObject.AddComponent<ArmatureColliderEventScript>();
                    armatureScript.CollisionEnter += new ArmatureColliderEventScript.CollisionEnterEventHandler(animalBehavior.OnCollisionEnter);
                    armatureScript.CollisionStay += new ArmatureColliderEventScript.CollisionStayEventHandler(animalBehavior.OnCollisionStay);
                    armatureScript.CollisionExit += new ArmatureColliderEventScript.CollisionExitEventHandler(animalBehavior.OnCollisionExit);
                }

                // AnimalBrain is added last, after the behaviour and its collision wiring exist.
                animalGameObject.AddComponent<AnimalBrain>();
            }
        }
        
        return animalGameObject;
    }

    /// <summary>
    /// Replaces localScale rather than multiplying it. The steps are: growth coefficient, then the
    /// type and breed adjustment, then per-axis custom scale. Example: a coefficient of (0.8, 0.8,
    /// 0.8) that the breed step leaves unchanged, with custom scale (1, 1.1, 1), gives (0.8, 0.88,
    /// 0.8).
    /// </summary>
    public static void ScaleAnimalGameObject(GameObject animalGameObject, Pedigree pedigree)
    {
        Vector3 scaleCoefficient = GrowthManager.ModelScaleCoefficient(pedigree.growth);
        scaleCoefficient = BuiltInSpritePackages.LocalScaleModel(pedigree.animalType, pedigree.animalBreed, scaleCoefficient);
        scaleCoefficient.x *= pedigree.customScaleX;
        scaleCoefficient.y *= pedigree.customScaleY;
        scaleCoefficient.z *= pedigree.customScaleZ;
        animalGameObject.transform.localScale = scaleCoefficient;
    }

    /// <summary>
    /// For each mesh in the object, offsets come from the supplied dictionary when one is given,
    /// and a mesh missing from it is left untouched with no disk fallback. Otherwise they are read
    /// from disk by mesh name. Offsets are added vertex by vertex, for example (0,1,0) + (0,0.1,0)
    /// = (0,1.1,0). A length mismatch is logged and that mesh is skipped.
    /// </summary>
    private static void LoadAndApplyCustomizedMeshes(string animalName, GameObject animalGameObject, Dictionary<string, Vector3[]> meshes)
    {
        Dictionary<Mesh, Transform> dictMesh2Parent = GameObjectUtils.findAllMeshesWithParent(animalGameObject);
        foreach (Mesh mesh in dictMesh2Parent.Keys) 
        {
            Vector3[] meshVerticesDiff = null;
            if (meshes != null)
            {
                if (meshes.ContainsKey(mesh.name))
                {
                    meshVerticesDiff = meshes[mesh.name];
                }
            }
            else
            {
                meshVerticesDiff = SpritePackages.LoadAnimalCustomizedMeshData(animalName, mesh.name);
            }
            
            if (meshVerticesDiff != null) {
                // The mesh is swapped for a private copy so the shared mesh asset, and other
                // animals using it, are not changed.
                Mesh meshInstance = ReplaceMeshWithInstanceCopy(mesh, dictMesh2Parent[mesh]);
                Vector3[] originalVertices = meshInstance.vertices;
                if (originalVertices.Length == meshVerticesDiff.Length)
                {
                    for (int i = 0; i < originalVertices.Length; i++)
                    {
                        originalVertices[i] = originalVertices[i] + meshVerticesDiff[i];
                    }
                    // Mesh.vertices returns a copy, so the edited array has to be assigned back
                    // before the mesh changes.
                    meshInstance.vertices = originalVertices;
                } else {
                    Debug.Log("Mesh " + mesh.name + " for animal " + animalName + " has " + originalVertices.Length + " vertices, but meshVerticesDiff has " + meshVerticesDiff.Length + " vertices. Cannot apply!");
                }
            }
        }
    }
    
    /// <summary>
    /// Searches under parent for a skinned renderer whose sharedMesh is this mesh, then for a
    /// MeshFilter. The first one found gets a clone, which is returned. Returns null when neither
    /// holds the mesh.
    /// </summary>
    private static Mesh ReplaceMeshWithInstanceCopy(Mesh mesh, Transform parent)
    {
        SkinnedMeshRenderer[] skinnedMeshRenderers = parent.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers)
        {
            Debug.Log("ReplaceMeshWithInstanceCopy renderer = " + skinnedMeshRenderer);
            if (skinnedMeshRenderer != null)
            {
                Debug.Log("ReplaceMeshWithInstanceCopy renderer shared mesh = " + skinnedMeshRenderer.sharedMesh);
                if (skinnedMeshRenderer.sharedMesh == mesh)
                {
                    Mesh meshInstance = GameObject.Instantiate<Mesh>(mesh);
                    // Instantiate appends "(Clone)" to the name. The original name is restored
                    // because offsets, dictionary keys and stallion mesh files are all looked up
                    // by mesh name.
                    meshInstance.name = mesh.name;
                    skinnedMeshRenderer.sharedMesh = meshInstance;
                    return meshInstance;
                }
            }
        }
        MeshFilter[] meshFilters = parent.GetComponentsInChildren<MeshFilter>();
        foreach (MeshFilter mf in meshFilters)
        {
            if (mf != null && mf.mesh == mesh)
            {
                Mesh meshInstance = GameObject.Instantiate<Mesh>(mesh);
                meshInstance.name = mesh.name;
                mf.mesh = meshInstance;
                return meshInstance;
            }
        }
        return null;
    }
    
    /// <summary>
    /// Loads one built-in offset array for the type and breed, and returns early with a log when
    /// the asset is missing. Every mesh in the object gets its own copy and has those offsets
    /// scaled by progress added to it. Example: progress 0.5 and offset (0,−0.2,0) move a vertex by
    /// (0,−0.1,0).
    /// </summary>
    public static void LoadAndApplyPregnancy(AnimalTypes animalType, AnimalBreeds animalBreed, GameObject animalGameObject, float pregnancyProgress01) {
        Debug.Log("LoadAndApplyPregnancy");
        
        // load
        Vector3[] pregnancyVertices = null;
        // Load pregnancy vertices
        {
            string pregnancyMeshPath = Paths.PathToBuiltInAnimalPregnancyMesh(animalType, animalBreed);
            TextAsset pregnancyFile = (TextAsset)Resources.Load(pregnancyMeshPath);
            if (pregnancyFile != null)
                pregnancyVertices = SpritePackages.LoadAnimalCustomizedMeshData(pregnancyFile);
            else {
                Debug.Log("Pregnancy mesh for animalType = " + animalType + ", animalBreed = " + animalBreed + " not found at " + pregnancyMeshPath);
                return;
            }
        }
        
        // find all meshes in model to apply
        var dictMesh2Parent = GameObjectUtils.findAllMeshesWithParent(animalGameObject);
        // foreach mesh in model
        foreach (Mesh mesh in dictMesh2Parent.Keys)
        {
            var meshOriginalCopy = mesh.vertices;
            var meshInstance = ReplaceMeshWithInstanceCopy(mesh, dictMesh2Parent[mesh]);
            var meshVertices = meshInstance.vertices;
            // Only the first min(mesh vertices, offsets) vertices are moved, so a shorter array
            // leaves the remaining vertices where they were.
            for (int i = 0, count = Mathf.Min(meshVertices.Length, pregnancyVertices.Length); i < count; i++)
                meshVertices[i] += pregnancyVertices[i] * pregnancyProgress01;
            meshInstance.vertices = meshVertices;
        }
    }
    
    /// <summary>
    /// Switches every rigidbody under obj to continuous collision detection.
    /// </summary>
    private static void EnableContinousCollisionDetection(GameObject obj)
    {
        Rigidbody[] rigidbodies = obj.GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody rigidbody in rigidbodies)
        {
            rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
        }
    }

    /// <summary>
    /// Prefers the custom working copy, loaded at DeviceTextureSize with a half-width fallback.
    /// Otherwise it uses the built-in or cached texture for the pedigree's texture number.
    /// </summary>
    public static Texture2D LoadTextureForAnimal(Pedigree pedigree, bool forPaint)
    {
        string customTexturePath = Paths.PathToCustomAnimalTexture(pedigree.name, false);
        
        Texture2D texture = null;
        if (File.Exists(customTexturePath))
        {
            texture = LoadTexture(customTexturePath, DeviceTextureSize, forPaint, true);
        }
        else
        {
            texture = LoadBuiltInTextureForAnimal(pedigree.animalType, pedigree.animalBreed, pedigree.textureNumber, DeviceTextureSize, forPaint);
        }
        // If neither a custom nor a built-in texture loads, texture is null here and is returned
        // unnamed.
        if (texture != null)
        {
            texture.name = "texture";
        }

        return texture;
    }
    
    /// <summary>
    /// Returns raw bytes instead of a texture. It tries built-in paths at width and width/2, then
    /// cached paths at the same two widths, and returns the first found or null. Example: width
    /// 2048 tries 2048, then 1024; the loop stops at 512 because that is below 1024.
    /// </summary>
    public static byte[] LoadBuiltInTextureBytesForAnimal(AnimalTypes animalType, AnimalBreeds animalBreed, int textureNumber, int width)
    {
        for (int width2 = width; width2 >= width / 2; width2 /= 2)
        {
            string builtInTexturePath = Paths.BuiltInTexturePath(animalType, animalBreed, textureNumber, width2);
            if (File.Exists(builtInTexturePath))
            {
                TextAsset builtInTextureAsset = (TextAsset)Resources.Load(builtInTexturePath);
                if (builtInTextureAsset != null)
                {
                    return builtInTextureAsset.bytes;
                }
            }
        }

        for (int width2 = width; width2 >= width / 2; width2 /= 2)
        {
            string cachedTexturePath = Paths.CachedTexturePath(animalType, animalBreed, textureNumber, width2);
            if (File.Exists(cachedTexturePath))
            {
                return File.ReadAllBytes(cachedTexturePath);
            }
        }
        return null;
    }
    
    /// <summary>
    /// forPaint allocates an RGB24 texture without mipmaps, otherwise the default format. The
    /// texture is reused across attempts: built-in paths at width and width/2 first, then cached
    /// paths. If every attempt fails, the texture is destroyed and null is returned.
    /// </summary>
    public static Texture2D LoadBuiltInTextureForAnimal(AnimalTypes animalType, AnimalBreeds animalBreed, int textureNumber, int width, bool forPaint)
    {
        Texture2D texture = null;
        if (forPaint)
        {
            texture = new Texture2D(width, width, TextureFormat.RGB24, false);
        }
        else
        {
            texture = new Texture2D(width, width);
        }

        bool workDoneTexture = false;
        for (int width2 = width; width2 >= width / 2; width2 /= 2)
        {
            string builtInTexturePath = Paths.BuiltInTexturePath(animalType, animalBreed, textureNumber, width2);
            workDoneTexture = TextureLoader.LoadImageIntoTexture(texture, builtInTexturePath, forPaint);
            if (workDoneTexture)
            {
                break;
            }
        }
        if (!workDoneTexture)
        {
            for (int width2 = width; width2 >= width / 2; width2 /= 2)
            {
                string cachedTexturePath = Paths.CachedTexturePath(animalType, animalBreed, textureNumber, width2);
                workDoneTexture = TextureLoader.LoadImageIntoTexture(texture, cachedTexturePath, forPaint);
                if (workDoneTexture)
                {
                    break;
                }
            }
        }
        
        if (workDoneTexture)
        {
            return texture;
        }
        if (texture != null)
        {
            GameObject.Destroy(texture);
            texture = null;
        }
        return null;
    }
    
    /// <summary>
    /// With trySmallerWidth, a failed load is retried with every occurrence of width's digits in
    /// the path replaced by half the width. Example: a path containing 2048 is tried as given, then
    /// with 1024. At width 256, 256 is tried first, then 128. A texture that never loads is
    /// destroyed and null is returned.
    /// </summary>
    public static Texture2D LoadTexture(string path, int width, bool readable, bool trySmallerWidth)
    {
        Texture2D texture = null;
        bool workDone = false;

        if (readable)
        {
            texture = new Texture2D(width, width, TextureFormat.RGB24, false);
        }
        else
        {
            texture = new Texture2D(width, width);
        }

        if (trySmallerWidth)
        {
            for (int width2 = width; width2 >= width / 2; width2 /= 2)
            {
                workDone = TextureLoader.LoadImageIntoTexture(texture, path, readable);
                if (workDone)
                {
                    break;
                }
                path = path.Replace(width.ToString(), (width / 2).ToString());
            }
        }
        else
        {
            workDone = TextureLoader.LoadImageIntoTexture(texture, path, readable);
        }

        if (!workDone)
        {
            GameObject.Destroy(texture);
            texture = null;
        }
        return texture;
    }
    
    /// <summary>
    /// Loads the list of texture file names for the pedigree's type, breed, gender, growth and
    /// texture number. Each non-ignored material is matched to its file name, which throws if it is
    /// missing. Each distinct texture name is loaded once, custom file first. Paint mode falls back
    /// to the built-in readable file. Outside paint mode, a missing custom file leaves the prefab
    /// texture in place and makes the result false.
    /// </summary>
    public static bool LoadMultiTextureForAnimal(Pedigree pedigree, List<Material> texturedMaterials, bool forPaint, out List<Texture2D> loadedTextures)
    {
        bool workDone = true;
        Dictionary<string, Texture2D> loadedTexturesByName = new Dictionary<string, Texture2D>();
        List<string> namesWithExtensions = BuiltInSpritePackages.ReadListAtPath(Paths.BuiltInMultiTexturesListPath(pedigree.animalType, pedigree.animalBreed, pedigree.gender, pedigree.growth, pedigree.textureNumber));
        
        foreach (Material material in texturedMaterials)
        {
            string textureName = GetTextureName(material);
            
            bool nameContainsPartToIgnore = false;
            foreach (string partToIgnore in PartsOfTextureNamesToIgnoreLowercase)
            {
                if (textureName.ToLower().Contains(partToIgnore))
                {
                    nameContainsPartToIgnore = true;
                    break;
                }
            }
            if (nameContainsPartToIgnore)
            {
                continue;
            }
            
            string textureNameWithExtension = MultiTextureNameAddExtension(textureName, namesWithExtensions);
            
            Texture2D loadedTexture = null;
            // Materials that share a texture name get the same Texture2D instance.
            if (loadedTexturesByName.ContainsKey(textureName))
            {
                loadedTexture = loadedTexturesByName[textureName];
            }
            else
            {
                // The new texture takes the dimensions of the material's current texture.
                int textureWidth = material.mainTexture.width;
                int textureHeight = material.mainTexture.height;
                string customPath = Paths.PathToCustomAnimalMultiTexture(pedigree.name, false, textureNameWithExtension);
                if (File.Exists(customPath))
                {
                    if (forPaint)
                    {
                        loadedTexture = new Texture2D(textureWidth, textureHeight, TextureFormat.RGBA32, false);
                    }
                    else
                    {
                        loadedTexture = new Texture2D(textureWidth, textureHeight);
                    }
                    TextureLoader.LoadImageIntoTexture(loadedTexture, customPath, forPaint);
                }
                if (loadedTexture == null)
                {
                    if (forPaint)
                    {
                        string builtInPath = Paths.BuiltInReadableMultiTexturePath(pedigree.animalType, pedigree.animalBreed, pedigree.gender, pedigree.growth, pedigree.textureNumber, textureNameWithExtension);
                        loadedTexture = new Texture2D(textureWidth, textureHeight, TextureFormat.RGBA32, false);
                        TextureLoader.LoadImageIntoTexture(loadedTexture, builtInPath, forPaint);
                    }
                }
                if (loadedTexture != null)
                {
                    loadedTexturesByName.Add(textureName, loadedTexture);
                }
                else
                {
                    workDone = false;
                }
            }
            if (loadedTexture != null)
            {
                loadedTexture.name = textureName;
                material.mainTexture = loadedTexture;
            }
        }
        
        // Each distinct loaded texture appears once. The caller owns them, and LoadAnimal passes
        // them to AnimalInfoComponent for destruction.
        loadedTextures = new List<Texture2D>();
        loadedTextures.AddRange(loadedTexturesByName.Values);
        loadedTexturesByName.Clear();
        
        return workDone;
    }
    
    /// <summary>
    /// Compares name, ordinally, with the part of each entry before its first dot. Example: "torso"
    /// matches "torso.png" and also "torso.x.png". Throws when an entry checked before the match
    /// has no dot, or when nothing matches.
    /// </summary>
    private static string MultiTextureNameAddExtension(string name, List<string> namesWithExtensions)
    {
        foreach (string nameWithExtension in namesWithExtensions)
        {
            int dotAt = nameWithExtension.IndexOf(".");
            if (dotAt < 0)
            {
                throw  new ApplicationException("Extension for texture name " + name + " not defined");
            }
            if (string.Equals(name, nameWithExtension.Substring(0, dotAt)))
            {
                return nameWithExtension;
            }
        }
        throw new ApplicationException("Extension for texture name " + name + " not found");
    }
    
    /// <summary>
    /// Optionally writes the current main texture as the working copy, then saves the pedigree from
    /// AnimalInfoComponent under the object's name. The object must carry that component. Returns
    /// false only when the pedigree save fails.
    /// </summary>
    public static bool SaveAnimal(GameObject animalGameObject, AnimalTypes animalType, bool saveTexture)
    {
        Debug.Log("Save animalGameObject " + animalGameObject.name);
        if (saveTexture)
        {
            SaveAnimalTexture(animalGameObject, animalType);
        }
        AnimalInfoComponent animalInfoComponent = animalGameObject.GetComponent<AnimalInfoComponent>();
        bool workDone = SpritePackages.SaveAnimalPedigree(animalInfoComponent.pedigree, animalGameObject.name);
        if (!workDone)
        {
            Debug.Log("Failed to save pedigree for animal " + animalGameObject.name);
            return false;
        }

        Resources.UnloadUnusedAssets();
        return true;
    }

    /// <summary>
    /// EncodeToPNG needs the main texture's pixels to be readable on the CPU.
    /// </summary>
    public static void SaveAnimalTexture(GameObject animalGameObject, AnimalTypes animalType)
    {
        Material mainTexturedMaterial = GetMainTexturedMaterial(animalGameObject, animalType);
        Texture2D texture = (Texture2D)mainTexturedMaterial.mainTexture;
        SaveAnimalTexture(texture, animalGameObject.name);
    }
    
    /// <summary>
    /// Writes only the working copy, so the original copy stays available to
    /// RestoreOriginalTexture.
    /// </summary>
    public static void SaveAnimalTexture(Texture2D texture, string animalName)
    {
        if (texture == null)
        {
            Debug.Log("No texture to save.");
        }
        else
        {
            SaveAnimalTexture(texture.EncodeToPNG(), animalName, false);
        }
    }

    /// <summary>
    /// textureIsOriginalTexture chooses between the original and the working file. The animal
    /// folder is created on demand, and an existing file is overwritten.
    /// </summary>
    public static void SaveAnimalTexture(byte[] textureBytes, string animalName, bool textureIsOriginalTexture)
    {
        Debug.Log("Texture bytes: " + textureBytes.Length);
        
        string texturePath = Paths.PathToCustomAnimalTexture(animalName, textureIsOriginalTexture);
        Debug.Log("SaveAnimalTexture Texture path: " + texturePath);
        if (!Directory.Exists(Paths.PathToCustomAnimal(animalName)))
        {
            Directory.CreateDirectory(Paths.PathToCustomAnimal(animalName));
        }
        File.WriteAllBytes(texturePath, textureBytes);
        textureBytes = null;
    }
    
    /// <summary>
    /// Writes into the mare's pregnancy folder, creating it first. Failures surface as exceptions,
    /// so a normal return is always true.
    /// </summary>
    public static bool SaveAnimalTextureAsPregnancyFatherTexture(byte[] textureBytes, string pregnantMareName)
    {
        Debug.Log("Texture bytes: " + textureBytes.Length);
        
        string texturePath = Paths.PathToCustomAnimalPregnancyFatherTexture(pregnantMareName);
        Debug.Log("SaveAnimalTexture Texture path: " + texturePath);
        if (!Directory.Exists(Paths.PathToCustomAnimalPregnancy(pregnantMareName)))
        {
            Directory.CreateDirectory(Paths.PathToCustomAnimalPregnancy(pregnantMareName));
        }
        File.WriteAllBytes(texturePath, textureBytes);
        textureBytes = null;
        return true;
    }

    /// <summary>
    /// Each texture's name must match an entry in the list, or MultiTextureNameAddExtension throws.
    /// Textures named in LoadMultiTextureForAnimal meet this. A normal return is always true.
    /// </summary>
    public static bool SaveAnimalMultiTexture(Pedigree pedigree, IEnumerable<Texture2D> textures)
    {
        bool workDone = true;
        List<string> namesWithExtensions = BuiltInSpritePackages.ReadListAtPath(Paths.BuiltInMultiTexturesListPath(pedigree.animalType, pedigree.animalBreed, pedigree.gender, pedigree.growth, pedigree.textureNumber));
        
        foreach (Texture2D texture in textures)
        {
            string extendedName = MultiTextureNameAddExtension(texture.name, namesWithExtensions);
            string extendedPath = Paths.PathToCustomAnimalMultiTexture(pedigree.name, false, extendedName);
            if (!Directory.Exists(Paths.PathToCustomAnimal(pedigree.name)))
            {
                Directory.CreateDirectory(Paths.PathToCustomAnimal(pedigree.name));
            }
            File.WriteAllBytes(extendedPath, texture.EncodeToPNG());
        }
        
        return workDone;
    }
    
    /// <summary>
    /// Humans: every listed multi-texture custom file is deleted, so built-in textures apply again.
    /// Other types: if the original copy exists and decodes, it is re-encoded to PNG and becomes
    /// the working copy. Otherwise the working copy is deleted so the built-in texture is used.
    /// Returns false only when the pedigree is missing.
    /// </summary>
    public static bool RestoreOriginalTexture(string animalName)
    {
        Pedigree pedigree = SpritePackages.LoadAnimalPedigree(animalName);
        
        if (pedigree == null)
        {
            Debug.LogError("RestoreOriginalTexture: no pedigree");
            return false;
        }
        
        if (pedigree.animalType == AnimalTypes.Human)
        {
            List<string> namesWithExtensions = BuiltInSpritePackages.ReadListAtPath(Paths.BuiltInMultiTexturesListPath(pedigree.animalType, pedigree.animalBreed, pedigree.gender, pedigree.growth, pedigree.textureNumber));
            foreach (string nameWithExtension in namesWithExtensions)
            {
                string extendedPath = Paths.PathToCustomAnimalMultiTexture(animalName, false, nameWithExtension);
                if (File.Exists(extendedPath))
                {
                    File.Delete(extendedPath);
                }
            }
            return true;
        }

        byte[] textureBytes = null;
        
        string customTexturePath = Paths.PathToCustomAnimalTexture(animalName, true);
        if (File.Exists(customTexturePath))
        {
            // The original is decoded and re-encoded as PNG, not copied byte for byte.
            Texture2D texture = LoadTexture(customTexturePath, DeviceTextureSize, true, true);
            if (texture != null)
            {
                textureBytes = texture.EncodeToPNG();
            }
        }

        if (textureBytes == null)
        {
            // File.Delete does nothing when the file is absent.
            File.Delete(Paths.PathToCustomAnimalTexture(animalName, false));
            return true;
        }
        else
        {
            SaveAnimalTexture(textureBytes, animalName, false);
            return true;
        }
    }
    
    /// <summary>
    /// Deletes the whole pregnancy folder recursively, including any father pedigree, texture and
    /// mesh files in it.
    /// </summary>
    public static void RemovePregnancyFolder(string mareName)
    {
        String pregnancyPath = Paths.PathToCustomAnimalPregnancy(mareName);
        if (Directory.Exists(pregnancyPath))
        {
            Directory.Delete(pregnancyPath, true);
        }
    }
    
    /// <summary>
    /// Counts top-level files named like "Body.mesh" or "Body.MESH" (case-insensitive). A file
    /// named exactly ".mesh" does not count, and the pregnancy subfolder is not searched. GetFiles
    /// throws if the animal folder does not exist.
    /// </summary>
    public static bool IsMeshCustom(string animalName)
    {
        int totalMeshesFound = 0;
        var di = new DirectoryInfo(Paths.PathToCustomAnimal(animalName));
        var files = di.GetFiles();
        foreach (FileInfo fi in files)
        {
            if (fi.Name.Length > ".mesh".Length && String.Equals(fi.Name.Substring(fi.Name.Length - ".mesh".Length), ".mesh", StringComparison.OrdinalIgnoreCase))
            {
                totalMeshesFound++;
            }
        }
        return totalMeshesFound > 0;
    }

    /// <summary>
    /// Deletes the same set of files that IsMeshCustom counts and returns how many were removed.
    /// </summary>
    public static int RestoreOriginalMesh(string animalName)
    {
        int totalMeshesDeleted = 0;
        var di = new DirectoryInfo(Paths.PathToCustomAnimal(animalName));
        var files = di.GetFiles();
        foreach (FileInfo fi in files)
        {
            if (fi.Name.Length > ".mesh".Length && String.Equals(fi.Name.Substring(fi.Name.Length - ".mesh".Length), ".mesh", StringComparison.OrdinalIgnoreCase))
            {
                File.Delete(di.FullName + Paths.DirectorySeparatorChar + fi.Name);
                totalMeshesDeleted++;
            }
        }
        return totalMeshesDeleted;
    }
    
    /// <summary>
    /// Unity's bool test on obj is also false for objects that have already been destroyed. For
    /// animals with an AnimalBehavior, renderers are hidden and the main texture is destroyed
    /// before the object itself.
    /// </summary>
    public static void DestroyAnimal(GameObject obj)
    {
        if (obj)
        {
            AnimalBehavior animalBehavior = obj.GetComponent<AnimalBehavior>();
            if (animalBehavior != null)
            {
                // destroy texture
                Material mainTexturedMaterial = GetMainTexturedMaterial(obj, animalBehavior.animal.Type);
                if (mainTexturedMaterial.mainTexture != null)
                {
                    Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
                    foreach (Renderer renderer in renderers)
                    {
                        renderer.enabled = false;
                    }
                    GameObject.Destroy(mainTexturedMaterial.mainTexture);
                    mainTexturedMaterial.mainTexture = null;
                }
            }
            GameObject.Destroy(obj);
            obj = null;
        }
    }
    
    /// <summary>
    /// Copies the stallion's pedigree, working texture and any per-mesh custom files into the
    /// mare's pregnancy data. Then it attaches a Pregnancy holding the stallion's guid and name and
    /// saves the mare's pedigree last. Mesh files are found by the names of the stallion's live
    /// meshes, so its gameObject must be loaded.
    /// </summary>
    public static void MakeMarePregnant(Animal stallion, Animal mare)
    {
        SpritePackages.SaveAnimalBreedingFatherPedigree(stallion.GetPedigree(), mare.Name);
        
        // father texture
        string stallionTexturePath = Paths.PathToCustomAnimalTexture(stallion.Name, false);
        if (SpritePackages.FileExists(stallionTexturePath))
        {
            byte[] textureBytes = System.IO.File.ReadAllBytes(stallionTexturePath);
            File.WriteAllBytes(Paths.PathToCustomAnimalPregnancyFatherTexture(mare.Name), textureBytes);
        }
        
        // father meshes
        Dictionary<Mesh, Transform> dictMesh2Parent = GameObjectUtils.findAllMeshesWithParent(stallion.gameObject);
        foreach (Mesh mesh in dictMesh2Parent.Keys) 
        {
            string stallionMeshPath = Paths.PathToCustomAnimalMesh(stallion.Name, mesh.name);
            if (SpritePackages.FileExists(stallionMeshPath))
            {
                byte[] meshBytes = System.IO.File.ReadAllBytes(stallionMeshPath);
                File.WriteAllBytes(Paths.PathToCustomAnimalPregnancyFatherMesh(mare.Name, mesh.name), meshBytes);
            }
        }
        
        // mare pregnant
        Pregnancy pregnancy = new Pregnancy(stallion.GetPedigree().guid, stallion.Name);
        mare.GetPedigree().pregnancy = pregnancy;
        SpritePackages.SaveAnimalPedigree(mare.GetPedigree(), mare.Name);
    }
    
    /// <summary>
    /// The preview, portrait and small portrait loaders each build a linear texture from the
    /// animal's stored picture path.
    /// </summary>
    public static Texture2D LoadAnimalPreviewPicture(string animalName, bool makeReadOnly)
    {
        string path = Paths.PathToCustomAnimalPreviewPicture(animalName);
        Texture2D texture = TextureLoader.CreateLinearTexture(path, makeReadOnly);
        return texture;
    }
    
    public static void SaveAnimalPreviewTexture (string animalName, Texture2D tex)
    {
        string path = Paths.PathToCustomAnimalPreviewPicture(animalName);
        // EncodeToJPG takes a quality from 1 to 100. The preview and portraits are all saved at
        // 65.
        byte[] jpt = tex.EncodeToJPG(65);
        File.WriteAllBytes(path, jpt);
    }
    
    public static Texture2D LoadAnimalPortraitPicture(string animalName, bool makeReadOnly)
    {
        string path = Paths.PathToCustomAnimalPortraitPicture(animalName);
        Texture2D texture = TextureLoader.CreateLinearTexture(path, makeReadOnly);
        return texture;
    }
    
    public static Texture2D LoadAnimalPortraitPictureSmall(string animalName, bool makeReadOnly)
    {
        string path = Paths.PathToCustomAnimalPortraitPictureSmall(animalName);
        Texture2D texture = TextureLoader.CreateLinearTexture(path, makeReadOnly);
        return texture;
    }
    
    public static void SaveAnimalPortraitTexture (string animalName, Texture2D tex)
    {
        string path = Paths.PathToCustomAnimalPortraitPicture(animalName);
        byte[] jpt = tex.EncodeToJPG(65);
        File.WriteAllBytes(path, jpt);
    }
    
    public static void SaveAnimalPortraitTextureSmall (string animalName, Texture2D tex)
    {
        string path = Paths.PathToCustomAnimalPortraitPictureSmall(animalName);
        byte[] jpt = tex.EncodeToJPG(65);
        File.WriteAllBytes(path, jpt);
    }
    
    /// <summary>
    /// Coroutine that photographs an animal for its preview picture. If no object with that name
    /// exists, a temporary one is spawned at the herd's position on the terrain. The animal's
    /// current action is cancelled, the main camera is aimed at its head and ambient light is
    /// raised. A centred square of the screen is captured and saved, then light and camera are
    /// restored and any temporary animal is removed.
    /// </summary>
    public static IEnumerator CreateAnimalPreviewTexture(string animalName)
    {
        GameObject animalGameObject = GameObject.Find(animalName);
        bool deleteAnimalAfterScreenshot = false;
        if (animalGameObject == null)
        {
            deleteAnimalAfterScreenshot = true;
            animalGameObject = HerdFactory.AddAnimal(animalName);
            Vector3 pos = GameObject.Find("Animal Herds/Horses").transform.position;
            pos.y = TerrainSensoryData.SampleHeight(pos);
            animalGameObject.transform.position = pos;
        }
            
        // stop animal from moving around if it takes a while
        yield return null;
        AnimalBehavior ab = animalGameObject.GetComponent<AnimalBehavior>();
        if (ab == null)
        {
            ab = animalGameObject.AddComponent<AnimalBehavior>();
        }
        ab.CancelCurrentAction();

        yield return null;
        // The camera's position and rotation are recorded and restored after the capture.
        Vector3 cameraPos = Camera.main.transform.position;
        Quaternion cameraRot = Camera.main.transform.rotation;

        // Position camera in front of animal and look at animal
        float cameraSideOffsetCoeff = 0.5f - UnityEngine.Random.value;
        if (Mathf.Abs(cameraSideOffsetCoeff) < 0.2f)
        {
            cameraSideOffsetCoeff = Mathf.Sign(cameraSideOffsetCoeff) * 0.2f;
        }
        
        GameObject mouthGameObject = animalGameObject.transform.Find(ab.animal.HeadBonesPath).gameObject;
        // The camera sits 2.7 units along the animal's forward from the head bone and is lowered
        // by 0.15 × scale.y along the animal's up. It looks at a point 0.15 × scale.y above the
        // head.
        Camera.main.transform.position = mouthGameObject.transform.position + animalGameObject.transform.forward * 2.7f - animalGameObject.transform.localScale.y * animalGameObject.transform.up * 0.15f + cameraSideOffsetCoeff * 3.0f * animalGameObject.transform.right;
        Camera.main.transform.LookAt(mouthGameObject.transform.position + animalGameObject.transform.localScale.y * Vector3.up * 0.15f);

        // sun light affects on whiteness of pic
        Color ambientColor = RenderSettings.ambientLight;
        // A darker ambient light is raised to a grey of 0.7. The original colour is restored after
        // the capture.
        if (ambientColor.grayscale < 0.7f)
        {
            RenderSettings.ambientLight = new Color(0.7f, 0.7f, 0.7f);
        }

        // Capture animal to texture
        yield return null;
        // ReadPixels has to run after the frame has rendered, which WaitForEndOfFrame provides.
        yield return new WaitForEndOfFrame();
        
        // The square's side is a fraction of the screen height, centred on screen. Example: at
        // 1920×1080 the side is 400, placed at x 760 and y 340.
        float rectWidthHeight = ((float)Screen.height) / 2.7f;
        Rect captureRect = new Rect((Screen.width - rectWidthHeight) / 2, (Screen.height - rectWidthHeight) / 2, rectWidthHeight, rectWidthHeight);
        Texture2D screenshot = new Texture2D(Mathf.RoundToInt(captureRect.width), Mathf.RoundToInt(captureRect.height), TextureFormat.RGB24, false);
        screenshot.ReadPixels(captureRect, 0, 0, false);
        // Apply keeps the texture readable, so the JPEG encoding that follows can read its pixels.
        screenshot.Apply(true, false);
        // Save picture
        AnimalFactory.SaveAnimalPreviewTexture(animalName, screenshot);
        // The capture is destroyed once its JPEG is on disk.
        UnityEngine.Object.Destroy(screenshot);
        yield return null;

        yield return new WaitForEndOfFrame();
        RenderSettings.ambientLight = ambientColor;
        Camera.main.transform.position = cameraPos;
        Camera.main.transform.rotation = cameraRot;
        
        if (deleteAnimalAfterScreenshot)
        {
            // A temporary animal is taken off the herd list before it is destroyed.
            HerdFactory.herd.Remove(animalGameObject);
            UnityEngine.Object.DestroyObject(animalGameObject);
        }
        yield return null;
    }

    /// <summary>
    /// Treats a null array and a zero-length array alike as no payload.
    /// </summary>
    private static bool IsNullOrEmpty (byte[] b)
    {
        if (b == null) return true;
        return b.Length == 0;
    }
}
