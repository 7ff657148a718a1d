/*
 * Runs a browsing scene for the animals listed in the scene configuration, with no scoring or play
 * logic of its own. Next and Prev buttons drawn in OnGUI step a wrapping index through
 * GameAnimals. When the chosen animal is not already in the herd, the current herd objects are
 * scheduled for destruction, the herd list is emptied and the animal is added before it is
 * selected. Route events switch between the start and end game states, and a third button deletes
 * every animal named in SpritePackages.
 */
using System.Collections.Generic;
using UnityEngine;

public class BrowseAnimalsGameController : GameController
{
	protected override string GameTitle {
		get { return TextManager.GetText ("Browse Animals"); }
	}

	protected override string GameDescription {
		get { return TextManager.GetText ("All Animals Scene."); }
	}

	protected override string GameLoadingMessage {
		get { return TextManager.GetText ("Loading..."); }
	}

	protected override string CreateHerdMessage {
		get { return TextManager.GetText ("Creating herd..."); }
	}

	protected override string BeforePlayMessage {
		// Shows the name of the currently selected animal instead of a fixed message.
		get { return NavigationController.GameParams.SelectedAnimalName;}
	}

	protected override string PlayStatusMessage {
		get { return null; }
	}

	protected override string GameOverSummary {
		get { return TextManager.GetText ("Summary here..."); }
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

	/// <summary>
	/// Builds a fresh list from the configured names on each read, so changes to the returned list
	/// leave the scene configuration untouched.
	/// </summary>
	public override List<string> GameAnimals {
		get {
			List<string> animalNames = new List<string> ();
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
		get { return false; }
	}

	public override void AnimalDidAction (AnimalActionEventArgs args)
	{
	}

	public override void SelectAnimal (string name)
	{
		HerdFactory.SelectAnimalAsync (name, this, false);
	}

	public override void ProcessRouteEvent (RouteEventArgs args)
	{
		if (args.type == RouteEventTypes.Started) {
			SetGameState (GameStates.StartGame);
		} else if (args.type == RouteEventTypes.Finished) {
			SetGameState (GameStates.EndGame);
		} else if (args.type == RouteEventTypes.Checkpoint) {

		}
	}

	/// <summary>
	/// Position in GameAnimals of the animal on show; it starts at 0 and only the Next and Prev
	/// buttons move it.
	/// </summary>
	private int animalIndex;
	private int numCreatedHorses = SpritePackages.AnimalNames.Count;

	public override void OnGUI ()
	{
		base.OnGUI ();
		var scale = UIUtils.GUIScale;

		if (GUI.Button (new Rect (Screen.width - 320 * scale, 10 * scale, 160 * scale, 40 * scale), "Next", UIUtils.ButtonStyle)) {
			// Wraps around: with three animals, Next from index 2 goes back to 0. Indexing assumes
			// GameAnimals holds at least one name.
			if (animalIndex < GameAnimals.Count - 1) {
				animalIndex++;
			} else {
				animalIndex = 0;
			}
			var animalName = GameAnimals [animalIndex];

			// Herd objects are destroyed after a five second delay, but the list is cleared at
			// once so later herd lookups no longer see them.
			if (HerdFactory.GetHerdAnimalGameObject (animalName) == null) {
				foreach (var herdMemberGameObject in HerdFactory.herd) {
					Destroy (herdMemberGameObject, 5.0f);
				}
				HerdFactory.herd.Clear ();

				HerdFactory.AddAnimal (animalName);
			}

			SelectAnimal (animalName);
		}

		if (GUI.Button (new Rect (20 * scale, 10 * scale, 160 * scale, 40 * scale), "Prev", UIUtils.ButtonStyle)) {
			// Mirror of Next: Prev from index 0 jumps to the last name.
			if (animalIndex > 0) {
				animalIndex--;
			} else {
				animalIndex = GameAnimals.Count - 1;
			}
			var animalName = GameAnimals [animalIndex];
			if (HerdFactory.GetHerdAnimalGameObject (animalName) == null) {
				foreach (var herdMemberGameObject in HerdFactory.herd) {
					Destroy (herdMemberGameObject, 5.0f);
				}
				HerdFactory.herd.Clear ();
				HerdFactory.AddAnimal (animalName);
			}

			SelectAnimal (animalName);
		}

		if (GUI.Button (new Rect (Screen.width - 160 * scale, 10 * scale, 160 * scale, 40 * scale), "Delete All Animals", UIUtils.ButtonStyle)) {
			foreach (var animalName in SpritePackages.AnimalNames) {
				SpritePackages.DeleteAnimal (animalName);
			}
		}
	}

	protected override bool RemembersPlayerCameraPreset {
		get {
			return false;
		}
	}

}
