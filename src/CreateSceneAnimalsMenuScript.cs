/*
 * Fills a paddock scene with its built-in animals before the player enters it. Start takes the
 * scene from the first child navigation node, using a default paddock when the name does not end
 * in Paddock and the riders' paddock in rider mode. It moves straight on when the scene has no
 * built-in animals or its saved config already lists enough created animals. Otherwise
 * CreateSceneAnimals builds each missing animal through AnimalFactory under a free numbered name
 * and reuses the names already stored in the scene config. It then saves the config with the full
 * name list. The static helpers download and check multi-part textures and are shared with the
 * readable-texture menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class CreateSceneAnimalsMenuScript : CreateItemsMenuScript
{
	string sceneName;
	string animals = TextManager.GetText("Horses");
	
	protected override string ItemType
	{
		get
		{ return animals; }
	}
	
	void Start ()
	{
		base.Start();
		// Names that are empty or do not end in Paddock are replaced by the default paddock.
		sceneName = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[0].Value.sceneName;
		if (string.IsNullOrEmpty(sceneName) || !sceneName.EndsWith("Paddock"))
		{
			sceneName = "HanoverianPaddock";
		}
        if (NavigationController.GameParams.SelectedGameType == GameTypes.ChooseRider)
        {// change animal, if rider mode
            sceneName = "RidersPaddock";
        }
		
		if (string.IsNullOrEmpty(sceneName))
		{
			titleString = "Scene not specified";
			GoNext();
			return;
		}

		// LoadSceneConfig also writes a fresh config when none is saved yet, so it is never null
		// here.
		SceneConfig sceneConfig = LoadSceneConfig(sceneName);
		List<Pedigree> animalsToCreateList = BuiltInSpritePackages.BuiltInAnimalsTypesForScene(sceneName);
		if (animalsToCreateList.Count == 0)
		{
			titleString = null;// prevent error message display internal component data cannot not found
			GoNext();// prevent error message display internal component data cannot not found, skip horse creation menue
			return;
		}

		// skip creation horses in restart class mode
		if (sceneConfig.animalsCreated && animalsToCreateList.Count <= sceneConfig.sceneAnimalNames.Length)
		{
			titleString = MenuNavigationPath.NavigationPath.currentNode.ChildNodes[0].Value.label;
			// As after creation, the first animal becomes the selected one when none is chosen yet.
			if (string.IsNullOrEmpty(NavigationController.GameParams.SelectedAnimalName))
			{
				NavigationController.GameParams.SelectedAnimalName = sceneConfig.sceneAnimalNames[0];
			}
			GoNext();
			return;
		}

		titleString = TextManager.GetText("Creating animals for scene ") + sceneName + "...";
		StartCoroutine( CreateSceneAnimals() );
	}
	
	IEnumerator CreateSceneAnimals()
	{
		// Two frames pass before any work starts, so OnGUI can draw the menu before the config is
		// reloaded.
		yield return null;
		yield return null;
		progress = 0;

		SceneConfig sceneConfig = LoadSceneConfig(sceneName);
		List<Pedigree> animalsToCreateList = BuiltInSpritePackages.BuiltInAnimalsTypesForScene(sceneName);
		List<string> animalNames = new List<string>();
		
		titleString = TextManager.GetText("Creating animals \nfor scene ") + sceneName + "...";
		int numProgressSteps = 0;
		// The per-animal step count ends as the value for the last pedigree in the list: 15 if
		// that pedigree is human, 7 otherwise.
		foreach (Pedigree p in animalsToCreateList)
		{
			Debug.Log (p);
			if (p.animalType == AnimalTypes.Human)
			{
				numProgressSteps = 15;
			}
			else
			{
				numProgressSteps = 7;
			}
		}
		
		// Sets the bar total to nine fixed steps plus the per-animal steps. The increments below
		// are five before the loop, seven per animal and four after it, so three non-human animals
		// give 9 + 7 × 3 = 30.
		progressBar.fullProgress = 9 + numProgressSteps * animalsToCreateList.Count;
		
		progress++;//1
		
		yield return null;
		progress++;//2
		
		Resources.UnloadUnusedAssets();
		
		progress++;//3
		yield return null;
		
		System.GC.Collect();
		
		progress++;//4
		yield return null;
		
		titleString = TextManager.GetText("Creating ") + animalsToCreateList.Count + TextManager.GetText(" animals \nfor scene ") + sceneName + "...";
		
		progress++;//5
		yield return null;
		
		int animalIndex = 0;
		while (animalIndex < animalsToCreateList.Count)
		{
			Debug.Log ("animalIndex = " + animalIndex);
			Pedigree pedigreeToCreate = animalsToCreateList[animalIndex];

			int animalNumber = animalIndex + 1;
			
			titleString = TextManager.GetText("Creating animal ") + animalNumber + TextManager.GetText(" of  ") + animalsToCreateList.Count + TextManager.GetText(" \nfor scene ") + sceneName + "...";
			
			progress++;

			yield return null;
			
			// Tries the breed name followed by 1, 2 and so on, and keeps the first one not in use;
			// with the names ending in 1 and 2 taken, the new animal gets 3.
			int i = 1;
			string animalNameBase = pedigreeToCreate.animalBreed.ToString();
			string animalName = "";
			// The name is checked against every animal in the store, not only this scene's
			// animals.
			List<string> animalNamesInUse = SpritePackages.AnimalNames;
			do
			{
				animalName = animalNameBase + " " + i;
				i ++;
			}
				
			while (animalNamesInUse.Contains(animalName));
			
			Debug.Log (pedigreeToCreate);

			progress ++;

			// Positions beyond the names stored in the config are new animals and get built;
			// earlier positions reuse the stored name.
			if (animalNumber > sceneConfig.sceneAnimalNames.Length)
			{
				// Turning download off here means creation goes straight to AnimalFactory without
				// waiting for a choice.
				download = false;
				
				if (download)
				{
					while (userChoice == UserChoice.None)
					{
						yield return null;
					}
					if (userChoice == UserChoice.Skip)
					{
						break;
					}
				}
				
				if (download)
				{
					if (pedigreeToCreate.animalType == AnimalTypes.Human)
					{
						AnimalTypes animalType = pedigreeToCreate.animalType;
						AnimalBreeds animalBreed = pedigreeToCreate.animalBreed;
						Gender gender = pedigreeToCreate.gender;
						float growth = pedigreeToCreate.growth;
						int textureNumber = pedigreeToCreate.textureNumber;
						yield return StartCoroutine( DownloadMultiTextures (animalType, animalBreed, gender, growth, textureNumber, IncreaseNumSuccessfulDownloadsAndProgress, SetDownloadFailedValue) );
					}
					else
					{
						int width = AnimalFactory.DeviceTextureSize;
						int texSize = width;
						
						// Tries the full device texture size and then half of it; for example, a
						// width of 2048 fetches 2048 and then 1024.
						while (texSize >= width / 2)
						{
							string url = Paths.CachedTextureWebUrl(pedigreeToCreate.animalType, pedigreeToCreate.animalBreed, pedigreeToCreate.textureNumber, texSize);
							Debug.Log ("Start download " + url);
							WWW www = new WWW(url);
							yield return www;
							Debug.Log ("Bytes downloaded = " + www.bytesDownloaded);
							// Success requires some bytes and an empty error string.
							if (www.bytesDownloaded > 0 && string.IsNullOrEmpty(www.error))
							{
								string saveTexturePath = Paths.CachedTexturePath(pedigreeToCreate.animalType, pedigreeToCreate.animalBreed, pedigreeToCreate.textureNumber, texSize);
								string dir = saveTexturePath.Substring(0, saveTexturePath.LastIndexOf(Paths.DirectorySeparatorChar));
								if (!Directory.Exists(dir))
								{
									Directory.CreateDirectory(dir);
								}
								File.WriteAllBytes(saveTexturePath, www.bytes);
								Debug.Log ("Saved to " + saveTexturePath);
								numSuccessfulDownloads ++;
							} 
							else
							{
								Debug.Log ("Bytes downloaded = " + www.bytesDownloaded + " error = " + www.error);
								if (texSize == 1024)
								{
									downloadFailed = true;
									break;
								}
							}
							texSize /= 2;
						}
					}
				}
				
				// After a download failure the animal is not built and its name is not added to
				// the list.
				if (!downloadFailed)
				{
					AnimalFactory.CreateAnimal(
						pedigreeToCreate.animalType, 
						pedigreeToCreate.animalBreed, 
						pedigreeToCreate.gender, 
						new byte[]{}, 
						pedigreeToCreate.textureNumber, 
						animalName, 
						pedigreeToCreate.growth);
					animalNames.Add(animalName);
					// Saves the config as soon as the list grows past the stored names, so animals
					// built so far stay recorded if creation stops midway.
					if (animalNames.Count > sceneConfig.sceneAnimalNames.Length) 
					{
						sceneConfig.sceneAnimalNames = animalNames.ToArray();
						SpritePackages.SaveSceneConfig(sceneConfig, sceneName);
					}
				}
			}
			else
			{
				// Existing animals keep the stored name at the same index.
				animalNames.Add (sceneConfig.sceneAnimalNames[animalIndex]);
			}
			
			progress ++;
			
			yield return null;
			
			progress ++;
			
			Resources.UnloadUnusedAssets();
			
			progress ++;
			yield return null;

			progress ++;
			
			System.GC.Collect();
			
			progress ++;
			yield return null;
			
			animalIndex ++;
		}
		
		titleString = TextManager.GetText("Animals created.");
		progress ++;
		yield return null;
		
		progress ++;

		// Marking the scene done and storing the full name list lets Start skip creation on a
		// later visit.
		sceneConfig.animalsCreated = true;

		sceneConfig.sceneAnimalNames = animalNames.ToArray();
		SpritePackages.SaveSceneConfig(sceneConfig, sceneName);
		if (animalNames.Count > 0)
		{
			NavigationController.GameParams.SelectedAnimalName = animalNames[0];
		}
		
		titleString = TextManager.GetText("Animals created, scene ready!");
		progress++;
		yield return null;
		
		progress++;
		
		// After a failure the menu stays until the Ok button in OnGUI calls GoNext.
		if (!downloadFailed)
			GoNext();
	}
	
	/// <summary>
	/// Reads the list of part texture names for this animal variant and downloads each part whose
	/// cache file is missing. It calls the success callback for each saved part. At the first
	/// failure it reports through the failure callback and stops, leaving later parts unfetched.
	/// </summary>
	public static IEnumerator DownloadMultiTextures (AnimalTypes animalType, AnimalBreeds animalBreed, Gender gender, float growth, int textureNumber, System.Action increaseNumSuccessfulDownloads, System.Action<bool> SetDownloadFailedValue)
	{
		List<string> multiTextureNames = BuiltInSpritePackages.ReadListAtPath(Paths.BuiltInMultiTexturesListPath(animalType, animalBreed, gender, growth, textureNumber));
		Debug.Log ("multiTextureNames: " + multiTextureNames.Count);
		foreach (string texName in multiTextureNames)
		{
			string saveTexturePath = Paths.CachedMultiTexturePath(animalType, animalBreed, gender, growth, textureNumber, texName);
			if (File.Exists(saveTexturePath))
			{
				continue;
			}
			string url = Paths.CachedTextureWebUrl(animalType, animalBreed, gender, growth, textureNumber, texName);
			Debug.Log ("Start download " + url);
			WWW www = new WWW(url);
			yield return www;
			Debug.Log ("Bytes downloaded = " + www.bytesDownloaded);
			if (www.bytesDownloaded > 0 && string.IsNullOrEmpty(www.error))
			{
				string dir = saveTexturePath.Substring(0, saveTexturePath.LastIndexOf(Paths.DirectorySeparatorChar));
				if (!Directory.Exists(dir))
					Directory.CreateDirectory(dir);
				File.WriteAllBytes(saveTexturePath, www.bytes);
				Debug.Log ("Saved to " + saveTexturePath);
				if (increaseNumSuccessfulDownloads != null)
					increaseNumSuccessfulDownloads();
			}
			else
			{
				Debug.Log ("Bytes downloaded = " + www.bytesDownloaded + " error = " + www.error);
				if (SetDownloadFailedValue != null)
					SetDownloadFailedValue(true);
				break;
			}
		}
	}
	
	/// <summary>
	/// Returns true when every listed part has a cached file; an empty list also gives true.
	/// </summary>
	public static bool AreAllMultitexturesReadable (AnimalTypes animalType, AnimalBreeds animalBreed, Gender gender, float growth, int textureNumber)
	{
		List<string> multiTextureNames = BuiltInSpritePackages.ReadListAtPath(Paths.BuiltInMultiTexturesListPath(animalType, animalBreed, gender, growth, textureNumber));
		Debug.Log ("multiTextureNames: " + multiTextureNames.Count);
		foreach (string texName in multiTextureNames)
		{
			string saveTexturePath = Paths.CachedMultiTexturePath(animalType, animalBreed, gender, growth, textureNumber, texName);
			if (!File.Exists(saveTexturePath))
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Returns the saved config for the scene, creating and saving a default one on first use so
	/// that later loads find it.
	/// </summary>
	public static SceneConfig LoadSceneConfig(string sceneName)
	{
		SceneConfig sceneConfig = SpritePackages.LoadSceneConfig(sceneName);
		if (sceneConfig == null)
		{
			sceneConfig = new SceneConfig();
			SpritePackages.SaveSceneConfig(sceneConfig, sceneName);
		}
		return sceneConfig;
	}
}
