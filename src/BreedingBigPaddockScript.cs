/*
 * Runs a paddock scene that shows one animal at a time from the scene's list of barn and paddock
 * animals. The player cycles through them with pan controls and acts on the shown animal through a
 * command menu. Start loads the first animal, and each pan replaces the herd with the next animal,
 * wrapping at both ends. OnGUI rebuilds the menu on every GUI pass, draws an optional pedigree
 * panel, then runs the chosen command. Many commands add a helper component to this object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class BreedingBigPaddockScript : BreedingGameBase {
	
	/// <summary>
	/// Holds Int32.MaxValue until Start replaces it with the last list index; an empty list gives
	/// -1.
	/// </summary>
	int maxHorseIndex = Int32.MaxValue;
	int currentHorseIndex;

	public Transform animalInitialPosition;
	Animal currentAnimal;

	List<string> sceneAnimalNames;

	void Start()
	{
		// base.Start may redirect to another scene, and then nothing here is set up.
		base.Start();

		if (redirectedToOtherScene)
			return;

		sceneName = SceneManager.GetActiveScene().name;
		sceneAnimalNames = BreedingSceneNames.AnimalNamesInSceneBarnsAndPaddocks(sceneName);
		maxHorseIndex = sceneAnimalNames.Count - 1;
		LoadCurrentAnimal();
	}

	/// <summary>
	/// Destroys the whole herd before adding the next animal, so only one animal loaded here is in
	/// the scene. An index past the end of the list leaves both selectedAnimalName and
	/// currentAnimal null, which hides the animal's menu items in OnGUI.
	/// </summary>
	void LoadCurrentAnimal () {
		Debug.Log ("LoadCurrentAnimal index = " + currentHorseIndex);

		try {
			if (currentAnimal != null) {
				HerdFactory.DestroyHerd();
				currentAnimal = null;
			}
			selectedAnimalName = null;

			if (sceneAnimalNames.Count <= currentHorseIndex)
				return;

			var mare = HerdFactory.AddAnimal(sceneAnimalNames[currentHorseIndex]);
			mare.transform.position = animalInitialPosition.position;
			mare.transform.rotation = animalInitialPosition.rotation;
			selectedAnimalName = mare.name;
			currentAnimal = mare.GetComponent<AnimalBehavior>().animal;

			currentAnimal.barnBehaviourEnabled = true;
			currentAnimal.wildlifeBehaviorEnabled = false;
		}
		catch (System.Exception e) {
			Debug.Log(e);
		}
	}
	
	void OnGUI()
	{
		try {
			base.OnGUI();

			// The previous pass's rectangles are saved before a new list starts; the early returns
			// below leave the new list empty.
			previousControlsBoxRects = controlsBoxRects;
			controlsBoxRects = new List<Rect>();

			if (destroying)
				return;

			if (gui == null)
				return;

			if (GameController.PlayerIsTakingSnapshot) 
				return;

			if (slidingHideGUI)
				return;

			// For the first 3 seconds only a hint is shown: the place and scene name, with spaces
			// inserted and "With" lowercased.
			if (Time.timeSinceLevelLoad < 3f) {
				gui.ShowHint((currentPlaceName+"\n "+SceneManager.GetActiveScene().name+" ").AddSpacesToSentence(false).Replace("With", "with"));
				return;
			}

			var menuArray = new List<BreedingMenuCommand>();

			var growthManagerScript = gameObject.GetComponent<GrowthManagerScript>();
			// While a birth is in progress, the selection is cleared and no menu is drawn.
			if (growthManagerScript != null && growthManagerScript.BirthInProgress) {
				//Disable controls while automatic horse birth is in progress
				selectedAnimalName = null;
				return;
			}

			menuArray.Add(BreedingMenuCommand.Places);

			// Pan controls appear only with two or more animals. With maxHorseIndex 2, Left from 0
			// goes to 2 and Right from 2 goes to 0.
			if (maxHorseIndex > 0) {
				List<Rect> rects;
				var command = gui.DrawPanControls(out rects);
				panControlsRects = rects;
				if (command == PanDirection.Left) {
					if (currentHorseIndex > 0)
						currentHorseIndex--;
					else
						currentHorseIndex = maxHorseIndex;
					LoadCurrentAnimal();
				}
				else if (command == PanDirection.Right) {
					if (currentHorseIndex < maxHorseIndex)
						currentHorseIndex++;
					else
						currentHorseIndex = 0;
					LoadCurrentAnimal();
				}
			}

			BreedingMenuCommand selectedCommand = BreedingMenuCommand.None;
			if (!string.IsNullOrEmpty(selectedAnimalName) && currentAnimal != null) {
				
				// A command returned by the pedigree panel replaces the main menu for this pass.
				// HideDialog closes the panel and leaves no command.
				if (pedigreeGUI != null) {
					List<Rect> rects;
					selectedCommand = pedigreeGUI.Draw(out rects);
					controlsBoxRects.AddRange(rects);
					if (selectedCommand == BreedingMenuCommand.HideDialog) {
						GameObject.Destroy(pedigreeGUI);
						pedigreeGUI = null;
						selectedCommand = BreedingMenuCommand.None;
					}
				}

				menuArray.Add(BreedingMenuCommand.MoveToOtherPlace);

				if (pedigreeGUI == null) {
					menuArray.Add(BreedingMenuCommand.Pedigree);
				}
			}
			
			menuArray.Add (BreedingMenuCommand.Menu);
			
			// The main menu is drawn only when the pedigree panel returned no command.
			if (selectedCommand == BreedingMenuCommand.None) {
				List<Rect> rects;
				selectedCommand = gui.DrawSimpleCommonMenu(menuArray, currentAnimal, out rects, TextAlignment.Center);
				controlsBoxRects.AddRange(rects);
			}
			
			switch (selectedCommand) {
			case BreedingMenuCommand.Places:
				ShowGoToSceneDialog();
				SaveSceneStatus();
				break;
			case BreedingMenuCommand.MoveToOtherPlace:
				SaveSceneStatus();
				ShowChooseSceneToMoveHorseDialog(currentAnimal);
				break;
			case BreedingMenuCommand.Pedigree:
				if (pedigreeGUI != null) {
					GameObject.Destroy(pedigreeGUI);
					pedigreeGUI = null;
				}
				
				pedigreeGUI = gameObject.AddComponent<PedigreeGUI>();
				pedigreeGUI.showsMakeSportHorseButton = true;
				pedigreeGUI.pedigree = currentAnimal.GetPedigree();
				break;
			case BreedingMenuCommand.MakeSportHorse: {
					if (pedigreeGUI != null) {
						GameObject.Destroy(pedigreeGUI);
						pedigreeGUI = null;
					}
					
					var scriptReference = gameObject.AddComponent<BreedingMakeSportHorseScript>();
					scriptReference.pedigree = currentAnimal.GetPedigree();
					break;
				}
			case BreedingMenuCommand.TakePortraitPhoto: {
					if (pedigreeGUI != null) {
						GameObject.Destroy(pedigreeGUI);
						pedigreeGUI = null;
					}
					
					var scriptReference = gameObject.AddComponent<TakeAnimalPhotoScript>();
					scriptReference.animalGameObject = currentAnimal.gameObject;
					scriptReference.takeAnimalPhotoMode = TakeAnimalPhotoScript.TakeAnimalPhotoMode.Portrait;
					scriptReference.parentScript = this;
					break;
				}
			case BreedingMenuCommand.TakePreviewPhoto: {
					if (pedigreeGUI != null) {
						GameObject.Destroy(pedigreeGUI);
						pedigreeGUI = null;
					}
					
					var scriptReference = gameObject.AddComponent<TakeAnimalPhotoScript>();
					scriptReference.animalGameObject = currentAnimal.gameObject;
					scriptReference.takeAnimalPhotoMode = TakeAnimalPhotoScript.TakeAnimalPhotoMode.Preview;
					scriptReference.parentScript = this;
					break;
				}
			case BreedingMenuCommand.HideMenu:
				selectedAnimalName = null;
				break;
			case BreedingMenuCommand.Menu:
				SaveSceneStatus();
				// Setting destroying makes later GUI passes return early before the scene switch.
				destroying = true;
				NavigationController.GoNext(1);
				break;
			}
			
			// Every chosen command other than Pedigree closes an open pedigree panel. The panel
			// survives only passes with no command, or its own reopening.
			switch (selectedCommand) {
			case BreedingMenuCommand.Pedigree:
				break;
			default:
				if(pedigreeGUI != null && selectedCommand != BreedingMenuCommand.None) {
					GameObject.Destroy(pedigreeGUI);
					pedigreeGUI = null;
				}
				break;
			}
			
			// Any chosen command except TimeMachine switches off the growth manager's controls and
			// settings.
			if (selectedCommand != BreedingMenuCommand.None && selectedCommand != BreedingMenuCommand.TimeMachine) {
				GrowthManagerScript.controlsEnabled = false;
				GrowthManagerScript.settingsEnabled = false;
			}
			
		}
		catch (System.Exception e) {
			Debug.Log(e);
		}
	}
	
}
