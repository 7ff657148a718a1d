/*
 * Configures the Let's Graze game, in which the player steers a horse around the scene to eat.
 * Texts come through TextManager.GetText, and the herd is whatever SpritePackages lists for the
 * active scene. Unlike the route-driven games, play starts from SelectAnimal: tapping an animal
 * during BeforePlay moves the state to StartGame. Each selection also switches the camera to the
 * default preset for that animal's type. Route events are ignored and the phase hooks are empty.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

/// <summary>
/// Let's Graze Game Controller.
///
/// The game that is chosen when the player taps the Let's Graze button on the menu scene.
/// </summary>
public class LetsGrazeGameController : GameController {
	protected override string GameTitle {
		get {
			return TextManager.GetText("Let's Graze");
		}
	}
	
	protected override string GameDescription {
		get {
			return TextManager.GetText("Touch the horse to start the game.\nTouch the fruits and the grass to make the horse go there and eat.\nApples, pears and carrots carry the same points \nas the grass chunk, but the horse eats them much faster.\nKick to make the other horses run away and eat everything.\nGo under a tree and kick to make the fruits fall.\nThen touch the fruits. The horse will eat them and get extra points.");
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
			return TextManager.GetText("Get ready to graze! Tap the horse to start!");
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
			// The active scene's name picks the animal names, so the herd differs per scene; a
			// fresh list is returned on every get.
			defaultAnimals.AddRange(SpritePackages.AnimalNamesOnScene(SceneManager.GetActiveScene().name));
			return defaultAnimals; 
		} 
	}
	
	public override List<string> AnimalsWithAmmunition {
		get { return new List<string>(); }
	}
	
	public override Dictionary<string, string> AnimalRiderDictionary {
		get { return new Dictionary<string, string>(); }
	}
	
	protected override void LoadingGame() {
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
		// Only a tap during BeforePlay starts the game; taps in other states skip this and only
		// reselect the animal and reset the camera.
		if (GameState == GameStates.BeforePlay) {
			SetGameState(GameStates.StartGame);
		}
		// The animal's type is read from its stored pedigree by name, and the preset for that type
		// is applied on every selection, even while the game is already running.
		var cameraPresetType = CameraPreset.DefaultCameraPresetForAnimalType(SpritePackages.LoadAnimalPedigree(name).animalType);
		ApplyCameraPresetType(cameraPresetType);
	}

	public override void ProcessRouteEvent(RouteEventArgs args) {
	}

	protected override bool RemembersPlayerCameraPreset {
		get { return true; }
	}
}
