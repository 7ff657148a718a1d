/*
 * Runs a single-animal cross country mode. GameAnimals holds only the name chosen in the
 * navigation parameters, and there is no food field, route handling or scoring, though play time
 * is shown. Selecting an animal starts the game if it is still before play, then applies the
 * default camera preset for that animal's type, read from its pedigree.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrossCountryGameController : GameController
{

	#region implemented abstract members of GameController

	protected override string GameTitle {
		get { return TextManager.GetText ("Cross Country!"); }
	}

	protected override string GameDescription {
		get { return TextManager.GetText (string.Empty); }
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
		get { return false; }
	}

	public override List<string> GameAnimals {
		get {
			List<string> animalNames = new List<string> ();
			// Builds a one-item list on each read, so it follows later changes to the selected
			// name.
			animalNames.Add (NavigationController.GameParams.SelectedAnimalName);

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
		// A selection made during BeforePlay also moves the game to StartGame; in other states
		// only the animal changes.
		if (GameState == GameStates.BeforePlay) {
			SetGameState (GameStates.StartGame);
		}

		// The camera preset is chosen after the selection request, from the pedigree's animal type
		// for the same name.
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
