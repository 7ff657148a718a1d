/*
 * Adds paddock menu actions for sport horses: opening a list of sport horses to acquire, and
 * removing the selected animal from the herd. Two seconds after the level loads, Update checks
 * once whether the scene's saved config lists any animals. If it lists none, the menu buttons are
 * shown.
 */
using UnityEngine;
using System;

public class SportHorsesPaddockMenuScript : PaddockMenuScript
{
	/// <summary>
	/// Guards the one-time empty-scene check in Update.
	/// </summary>
	private bool menuButtonsShownIfNoAnimals;

	void Start () {
		base.Start ();
	}
	
	void Update ()
	{
		try {
			base.Update ();

			if (destroying)
				return;
			
			if (Time.timeSinceLevelLoad < 2f) {
				return;
			}
			
			if (!menuButtonsShownIfNoAnimals) {
				// Set before loading the config, so the check never repeats even if loading
				// throws.
				menuButtonsShownIfNoAnimals = true;
				SceneConfig sceneConfig = SpritePackages.LoadSceneConfig (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
				// A null list and an empty list both count as having no animals.
				if (sceneConfig.sceneAnimalNames == null) {
					GameMenuScript.showMenuButtons = true;
				} else if (sceneConfig.sceneAnimalNames.Length == 0) {
					GameMenuScript.showMenuButtons = true;
				}
			}
		} catch (Exception ex) {
			Debug.Log (ex);
		}
	}
	
	protected override void DrawGameMenuButtons ()
	{
		base.DrawGameMenuButtons ();

		if (ShowMenuButton (0.236f, MenuButtonWidthType.Short, TextManager.GetText("Get Sport Horses"))) {
			ListSportHorsesMenuScript listSportHorsesMenuScript = gameObject.AddComponent<ListSportHorsesMenuScript> ();
			listSportHorsesMenuScript.parentScript = this;
			GameMenuScript.showMenuButtons = false;
		}

		if (!string.IsNullOrEmpty(selectedAnimalName) && ShowMenuButton (0.31800002f, MenuButtonWidthType.Short, TextManager.GetText("Remove ") + selectedAnimalName)) {
			GameObject selectedAnimal = HerdFactory.GetHerdAnimalGameObject (selectedAnimalName);
			if (selectedAnimal != null) {
				// The animal is removed from the herd list, its saved data deleted and its object
				// destroyed, in that order. The selection is then cleared.
				HerdFactory.herd.Remove (selectedAnimal);
				SpritePackages.DeleteAnimal (selectedAnimalName);
				AnimalFactory.DestroyAnimal(selectedAnimal);
				selectedAnimalName = null;
				NavigationController.GameParams.SelectedAnimalName = null;
				// Selects the first remaining herd animal, or shows the menu when the herd is
				// empty.
				if (HerdFactory.herd.Count > 0) {
					GameController.mainGameController.SelectAnimal (HerdFactory.herd [0].name);
				} else {
					GameMenuScript.showMenuButtons = true;
				}
			}
		}
	}
}
