/*
 * Runs a horse show for the selected contest. It logs in when there is no token, fetches the
 * contest entries sorted by votes, and for each entry loads the horse's data. It shows that
 * horse's pedigree until the user presses Go, then spawns the horse and walks it along one of
 * three entry routes. Finishing an entry route loads the next entry, and at set points a coroutine
 * sends a group of up to three horses down exit routes, where they are destroyed. API replies
 * arrive through events subscribed in Start, and the state and its change time decide what OnGUI
 * draws.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvviTor;
using System;
using System.Linq;

public class BreedingHorseShowScript : MenuScriptBase
{
	/// <summary>
	/// Stages of the show; OnGUI reads the current one to pick what to draw.
	/// </summary>
	private enum HorseShowState {
		LoadingEntries,
		LoadingHorse,
		ShowingPedigree,
		ShowingHorse,
		Finished
	}

	private ApiClient apiClient;

	private HorseShowState _state;
	/// <summary>
	/// Stays at MinValue until the first state change, so SecondsSinceStateChanged starts out very
	/// large.
	/// </summary>
	private DateTime stateChangeDateTime = DateTime.MinValue;

	private PedigreeGUI pedigreeGUI;
	
	/// <summary>
	/// Set when the vote button is pressed and cleared by the next contest results reply, which
	/// marks that reply as a refresh after voting rather than the initial load.
	/// </summary>
	private bool voting;

	/// <summary>
	/// Text for the status label; OnGUI empties and rebuilds it on each call.
	/// </summary>
	private string smallStatusMessage;

	/// <summary>
	/// Kept apart from smallStatusMessage so a login failure keeps showing in place of the contest
	/// title while entries are loading.
	/// </summary>
	private string loginErrorMessage;
	
	private EvviTor.ContestResult[] entries;
	/// <summary>
	/// Index into entries of the horse being shown; it only ever increases.
	/// </summary>
	private int currentEntryIndex;
	
	EvviTor.HorseData currentHorseData;
	
	GameObject currentHorse;

	Texture2D votedByMeTexture;

	public override TextAnchor TitleAlignment {
		get {
			return TextAnchor.MiddleCenter;
		}
	}
	
	/// <summary>
	/// The setter stamps the time of every change, which the delay on the vote button measures
	/// from.
	/// </summary>
	private HorseShowState State {
		get {
			return _state;
		}
		
		set {
			stateChangeDateTime = DateTime.Now;
			_state = value;
		}
	}
	
	private double SecondsSinceStateChanged {
		get {
			return (DateTime.Now - stateChangeDateTime).TotalSeconds;
		}
	}
	
	/// <summary>
	/// Returns null when no entries are loaded or the index is past the end.
	/// </summary>
	private EvviTor.ContestResult CurrentEntry {
		get {
			if (entries != null && entries.Length > currentEntryIndex) {
				return entries [currentEntryIndex];
			} else {
				return null;
			}
		}
	}
	
	private int NumEntries {
		get {
			if (entries != null) {
				return entries.Length;
			} else {
				return 0;
			}
		}
	}

	// Use this for initialization
	void Start () {
		// Reuses an ApiClient on this object or adds one, then subscribes all four handlers before
		// issuing the first request.
		base.Start ();

		apiClient = gameObject.GetComponent<ApiClient>();
		if (apiClient == null) {
			apiClient = gameObject.AddComponent<ApiClient>();
		}
		apiClient.LoginEvent += HandleLoginEvent;
		apiClient.GetContestResultsEvent += HandleGetContestResultsEvent;
		apiClient.GetHorseDataEvent += HandleGetHorseDataEvent;
		apiClient.SubmitContestVoteEvent += HandleSubmitContestVoteEvent;

		LoadContestEntriesLoggedIn ();

		State = HorseShowState.LoadingEntries;
	}

	/// <summary>
	/// Unsubscribes so the client no longer calls handlers on this destroyed component, and removes
	/// the pedigree GUI it added.
	/// </summary>
	void OnDestroy() {
		base.OnDestroy();
		if (apiClient != null) {
			apiClient.LoginEvent -= HandleLoginEvent;
			apiClient.GetContestResultsEvent -= HandleGetContestResultsEvent;
			apiClient.GetHorseDataEvent -= HandleGetHorseDataEvent;
			apiClient.SubmitContestVoteEvent -= HandleSubmitContestVoteEvent;
		}
		if (pedigreeGUI != null) {
			Destroy(pedigreeGUI);
		}
	}

	void LoadContestEntriesLoggedIn() {
		// Without a token, logging in passes this class's name as the user object;
		// HandleLoginEvent checks it and then loads the entries.
		if (string.IsNullOrEmpty (ApiClient.Token)) {
			apiClient.AuthenticateLocalUser(GetType().ToString());
		} else {
			LoadContestEntries ();
		}
	}
	
	void LoadContestEntries() {
		EvviTor.ResultSetFilter filter = new EvviTor.ResultSetFilter();
		// Requests everything as one page of up to 10000 rows, ordered by votes descending, so
		// horses appear in that order.
		filter.NumRowsPerPage = 10000;
		filter.PageIndex = 0;
		filter.SearchString = null;
		filter.SortType = (int) EvviTor.ResultSortTypes.NumVotesDescending;
		
		EvviTor.ResultSetFilter sf = filter;
		this.apiClient.GetContestResultsAsync( 
		                                      NavigationController.GameParams.SelectedContest.Id, 
		                                      true,
		                                      false,
		                                      false,
		                                      sf
		                                      );
	}

	private void HandleLoginEvent(object resp, string error, object userObject) {
		try {
			// Ignores login replies whose user object is not this class's name, because the
			// client's login event may answer other callers too.
			if (!object.Equals (GetType().ToString(), userObject)) {
				return;
			}
			if (resp != null) {
				LoadContestEntries ();
			} else {
				// login attempt failed
				smallStatusMessage = error;
				loginErrorMessage = error;
			}
		}
		catch(Exception e) {
			Debug.Log(e);
		}
	}

	/// <summary>
	/// The first load replaces entries. After a vote, each existing entry is swapped for the reply
	/// row with the same HorseId, keeping the order and currentEntryIndex. For example, entries
	/// [A,B,C] and a reply [C',A'] give [A',B,C'].
	/// </summary>
	private void HandleGetContestResultsEvent(object resp, string error, object userObject) {
		EvviTor.GetContestResultsResponse r = resp as EvviTor.GetContestResultsResponse;
		if (r != null) {
			if (voting && entries != null) {
				entries = entries.Select(e => r.Results.FirstOrDefault(x => x.HorseId == e.HorseId) ?? e).ToArray();
			} else {
				entries = r.Results;
			}
			// A refresh after voting leaves the state alone, so the horse on screen stays; an
			// empty first load ends the show at once.
			if(!voting) {
				if(entries.Length > 0) {
					State = HorseShowState.LoadingHorse;
					LoadCurrentHorse ();
				}
				else {
					State = HorseShowState.Finished;
				}
			}
		} else {
			smallStatusMessage = error;
			State = HorseShowState.Finished;
		}
		voting = false;
	}

	void LoadCurrentHorse() {
		EvviTor.ContestResult entry = CurrentEntry;
		// HorseId must be a valid Guid string, since the Guid constructor throws otherwise; the
		// reply comes to HandleGetHorseDataEvent.
		string horseIdString = entry.HorseId;
		apiClient.GetHorseDataAsync (new Guid (horseIdString), true, null);
	}

	void HandleGetHorseDataEvent(object resp, string error, object userObject) {
		EvviTor.GetHorseDataResponse r = resp as EvviTor.GetHorseDataResponse;
		if (r != null) {
			currentHorseData = r.Data;
			State = HorseShowState.ShowingPedigree;
			ShowPedigree ();
		} else {
			smallStatusMessage = error;
			State = HorseShowState.Finished;
		}
	}

	void HandleSubmitContestVoteEvent(object resp, string error, object userObject) {
		EvviTor.SubmitContestVoteResponse r = resp as EvviTor.SubmitContestVoteResponse;
		if (r != null) {
			// A successful vote reloads the results, logging in again if needed, so VotedByMe on
			// the current entry updates.
			LoadContestEntriesLoggedIn ();
		} else {
			smallStatusMessage = error;
		}
	}

	void OnGUI () {
		try {
			// OnGUI can run several times per frame; each call starts from an empty message.
			smallStatusMessage = string.Empty;
			
			if (ShowBackIconButton()){
				DefaultGoBack();
			}
		
			if (State == HorseShowState.LoadingEntries) {
				smallStatusMessage = NavigationController.GameParams.SelectedContest.Title + "\nby " + NavigationController.GameParams.SelectedContest.CreatedByPlayerDisplayName;
				if (!string.IsNullOrEmpty(loginErrorMessage)) {
					smallStatusMessage = loginErrorMessage;
				}
			}

			if (State == HorseShowState.Finished) {
				smallStatusMessage = "Horse show competed. " +
					"\nWinner will be announced after the end of voting on " + 
						NavigationController.GameParams.SelectedContest.EndVotingDateTime;
			} else if (pedigreeGUI != null) {

				// The count is 1-based, so index 0 of 12 entries reads "Horse 1 of 12".
				smallStatusMessage = NavigationController.GameParams.SelectedContest.Title + " (Horse " + (currentEntryIndex + 1) + " of " + NumEntries + ")";
				List<Rect> roots;
				
				pedigreeGUI.Draw(out roots);
				
				if (GUI.Button (new Rect (0.3f * Screen.width, 0.9f * Screen.height, 0.5f * Screen.width, UIUtils.dialogButtonHeight), 
				                TextManager.GetText ("Go!"), UIUtils.BreedingButtonStyle)) {
					
					// Removing the pedigree GUI makes later OnGUI calls fall through to the vote
					// branch while the horse walks in.
					if (pedigreeGUI != null) {
						Destroy (pedigreeGUI);
						pedigreeGUI = null;
					}
					
					State = HorseShowState.ShowingHorse;
					ShowHorse ();
				}
			} else {
				// The vote button appears only for an open contest, loaded horse data and an entry
				// not yet voted for. It also waits more than 5 seconds after the last state
				// change, so each new horse restarts the wait.
				if (!NavigationController.GameParams.SelectedContest.Finished &&  
				    currentHorseData != null &&
				    !CurrentEntry.VotedByMe &&
				    this.SecondsSinceStateChanged > 5d) {
					// Until the results reply clears the flag, a thank-you message replaces the
					// button.
					if (voting) {
						smallStatusMessage = TextManager.GetText("Thanks for voting for ") + currentHorseData.HorseName + "!";
					} else {
						if (GUI.Button (new Rect (0.3f * Screen.width, 0.92f * Screen.height, 0.6f * Screen.width, UIUtils.dialogButtonHeight), 
						          TextManager.GetText ("Vote for ") + currentHorseData.HorseName, UIUtils.BreedingButtonStyle)) {
							voting = true;
							apiClient.SubmitContestVoteAsync( 
							                                 NavigationController.GameParams.SelectedContest.Id, 
							                                 new Guid(currentHorseData.HorseId)
							                                 );
						}                                    
					} 
				}
			}

			// The voted mark is drawn in any state once the current entry is voted for; the
			// texture loads on first need.
			if (CurrentEntry != null && CurrentEntry.VotedByMe) {
				if (votedByMeTexture == null) {
					votedByMeTexture = Resources.Load(Paths.BuiltInGUITexturePath ("VotedWhite")) as Texture2D; 
				}

				// A 96-pixel square placed 192 pixels plus the margin left of the right edge.
				float votedMarkSize = 4f * 24f;

				GUI.DrawTexture(
					new Rect(
						Screen.width - 2f * votedMarkSize - UIUtils.dialogMargin, 
						0.89f * Screen.height, 
						votedMarkSize, 
						votedMarkSize
					), 
					votedByMeTexture
				);
			}

			if (!string.IsNullOrEmpty(smallStatusMessage))
				GUI.Label (new Rect (0f, 0.77f * Screen.height, Screen.width, UIUtils.dialogButtonHeight * 2f), smallStatusMessage, UIUtils.LabelStyleCenteredWhite);
		}
		catch(Exception e) {
			Debug.Log(e);
		}
	}

	void Update() {
	}
	
	private void ShowPedigree() {
		Pedigree pedigree = SerializationUtils.Deserialize (typeof(Pedigree), currentHorseData.Pedigree) as Pedigree;

		// Any PedigreeGUI already on this object is destroyed before a fresh one is added and
		// filled.
		pedigreeGUI = gameObject.GetComponent<PedigreeGUI>();
		if (pedigreeGUI != null) {
			Destroy (pedigreeGUI);
		}

		pedigreeGUI = gameObject.AddComponent<PedigreeGUI>();
		pedigreeGUI.pedigree = pedigree;
		pedigreeGUI.currentAnimalPortraitPhoto = TextureLoader.CreateLinearTexture(currentHorseData.PortraitPicture, true);
		pedigreeGUI.currentAnimalPreviewPhoto = TextureLoader.CreateLinearTexture(currentHorseData.PreviewPicture, true);
		pedigreeGUI.showsCloseButton = false;
	}
	
	private void ShowHorse ()
	{
		// The pedigree comes from the entry's Horse, while the mesh and texture come from the
		// loaded horse data.
		Pedigree pedigree = SerializationUtils.Deserialize (typeof(Pedigree), CurrentEntry.Horse.Pedigree) as Pedigree;
		
		Dictionary<string, Vector3[]> meshes = new Dictionary<string, Vector3[]>();

		Texture2D texture = null;

		// The custom mesh, keyed "Horse", and the texture are used only when their byte arrays are
		// non-empty; otherwise an empty dictionary and null are passed.
		if (currentHorseData.Mesh != null && currentHorseData.Mesh.Length > 0) {
			Vector3[] customMesh = SpritePackages.LoadAnimalCustomizedMeshData (currentHorseData.Mesh);
			meshes.Add("Horse", customMesh);
		}

		if (currentHorseData.Texture != null && currentHorseData.Texture.Length > 0) {
			texture = TextureLoader.CreateTexture(currentHorseData.Texture);
		}


		currentHorse = AnimalFactory.LoadAnimal (pedigree, false, false, texture, meshes);
		
		// Herd membership is how AssignExitRoutes finds this horse later.
		HerdFactory.herd.Add (currentHorse);
		
		// Cycles the three routes: index 0 uses route 1, index 4 route 2, index 5 route 3.
		int pairNumber = (currentEntryIndex % 3) + 1;

		GameObject routeGameObject = GameObject.Find("Routes/HorseShowEnterRoute" + pairNumber);
		Transform routeWaypointTransform = routeGameObject.transform.FindChild("Waypoint1");
		WaypointScript routeWaypoint = routeWaypointTransform.gameObject.GetComponent<WaypointScript>();
		// Starts the horse 2 units behind the route's first waypoint, along its Forward.
		currentHorse.transform.position = routeWaypointTransform.position - routeWaypoint.Forward * 2.0f;
		
		AnimalBrain brain = currentHorse.GetComponent<AnimalBrain>();
		brain.RouteEventDelegate += this.HandleRouteEventDelegate;
		
		AnimalBehavior behavior = currentHorse.GetComponent<AnimalBehavior>();
		// Turns off wildlife behavior so the route goal alone moves the horse.
		behavior.animal.wildlifeBehaviorEnabled = false;
		
		RouteGoal goal = new RouteGoal (routeGameObject.GetComponent<Route>());
		behavior.AssignRouteGoal (goal);
	}

	private void HandleRouteEventDelegate(RouteEventArgs args) {
		// Routes with "exit" in their name, in any case, are exit routes; finishing one
		// unsubscribes, removes and destroys that horse.
		if (args.route.name.ToLower ().Contains ("exit")) {
			if (args.type == RouteEventTypes.Finished) {
				AnimalBrain brain = args.animal.gameObject.GetComponent<AnimalBrain>();	
				brain.RouteEventDelegate -= this.HandleRouteEventDelegate;
				HerdFactory.herd.Remove (args.animal.gameObject);
				AnimalFactory.DestroyAnimal (args.animal.gameObject);
				currentHorse = null;
			}
		} else {
			if (args.type == RouteEventTypes.Finished) {
				// Indices 2, 5, 8… or the last one send horses out. With 7 entries, index 6 covers
				// entries 4 to 6, and only horses still in the herd get a route.
				if ((currentEntryIndex > 0 && (currentEntryIndex + 1) % 3 == 0) ||
					currentEntryIndex == NumEntries - 1) {
					StartCoroutine(AssignExitRoutes(currentEntryIndex));
				}
				if (currentEntryIndex < NumEntries - 1) {
					currentEntryIndex++;
					State = HorseShowState.LoadingHorse;
					LoadCurrentHorse ();
				} else {
					State = HorseShowState.Finished;
				}
			}
		}
	}

	private IEnumerator AssignExitRoutes(int entryIndex) {
		// Waits 50 frames first, then matches each entry in the group to a herd animal by pedigree
		// guid. It gives that animal the exit route numbered like its entry route and yields one
		// frame between entries.
		for (int i = 0; i < 50; i++) {
			yield return null;
		}
		for (int i = entryIndex - 2; i <= entryIndex; i++) {
			if (i >= 0 && i < entries.Length) {
				EvviTor.ContestResult result = entries[i];
				Guid horseId = new Guid(result.HorseId);
				foreach (UnityEngine.GameObject obj in HerdFactory.herd) {
					AnimalBehavior ab = obj.GetComponent<AnimalBehavior>();
					if (object.Equals(ab.animal.GetPedigree().guid, horseId)) {
						int routeNumber = (i % 3) + 1;
						GameObject routeGameObject = GameObject.Find("Routes/HorseShowExitRoute" + routeNumber);
						RouteGoal goal = new RouteGoal (routeGameObject.GetComponent<Route>());
						ab.AssignRouteGoal (goal);
					}
				}
				yield return null;
			}
		}
		yield return null;
	}
}
