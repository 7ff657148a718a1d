/*
 * Runs a feeding scene for the animals listed in the scene configuration, with the food field
 * enabled and play time shown. It adds no per-frame logic of its own. Route events drive the
 * state: a start event enters StartGame, a finish event enters EndGame and checkpoints are
 * ignored.
 */
using System.Collections.Generic;
using UnityEngine;

public class FeedWildHorsesGameController : GameController
{

	#region implemented abstract members of GameController

	protected override string GameTitle {
		get { return TextManager.GetText ("Feed the wild horses!"); }
	}

	protected override string GameDescription {
		get { return TextManager.GetText ("Give food to the beautiful horses!"); }
	}

	protected override string GameLoadingMessage {
		get { return TextManager.GetText ("Loading..."); }
	}

	protected override string CreateHerdMessage {
		get { return TextManager.GetText ("Creating herd..."); }
	}

	protected override string BeforePlayMessage {
		get { return TextManager.GetText ("Get Ready"); }
	}

	protected override string PlayStatusMessage {
		get { return TextManager.GetText (null); }
	}

	protected override string GameOverSummary {
		get { return TextManager.GetText (string.Empty); }
	}

	protected override string GameOverMessage {
		get { return TextManager.GetText ("Game Over!"); }
	}

	protected override string ScoreText {
		get { return null; }
	}

	protected override float DelayBeforePrepareGameSeconds {
		get { return 0.0f; }
	}

	public override bool FoodFieldEnabled {
		get { return true; }
	}

	public override List<string> GameAnimals {
		get {
			List<string> animalNames = new List<string> ();
			// Copies the configured names into a new list on each read.
			animalNames.AddRange (this.SceneConfig.sceneAnimalNames);

			return animalNames;
		}
	}

	public override List<string> AnimalsWithAmmunition {
		get { return new List<string> (); }
	}

	public override Dictionary<string, string> AnimalRiderDictionary {
		get { return new Dictionary<string, string> (); }
	}

	protected override void LoadingGame ()
	{

	}

	protected override void PrepareGame ()
	{
	}

	protected override void BeforePlayUpdate ()
	{

	}

	protected override void StartGame ()
	{
	}

	protected override void PlayGameUpdate ()
	{

	}

	protected override void EndGame ()
	{
	}

	protected override void GameOverUpdate ()
	{

	}

	public override bool ShowPlayTime {
		get { return true; }
	}

	public override void AnimalDidAction (AnimalActionEventArgs args)
	{
	}

	public override void SelectAnimal (string name)
	{
		// Selection only forwards to HerdFactory; unlike the catch and cross country modes, it
		// neither starts the game nor changes the camera preset.
		HerdFactory.SelectAnimalAsync (name, this, false);
	}

	public override void ProcessRouteEvent (RouteEventArgs args)
	{
		// In this class only route events change state, so play begins when the route reports
		// Started rather than when an animal is selected.
		if (args.type == RouteEventTypes.Started) {
			SetGameState (GameStates.StartGame);
		} else if (args.type == RouteEventTypes.Finished) {
			SetGameState (GameStates.EndGame);
		} else if (args.type == RouteEventTypes.Checkpoint) {

		}
	}

	protected override bool RemembersPlayerCameraPreset {
		get {
			return false;
		}
	}

	#endregion
	
}
