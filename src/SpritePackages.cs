/*
 * Stores and loads game data as files under locations supplied by `Paths`. The data covers animal
 * folders with pedigree files, mesh vertex data, motion and stride data, ammunition items, scene
 * and place configs, camera presets, course designs with previews and images, settings and cached
 * screenshots. Most loaders hand a path to `SerializationUtils.Deserialize`, and most savers
 * create the parent folder before calling `Serialize`. Each scene config holds the list of animal
 * names on that scene, and the delete, rename and move operations keep that list in step with the
 * animal folders by scanning every scene folder. The folder-listing properties catch and log
 * errors and return whatever list they hold; single-item loaders mostly let exceptions reach the
 * caller, and the type-filtering methods catch them per item.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;

public class SpritePackages {
	private const int MAX_WAIT = 5000;
	
	/// <summary>
	/// Each subdirectory of the custom animals folder counts as one animal, named after the folder,
	/// and the list is rebuilt from disk on every access. If the folder is missing or unreadable,
	/// the error is logged and reported and an empty list comes back.
	/// </summary>
	public static List<string> AnimalNames {
		get {
			List<string> res = new List<string>();
			
			try {
				DirectoryInfo info = new DirectoryInfo(Paths.PathToCustomAnimals);
				foreach (DirectoryInfo dinfo in info.GetDirectories()) {
					res.Add(dinfo.Name);
				}
			} catch (Exception e) {
				Debug.Log(e);
				ErrorReporter.ReportErrorAsync("Base", "SpritePackages", "AnimalNames", e.ToString(), string.Empty);
			}
			return res;
		}
	}
	
	/// <summary>
	/// The animal's folder is removed recursively first; if it does not exist, `Directory.Delete`
	/// throws and the scene lists are not touched. Only the first scene found listing the animal
	/// has the name removed.
	/// </summary>
	public static void DeleteAnimal(string name) {
		string path = Paths.PathToCustomAnimal(name);
		Directory.Delete(path, true);
		string scene = FindSceneWhereAnimalIs(name);
		if (!String.IsNullOrEmpty(scene)) {
			RemoveAnimalFromScene(name, scene);
		}
	}
	
	public static Pedigree PedigreeOfAnimal(string name) {
		Pedigree ped = LoadAnimalPedigree(name);
		return ped;
	}
	
	/// <summary>
	/// Loads every animal's pedigree from disk, so the cost grows with the number of animal
	/// folders. `AnimalTypes.Any` matches all. A pedigree that fails to load, or loads as null and
	/// throws on `animalType`, is logged and that animal is left out.
	/// </summary>
	public static List<string> GetAnimalNamesOfType(AnimalTypes type) {
		List<string> animalNames = AnimalNames;
		List<string> res = new List<string>();
		foreach (string name in animalNames) {
			try {
				Pedigree ped = LoadAnimalPedigree(name);
				if (ped.animalType == type || type == AnimalTypes.Any) {
					res.Add(name);
				}
			} catch (Exception e) {
				Debug.Log(e);
			}
		}
		return res;
	}
	
	/// <summary>
	/// Same scan as the single-filter overload, but both the type and the breed must match; either
	/// one set to `Any` disables that filter, so (`Any`, `Any`) returns every readable animal.
	/// </summary>
	public static List<string> GetAnimalNamesOfType(AnimalTypes type, AnimalBreeds breed) {
		List<string> animalNames = AnimalNames;
		List<string> res = new List<string>();
		foreach (string name in animalNames) {
			try {
				Pedigree ped = LoadAnimalPedigree(name);
				if (ped.animalType == type || type == AnimalTypes.Any) {
					if (ped.animalBreed == breed || breed == AnimalBreeds.Any) {
						res.Add(name);
					}
				}
			} catch (Exception e) {
				Debug.Log(e);
			}
		}
		return res;
	}
	
	/// <summary>
	/// One herd leader is kept per animal type in `PlayerPrefs`, keyed by the constant prefix
	/// followed by the enum name. When nothing has been stored, `PlayerPrefs.GetString` returns an
	/// empty string.
	/// </summary>
	public static string GetHerdLeaderName(AnimalTypes type) {
		string res = PlayerPrefs.GetString(Constants.HERD_LEADER_NAME_KEY + type.ToString());
		return res;
	}
	
	public static void SetHerdLeaderName(string name, AnimalTypes type) {
		PlayerPrefs.SetString(Constants.HERD_LEADER_NAME_KEY + type.ToString(), name);
	}
	
	/// <summary>
	/// A null name is logged and yields null. Otherwise the pedigree file inside the animal's
	/// folder is deserialized, and a missing or bad file is handled however `SerializationUtils`
	/// handles it.
	/// </summary>
	public static Pedigree LoadAnimalPedigree(string animalName) {
		if (animalName == null) {
			Debug.Log("Pedigree to load for " + animalName + " is null");
			return null;
		}
		
		string animalPath = Paths.InfoPathToCustomAnimal(animalName);
		
		return (Pedigree) SerializationUtils.Deserialize(typeof(Pedigree), animalPath);
	}
	
	/// <summary>
	/// A null pedigree is logged and reported as false. The animal's folder is created if needed so
	/// the info file has a parent directory; the result is whatever `Serialize` reports.
	/// </summary>
	public static bool SaveAnimalPedigree(Pedigree pedigree, string animalName) {
		if (pedigree == null) {
			Debug.Log("Pedigree to save for " + animalName + " is null");
			return false;
		}
		
		string animalPath = Paths.InfoPathToCustomAnimal(animalName);
		
		if (!Directory.Exists(Paths.PathToCustomAnimal(animalName))) {
			Directory.CreateDirectory(Paths.PathToCustomAnimal(animalName));
		}
		
		return SerializationUtils.Serialize(pedigree, animalPath);
	}
	
	/// <summary>
	/// Reads the father's pedigree kept in the animal's pregnancy subfolder, separate from the
	/// animal's own pedigree file.
	/// </summary>
	public static Pedigree LoadAnimalBreedingFatherPedigree(string animalName) {
		if (animalName == null) {
			Debug.Log("Pedigree to load for " + animalName + " is null");
			return null;
		}
		
		string animalPath = Paths.InfoPathToCustomAnimalPregnancyFather(animalName);
		
		return (Pedigree) SerializationUtils.Deserialize(typeof(Pedigree), animalPath);
	}
	
	/// <summary>
	/// Creates the pregnancy subfolder before writing the father's pedigree into it; a null
	/// pedigree returns false without touching disk.
	/// </summary>
	public static bool SaveAnimalBreedingFatherPedigree(Pedigree pedigree, string animalName) {
		if (pedigree == null) {
			Debug.Log("Pedigree to save for " + animalName + " is null");
			return false;
		}
		
		string animalPath = Paths.InfoPathToCustomAnimalPregnancyFather(animalName);
		
		if (!Directory.Exists(Paths.PathToCustomAnimalPregnancy(animalName))) {
			Directory.CreateDirectory(Paths.PathToCustomAnimalPregnancy(animalName));
		}
		
		return SerializationUtils.Serialize(pedigree, animalPath);
	}
	
	/// <summary>
	/// `CreateDirectory` does nothing when the folder already exists, so this can run before or
	/// after the child's pedigree is saved. Both text files are overwritten on each call.
	/// </summary>
	public static void SaveBreedingDebugInfo(string childAnimalName, AnimalTextureInfo fatherTextureInfo, AnimalTextureInfo motherTextureInfo) {
		string childPath = Paths.PathToCustomAnimal(childAnimalName);
		Directory.CreateDirectory(childPath);
		File.WriteAllText(
			childPath + Paths.DirectorySeparatorChar + "FatherTextureInfo.txt",
			fatherTextureInfo.ToString()
		);

		File.WriteAllText(
			childPath + Paths.DirectorySeparatorChar + "MotherTextureInfo.txt",
			motherTextureInfo.ToString()
		);

	}
	
	/// <summary>
	/// This method does not create the folder, so the child's folder must already exist (for
	/// example after `SaveBreedingDebugInfo` or `SaveAnimalPedigree`); otherwise `WriteAllText`
	/// throws.
	/// </summary>
	public static void SaveBreedingTextureDebugInfo(string childAnimalName, AnimalTextureInfo fatherTextureInfo) {
		File.WriteAllText(
			Paths.PathToCustomAnimal(childAnimalName) + Paths.DirectorySeparatorChar + "AnimalTextureInfo.txt",
			fatherTextureInfo.ToString()
		);

	}
	
	/// <summary>
	/// Vertices are stored as an array of the serializable `V` type and converted back to
	/// `Vector3`. The method returns null when the file is absent, when deserialization gives null,
	/// or on any exception, which is logged and reported.
	/// </summary>
	public static Vector3[] LoadAnimalCustomizedMeshData(string animalName, string meshName) {
		try {
			string path = Paths.PathToCustomAnimalMesh(animalName, meshName);
			if (FileExists(path)) {
				V[] verticesArray = (V[])SerializationUtils.Deserialize(typeof(V[]), path);
				if (verticesArray != null) {
					return SerializationUtils.ConvertToVector3Array(verticesArray);
				}
			}
		} catch (Exception e) {
			Debug.Log(e);
			ErrorReporter.ReportErrorAsync("Horse", "SpritePackages", "LoadAnimalCustomizedMeshData", e.ToString(), string.Empty);
		}
		
		return null;
	}
	
	/// <summary>
	/// Same conversion as the path overload, reading from a `TextAsset`, such as one loaded through
	/// `Resources`.
	/// </summary>
	public static Vector3[] LoadAnimalCustomizedMeshData(TextAsset textAsset) {
		try {
			V[] verticesArray = (V[])SerializationUtils.Deserialize(typeof(V[]), textAsset);
			if (verticesArray != null) {
				return SerializationUtils.ConvertToVector3Array(verticesArray);
			}
		} catch (Exception e) {
			Debug.Log(e);
			ErrorReporter.ReportErrorAsync("Horse", "SpritePackages", "LoadAnimalCustomizedMeshData", e.ToString(), string.Empty);
		}
		
		return null;
	}
	
	/// <summary>
	/// Same conversion, reading from raw serialized bytes.
	/// </summary>
	public static Vector3[] LoadAnimalCustomizedMeshData(byte[] bytes) {
		try {
			V[] verticesArray = (V[])SerializationUtils.Deserialize(typeof(V[]), bytes);
			if (verticesArray != null) {
				return SerializationUtils.ConvertToVector3Array(verticesArray);
			}
		} catch (Exception e) {
			Debug.Log(e);
			ErrorReporter.ReportErrorAsync("Horse", "SpritePackages", "LoadAnimalCustomizedMeshData", e.ToString(), string.Empty);
		}
		
		return null;
	}
	
	/// <summary>
	/// Inverse of the path-based loader: the vertices are converted to `V` before serializing. The
	/// mesh path's folder is not created here.
	/// </summary>
	public static bool SaveAnimalCustomizedMeshData(string animalName, string meshName, Vector3[] meshVertices) {
		string path = Paths.PathToCustomAnimalMesh(animalName, meshName);
		V[] verticesArray = SerializationUtils.ConvertToSerializableVectorArray(meshVertices);
		return SerializationUtils.Serialize(verticesArray, path);
	}
	
	/// <summary>
	/// Values fill the slots in order, so height 1.2, length 3.456 and index 7 give "BeforeObstacle
	/// 1.20 height 3.46 length 000007.xml". The decimal separator follows the current culture,
	/// because no format provider is passed.
	/// </summary>
	public static string BaseNameForMotionData(ObstacleSize obstacleSize, int motionDataIndex) {
		return string.Format("BeforeObstacle {0:0.00} height {1:0.00} length {2:000000}.xml", obstacleSize.height, obstacleSize.length, motionDataIndex);
	}
	
	/// <summary>
	/// An empty collection saves nothing and returns false. The file name comes from the first
	/// entry's obstacle size only.
	/// </summary>
	public static bool SaveMotionData(string animalName, MotionDataCollection motionDataCollection) {
		if (motionDataCollection.data.Count == 0) {
			// nothing to save
			return false;
		}
		
		// The new index is one more than the number of files already in the motion folder: with 3
		// files the name ends in 000004. `FindMotionDataNames` throws if the folder does not
		// exist.
		int motionDataIndex = FindMotionDataNames(animalName).Count;
		MotionData firstMotionData = motionDataCollection.data[0];
		string path = Paths.PathToMotionData(animalName) + Paths.DirectorySeparatorChar + BaseNameForMotionData(firstMotionData.obstacleSize, motionDataIndex + 1);
		return SerializationUtils.Serialize(motionDataCollection, path);
	}
	
	/// <summary>
	/// `motionDataName` is a full file name, including its extension, as listed by
	/// `FindMotionDataNames`.
	/// </summary>
	public static MotionDataCollection LoadMotionData(string animalName, string motionDataName) {
		string path = Paths.PathToMotionData(animalName) + Paths.DirectorySeparatorChar + motionDataName;
		MotionDataCollection motionData = (MotionDataCollection)SerializationUtils.Deserialize(typeof(MotionDataCollection), path);
		return motionData;
	}
	
	/// <summary>
	/// There is no exception handling here, so a missing motion folder throws
	/// `DirectoryNotFoundException`. Names of two characters or fewer are skipped.
	/// </summary>
	public static List<string> FindMotionDataNames(string animalName) {
		List<string> motionDataNames = new List<string>();
		DirectoryInfo info = new DirectoryInfo(Paths.PathToMotionData(animalName));
		foreach (FileInfo file in info.GetFiles()) {
			if (file.Name.Length > 2) {
				motionDataNames.Add(file.Name);
			}
		}
		return motionDataNames;
	}
	
	/// <summary>
	/// Refuses to save when the inner data list is null. The stride file's folder is not created
	/// here.
	/// </summary>
	public static bool SaveStrideData(string animalName, StrideData data) {
		if (data.data == null) {
			Debug.Log("StrideData data is null");
			return false;
		}
		string path = Paths.PathToStrideData(animalName);
		return SerializationUtils.Serialize(data, path);
	}
	
	/// <summary>
	/// Reads the built-in stride data for a type from `Resources`, not the per-animal file written
	/// by `SaveStrideData`. A missing resource makes `textAsset` null, and that null is passed on
	/// to the deserializer.
	/// </summary>
	public static StrideData LoadStrideData(AnimalTypes animalType) {
		string path = Paths.PathToBuiltInStrideData(animalType);
		TextAsset textAsset = Resources.Load(path) as TextAsset;
		StrideData strideData = (StrideData)SerializationUtils.Deserialize(typeof(StrideData), textAsset);
		return strideData;
	}
		
	/// <summary>
	/// Each ammunition item is a subfolder; errors are only logged here, not reported.
	/// </summary>
	public static List<string> AmmunitionNames {
		get {
			List<string> res = new List<string>();
			
			try {
				DirectoryInfo info = new DirectoryInfo(Paths.PathToAmmunition);
				foreach (DirectoryInfo dinfo in info.GetDirectories()) {
					res.Add(dinfo.Name);
				}
			} catch (Exception e) {
				Debug.Log(e);
			}
			return res;
		}
	}
	
	/// <summary>
	/// Loads every item's info; either filter set to `Any` matches all values. An item whose info
	/// fails to load, or loads as null, is logged and skipped.
	/// </summary>
	public static List<string> GetAmmunitionNamesOfType(AmmunitionTypes ammunitionType, AmmunitionItemTypes ammunitionItemType) {
		List<string> ammunitionNames = AmmunitionNames;
		List<string> res = new List<string>();
		foreach (string name in ammunitionNames) {
			try {
				AmmunitionInfo info = LoadAmmunitionInfo(name);
				if (info.AmmunitionType == ammunitionType || ammunitionType == AmmunitionTypes.Any) {
					if (info.AmmunitionItemType == ammunitionItemType || ammunitionItemType == AmmunitionItemTypes.Any) {
						res.Add(name);
					}
				}
			} catch (Exception e) {
				Debug.Log(e);
			}
		}
		return res;
	}
	
	/// <summary>
	/// Unlike the animal loader, an empty name is rejected as well as null.
	/// </summary>
	public static AmmunitionInfo LoadAmmunitionInfo(string ammunitionName) {
		if (String.IsNullOrEmpty(ammunitionName)) {
			Debug.Log("LoadAmmunitionInfo: ammunitionName is null");
			return null;
		}
		
		string ammunitionPath = Paths.PathToAmmunitionItemInfo(ammunitionName);
		
		return (AmmunitionInfo) SerializationUtils.Deserialize(typeof(AmmunitionInfo), ammunitionPath);
	}
	
	/// <summary>
	/// Creates the item's folder, then writes the info file inside it; a null info is logged and
	/// returns false.
	/// </summary>
	public static bool SaveAmmunitionInfo(AmmunitionInfo ammunitionInfo, string ammunitionName) {
		if (ammunitionInfo == null) {
			Debug.Log("AmmunitionInfo to load for " + ammunitionName + " is null");
			return false;
		}
		
		string ammunitionPath = Paths.PathToAmmunitionItem(ammunitionName);
		
		if (!Directory.Exists(ammunitionPath)) {
			Directory.CreateDirectory(ammunitionPath);
		}
		
		string infoPath = Paths.PathToAmmunitionItemInfo(ammunitionName);
		
		return SerializationUtils.Serialize(ammunitionInfo, infoPath);
	}
	
	
	
	
	
	/// <summary>
	/// `sceneName` may be a plain scene name or a place name of the form "scene.place", because
	/// place configs share this loader.
	/// </summary>
	public static SceneConfig LoadSceneConfig(string sceneName) {
		if (String.IsNullOrEmpty(sceneName)) {
			Debug.Log("SceneConfig to load for " + sceneName + " is null");
			return null;
		}
		
		string infoPath = Paths.ConfigPathForScene(sceneName);

		return (SceneConfig) SerializationUtils.Deserialize(typeof(SceneConfig), infoPath);
	}
	
	/// <summary>
	/// Logs the target path on every save and creates the scene folder before serializing.
	/// </summary>
	public static bool SaveSceneConfig(SceneConfig sceneConfig, string sceneName) {
		if (sceneConfig == null) {
			Debug.Log("SceneConfig to save for " + sceneName + " is null");
			return false;
		}
		
		string infoPath = Paths.ConfigPathForScene(sceneName);
		
		Debug.Log(infoPath);
		
		if (!Directory.Exists(Paths.PathToScene(sceneName))) {
			Directory.CreateDirectory(Paths.PathToScene(sceneName));
		}
			
		return SerializationUtils.Serialize(sceneConfig, infoPath);
	}
	
	/// <summary>
	/// Uses the name of the currently active Unity scene as the scene part of the place name.
	/// </summary>
	public static SceneConfig LoadPlaceConfigOnCurrentScene(string placeName) {
		return LoadPlaceConfig(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, placeName);
	}
	
	/// <summary>
	/// A place config is stored as a scene config named scene, dot, place: scene "Stable" with
	/// place "Paddock" uses "Stable.Paddock". When none loads, a default config is created and
	/// written at once, so later loads find a file.
	/// </summary>
	public static SceneConfig LoadPlaceConfig(string sceneName, string placeName) {
		string placeFullName = sceneName + "." + placeName;
		SceneConfig config = LoadSceneConfig(placeFullName);
		if (config == null) {
			config = new SceneConfig();
			SaveSceneConfig(config, placeFullName);
		}
		return config;
	}
	
	public static void SavePlaceConfigOnCurrentScene(SceneConfig sceneConfig, string placeName) {
		SavePlaceConfig(sceneConfig, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, placeName);
	}
	
	public static void SavePlaceConfig(SceneConfig sceneConfig, string sceneName, string placeName) {
		string placeFullName = sceneName + "." + placeName;
		SaveSceneConfig(sceneConfig, placeFullName);
	}
	
	
	/// <summary>
	/// The names are copied into a new list, so changing the result does not alter the config's
	/// array; `AddRange` throws if that array is null.
	/// </summary>
	public static List<string> AnimalNamesOnPaddockOnCurrentScene(string paddockName) {
		List<string> animalNames = new List<string>();
		animalNames.AddRange(LoadPlaceConfigOnCurrentScene(paddockName).sceneAnimalNames);
		return animalNames;
	}
	
	/// <summary>
	/// Null or failing pedigrees are skipped, so the result can be shorter than the input and its
	/// positions need not match `animalNames`.
	/// </summary>
	public static List<Pedigree> GetAnimalPedigrees(List<string> animalNames) {
		List<Pedigree> res = new List<Pedigree>();
		foreach (string animalName in animalNames) {
			try {
				Pedigree ped = LoadAnimalPedigree(animalName);
				if (ped != null) {
					res.Add(ped);
				}
			} catch (Exception e) {
				Debug.Log(e);
			}
		}
		return res;
	}
	
	/// <summary>
	/// Scene names are the subfolder names of the scenes folder; errors are logged and leave the
	/// list empty.
	/// </summary>
	public static List<string> SceneNames {
		get {
			List<string> res = new List<string>();
			
			try {
				DirectoryInfo info = new DirectoryInfo(Paths.PathToScenes);
				foreach (DirectoryInfo dinfo in info.GetDirectories()) {
					res.Add(dinfo.Name);
				}
			} catch (Exception e) {
				Debug.Log(e);
			}
			return res;
		}
	}
	
	/// <summary>
	/// Only null is rejected here; an empty scene name still builds a path.
	/// </summary>
	public static CameraPreset LoadCameraPresetForScene(string sceneName) {
		if (sceneName == null) {
			Debug.Log("CameraPreset to load for " + sceneName + " is null");
			return null;
		}
		
		string path = Paths.PathToCameraPresetForScene(sceneName);
		
		return (CameraPreset) SerializationUtils.Deserialize(typeof(CameraPreset), path);
	}
	
	/// <summary>
	/// This is an iterator, so nothing runs until it is started as a coroutine or stepped with
	/// `MoveNext`. It yields one frame after preparing the folder and one after writing, which
	/// spreads the work over frames; a null preset ends after a single frame.
	/// </summary>
	public static IEnumerator SaveCameraPresetForScene(CameraPreset cameraPreset, string sceneName) {
		if (cameraPreset == null) {
			Debug.Log("CameraPreset to save for " + cameraPreset + " is null");
			yield return null;
			yield break;
		}
		
		string infoPath = Paths.PathToCameraPresetForScene(sceneName);
		if (!Directory.Exists(Paths.PathToScene(sceneName))) {
			Directory.CreateDirectory(Paths.PathToScene(sceneName));
		}

		yield return null;

		bool saved = SerializationUtils.Serialize(cameraPreset, infoPath);
		if (!saved) {
			Debug.Log("Camera preset " + cameraPreset + " could not be saved to " + infoPath);
		}

		yield return null;
	}
	
	/// <summary>
	/// A missing config yields an empty array. Otherwise the config's own array is returned, not a
	/// copy, and it may be null if the config holds none.
	/// </summary>
	public static string[] AnimalNamesOnScene(string sceneName) {
		SceneConfig sceneConfig = LoadSceneConfig(sceneName);
		if (sceneConfig == null) {
			return new string[0];
		} else {
			return sceneConfig.sceneAnimalNames;
		}
	}
	
	/// <summary>
	/// Loads each scene config in turn and returns the first scene whose list contains the name, or
	/// null if none does. There is no catch, so a config that fails to load aborts the search.
	/// </summary>
	public static string FindSceneWhereAnimalIs(string animalName) {
		foreach (string scene in SceneNames) {
			foreach (string sceneAnimalName in AnimalNamesOnScene(scene)) {
				if (sceneAnimalName.Equals(animalName)) {
					return scene;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Builds a name-to-scene lookup once, so each requested animal does not trigger a rescan of
	/// all scenes. When a name appears on several scenes, the first scene listed wins. A scene
	/// whose config fails is logged and skipped.
	/// </summary>
	public static List<AnimalInfoListItem> FindAnimalInfo(IEnumerable<string> animalNames) {
		List<AnimalInfoListItem> infos = new List<AnimalInfoListItem>();
		
		Dictionary<string, string> animalNameToSceneNameLookup = new Dictionary<string, string>();
		foreach (string sceneName in SpritePackages.SceneNames) {
			try {
				foreach (string sceneAnimalName in AnimalNamesOnScene(sceneName)) {
					if (!animalNameToSceneNameLookup.ContainsKey(sceneAnimalName)) {
						animalNameToSceneNameLookup.Add(sceneAnimalName, sceneName);
					}
				}
			} catch (Exception e) {
				Debug.Log(e);
			}
		}
		
		// Each animal needs a readable pedigree: a failure or null pedigree is logged and that
		// animal is left out of the result. An animal on no scene gets a null `parameter1`.
		foreach (string name in animalNames) {
			try {
				string sceneName = null;
				if (animalNameToSceneNameLookup.ContainsKey(name)) {
					sceneName = animalNameToSceneNameLookup[name];
				}
				
				AnimalInfoListItem horseInfo = new AnimalInfoListItem();
				horseInfo.name = name;
				Pedigree pedigree = LoadAnimalPedigree(name);
				horseInfo.guid = pedigree.guid;
				horseInfo.type = pedigree.animalType;
				horseInfo.description = pedigree.animalBreed.ToString();
				horseInfo.parameter1 = sceneName;
				// An animal counts as wild unless its scene is one of the built-in "my horses"
				// scenes; an animal on no scene looks up null in that list.
				horseInfo.wild = !BuiltInSpritePackages.MyHorsesSceneNames.Contains(sceneName);
				infos.Add(horseInfo);
			} catch (Exception e) {
				Debug.Log(e);
			}
		}
		
		return infos;
	}
	
	/// <summary>
	/// Fails without changes if an animal folder with the new name exists. The old name is taken
	/// from the `GameObject`'s name, which must match its folder, and the object must carry an
	/// `AnimalInfoComponent` with a pedigree. The folder is moved first, and `Directory.Move`
	/// throws if the source is missing, before anything else changes.
	/// </summary>
	public static bool RenameAnimal(GameObject animalGameObject, string newName) {
		if (AnimalNames.Contains(newName)) {
			// name already exists
			return false;
		}
		
		string oldName = animalGameObject.name;
		Directory.Move(Paths.PathToCustomAnimal(oldName), Paths.PathToCustomAnimal(newName));
		animalGameObject.name = newName;
		AnimalInfoComponent animalInfoComponent = animalGameObject.GetComponent<AnimalInfoComponent>();
		animalInfoComponent.pedigree.name = newName;
		// The pedigree is saved after the move, so it lands in the renamed folder under the new
		// name.
		SaveAnimalPedigree(animalInfoComponent.pedigree, newName);
		
		// The scene is searched by the old name because the scene configs still list it. The new
		// name is appended at the end, so the animal's position in the list changes.
		string sceneContainingAnimal = FindSceneWhereAnimalIs(oldName);
		if (!String.IsNullOrEmpty(sceneContainingAnimal)) {
			SceneConfig sceneConfig = LoadSceneConfig(sceneContainingAnimal);
			List<string> sceneAnimalNames = new List<string>();
			sceneAnimalNames.AddRange(sceneConfig.sceneAnimalNames);
			sceneAnimalNames.Remove(oldName);
			sceneAnimalNames.Add(newName);
			sceneConfig.sceneAnimalNames = sceneAnimalNames.ToArray();
			SaveSceneConfig(sceneConfig, sceneContainingAnimal);
		}
		
		return true;
	}
	
	/// <summary>
	/// Removal from `fromScene` happens before the add. An empty `toScene` makes `AddAnimalToScene`
	/// throw after that removal has already been saved.
	/// </summary>
	public static void MoveAnimal(string animalName, string fromScene, string toScene) {
		if (!String.IsNullOrEmpty(fromScene)) {
			RemoveAnimalFromScene(animalName, fromScene);
		}
		AddAnimalToScene(animalName, toScene);
	}
	
	/// <summary>
	/// An empty scene name throws instead of returning. A missing config is replaced by a new one
	/// flagged `animalsCreated`, and a name already listed is not added again, so repeated calls
	/// are idempotent.
	/// </summary>
	public static void AddAnimalToScene(string animalName, string sceneName) {
		if (String.IsNullOrEmpty(sceneName)) {
			throw new ApplicationException("AddAnimalToScene sceneName is null");
		}
		SceneConfig sceneConfig = LoadSceneConfig(sceneName);
		if (sceneConfig == null) {
			sceneConfig = new SceneConfig();
			sceneConfig.animalsCreated = true;
		}
		List<string> sceneAnimalNames = new List<string>();
		sceneAnimalNames.AddRange(sceneConfig.sceneAnimalNames);
		if (!sceneAnimalNames.Contains(animalName)) {
			sceneAnimalNames.Add(animalName);
		}
		sceneConfig.sceneAnimalNames = sceneAnimalNames.ToArray();
		SaveSceneConfig(sceneConfig, sceneName);
	}
	
	/// <summary>
	/// Returns true whenever the config existed and was rewritten, even if the name was not on it.
	/// `List.Remove` drops only the first occurrence.
	/// </summary>
	public static bool RemoveAnimalFromScene(string animalName, string sceneName) {
		if (!String.IsNullOrEmpty(sceneName)) {
			SceneConfig sceneConfig = LoadSceneConfig(sceneName);
			if (sceneConfig != null) {
				List<string> sceneAnimalNames = new List<string>();
				sceneAnimalNames.AddRange(sceneConfig.sceneAnimalNames);
				sceneAnimalNames.Remove(animalName);
				sceneConfig.sceneAnimalNames = sceneAnimalNames.ToArray();
				SaveSceneConfig(sceneConfig, sceneName);
				return true;
			}
		}
		return false;
	}
	
	
	
	/* Course Designs */
	
	public static List<string> CourseDesignNames {
		// Each course design is a subfolder of the course designs folder; errors are logged and
		// leave the list empty.
		get {
			List<string> res = new List<string>();
			
			try {
				DirectoryInfo info = new DirectoryInfo(Paths.PathToCourseDesigns);
				foreach (DirectoryInfo dinfo in info.GetDirectories()) {
					res.Add(dinfo.Name);
				}
			} catch (Exception e) {
				Debug.Log(e);
			}
			return res;
		}
	}
	
	/// <summary>
	/// Loads every design to read its type; designs that fail or load as null are logged and
	/// skipped.
	/// </summary>
	public static List<string> CourseDesignNamesOfType(CourseDesignTypes type) {
		List<string> allCourseDesigns = CourseDesignNames;
		List<string> res = new List<string>();
		foreach (string courseDesignName in allCourseDesigns) {
			try {
				CourseDesign courseDesign = LoadCourseDesign(courseDesignName);
				if (type == CourseDesignTypes.Any || courseDesign.type == type) {
					res.Add(courseDesignName);
				}
			} catch (Exception e) {
				Debug.Log(e);
			}
		}
		return res;
	}
	
	/// <summary>
	/// The coroutine runs on `script`, so it stops if that behaviour is destroyed or its object
	/// deactivated, and the callback then never fires.
	/// </summary>
	public static void CourseDesignNamesOfTypeAsync(CourseDesignTypes type, MonoBehaviour script, Action<List<string>> callback) {
		script.StartCoroutine(CourseDesignNamesOfTypeCoroutine(type, callback));
	}
	
	/// <summary>
	/// Yields once after listing and once after each design, so ten designs take at least eleven
	/// frames before the callback runs. The callback is invoked once with the filtered names; with
	/// a null callback the result is dropped.
	/// </summary>
	private static IEnumerator CourseDesignNamesOfTypeCoroutine(CourseDesignTypes type, Action<List<string>> callback) {
		List<string> allCourseDesigns = CourseDesignNames;
		
		yield return null;
		
		List<string> courseDesignsOfType = new List<string>();
		foreach (string courseDesignName in allCourseDesigns) {
			try {
				CourseDesign design = LoadCourseDesign(courseDesignName);
				if (type == CourseDesignTypes.Any || design.type == type) {
					courseDesignsOfType.Add(courseDesignName);
				}
			} catch (Exception e) {
				Debug.Log(e);
			}
			yield return null;
		}
		
		if (callback != null) {
			callback(courseDesignsOfType);
		}
		yield return null;
	}
	
	public static bool SaveCourseDesign(CourseDesign courseDesign, string courseDesignName) {
		return SaveCourseDesign(courseDesign, courseDesignName, false);
	}
	
	/// <summary>
	/// Auto-saves go to a separate XML file in the same design folder, so they never overwrite the
	/// manual save. The folder is created before writing.
	/// </summary>
	public static bool SaveCourseDesign(CourseDesign courseDesign, string courseDesignName, bool isAutoSave) {
		if (courseDesign == null) {
			Debug.Log("CourseDesign to save for " + courseDesignName + " is null");
			return false;
		}
		
		string courseDesignPath = Paths.PathToCourseDesign(courseDesignName);
		
		if (!Directory.Exists(courseDesignPath)) {
			Directory.CreateDirectory(courseDesignPath);
		}
		
		string infoPath = isAutoSave
			? Paths.PathToCourseDesignAutoSaveXML(courseDesignName)
			: Paths.PathToCourseDesignXML(courseDesignName);

		return SerializationUtils.Serialize(courseDesign, infoPath);
	}

	public static CourseDesign LoadCourseDesign(string courseDesignName) {
		return LoadCourseDesign(courseDesignName, false);
	}
	
	/// <summary>
	/// Picks the manual or auto-save file by the same rule as the saver, then delegates to the path
	/// loader.
	/// </summary>
	public static CourseDesign LoadCourseDesign(string courseDesignName, bool isAutoSave) {
		if (String.IsNullOrEmpty(courseDesignName)) {
			Debug.Log("CourseDesign to load for " + courseDesignName + " is null");
			return null;
		}
	
		string infoPath = isAutoSave
			? Paths.PathToCourseDesignAutoSaveXML(courseDesignName)
			: Paths.PathToCourseDesignXML(courseDesignName);

		return LoadCourseDesignAtPath(infoPath);
	}
	
	public static CourseDesign LoadCourseDesignAtPath(string courseDesignPath) {
		if (courseDesignPath == null) {
			Debug.LogError("CourseDesign to load: path is null");
			return null;
		}
		
		return (CourseDesign) SerializationUtils.Deserialize(typeof(CourseDesign), courseDesignPath);
	}
	
	/// <summary>
	/// Reads a design from a `TextAsset`'s bytes, for example one bundled in `Resources`.
	/// </summary>
	public static CourseDesign LoadCourseDesign(TextAsset xmlTextAsset) {
		if (xmlTextAsset == null) {
			Debug.LogError("CourseDesign to load: xmlTextAsset is null");
			return null;
		}
		
		return (CourseDesign) SerializationUtils.Deserialize(typeof(CourseDesign), xmlTextAsset.bytes);
	}
	
	public static CourseDesign LoadCourseDesign(byte[] xmlBytes) {
		if (xmlBytes == null) {
			Debug.LogError("CourseDesign to load: xmlBytes is null");
			return null;
		}
		
		return (CourseDesign) SerializationUtils.Deserialize(typeof(CourseDesign), xmlBytes);
	}
	
	/// <summary>
	/// The 2×2 texture is a placeholder that `LoadImage` resizes to the image. With `readable`
	/// true, mipmaps are built and pixels stay uncompressed; otherwise the texture is compressed
	/// before upload. A missing or empty file returns null.
	/// </summary>
	public static Texture2D LoadCourseDesignPreview(string courseDesignName, bool readable) {
		if (String.IsNullOrEmpty(courseDesignName)) {
			Debug.Log("CourseDesign preview to load for " + courseDesignName + " is null");
			return null;
		}
		
		string infoPath = Paths.PathToCourseDesignPreview(courseDesignName);
		
		if (File.Exists(infoPath)) {
			byte[] imageFileBytes = File.ReadAllBytes(infoPath);
			if (imageFileBytes != null && imageFileBytes.Length > 0) {
				Texture2D previewTexture = new Texture2D(2, 2, TextureFormat.RGB24, false, true);
				previewTexture.LoadImage(imageFileBytes);
				if (readable) {
					previewTexture.Apply(true, false);
				} else {
					previewTexture.Compress(false);
					previewTexture.Apply();
				}
				return previewTexture;
			}
		}
		return null;
	}

	/// <summary>
	/// Images up to 768 pixels on both sides are encoded unchanged at JPEG quality 80. Larger ones
	/// are scaled to width 768 with height kept in ratio: 1536×864 becomes 768×432. The temporary
	/// scaled texture is destroyed after encoding; the input texture stays with the caller.
	/// </summary>
	public static byte[] MakeCourseDesignPreviewScaled(Texture2D unscaledPreviewTexture) {
		byte[] previewBytes = null;
		int jpgQuality = 80;
		
		const int MAX_WIDTH = 768;
		if (unscaledPreviewTexture != null) {
			if (unscaledPreviewTexture.width <= MAX_WIDTH && unscaledPreviewTexture.height <= MAX_WIDTH) {
				previewBytes = unscaledPreviewTexture.EncodeToJPG(jpgQuality);
			} else {
				int scaledWidth = MAX_WIDTH;
				int scaledHeight = Mathf.RoundToInt(unscaledPreviewTexture.height * (scaledWidth * 1.0f / unscaledPreviewTexture.width));
				Texture2D scaledPreviewTexture = PaintUtils.BilinearScale(unscaledPreviewTexture, scaledWidth, scaledHeight);
				previewBytes = scaledPreviewTexture.EncodeToJPG(jpgQuality);
				UnityEngine.Object.Destroy(scaledPreviewTexture);
			}
		}

		return previewBytes;
	}
	
	/// <summary>
	/// `previewTexture` must be non-null, since a null texture gives null bytes and `WriteAllBytes`
	/// rejects them.
	/// </summary>
	public static void SaveCourseDesignPreview(string courseDesignName, Texture2D previewTexture) {
		byte[] previewBytes = MakeCourseDesignPreviewScaled(previewTexture);
		SaveCourseDesignPreview(courseDesignName, previewBytes);
	}

	/// <summary>
	/// The design folder is not created here, so it must already exist, for example after
	/// `SaveCourseDesign`. An existing preview is overwritten.
	/// </summary>
	public static void SaveCourseDesignPreview(string courseDesignName, byte[] previewBytes) {
		if (string.IsNullOrEmpty(courseDesignName)) {
			Debug.Log("CourseDesign preview to save for " + courseDesignName + " is null");
			return;
		}

		string infoPath = Paths.PathToCourseDesignPreview(courseDesignName);

		File.WriteAllBytes(infoPath, previewBytes);
	}
	
	/// <summary>
	/// Sources are tried in order: custom images, then cached images, then built-in `Resources`. As
	/// soon as a file exists the texture is non-null, so later sources are skipped even if loading
	/// that file fails. A null result means no source had the image.
	/// </summary>
	public static Texture2D LoadCourseDesignImage(string imageName) {
		Texture2D tex = null;
		
		string customImagePath = Paths.CustomCourseDesignImagePath(imageName);
		if (FileExists(customImagePath)) {
			tex = new Texture2D(2, 2);
			TextureLoader.LoadImageIntoTexture(tex, customImagePath, false);
		}

		if (tex == null) {
			string cachedImagePath = Paths.CachedCourseDesignImagePath(imageName);
			if (FileExists(cachedImagePath)) {
				tex = new Texture2D(2, 2);
				TextureLoader.LoadImageIntoTexture(tex, cachedImagePath, false);
			}
		}

		if (tex == null) {
			tex = (Texture2D)Resources.Load(Paths.BuiltInCourseDesignImagePath(imageName));
		}
		
		return tex;
	}
	
	/// <summary>
	/// Ensures the custom images folder exists, then writes PNG bytes, replacing any image of the
	/// same name.
	/// </summary>
	public static void SaveCustomCourseDesignImage(string imageName, Texture2D imageTexture) {
		if (!DirectoryExists(Paths.CustomCourseDesignImagesPath)) {
			Directory.CreateDirectory(Paths.CustomCourseDesignImagesPath);
		}
		
		string path = Paths.CustomCourseDesignImagePath(imageName);
		byte[] fileBytes = imageTexture.EncodeToPNG();
		File.WriteAllBytes(path, fileBytes);
	}
	
	public static List<string> CourseDesignCustomImageNames {
		// The last four characters are stripped as the ".png" extension without checking it:
		// "fence.png" gives "fence". Names of four characters or fewer are skipped.
		get {
			List<string> res = new List<string>();
			
			try {
				DirectoryInfo info = new DirectoryInfo(Paths.CustomCourseDesignImagesPath);
				string extension = ".png";
				foreach (FileInfo dinfo in info.GetFiles()) {
					if (dinfo.Name.Length > extension.Length) {
						res.Add(dinfo.Name.Substring(0, dinfo.Name.Length - extension.Length));
					}
				}
			} catch (Exception e) {
				Debug.Log(e);
			}
			return res;
		}
	}
	
	/* Settings */
	
	public static List<string> FileNamesWithExtension(string path) {
		// Names of two characters or fewer, and names starting with a dot, are skipped. A missing
		// folder is logged and gives an empty list.
		List<string> settingNames = new List<string>();
		
		try {
			DirectoryInfo info = new DirectoryInfo(path);
			foreach (FileInfo file in info.GetFiles()) {
				if (file.Name.Length > 2 && !file.Name.StartsWith(".")) {
					settingNames.Add(file.Name);
				}
			}
		} catch (Exception e) {
			Debug.Log(e);
		}
		
		return settingNames;
	}

	/// <summary>
	/// One file per settings class, its path derived from the type. The type must derive from
	/// `Settings` for the cast to succeed.
	/// </summary>
	public static Settings LoadSettings(Type settingsClassType) {
		string path = Paths.PathToSetting(settingsClassType);
		
		Settings settings = (Settings) SerializationUtils.Deserialize(settingsClassType, path);
		
		return settings;
	}

	/// <summary>
	/// Uses the runtime type, so a subclass saves to its own path, the same one `LoadSettings` with
	/// that subclass type reads.
	/// </summary>
	public static bool SaveSettings(Settings settings) {
		string path = Paths.PathToSetting(settings.GetType());
		return SerializationUtils.Serialize(settings, path);
	}

	/// <summary>
	/// Lists cached screenshot file names, skipping names of two characters or fewer; errors are
	/// logged.
	/// </summary>
	public static List<string> CachedScreenshotNames {
		get {
			List<string> cachedScreenshotNames = new List<string>();
			
			try {
				DirectoryInfo info = new DirectoryInfo(Paths.PathToCachedScreenshots);
				foreach (FileInfo dinfo in info.GetFiles()) {
					if (dinfo.Name.Length > 2) {
						cachedScreenshotNames.Add(dinfo.Name);
					}
				}
			} catch (Exception e) {
				Debug.Log(e);
			}
			
			return cachedScreenshotNames;
		}
	}
	
	/// <summary>
	/// The 4×4 texture is replaced by the decoded image. Apply keeps it readable without mipmaps,
	/// and a missing file makes `ReadAllBytes` throw.
	/// </summary>
	public static Texture2D LoadCachedScreenshot(string name) {
		string path = Paths.PathToCachedScreenshot(name);

		Texture2D screenshotTexture = new Texture2D(4, 4, TextureFormat.RGB24, false, true);
		screenshotTexture.LoadImage(File.ReadAllBytes(path));	
		screenshotTexture.Apply(false, false);

		return screenshotTexture;
	}
	
	/// <summary>
	/// Creates the cache folder if needed and overwrites any screenshot of the same name; an empty
	/// name returns false.
	/// </summary>
	public static bool SaveCachedScreenshot(string name, byte[] imageBytes) {
		if (String.IsNullOrEmpty(name)) {
			Debug.Log("SaveCachedScreenshot: name is null");
			return false;
		}

		string path = Paths.PathToCachedScreenshots;
		if (!DirectoryExists(path)) {
			Directory.CreateDirectory(path);
		}

		string fullPath = Paths.PathToCachedScreenshot(name);

		File.WriteAllBytes(fullPath, imageBytes);

		return true;
	}
	
	/// <summary>
	/// Copying overwrites an existing file. Any copy failure is logged and turned into false
	/// instead of an exception.
	/// </summary>
	public static bool CopyScreenshotToCaches(string name, string fullPathToSourceFile) {
		string path = Paths.PathToCachedScreenshots;
		if (!DirectoryExists(path)) {
			Directory.CreateDirectory(path);
		}
		
		string fullPathToDestFile = Paths.PathToCachedScreenshot(name);
		
		bool success;
		
		try {
			FileCopy(fullPathToSourceFile, fullPathToDestFile);
			success = true;
		} catch (Exception e) {
			Debug.Log (e);
			success = false;	
		}
		
		return success;
	}
	
	public static void DeleteAllCachedScreenshots() {
		DeleteDirectoryRecursive(Paths.PathToCachedScreenshots);
	}

#region list-item-image-cache
	/// <summary>
	/// The cache folder is not created here, so the path's directory must already exist.
	/// </summary>
	public static void SaveCachedImage(ListItemImageTypes cachedImageType, string name, byte[] imageBytes) {
		string path = Paths.ListItemImageCachePath(cachedImageType, name);

		File.WriteAllBytes(path, imageBytes);
	}
#endregion

	/// <summary>
	/// A missing directory is ignored; otherwise everything under it is deleted.
	/// </summary>
	public static void DeleteDirectoryRecursive(string path) {
		if (DirectoryExists(path)) {
			Directory.Delete(path, true);
		}		
	}
	
	public static bool FileExists(string path) {
		return File.Exists(path);
	}
	
	public static void FileDelete(string path) {
		File.Delete(path);
	}
	
	public static bool DirectoryExists(string path) {
		return Directory.Exists(path);
	}
	
	/// <summary>
	/// The third argument lets the copy overwrite an existing destination file.
	/// </summary>
	public static void FileCopy(string src, string dest) {
		File.Copy(src, dest, true);
	}
}
