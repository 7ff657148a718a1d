/*
 * Configures the Racing game around one fixed animal, "Jumpy", which is the whole herd and also
 * the only animal with ammunition. LoadingGame asks HerdFactory to select it, and PrepareGame
 * assigns the "RacingRoute" route to the selected animal. The route's Started and Finished events
 * then move the state to StartGame and EndGame. Tapping an animal during BeforePlay also starts
 * the game, and the food field is disabled.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Racing Game Controller.
///
/// The game that is chosen when the player taps the Racing button on the menu scene.
/// </summary>
public class RacingGameController : GameController {
	
	protected override string GameTitle {
		get {
			return TextManager.GetText("Racing!");
		}
	}
	
	protected override string GameDescription {
		get {
			return TextManager.GetText("Race as fast as you can!");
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
			return TextManager.GetText("Get ready!");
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
		get { return false; }
	}

	public override List<string> GameAnimals { 
		get {
			var gameAnimals = new List<string>();
			gameAnimals.Add("Jumpy");
			return gameAnimals;
		} 
	}

	public override List<string> AnimalsWithAmmunition {
		get { 
			// Returns the GameAnimals list itself, a new single-entry list on each get.
			return GameAnimals; 
		}
	}

	public override Dictionary<string, string> AnimalRiderDictionary {
		get { return new Dictionary<string, string>(); }
	}
	
	protected override void LoadingGame() {
		HerdFactory.SelectAnimalAsync("Jumpy", this, false);
	}

	protected override void PrepareGame() {
		// Uses whatever HerdFactory reports as selected at this point, which LoadingGame set up by
		// requesting "Jumpy".
		AssignRoute(HerdFactory.GetSelectedAnimal(), "RacingRoute");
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
		// A tap can start the game before the route does; a later Started route event sets
		// StartGame again.
		if (GameState == GameStates.BeforePlay) {
			SetGameState(GameStates.StartGame);
		}
	}

	public override void ProcessRouteEvent(RouteEventArgs args) {
		// Checkpoints are matched but ignored; only start and finish change the state.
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
