/*
 * Configures the Herd Leader game by overriding GameController's hooks. Its texts come through
 * TextManager.GetText, its herd is the scene's configured animal names, and it has no armed
 * animals or riders. All phase hooks are empty, so play is driven by route events: a route start
 * sets the state to StartGame and a route finish sets it to EndGame. Selecting an animal only
 * forwards the name to HerdFactory and leaves the game state alone.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Herd Leader Game Controller.
///
/// The game that is chosen when the player taps the Herd Leader button on the menu scene.
/// </summary>
public class HerdLeaderGameController : GameController {

	protected override string GameTitle {
		get {
			return TextManager.GetText("Herd Leader!");
		}
	}

	protected override string GameDescription {
		get {
			return TextManager.GetText("Lead your herd to food and water!");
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
			return TextManager.GetText("Get Ready");
		}
	}

	protected override string PlayStatusMessage {
		get {
			return null;
		}
	}

	protected override string GameOverSummary {
		get {
			return TextManager.GetText(string.Empty);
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
			// A new list is filled on each get, so a caller that edits the result does not change
			// SceneConfig.sceneAnimalNames.
			List<string> defaultAnimals = new List<string>();
			defaultAnimals.AddRange(SceneConfig.sceneAnimalNames);
			return defaultAnimals; 
		} 
	}
	
	/// <summary>
	/// Empty collections rather than null: no animal in this game carries ammunition or a rider.
	/// </summary>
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
		// Only hands the selection to HerdFactory; the game does not start here but on the route's
		// Started event.
		HerdFactory.SelectAnimalAsync(name, this, false);
	}

	public override void ProcessRouteEvent(RouteEventArgs args) {
		// Checkpoint events are matched but do nothing, and any other event type is ignored as
		// well.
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
