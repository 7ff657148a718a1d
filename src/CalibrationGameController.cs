/*
 * Measures stride data for one horse by driving it through a fixed table of speeds and recording
 * what its animation reports. StartGame switches off the animal's brain and wildlife behaviour and
 * fills a table of 16 speeds times 10 samples. PlayGameUpdate then forces each row's speed, waits
 * for the animator to pass one more cycle, and stores the reported cycle speed and cycle distance.
 * When every row is filled, the rows are averaged per speed, logged, saved as StrideData under the
 * animal's name, and the game moves to EndGame.
 */
using System.Collections.Generic;
using UnityEngine;

public class CalibrationGameController : GameController
{

	#region implemented abstract members of GameController

	protected override string GameTitle {
		get { return "Caibration!"; }
	}

	protected override string GameDescription {
		get { return string.Empty; }
	}

	protected override string GameLoadingMessage {
		get { return "Loading..."; }
	}

	protected override string CreateHerdMessage {
		get { return "Creating herd..."; }
	}

	protected override string BeforePlayMessage {
		get { return "Get Ready"; }
	}

	protected override string PlayStatusMessage {
		get { return null; }
	}

	protected override string GameOverSummary {
		get { return string.Empty; }
	}

	protected override string GameOverMessage {
		get { return "Done!"; }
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

	private Animal animal;
	private AnimalBehavior ab;
	/// <summary>
	/// Next row of data to measure; it also sets the animator-time threshold, so row n is recorded
	/// once normalizedTime exceeds n + 1.
	/// </summary>
	int currentSpeedIndex;
	/// <summary>
	/// Each row is {target speed, measured km/h, cycle distance}; rows i*10 through i*10+9 hold
	/// speed 14+i, so rows 30 to 39 use speed 17.
	/// </summary>
	float[][] data = new float[NUM_SPEEDS * NUM_SAMPLES][];
	const int BASE_SPEED = 14;
	const int NUM_SPEEDS = 16;
	const int NUM_SAMPLES = 10;

	protected override void LoadingGame ()
	{
		// GameAnimals returns only this name once it is set here.
		NavigationController.GameParams.SelectedAnimalName = "Hanoverian 1";
	}

	protected override void PrepareGame ()
	{
	}

	protected override void BeforePlayUpdate ()
	{
		// There is no countdown: the first before-play update switches straight to StartGame.
		SetGameState (GameStates.StartGame);
	}

	protected override void StartGame ()
	{
		ab = HerdFactory.GetSelectedAnimal ().GetComponent<AnimalBehavior> ();
		HerdFactory.GetSelectedAnimal ().GetComponent<AnimalBrain> ().brainEnabled = false;
		animal = ab.animal;
		animal.wildlifeBehaviorEnabled = false;
		// prepare speeds
		for (int i = 0; i < NUM_SPEEDS; i++) {
			for (int j = 0; j < NUM_SAMPLES; j++) {
				data [i * NUM_SAMPLES + j] = new float[]{ BASE_SPEED + i, 0, 0 };
			}
		}

	}

	protected override void PlayGameUpdate ()
	{
		// Stops when the index reaches 160, once every row up to index 159 has been measured.
		if (currentSpeedIndex >= NUM_SPEEDS * NUM_SAMPLES) {
			Debug.Log ("Summary:");
			var summaryData = new float[NUM_SPEEDS][];

			for (int i = 0; i < NUM_SPEEDS; i++) {
				var total = new float[1, 3];
				for (int j = 0; j < NUM_SAMPLES; j++) {
					total [0, 0] += data [i * NUM_SAMPLES + j] [0];
					total [0, 1] += data [i * NUM_SAMPLES + j] [1];
					total [0, 2] += data [i * NUM_SAMPLES + j] [2];
				}
				// Averages each column over its 10 samples; the first column stays equal to the
				// group's speed, for example 14 for group 0.
				summaryData [i] = new float[]{ total [0, 0] / NUM_SAMPLES, total [0, 1] / NUM_SAMPLES, total [0, 2] / NUM_SAMPLES };
				Debug.Log (summaryData [i] [0] + " " + (summaryData [i] [1]).ToString ("0.00") + " " + (summaryData [i] [2]).ToString ("0.00"));
			}

			var snapshot = new StrideData ();
			snapshot.data = summaryData;
			SpritePackages.SaveStrideData (animal.Name, snapshot);

			SetGameState (GameStates.EndGame);
		} else {
			
			// Re-applied every frame: the goal is cleared and both current and smoothed speed are
			// pinned to the row's target speed.
			animal.currentGoal = null;
			animal.smoothedSpeed = animal.currentSpeed = data [currentSpeedIndex] [0];
							
			var state = ab.animator.GetCurrentAnimatorStateInfo (0);

			// The integer part of normalizedTime counts completed loops, so each row waits for one
			// further animation cycle before taking the timing values.
			if (state.normalizedTime > currentSpeedIndex + 1) {
								
				data [currentSpeedIndex] [1] = animal.timing.PreviousAnimationCycleSpeedKilometersPerHour;
				data [currentSpeedIndex] [2] = animal.timing.OneAnimationCycleDistance;
				currentSpeedIndex++;
			}							
		}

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
		HerdFactory.SelectAnimalAsync (name, this, true);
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

	protected override bool RemembersPlayerCameraPreset {
		get {
			return true;
		}
	}

	#endregion
	
}
