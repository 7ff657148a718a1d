/*
 * Runs a free-play paddock with no title, description or end texts (they return null), no score
 * and no play timer. LoadingGame saves the player's controls type and forces AllControls. If the
 * stored selection is empty or not on this scene, it picks a random scene animal. OnDestroy puts
 * the saved controls type back and removes a Collider from the main camera's object. Before play,
 * a hint shows for the first five seconds and the selected animal neighs once about two seconds
 * in.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Paddock Game Controller.
///
/// A facade for some 'game' in which the player can interact with horses without any game being played.
/// </summary>
public class PaddockGameController : GameController {
	private bool didNeigh;
	/// <summary>
	/// Filled in LoadingGame and written back in OnDestroy, so the forced AllControls setting does
	/// not outlive the paddock.
	/// </summary>
	private GameControlsType lastGameControlsType;

	public override Dictionary<string, string> AnimalRiderDictionary {
		get {
			return null;
		}
	}
	
	public override void AnimalDidAction(AnimalActionEventArgs args) {
	}
	
	public override List<string> AnimalsWithAmmunition {
		get {
			return null;
		}
	}

	protected override string BeforePlayMessage {
		get {
			// The hint needs both a loaded herd and less than five seconds since the level loaded;
			// after that an empty string replaces it.
			if (Time.timeSinceLevelLoad < 5 && HerdFactory.herd.Count > 0) {
				return TextManager.GetText("Choose your horse and touch it!");
			} else {
				return string.Empty;
			}
		}
	}
	
	protected override void BeforePlayUpdate() {
		if (!didNeigh && Time.timeSinceLevelLoad > DelayBeforePrepareGameSeconds + 2) {
			// Set before the null check, so if no animal is selected yet the neigh is skipped for
			// good rather than retried.
			didNeigh = true;
			var selectedAnimalGameObject = HerdFactory.GetSelectedAnimal();
			if (selectedAnimalGameObject != null) {
				var selectedAnimalBehavior = selectedAnimalGameObject.GetComponent<AnimalBehavior>();
				selectedAnimalBehavior.Neigh(ActionParams.RandomActionParams);
			}
		}
	}
	
	protected override string CreateHerdMessage {
		get {
			return null;
		}
	}
	
	protected override void EndGame() {
	}

	public override List<string> GameAnimals { 
		get { 
			List<string> defaultAnimals = new List<string>();
			defaultAnimals.AddRange(SpritePackages.AnimalNamesOnScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name));
			return defaultAnimals; 
		} 
	}
	
	protected override string GameDescription {
		get {
			return null;
		}
	}
	
	protected override string GameLoadingMessage {
		get {
			return null;
		}
	}
	
	protected override string PlayStatusMessage {
		get {
			return null;
		}
	}

	protected override string GameOverMessage {
		get {
			return null;
		}
	}
	
	protected override string GameOverSummary {
		get {
			return null;
		}
	}
	
	protected override void GameOverUpdate() {
	}
	
	protected override string GameTitle {
		get {
			return null;
		}
	}
	
	protected override void LoadingGame() {
		lastGameControlsType = NavigationController.GameParams.SelectedGameControlsType;
		NavigationController.GameParams.SelectedGameControlsType = GameControlsType.AllControls;

		if (GameAnimals.Count > 0) {
			if (string.IsNullOrEmpty(NavigationController.GameParams.SelectedAnimalName) ||
				!GameAnimals.Contains(NavigationController.GameParams.SelectedAnimalName)) {
				// Random.value lies in [0,1], so with 4 animals the product is in [0,3] and
				// rounding gives 0 to 3. Indices 0 and 3 get half the chance of indices 1 and 2.
				var randomAnimalIndex = Mathf.RoundToInt(Random.value * (GameAnimals.Count - 1));
				NavigationController.GameParams.SelectedAnimalName = GameAnimals[randomAnimalIndex];
			}
		}
	}

	void Start() {
		base.Start();
	}
	
	void OnDestroy() {
		NavigationController.GameParams.SelectedGameControlsType = lastGameControlsType;
		if (Camera.main != null && Camera.main.transform.gameObject != null) {
			var shutterCollider = Camera.main.transform.gameObject.GetComponent<Collider>();
			if (shutterCollider != null) {
				GameObject.DestroyImmediate(shutterCollider);
			}
		}
	}
	
	public override void OnGUI() {
		base.OnGUI();
	}
	
	protected override void PrepareGame() {
	}

	// Update is called once per frame
	protected override void PlayGameUpdate () {
	}

	public override bool ShowPlayTime {
		get {
			return false;
		}
	}

	public override void ProcessRouteEvent(RouteEventArgs args) {
	}
	
	protected override bool RemembersPlayerCameraPreset {
		get { return true; }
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
	
	public override void SelectAnimal(string name) {
		// Storing the name lets LoadingGame keep this choice on the next load, as long as the
		// animal is on that scene.
		NavigationController.GameParams.SelectedAnimalName = name;
		HerdFactory.SelectAnimalAsync(name, this, true);
	}
	
	protected override void StartGame() {
	}
}
