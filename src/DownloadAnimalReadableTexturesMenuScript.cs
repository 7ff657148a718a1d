/*
 * Makes sure all cached part textures of the selected rider exist before the game starts. The name
 * comes from the rider selection when the game's animal type is human, and from the animal
 * selection otherwise. An empty name or a non-human pedigree advances at once. For a rider with
 * missing parts, it enters download mode and waits for the player. Skip goes back and removes this
 * component, while Download fetches the missing parts through
 * CreateSceneAnimalsMenuScript.DownloadMultiTextures and then advances.
 */
using UnityEngine;
using System.Collections;

public class DownloadAnimalReadableTexturesMenuScript : CreateItemsMenuScript
{
	Pedigree pedigree;
	protected override string ItemType
	{
		get
		{ return "textures required"; }
	}
	
	void Start ()
	{
		base.Start();
		string animalName = (NavigationController.GameParams.SelectedAnimalTypeForGame != AnimalTypes.Human)?
			NavigationController.GameParams.SelectedAnimalName:
			NavigationController.GameParams.SelectedRiderName;
		if (!string.IsNullOrEmpty(animalName))
		{
			pedigree = SpritePackages.LoadAnimalPedigree(animalName);
			// Only human pedigrees are checked for part textures; any other type moves on without
			// looking at files.
			if (pedigree.animalType == AnimalTypes.Human)
			{
				StartCoroutine(CheckReadableTextures());
			}
			else
			{
				NavigationController.GoNext((int)NavStatus.Selection);
			}
		}
		else
		{
			NavigationController.GoNext((int)NavStatus.Selection);
		}
	}
	
	IEnumerator CheckReadableTextures()
	{

		if (CreateSceneAnimalsMenuScript.AreAllMultitexturesReadable(pedigree.animalType, pedigree.animalBreed, 
                                                                    pedigree.gender, pedigree.growth, 
                                                                    pedigree.textureNumber))
		{
			NavigationController.GoNext((int)NavStatus.Selection);
			yield return null;
		}
		else
		{
			download = true;
			// Uses the same fixed bar as the ammunition version, with a total of 15 and progress
			// starting at 1 so the download controls appear.
			progressBar.fullProgress = 15;
			progress = 1;
			while (userChoice == UserChoice.None)
			{
				yield return null;
			}
			if (userChoice == UserChoice.Skip)
			{	
				NavigationController.GoBack();
				DestroyImmediate(this);
			}
			else
			{	
				// The helper skips parts that are already cached, so only the missing ones are
				// fetched, and each saved part moves the bar one step.
				yield return StartCoroutine( CreateSceneAnimalsMenuScript.DownloadMultiTextures (
                                            pedigree.animalType, pedigree.animalBreed, 
                                            pedigree.gender, pedigree.growth, 
                                            pedigree.textureNumber, 
                                            IncreaseNumSuccessfulDownloadsAndProgress, 
                                            SetDownloadFailedValue) );
				NavigationController.GoNext((int)NavStatus.Selection);
			}
		}
	}
}
