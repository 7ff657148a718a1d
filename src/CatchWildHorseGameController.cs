/*
 * Sets up a free scene where the animals placed on the active scene can be selected, with a food
 * field and play time shown but no scoring or route handling. GameAnimals asks SpritePackages for
 * the names stored under the active scene's name. Selecting an animal starts play if the game is
 * still waiting before play. It then switches the camera to the default preset for that animal's
 * type, taken from its pedigree.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CatchWildHorseGameController : GameController
{

	#region implemented abstract members of GameController

	protected override string GameTitle {
		get { return TextManager.GetText ("Catch Wild Horse!"); }
	}

	protected override string GameDescription {
		get { return TextManager.GetText ("Touch the horse to throw the lasso!"); }
	}

	protected override string GameLoadingMessage {
		get { return TextManager.GetText ("Loading..."); }
	}

	protected override string CreateHerdMessage {
		get { return TextManager.GetText ("Creating herd..."); }
	}

	protected override string BeforePlayMessage {
		get { return TextManager.GetText ("Get ready!"); }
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

	public override List<string> GameAnimals {
		get {
			List<string> animalNames = new List<string> ();
			// Builds a new list on each read, filled from the names stored for the active scene.
			animalNames.AddRange (SpritePackages.AnimalNamesOnScene (SceneManager.GetActiveScene ().name));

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
		HerdFactory.SelectAnimalAsync (name, this, false);
		// A selection made while still in BeforePlay also starts the game; in other states it only
		// changes the animal.
		if (GameState == GameStates.BeforePlay) {
			SetGameState (GameStates.StartGame);
		}

		// Reads the pedigree for the chosen name to pick the camera preset that matches its animal
		// type.
		CameraPresetTypes suggestedCameraPreset = CameraPreset.DefaultCameraPresetForAnimalType (SpritePackages.LoadAnimalPedigree (name).animalType);
		ApplyCameraPresetType (suggestedCameraPreset);
	}

	public override void ProcessRouteEvent (RouteEventArgs args)
	{
		
	}

	protected override bool RemembersPlayerCameraPreset {
		get {
			return true;
		}
	}

	#endregion
	
}
