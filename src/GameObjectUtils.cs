/*
 * Static helpers for Unity scene hierarchies: adding and removing colliders built from the meshes
 * under an object, depth-first searches by name, substring or tag, walking up to the root, and
 * reading or writing material colors. The collider builders use the mesh finders
 * (findAllMeshesWithParent, findSkinnedMeshes, findArmature, SearchHierarchy), give each new
 * collider the root object's tag, and return the last one made or null. GetColors turns materials
 * into MaterialInfo name/color pairs with "(Instance)" stripped, and ApplyColors matches those
 * pairs back by name, with or without that suffix. Ragdoll makes every collider in the subtree a
 * non-trigger, which clears the trigger flag the builders set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class GameObjectUtils
{
    /// <summary>
    /// Removes the colliders.
    /// </summary>
    /// <param name="gameObject">GameObject to remove the colliders from</param>
    public static void RemoveColliders(GameObject gameObject)
    {
        // Colliders are gathered first and destroyed afterwards, so both component queries see the
        // hierarchy before any collider is removed.
        var colliders = new List<Collider>();

        // Get the parent colliders
        var parentColliders =  gameObject.GetComponents<Collider>();

        if (parentColliders.Length > 0)
        {
            colliders.AddRange(parentColliders);
        }

        // Get the children colliders
        var childColliders = gameObject.GetComponentsInChildren<Collider>();

        if (childColliders.Length > 0)
        {
            colliders.AddRange(childColliders);
        }

        foreach (Collider collider in colliders)
        {
            // DestroyImmediate removes the component at once rather than at the end of the frame,
            // so later code in the same frame finds no collider.
            UnityEngine.Object.DestroyImmediate(collider);
        }
    }

    /// <summary>
    /// Finds the meshes by walking the hierarchy creating mesh colliders linked with it's parent transform.
    /// </summary>
    /// <returns>The last mesh collider that was added.</returns>
    /// <param name="gameObject">GameObject to scan for meshes.</param>
    public static MeshCollider AddAmmunitionMeshColliders(GameObject gameObject)
    {
        MeshCollider collider = null;
        // Each distinct mesh maps to the transform of the first renderer or filter that used it,
        // so one collider is added per mesh, on that object.
        var meshes = findAllMeshesWithParent(gameObject);

        foreach (var mesh in meshes.Keys)
        {
            var go = meshes[mesh].gameObject;
            // The collider takes the root's tag, not the child's, and is made a trigger, so it
            // reports overlaps without blocking; with no meshes the loop never runs and null is
            // returned.
            collider = go.AddComponent<MeshCollider>();
            collider.name = go.name;
            collider.sharedMesh = mesh;
            collider.tag = gameObject.tag;
            collider.isTrigger = true;   
        }

        return collider;
    }

    /// <summary>
    /// Finds the skinned meshes in the hierarchy creating mesh colliders on the armature.
    /// </summary>
    /// <returns>The last mesh collider that was added.</returns>
    /// <param name="gameObject">GameObject to scan for meshes.</param>
    public static MeshCollider AddAnimalMeshColliders(GameObject gameObject)
    {
        MeshCollider collider = null;

        // If no child's name contains "armature" or "genesis", this is null and no collider is
        // added.
        Component armature = findArmature(gameObject);

        if (armature == null)
        {
            return collider;
        }

        // Every distinct skinned mesh gets its own MeshCollider, and all of them go on the
        // armature's GameObject rather than on the renderer's. For example, a body mesh and a coat
        // mesh give two colliders there, and the second one is returned. These colliders are not
        // set as triggers.
        var meshes = findSkinnedMeshes(gameObject);

        foreach (var mesh in meshes)
        {
            var go = armature.gameObject;
            collider = go.AddComponent<MeshCollider>();
            collider.sharedMesh = mesh;
            collider.tag = gameObject.tag;
        }

        return collider;
    }

    public static MeshCollider AddHairMeshCollider(GameObject gameObject)
    {
        MeshCollider collider = null;

        // Finds the first transform named exactly "Hair" in a depth-first walk that starts at the
        // root itself; null is returned when that object, its MeshFilter or its shared mesh is
        // missing.
        var hairGameObjectTransform = GameObjectUtils.SearchHierarchy(gameObject.transform, "Hair");

        if (hairGameObjectTransform != null)
        {
            GameObject hairGameObject = hairGameObjectTransform.gameObject;

            var hairMeshFilter = hairGameObject.GetComponent<MeshFilter>();

            if (hairMeshFilter != null)
            {
                var hairMesh = hairMeshFilter.sharedMesh;

                if (hairMesh != null)
                {
                    // Renaming the shared mesh renames it for every filter and collider that uses
                    // the same mesh asset.
                    hairMesh.name = "Hair";
                    collider = hairGameObject.AddComponent<MeshCollider>();
                    collider.sharedMesh = hairMesh;
                    collider.tag = gameObject.tag;
                    collider.isTrigger = true;   
                }
            }
        }

        return collider;
    }

    public static List<Mesh> findSkinnedMeshes(GameObject gameObject)
    {
        var meshes = new List<Mesh>();
        // Covers renderers on the root and on all descendants; the Contains check keeps one entry
        // per shared mesh, so renderers that share a mesh add it once.
        var skinnedMeshRenderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();

        foreach (SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers)
        {
            if (!meshes.Contains(skinnedMeshRenderer.sharedMesh))
            {
                meshes.Add(skinnedMeshRenderer.sharedMesh);
            }
        }

        return meshes;
    }

    /// <summary>
    /// Finds all meshes with parent.
    /// </summary>
    /// <returns>The all meshes with parent.</returns>
    /// <param name="gameObject">GameObject to scan for meshes.</param>
    public static Dictionary<Mesh, Transform> findAllMeshesWithParent(GameObject gameObject)
    {
        var meshes = new Dictionary<Mesh, Transform>();

        var skinnedMeshRenderers = new List<SkinnedMeshRenderer>();
        // GetComponentsInChildren also returns the root's own renderers; the ContainsKey check
        // below keeps the first transform seen for each mesh, so repeats change nothing.
        skinnedMeshRenderers.AddRange(gameObject.GetComponents<SkinnedMeshRenderer>());
        skinnedMeshRenderers.AddRange(gameObject.GetComponentsInChildren<SkinnedMeshRenderer>());

        foreach (SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers)
        {
            // Renderers with no mesh assigned are skipped, since a null key would make the
            // dictionary throw.
            if (skinnedMeshRenderer.sharedMesh == null) continue;

            if (!meshes.ContainsKey(skinnedMeshRenderer.sharedMesh))
            {
                meshes.Add(skinnedMeshRenderer.sharedMesh, skinnedMeshRenderer.transform);
            }
        }

        var meshFilters = new List<MeshFilter>();
        meshFilters.AddRange(gameObject.GetComponents<MeshFilter>());
        meshFilters.AddRange(gameObject.GetComponentsInChildren<MeshFilter>());

        foreach (MeshFilter meshFilter in meshFilters)
        {
            // Falls back to mesh when sharedMesh is unset. Skinned renderers are added first, so a
            // mesh they already claimed keeps the skinned renderer's transform.
            Mesh mesh = meshFilter.sharedMesh != null ? meshFilter.sharedMesh : meshFilter.mesh;

            if (mesh == null) continue;

            if (!meshes.ContainsKey(mesh))
            {
                meshes.Add(mesh, meshFilter.transform);
            }
        }

        return meshes;
    }

    /// <summary>
    /// Finds the armature in the specified gameObject.
    /// </summary>
    /// <returns>The armature if it exists.</returns>
    /// <param name="gameObject">GameObject.</param>
    public static Component findArmature(GameObject gameObject)
    {
        // Lists every component on the root and its descendants. A component's name is its
        // GameObject's name, so this is a case-insensitive test on object names, and the first hit
        // in that order wins, the root included.
        Component[] components = gameObject.GetComponentsInChildren<Component>();

        foreach (Component component in components)
        {
            if (component.name.ToLower().Contains("armature") || component.name.ToLower().Contains("genesis"))
            {
                return component;
            }
        }

        return null;
    }

    /// <summary>
    /// Gets the root gameObject of the collider in the specified RaycastHit.
    /// </summary>
    /// <param name="hit">Hit.</param>
    public static GameObject gameObjectFromHit(RaycastHit hit)
    {
        // Climbs from the hit collider's object to the top of its hierarchy; hit.collider is null
        // for a raycast that missed, so only real hits may be passed.
        var trans = hit.collider.gameObject.transform;

        while (trans.parent != null)
        {
            trans = trans.parent;
        }

        return trans.gameObject;
    }

    public static GameObject gameObjectFromChild(Transform chidTransform)
    {
        // Same upward walk from any transform; a transform with no parent returns its own
        // GameObject.
        var trans = chidTransform;

        while (trans.parent != null)
        {
            trans = trans.parent;
        }

        return trans.gameObject;
    }

    public static void Ragdoll(GameObject gameObject, bool enable)
    {
        // With enable true, each rigidbody is non-kinematic and physics moves it; with false, it
        // is moved only by its transform.
        foreach (Rigidbody ragdoll in gameObject.transform.GetComponentsInChildren<Rigidbody>())
        {
            ragdoll.isKinematic = !enable;
        }

        // Every collider becomes solid whichever way enable is set, which clears the trigger flag
        // that the mesh collider builders set.
        foreach (Collider collider in gameObject.transform.GetComponentsInChildren<Collider>())
        {
            collider.isTrigger = false;
        }
    }

    public static GameObject SearchHierarchy(GameObject current, string name)
    {
        // Checks the GameObject for null, then delegates; the Transform overload itself does no
        // null check.
        if (current == null) return null;

        Transform transform = SearchHierarchy(current.transform, name);

        if (transform != null)
        {
            return transform.gameObject;
        }

        return null;
    }

    /// <summary>
    /// Searches for a transform on the hierarchy by name.
    /// </summary>
    /// <returns>The transform which was found or null.</returns>
    public static Transform SearchHierarchy(Transform current, string name)
    {
        // string.Equals is an exact, case-sensitive match, and a node is tested before its
        // children. Example: root "Body" has children "Head" (with child "Hair") and "Hair"; the
        // search returns Body/Head/Hair, because the first child's whole subtree is searched
        // first.
        if (string.Equals(current.name, name))
        {
            return current;
        }

        for (int i = 0; i < current.childCount; ++i)
        {
            Transform transform = SearchHierarchy(current.GetChild(i), name);

            if (transform != null)
            {
                return transform;
            }
        }

        return null;
    }

    /// <summary>
    /// Searches for a transforms on the hierarchy by name.
    /// </summary>
    /// <returns>The transforms which was found or empty.</returns>
    public static List<Transform> SearchHierarchyAll(Transform current, string name)
    {
        // Passing null makes the helper create the single list that every recursive call fills.
        return SearchHierarchyAll(current, name, null);
    }

    /// <summary>
    /// Searches for transforms on the hierarchy by name.
    /// </summary>
    /// <returns>The transforms which was found or empty.</returns>
    static List<Transform> SearchHierarchyAll(Transform current, string name, List<Transform> itemsFound)
    {
        // Only the top call sees null; nested calls get the same list, so matches gather in
        // pre-order.
        if (itemsFound == null)
        {
            itemsFound = new List<Transform>();
        }

        if (string.Equals(current.name, name))
        {
            itemsFound.Add(current);
        }

        for (int i = 0; i < current.childCount; ++i)
        {
            SearchHierarchyAll(current.GetChild(i), name, itemsFound);
        }

        return itemsFound;
    }

    /// <summary>
    /// Searches for a transforms on the hierarchy with name part.
    /// </summary>
    /// <returns>The transforms which was found or empty.</returns>
    private static List<Transform> SearchHierarchyAllNameContainsString(Transform current, string partOfName, List<Transform> itemsFound)
    {
        if (itemsFound == null)
        {
            itemsFound = new List<Transform>();
        }
        
        // Case-sensitive substring test: "Hair" matches "HairBack" but not "hair".
        if (current.name.Contains(partOfName))
        {
            itemsFound.Add(current);
        }
        
        for (int i = 0; i < current.childCount; ++i)
        {
            SearchHierarchyAllNameContainsString(current.GetChild(i), partOfName, itemsFound);
        }
        
        return itemsFound;
    }

    /// <summary>
    /// Searches for a transforms on the hierarchy by tag.
    /// </summary>
    /// <returns>The transforms which was found or empty.</returns>
    public static List<Transform> SearchHierarchyAllTag(Transform current, string tag)
    {
        return SearchHierarchyAllTag(current, tag, null);
    }

    /// <summary>
    /// Searches for transforms on the hierarchy by tag.
    /// </summary>
    /// <returns>The transforms which was found or empty.</returns>
    static List<Transform> SearchHierarchyAllTag(Transform current, string tag, List<Transform> itemsFound)
    {
        if (itemsFound == null)
        {
            itemsFound = new List<Transform>();
        }

        // Compares the tag string exactly; a Transform's tag is its GameObject's tag.
        if (string.Equals(current.tag, tag))
        {
            itemsFound.Add(current);
        }
        
        for (int i = 0; i < current.childCount; ++i)
        {
            SearchHierarchyAllTag(current.GetChild(i), tag, itemsFound);
        }
        
        return itemsFound;
    }

    public static string GetGameObjectPath(Transform transform)
    {
        // Prepends each ancestor's name while climbing; for example, Level > Door > Handle gives
        // "Level/Door/Handle".
        string path = transform.name;

        while (transform.parent != null)
        {
            transform = transform.parent;
            path = transform.name + "/" + path;
        }

        return path;
    }

    public static string ObstacleNumberFromGameObject(GameObject gameObject)
    {
        string out_value = String.Empty;

        // Looks for an object tagged "Waypoint" through ScreenUtils.GetGameObjectOrParentWithTag;
        // String.Empty is returned when none is found or it has no ObstacleScript.
        var waypoint = ScreenUtils.GetGameObjectOrParentWithTag(gameObject, "Waypoint");

        if (waypoint != null)
        {
            ObstacleScript os = waypoint.GetComponent<ObstacleScript>();

            if (os != null)
            {
                out_value = os.ObstacleNumber;
            }
        }

        return out_value;
    }

    public static void AddTagRecursively(Transform trans, string tag)
    {
        // Tags the node before its children; Unity throws if the tag is not defined in the
        // project, and nodes retagged before that point stay retagged.
        trans.gameObject.tag = tag;

        // foreach over a Transform yields only its direct children; the recursion reaches deeper
        // levels.
        foreach (Transform child in trans)
        {
            AddTagRecursively(child, tag);
        }
    }

    public static List<Material> GetAllMaterials(GameObject gameObject)
    {
        List<Material> materials = new List<Material>();
        var renderers = new List<Renderer>();
        // The root's renderers can be gathered twice here; the Contains checks below keep each
        // material once.
        renderers.AddRange(gameObject.GetComponents<Renderer>());
        renderers.AddRange(gameObject.GetComponentsInChildren<Renderer>());

        foreach (var renderer in renderers)
        {
            // In Unity, materials gives the renderer's own material instances while
            // sharedMaterials gives the assets, so the result can hold both an instance and the
            // asset it came from.
            foreach (var material in renderer.materials)
            {
                if (!materials.Contains(material))
                {
                    materials.Add(material);
                }
            }

            foreach (var material in renderer.sharedMaterials)
            {
                if (!materials.Contains(material))
                {
                    materials.Add(material);
                }
            }
        }

        return materials;
    }

    /// <summary>
    /// Gets a list of materials in th gameObject which have no texture
    /// </summary>
    /// <returns>The all non textured materials.</returns>
    /// <param name="gameObject">Game object.</param>
    public static List<Material> GetAllNonTexturedMaterials(GameObject gameObject)
    {
        var materials = GameObjectUtils.GetAllMaterials(gameObject);
        var nonTexturedMaterials = new List<Material>();

        foreach (var material in materials)
        {
            // A material counts as untextured only when both mainTexture and the _MainTex slot are
            // empty.
            if (material.mainTexture == null && material.GetTexture("_MainTex") == null)
            {
                if (!nonTexturedMaterials.Contains(material))
                {
                    nonTexturedMaterials.Add(material);
                }
            }
        }

        return nonTexturedMaterials;
    }

    public static void ApplyColors(IEnumerable<Material> materials, IEnumerable<MaterialInfo> materialsInfo)
    {
        // Every info is compared with every material, so the materials sequence is enumerated once
        // per info and must allow that.
        foreach (var materialInfo in materialsInfo)
        {
            foreach (var material in materials)
            {
                // Accepts the bare name or the " (Instance)" suffix form: info "Red" matches "Red"
                // and "Red (Instance)" but not "Red (Instance) (Instance)".
                if (string.Equals(material.name, materialInfo.Name)
                    || string.Equals(material.name, string.Format("{0} (Instance)", materialInfo.Name)))
                {
                    GameObjectUtils.ApplyMaterialInfo(material, materialInfo);
                }
            }
        }
    }

    public static void ApplyMaterialInfo(Material material, MaterialInfo materialInfo)
    {
        // ColorUtils.ColorFromString parses the stored string; only material.color is changed.
        Color color = ColorUtils.ColorFromString(materialInfo.ColorString);
        material.color = color;
    }

    /// <summary>
    /// Gets the color values from the materials.
    /// </summary>
    /// <returns>The colors.</returns>
    /// <param name="materials">Materials.</param>
    public static List<MaterialInfo> GetColors(IEnumerable<Material> materials)
    {
        Dictionary<string, MaterialInfo> materialsInfo = new Dictionary<string, MaterialInfo>();

        foreach(var material in materials)
        {
            // Strips the instance suffix so an instance and its shared copy land on one entry:
            // "Red (Instance)" becomes "Red".
            var materialName = material.name.Replace("(Instance)", string.Empty).TrimEnd();

            // The first material with a given name sets that name's color; later materials with
            // the same name are ignored.
            if (!materialsInfo.ContainsKey(materialName))
            {
                MaterialInfo materialInfo = new MaterialInfo();
                materialInfo.Name = materialName;
                materialInfo.ColorString = ColorUtils.StringFromColor(material.color);
                materialsInfo.Add(materialName, materialInfo);
            }
        }

        var colors = new List<MaterialInfo>();
        colors.AddRange(materialsInfo.Values);
        return colors;
    }

    public static List<Material> GetTexturedMaterials(GameObject ammunitionItemGameObject)
    {
        var materials = new List<Material>();
        var renderers = new List<Renderer>();

        // Renderers are gathered from the root and then from the children, mesh and skinned alike;
        // each Contains check drops a renderer already taken, so each renderer is read once.
        var meshRenderers = ammunitionItemGameObject.GetComponents<MeshRenderer>();

        if (meshRenderers != null && meshRenderers.Length > 0)
        {
            renderers.AddRange(meshRenderers);
        }

        var skinnednMeshRenderers = ammunitionItemGameObject.GetComponents<SkinnedMeshRenderer>();

        foreach (var skinnedMeshRenderer in skinnednMeshRenderers)
        {
            if (!renderers.Contains(skinnedMeshRenderer))
            {
                renderers.Add(skinnedMeshRenderer);
            }
        }

        var comonMeshRenderers = ammunitionItemGameObject.GetComponents<MeshRenderer>();

        foreach (var comonMeshRenderer in comonMeshRenderers)
        {
            if (!renderers.Contains(comonMeshRenderer))
            {
                renderers.Add(comonMeshRenderer);
            }
        }

        // Check children
        var comonMeshRenderers1 = ammunitionItemGameObject.GetComponentsInChildren<MeshRenderer>();

        foreach (var comonMeshRenderer in comonMeshRenderers1)
        {
            if (!renderers.Contains(comonMeshRenderer))
            {
                renderers.Add(comonMeshRenderer);
            }
        }

        var skins = ammunitionItemGameObject.GetComponentsInChildren<SkinnedMeshRenderer>();

        foreach (var skin in skins)
        {
            if (!renderers.Contains(skin))
            {
                renderers.Add(skin);
            }
        }

        foreach (var renderer in renderers)
        {
            foreach (var material in renderer.materials)
            {
                // Keeps only materials whose mainTexture is set. Because they are read from
                // renderer.materials, the renderer's instances are returned rather than the shared
                // assets.
                if (material.mainTexture != null)
                {
                    if (!materials.Contains(material))
                    {
                        materials.Add(material);
                    }
                }
            }
        }

        return materials;
    }

    public static void ReplaceMaterialRecursively(Transform t, Material sourceMaterial, Material destMaterial)
    {
        // Only the renderer's first material is compared, and it is replaced through
        // sharedMaterial, so no per-renderer instance is made.
        if (t.GetComponent<Renderer>() != null && 
            object.Equals(t.GetComponent<Renderer>().sharedMaterial, sourceMaterial))
        {
            t.GetComponent<Renderer>().sharedMaterial = destMaterial;
        }
        
        // Recurses into every child, so the whole subtree is updated whether or not this node has
        // a renderer.
        foreach (Transform child in t)
        {
            ReplaceMaterialRecursively(child, sourceMaterial, destMaterial);
        }
    }
}
