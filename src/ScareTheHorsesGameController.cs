using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scare the Horses Game Controller.
///
/// The game that is chosen when the player taps the Scare the Horses button on the menu scene.
/// </summary>
public class ScareTheHorsesGameController : GameController {

	/// <summary>
	/// Configures the Scare the Horses game, in which the player plays the wolf. Unlike the other
	/// controllers, its texts are plain literals and do not go through TextManager.GetText. The
	/// herd is a fresh copy of the scene's configured animal names, with no ammunition or riders.
	/// Play is driven only by route events, which set StartGame on start and EndGame on finish.
	/// Selecting an animal just forwards the name to HerdFactory.
	/// </summary>
	protected override string GameTitle {
		get {
			// Returned as is, so this title skips TextManager's lookup.
			return "Scare the Horses!";
		}
	}
	
	protected override string GameDescription {
		get {
			return "Go and scare the horses! You play the wolf!";
		}
	}
	
	protected override string GameLoadingMessage {
		get {
			return "Loading...";
		}
	}
	
	protected override string CreateHerdMessage {
		get {
			return "Creating herd...";
		}
	}

	protected override string BeforePlayMessage {
		get {
			return "Get Ready";
		}
	}

	protected override string PlayStatusMessage {
		get {
			return null;
		}
	}

	protected override string GameOverSummary {
		get {
			return string.Empty;
		}
	}
	
	protected override string GameOverMessage {
		get {
			return "Game Over!";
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
			// Copied into a new list each time, so edits to the result leave
			// SceneConfig.sceneAnimalNames unchanged.
			defaultAnimals.AddRange(SceneConfig.sceneAnimalNames);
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
		// No state change here; the game starts on the route's Started event.
		HerdFactory.SelectAnimalAsync(name, this, false);
	}

	public override void ProcessRouteEvent(RouteEventArgs args) {
		// Checkpoint events fall into an empty branch and leave the state unchanged.
		if (args.type == RouteEventTypes.Started) {
			SetGameState(GameStates.StartGame);
		} else if (args.type == RouteEventTypes.Finished) {
			SetGameState(GameStates.EndGame);
		} else if (args.type == RouteEventTypes.Checkpoint) {
		}
	}

	protected override bool RemembersPlayerCameraPreset {
		get { return true; }
	}
}
