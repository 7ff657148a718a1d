/*
 * Configures the Let's Jump game around one horse, the one held in
 * NavigationController.GameParams.SelectedAnimalName. That name is the whole herd and the only
 * animal with ammunition, and it is mapped to the rider named "ShowJumpingRider". LoadingGame
 * creates that rider's pedigree when SpritePackages does not list it yet. As in Let's Graze,
 * tapping the animal during BeforePlay starts play, and every selection applies the camera preset
 * for the animal's type; route events are ignored.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

/// <summary>
/// Let's Jump Game Controller.
///
/// The game that is chosen when the player taps the Let's Jump button on the menu scene.
/// </summary>
public class LetsJumpGameController : GameController {
	
	protected override string GameTitle {
		get {
			return TextManager.GetText("Let's Jump!");
		}
	}
	
	protected override string GameDescription {
		get {
			return TextManager.GetText("Touch the horse to start the game. Jump, kick and rear to throw the rider!");
		}
	}
	
	protected override string GameLoadingMessage {
		get {
			return TextManager.GetText("Loading...");
		}
	}
	
	protected override string CreateHerdMessage {
		get {
			return TextManager.GetText("Creating herd...");
		}
	}

	protected override string BeforePlayMessage {
		get {
			return TextManager.GetText("Get ready to jump! Tap the horse to start!");
		}
	}
	
	protected override string PlayStatusMessage {
		get {
			return null;
		}
	}
	
	protected override string GameOverSummary {
		get {
			return TextManager.GetText("Summary here...");
		}
	}
	
	protected override string GameOverMessage {
		get {
			return TextManager.GetText("Game Over!");
		}
	}

	protected override string ScoreText {
		get {
			return null;
		}
	}

	protected override float DelayBeforePrepareGameSeconds {
		get { return 0; }
	}

	public override bool FoodFieldEnabled {
		get { return true; }
	}

	public override List<string> GameAnimals { 
		get { 
			List<string> defaultAnimals = new List<string>();
			// The list holds exactly one entry: the current selection as it is stored at the
			// moment of the get.
			defaultAnimals.Add(NavigationController.GameParams.SelectedAnimalName);
			return defaultAnimals; 
		} 
	}

	public override List<string> AnimalsWithAmmunition {
		get { 
			List<string> defaultAnimals = new List<string>();
			// Same single name as GameAnimals, so the selected horse is the one that gets
			// ammunition.
			defaultAnimals.Add(NavigationController.GameParams.SelectedAnimalName);
			return defaultAnimals; 
		}
	}

	public override Dictionary<string, string> AnimalRiderDictionary {
		get { 
			Dictionary<string, string> riders = new Dictionary<string, string>();
			// GameAnimals[0] is the selected animal, so the rider key follows the selection. The
			// rider name must match the name given to the animal created in LoadingGame.
			riders.Add(GameAnimals[0], "ShowJumpingRider");
			return riders; 
		}
	}

	/// <summary>
	/// No screen of the 3D app seeds riders, so the rider named above is made here once.
	/// </summary>
	protected override void LoadingGame() {
		if (!SpritePackages.AnimalNames.Contains("ShowJumpingRider")) {
			// The name argument is the same string as the rider value above and the name checked
			// before, which keeps all three in step.
			AnimalFactory.CreateAnimal(AnimalTypes.Human, AnimalBreeds.ShowJumpingRider, Gender.Female, new byte[]{}, 1, "ShowJumpingRider", 1.0f);
		}
	}
	
	protected override void PrepareGame() {
	}
	
	protected override void BeforePlayUpdate() {
	}
	
	protected override void StartGame() {
	}
	
	// Update is called once per frame
	protected override void PlayGameUpdate () {
	}
	
	protected override void EndGame() {
	}
	
	protected override void GameOverUpdate() {
	}
	
	public override bool ShowPlayTime {
		get {
			return true;
		}
	}

	public override void AnimalDidAction(AnimalActionEventArgs args) {
	}

	public override void SelectAnimal(string name) {
		HerdFactory.SelectAnimalAsync(name, this, false);
		if (GameState == GameStates.BeforePlay) {
			SetGameState(GameStates.StartGame);
		}
		var cameraPresetType = CameraPreset.DefaultCameraPresetForAnimalType(SpritePackages.LoadAnimalPedigree(name).animalType);
		ApplyCameraPresetType(cameraPresetType);
	}

	public override void ProcessRouteEvent(RouteEventArgs args) {
	}

	protected override bool RemembersPlayerCameraPreset {
		get { return true; }
	}
}
