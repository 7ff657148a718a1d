using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class ShowJumpingGameController : GameController
{
	private List<string> numbersOfAllObstacles = new List<string>();
	private List<string> numbersOfHitObstacles = new List<string>();
	private List<string> jumpedOverObstacleNumbers = new List<string>();
    public bool courseDesignTestMode = false;
	private CourseDesign courseDesign = null;
	private Route route = null;
	private int startBellWaypointIndex = 0;
	private Stack<GameObject> obstaclesToRepair = new Stack<GameObject>();
	private int numberOfJumpRefusals = 0;
	private GameObject routeGameObject = null;
    private GameObject horseGameObject = null;
	private Horse horse = null;
	private DateTime firstDisobedienceDateTime = DateTime.Now.AddDays(-1);
	private bool asked = false;

	protected override bool WaitForAsyncLoadingGame {
		get {
			return true;
		}
	}

	protected override string GameTitle {
		get {
			return TextManager.GetText("Show Jumping!");
		}
	}

	protected override string GameDescription {
		get {
			if (courseDesign != null &&
			    courseDesign.training &&
			    NavigationController.GameParams.SelectedGameControlsType != GameControlsType.Nothing) {
				return courseDesign.name;
			} else {
				return string.Empty;
			}
		}
	}

	protected override string GameLoadingMessage {
		get {
			return string.Empty;
		}
	}

	protected override string CreateHerdMessage {
		get {
			return GameLoadingMessage;
		}
	}

	protected override string BeforePlayMessage {
		get {
			if (PlayerIsTakingSnapshot) return string.Empty;
            if (courseDesignTestMode) {
                return TextManager.GetText("Course design test mode.\nYou can take screenshots for preview.");
            } else if (NavigationController.GameParams.SelectedGameControlsType == GameControlsType.Nothing) {
				return TextManager.GetText("Course preview mode.\nTap menu and choose controls to play!");
			} else {
				return string.Empty;
			}
		}
	}

	protected override string PlayStatusMessage {
		get {
			if (firstDisobedienceDateTime.AddSeconds(Constants.STATUS_MSG_TIME_SECONDS) > DateTime.Now) {
				return TextManager.GetText ("First disobedience");
			} else if (courseDesign != null && courseDesign.training && 
				GameControlsUtils.IsSimpleJumpControls(NavigationController.GameParams.SelectedGameControlsType)
				&& horseGameObject != null) {
				ControlsScript controlsScript = horseGameObject.GetComponent<ControlsScript>();

				if (controlsScript != null && controlsScript.CanJump) {
					return TextManager.GetText ("Tap Jump!");
				}
			}

			return null;
		}
	}

	protected override string GameOverSummary {
		get {
			if (disqualificationReasons.Count == 0) {
				// it's a score, good or bad
				string summary = string.Empty;
			
				if (NavigationController.GameParams.SelectedGameControlsType != GameControlsType.Nothing) {
					if (!courseDesign.training) {
						// Under 2 total points picks a random best greeting, under 10 an ordinary
						// one, and 10 or more gets none. RoundToInt over Count - 1 keeps the index
						// in range but makes the first and last entries half as likely.
						if (totalPenaltyPoints < 2) {
							int randIndex = Mathf.RoundToInt(UnityEngine.Random.value * (Constants.BestGreetingMessages.Count - 1));
							summary += Constants.BestGreetingMessages[randIndex] + "\n";
						} else if (totalPenaltyPoints < 10) {
							int randIndex = Mathf.RoundToInt(UnityEngine.Random.value * (Constants.GreetingMessages.Count - 1));
							summary += Constants.GreetingMessages[randIndex] + "\n";
						}
					}
			
					summary += TextManager.GetText("Your result is ");
				}
			
				summary += (totalPenaltyPoints + " SP / " + gameTime.PlaySecondsText + " sec \n");
			
				if (penaltyPointsForHitObstacles > 0) {
					summary += (penaltyPointsForHitObstacles + TextManager.GetText(" penalty points for obstacles \n"));
				}

				if (penaltyPointsForTime > 0) {
					summary += (penaltyPointsForTime + TextManager.GetText(" penalty points for time \n"));
				}

				if (penaltyPointsForDisobedience > 0) {
					summary += (penaltyPointsForDisobedience + TextManager.GetText(" penalty points for disobedience"));
				}

				return summary;
			} else {
				// it's a disqualification
				string summary = string.Empty;
			
				foreach (string reason in disqualificationReasons) {
					summary += (reason + "\n");
				}
			
				return summary;
			}
		}
	}

	protected override string GameOverMessage {
		get {
			return string.Empty;
		}
	}

	private int penaltyPointsForHitObstacles {
		get {
			// Each distinct hit obstacle costs 4 points.
			return numbersOfHitObstacles.Count * 4;
		}
	}

	private int penaltyPointsForTime {
		get {
			if (courseDesign.timeAllowedSeconds < gameTime.PlaySeconds) {
				// Each started 4 seconds over the allowed time costs 1 point; for example 9
				// seconds over gives ceil(2.25) = 3.
				return Mathf.CeilToInt((float)(gameTime.PlaySeconds - courseDesign.timeAllowedSeconds) / (float)4);
			} else {
				return 0;
			}
		}
	}

	private int penaltyPointsForDisobedience {
		get {
			// Each refusal costs 4 points; the second one also disqualifies.
			return 4 * numberOfJumpRefusals;
		}
	}

	private int totalPenaltyPoints {
		get {
			return penaltyPointsForHitObstacles + penaltyPointsForDisobedience + penaltyPointsForTime;
		}
	}

	protected override string ScoreText {
		get {
			// The score text shows only the obstacle penalty points, not the total used in the
			// summary.
			string score = (penaltyPointsForHitObstacles + " SP /  " + gameTime.PlaySecondsText);
			return score;
		}
	}

	protected override float DelayBeforePrepareGameSeconds {
		get {
			return 3.0f;
		}
	}

	public override bool FoodFieldEnabled {
		get {
			return false;
		}
	}

	public override List<string> GameAnimals {
		get {
			List<string> names = new List<string>();
			names.Add(NavigationController.GameParams.SelectedAnimalName);
			return names;
		}
	}

	public override List<string> AnimalsWithAmmunition {
		get {
			if (NavigationController.GameParams.SelectedGameType == GameTypes.FreeJumping) {
				// No obstacles to collide in free jumping
				return new List<string>();
			}

			if (NavigationController.GameParams.SelectedCourseDesign != null &&
			    NavigationController.GameParams.SelectedCourseDesign.type == CourseDesignTypes.FreeJumping) {
				// No obstacles to collide in free jumping
				return new List<string>();
			}

			return GameAnimals;
		}
	}

	public override Dictionary<string, string> AnimalRiderDictionary {
		get {
			if (NavigationController.GameParams.SelectedGameType == GameTypes.FreeJumping) {
				Dictionary<string, string> dict = new Dictionary<string, string>();
				dict.Add(GameAnimals[0], null);
				return dict;
			} else {
				Dictionary<string, string> dict = new Dictionary<string, string>();
				dict.Add(GameAnimals[0], NavigationController.GameParams.SelectedRiderName);
				return dict;
			}
		}
	}

    protected override void LoadingGame() {
        try {
            List<string> horseNames = SpritePackages.GetAnimalNamesOfType(AnimalTypes.Horse);

            if (string.IsNullOrEmpty(NavigationController.GameParams.SelectedAnimalName)) {
                NavigationController.GameParams.SelectedAnimalName = Settings.ShowJumpingSettings.SelectedHorseName;
            }

            // A name that is missing from the installed horses falls back to the first one; with
            // no horses installed the stored name is kept.
            if (!horseNames.Contains(NavigationController.GameParams.SelectedAnimalName) && horseNames.Count > 0) {
                NavigationController.GameParams.SelectedAnimalName = horseNames[0];
            }

            List<string> riderNames = SpritePackages.GetAnimalNamesOfType(AnimalTypes.Human);

            if (string.IsNullOrEmpty(NavigationController.GameParams.SelectedRiderName)) {
                NavigationController.GameParams.SelectedRiderName = Settings.ShowJumpingSettings.SelectedRiderName;
            }

            if (!riderNames.Contains(NavigationController.GameParams.SelectedRiderName) && riderNames.Count > 0) {
                NavigationController.GameParams.SelectedRiderName = riderNames[0];
            }

            Settings.ShowJumpingSettings.SelectedHorseName = NavigationController.GameParams.SelectedAnimalName;
            Settings.ShowJumpingSettings.SelectedRiderName = NavigationController.GameParams.SelectedRiderName;
            Settings.ShowJumpingSettings.Save();

            ZoomAndPanScene zoomAndPanScene = Camera.main.GetComponent<ZoomAndPanScene>();
            zoomAndPanScene.smoothRotationSpeed = 0.7f;

            if (NavigationController.GameParams.SelectedCourseDesign != null) {
                courseDesign = NavigationController.GameParams.SelectedCourseDesign;

                foreach (Obstacle obstacle in courseDesign.Obstacles) {
                    numbersOfAllObstacles.Add(obstacle.obstacleNumber);
                }

                routeGameObject = GameObject.Find("JumpingRoute");

                bool isBigOutdoorArena = false;

                if (courseDesign.arena != null) {
                    isBigOutdoorArena = string.Equals(courseDesign.arena.name, "Outdoor105x65");
                }

                if (courseDesign.IsIndoor) {
                    zoomAndPanScene.distanceMaxLimit = 20;

                    // Indoor arenas and the large outdoor arena cap camera distance at 20, and the
                    // current preset is pulled back to that cap.
                    if (zoomAndPanScene.currentCameraPreset.distance > zoomAndPanScene.distanceMaxLimit) {
                        // limit it to 20, too far away from walls otherwise
                        zoomAndPanScene.currentCameraPreset.distance = zoomAndPanScene.distanceMaxLimit;
                    }
                }

                if (courseDesign.arena != null) {
                    if (isBigOutdoorArena) {
                        zoomAndPanScene.distanceMaxLimit = 20;

                        if (zoomAndPanScene.currentCameraPreset.distance > zoomAndPanScene.distanceMaxLimit) {
                            zoomAndPanScene.currentCameraPreset.distance = zoomAndPanScene.distanceMaxLimit;
                        }
                    }
                }

                // Initially place camera behind route start position, then look at route
                Vector3 position = routeGameObject.transform.position;

                if (courseDesign.IsIndoor) {
                    position += new Vector3(60f, 10.0f, -2.0f);
                } else if (isBigOutdoorArena) {
                    position += new Vector3(90f, 21.0f, -2.0f);
                } else {
                    position += new Vector3(123f, 21.0f, -1f);
                }
                
                Camera.main.transform.position = position;
                Camera.main.transform.rotation = Quaternion.Euler(9.0f, 270.0f, 0.0f);

                zoomAndPanScene.InterruptSmoothActions();

                if (zoomAndPanScene.currentCameraPreset.type == CameraPresetTypes.Auto) {
                    zoomAndPanScene.currentCameraPreset.distance =
                        CameraPreset.CameraDistanceForAutoMode;
                    zoomAndPanScene.currentCameraPreset.angleVertical =
                        CameraPreset.CameraAngleVerticalForAutoMode;
                }

                // The new pivot object sits the preset distance ahead of the camera and is
                // parented to the terrain; the camera orbits around it.
                Transform target = new GameObject().transform;
                target.transform.position =
                    Camera.main.transform.position +
                    Camera.main.transform.forward * zoomAndPanScene.currentCameraPreset.distance;
                target.parent = Terrain.activeTerrain.transform;
                zoomAndPanScene.target = target;

                // The course is built over several frames; the game reaches Loaded only at the end
                // of the coroutine, which is why WaitForAsyncLoadingGame returns true.
                StartCoroutine(LoadCourseDesignCoroutine());
            }
        } catch (Exception) {
        }
    }

	IEnumerator LoadCourseDesignCoroutine ()
	{
		// Add riding arena and facilities (fences, show jumping equipment, flags etc.)
		yield return null;
		ArenaFactory.AddShowJumpingFacility(courseDesign);

		yield return null;
		ArenaFactory.ApplyCourseDesignTextureOnJumpingPlane(courseDesign);

		// Add Waypoints for the route
		yield return null;
		RouteGameObjectFactory.AddRouteWaypointsToGameObject(courseDesign, 
		                                                     routeGameObject,
		                                                     0.5f,
		                                                     false,
		                                                     false,
		                                                     false,
		                                                     false,
		                                                     0.05f);

		// Add decorations (trees, poles, etc.)
		yield return null;

		RouteGameObjectFactory.AddRouteDecorationsToGameObject(courseDesign, routeGameObject, false);
		route = routeGameObject.AddComponent<Route>();
		route.type = (GameControlsUtils.IsDirectionControlEnabled(NavigationController.GameParams.SelectedGameControlsType) ?
		              RouteTypes.FreeForward : RouteTypes.Auto);
		route.waypointReachedDistance = 2f;

		yield return null;

		HideAllWaypoints();

		yield return null;
		SetGameState(GameStates.Loaded);
		
		yield return null;
	}

	protected override void PrepareGame() {
            // Create Horse & Rider, attach Route
            AssignRoute(HerdFactory.GetSelectedAnimal(), "JumpingRoute");

            // Position Horse & Rider at route start
            horseGameObject = HerdFactory.GetSelectedAnimal();
            
            if (route != null && route.NumWaypoints >= 2) {
                WaypointScript firstWaypoint = route.Waypoints[0];
                WaypointScript secondWaypoint = route.Waypoints[1];
                // Put horse behind first waypoint, looking towards second waypoint
                Vector3 backwardsDirection = (firstWaypoint.transform.position - secondWaypoint.transform.position).normalized;
                horseGameObject.transform.position =
                    firstWaypoint.transform.position + 9f * backwardsDirection;
                horseGameObject.transform.rotation =
                    Quaternion.Euler(0.0f, DirectionUtils.Angle(horseGameObject.transform.position, firstWaypoint.Position), 0.0f);
                
                // Start bell waypoint: a few waypoints before the start
                startBellWaypointIndex = route.StartWaypoint.Number > 3 ? 2 : 0;
            }

            // Set animal's characteristics
            AnimalBehavior animalBehavior = horseGameObject.GetComponent<AnimalBehavior>();
            horse = (Horse)(animalBehavior.animal);

            if (GameControlsUtils.IsJumpControlEnabled(NavigationController.GameParams.SelectedGameControlsType)) {
                animalBehavior.animal.jumpOnCommandOnly = true;
                animalBehavior.animal.idleSecondsAfterPlayerAction = 0.5f;
            }

            if (GameControlsUtils.IsImmediatelyJumpControls(NavigationController.GameParams.SelectedGameControlsType)) {
                animalBehavior.animal.jumpOnCommandImmediate = true;
            }

            if (GameControlsUtils.IsSpeedControlEnabled(NavigationController.GameParams.SelectedGameControlsType)) {
                animalBehavior.animal.currentSpeedSetByPlayerOnly = true;
            }

            // Lowers the horse a little into the ground.
            animalBehavior.animal.terrainOffset = -0.01f;
            animalBehavior.animal.crossCountryJumps = courseDesign.type == CourseDesignTypes.CrossCountry;

            if (GameControlsUtils.IsDirectionControlEnabled(NavigationController.GameParams.SelectedGameControlsType)) {
                animalBehavior.animal.autoBehaviourCorrectionEnabled = false;
            }

            // Add obstacle hit handlers
            if (routeGameObject != null) {
                foreach (BarColliderScript barColliderScript in routeGameObject.GetComponentsInChildren<BarColliderScript>()) {
                    barColliderScript.ObstacleHit += HandleObstacleHit;
                }
            }

            // Applause after course loaded
            if (!courseDesign.training) {
                PlayApplause();
            }

            if (startBellWaypointIndex == 0 && !courseDesign.training) {
                PlayStartBell();
            }
    }

    private void HandleObstacleHit(ObstacleHitEventArgs args) {
		// A hit before StartGame disqualifies, and BeforePlayUpdate then ends the game on its next
		// frame.
		if (GameState < GameStates.StartGame) {
			disqualificationReasons.Add(TextManager.GetText("Hit obstacle before start"));
		}

		// A hit also counts as jumped over, so the on-screen counter and the skipped-obstacle
		// check treat a knocked obstacle as passed.
		if (!jumpedOverObstacleNumbers.Contains(args.obstacleNumber)) {
			jumpedOverObstacleNumbers.Add(args.obstacleNumber);
		}

		// Each obstacle costs penalty and concentration only on its first hit; later hits on the
		// same number add nothing.
		if (!numbersOfHitObstacles.Contains(args.obstacleNumber)) {
			numbersOfHitObstacles.Add(args.obstacleNumber);

			// Concentration falls by 0.1 per newly hit obstacle and is clamped at zero; for
			// example 0.05 becomes 0, not -0.05.
			float concentrationCoefficient = horse.concentrationCoefficient;
			concentrationCoefficient -= 0.1f;

			if (concentrationCoefficient < 0f) {
				concentrationCoefficient = 0f;
			}
			
			horse.concentrationCoefficient = concentrationCoefficient;

			// Plays the disappointment sound on about 27% of new hits, and never in training.
			if (UnityEngine.Random.value < 0.2718f && !courseDesign.training) {
				PlayDisappointmentSound();
			}
		}

		if (horse.collectMotionData) {
			horse.motionDataCollection.bodyPartsHitObstacleOrdered.Add(args.bodyPartName);

			// A body part name containing "PR" counts as a front-leg hit and one containing "Z" as
			// a rear-leg hit; any other name leaves the result alone unless it is still Success.
			if (args.bodyPartName.Contains ("PR")) {
				horse.motionDataCollection.jumpObstacleResult = JumpObstacleResult.FrontLegsHit;
			} else if (args.bodyPartName.Contains ("Z")) {
				horse.motionDataCollection.jumpObstacleResult = JumpObstacleResult.RearLegsHit;
			}

			if (horse.motionDataCollection.jumpObstacleResult == JumpObstacleResult.Success) {
				horse.motionDataCollection.jumpObstacleResult = JumpObstacleResult.Hit;
			}
		}
	}

	protected override void BeforePlayUpdate() {
		if (currentFrameNumber % 4 == 0) {
			HighlightWaypointsInFrontOfHorse();
		}

		if (disqualificationReasons.Count > 0) {
			SetGameState(GameStates.EndGame);
		}
	}

	protected override void StartGame() {

	}

	protected override void PlayGameUpdate() {
		try {
			if (currentFrameNumber % 4 == 0) {
				HighlightWaypointsInFrontOfHorse();
			}

			// Passing timeLimitSeconds disqualifies, unlike timeAllowedSeconds, which only adds
			// penalty points.
			if (gameTime.PlaySeconds > courseDesign.timeLimitSeconds) {
				disqualificationReasons.Add(string.Format(TextManager.GetText("Time limit of {0:0} exceeded"), courseDesign.timeLimitSeconds));
			}

			if (disqualificationReasons.Count > 0) {
				SetGameState(GameStates.EndGame);				
			}
		} catch (Exception e) {
			Debug.Log(e.ToString());
		}
	}

	protected override void EndGame() {
		// Horse & Rider stop
		horse.routeGoal = null;
		horse.currentGoal = null;
		horse.activityCoefficient = 0.1f;

		// Check for skipped obstacles
		if (disqualificationReasons.Count == 0) {
			List<string> skippedObstacles = new List<string>();

			// An obstacle counts as skipped only if it is neither jumped over nor hit; this check
			// runs only when no disqualification is already present.
			foreach (string obstacleNumber in numbersOfAllObstacles) {
				if (!jumpedOverObstacleNumbers.Contains(obstacleNumber) && !numbersOfHitObstacles.Contains(obstacleNumber)) {
					skippedObstacles.Add(obstacleNumber);
				}
			}

			if (skippedObstacles.Count > 0) {
				disqualificationReasons.Add("Skipped obstacles: " + UIUtils.StringFromList(skippedObstacles));
			}
		}

		if (disqualificationReasons.Count == 0 &&
		    NavigationController.GameParams.SelectedGameControlsType != GameControlsType.Nothing) {
			// Save score
			ShowJumpingScore score = new ShowJumpingScore();
			score.animalName = horse.Name;
			score.timeSeconds = gameTime.PlaySeconds;
			score.dateTime = System.DateTime.Now;
			score.courseDesignName = courseDesign.name;
			score.courseDesignGuid = courseDesign.GUID;
			score.penaltyPointsForTime = penaltyPointsForTime;
			score.penaltyPointsForDisobedience = penaltyPointsForDisobedience;
			score.penaltyPointsForHitObstacles = penaltyPointsForHitObstacles;
			// Every penalty point costs 10000 points from a base of 1000000, so a round with 3
			// penalty points scores 970000 before the time bonus.
			score.points = 1000000 -
				10000 * (score.penaltyPointsForTime + score.penaltyPointsForDisobedience + score.penaltyPointsForHitObstacles);
			
			if (courseDesign.timeAllowedSeconds > score.timeSeconds) {
				// Bonus: up to 1M - 100k = 900k points for time, 5 minutes of the allowed 8 = 3 min = 180 sec left => 18k bonus
				score.points += Mathf.RoundToInt((float)(100 * (courseDesign.timeAllowedSeconds - score.timeSeconds)));
			}

			string courseDesignGUIDString = courseDesign.GUID.ToString();
			SaveScoreAsync(score, courseDesignGUIDString);
		}

		HideAllWaypoints();
		
		// Remove duplicates
		List<string> disqualificationReasonList = new List<string>();

		foreach (string reason in disqualificationReasons) {
			if (!disqualificationReasonList.Contains(reason)) {
				disqualificationReasonList.Add(reason);
			}
		}

		disqualificationReasons = disqualificationReasonList;

		// The clean-round flag is set only with zero penalty points and no disqualification.
		if (disqualificationReasons.Count == 0 && totalPenaltyPoints == 0) {
			NavigationController.GameParams.SelectedCourseDesignCompletedWithoutErrors = true;
		}
	}

	protected override void GameOverUpdate() {
		horse.routeGoal = null;

		// Only a route goal is cleared, so the horse keeps any other goal after the round.
		if (horse.currentGoal is RouteGoal) {
			horse.currentGoal = null;
		}

		AskToRate();
	}

	private void AskToRate() {
		try {
			if (asked) return;
			if (NavigationController.GameParams.SelectedGameControlsType == GameControlsType.Nothing) return;
			if (courseDesign != null && courseDesign.training) return;

			// ask after a best score or a clean round, but not more than once per version
			if ((isBestScore && Settings.FeedbackSettings.dateFirstStarted.AddDays(1) < DateTime.Now)
				|| ((totalPenaltyPoints == 0) && (disqualificationReasons.Count == 0)
				&& Settings.FeedbackSettings.dateFirstStarted.AddDays(2.5) < DateTime.Now)) {
				// Saving the per-version flag first keeps the prompt from appearing again in a
				// later session, even if the steps below throw.
				if (gameTime.gameEndDateTime.AddSeconds(3) < DateTime.Now && !Settings.FeedbackSettings.FeedbackAskedCurrentVersion) {
                    Settings.FeedbackSettings.FeedbackAskedCurrentVersion = true;
                    Settings.FeedbackSettings.Save();
					ShowJumpingFeedbackScript script = GameObject.Find("Game").AddComponent<ShowJumpingFeedbackScript>();
					script.returnToHomeScreen = true;
					
					// destroy navigation controller, emulate back pressing
					UnityEngine.Object.DestroyImmediate(GameObject.Find("Menu").GetComponent<NavigationControllerScript>());
					GameMenuScript.showMenuButtons = false;

					ShowJumpingGameMenuScript showJumpingGameMenuScript = GameObject.Find("Game").GetComponent<ShowJumpingGameMenuScript>();

					if (showJumpingGameMenuScript != null) {
						showJumpingGameMenuScript.DisableOtherGameControls();
						UnityEngine.Object.DestroyImmediate(showJumpingGameMenuScript);
					}

					// Set last, so an exception in the steps above leaves the local flag false;
					// the saved per-version flag still blocks a retry.
					asked = true;
				}
			}
		} catch (Exception e) {
			Debug.Log(e.ToString());
		}
	}

	public override bool ShowPlayTime {
		get {
			return false;
		}
	}

	private void HideAllWaypoints() {
		foreach (WaypointScript waypoint in route.Waypoints) {
			waypoint.transform.GetComponent<Renderer>().enabled = false;
		}
	}

	private void HighlightWaypointsInFrontOfHorse() {
		if (horse != null) {
			if (route != null) {
				if (horse.routeGoal != null) {
					int numRouteWaypoints = horse.routeGoal.routeToFollow.NumWaypoints;
					int horseIndex = horse.routeGoal.currentWaypointIndex;
					
					int nextObstacleOrHalfRoute;
					ObstacleScript nextObstacle = horse.routeGoal.NextNextObstacle;

					int startIndex = Mathf.Clamp(horseIndex - 10, 0, numRouteWaypoints - 1);

					if (nextObstacle != null) {
						nextObstacleOrHalfRoute = nextObstacle.Number - 1;
					} else {
						nextObstacleOrHalfRoute = horseIndex + 15;
					}

					// endIndex runs up to the obstacle after next, or 15 waypoints ahead when
					// there is none, and is clamped into startIndex..numRouteWaypoints so the loop
					// never indexes past the list.
					int endIndex = Mathf.Clamp(nextObstacleOrHalfRoute, startIndex, numRouteWaypoints);
						
					for (int i = startIndex; i < endIndex; i++) {
						WaypointScript waypoint = horse.routeGoal.routeToFollow.Waypoints[i];

						if (waypoint.Type == WaypointTypes.Through ||
							waypoint.waypointRole == WaypointRoles.Start ||
							waypoint.waypointRole == WaypointRoles.Finish) {

						    // Only waypoints at or ahead of the horse are shown, and never the
						    // last waypoint; up to 10 behind are walked over so they get hidden.
						    waypoint.transform.GetComponent<Renderer>().enabled =
								Settings.AppSettings.ShowWaypoints && horseIndex <= i && i < numRouteWaypoints - 1;
								
							// Alpha falls with distance from the horse: 1.0 at the horse, 1/1.6
							// below 0.7 one step away, so everything but the current waypoint
							// shows at 0.7.
							waypoint.transform.GetComponent<Renderer>().material.color =
								new Color(
									waypoint.transform.GetComponent<Renderer>().material.color.r,
									waypoint.transform.GetComponent<Renderer>().material.color.g,
									waypoint.transform.GetComponent<Renderer>().material.color.b,
									Mathf.Clamp(1.0f / (0.4f + 0.6f * Mathf.Abs(horseIndex - i)), 0.7f, 1.0f));
						}
					}
				}
			}
		}
	}

	private void OnGUI() {
		try {
			base.OnGUI ();

			if (!GameMessagesEnabled) return;

			Color oldColor = GUI.color;
			GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, Settings.ControlsSettings.Opacity);

			// Numbers of obstacles jumped over
			if (route != null) {
				if (!CameraGUI.ShowChoosePresetControls) {
					GUIStyle gameLabelStyle = new GUIStyle(UIUtils.GameLabelStyle);

					if (GameState >= GameStates.StartGame &&
					    GameState <= GameStates.EndGame) {
						string allObstaclesCountString = string.Format("{0} / {1}",
						                                               jumpedOverObstacleNumbers.Count,
						                                               numbersOfAllObstacles.Count);
						
						float labelWidth = ZoomAndPanScene.ShowCameraModeControls ? 120f * UIUtils.GUIScale :
							80f * UIUtils.GUIScale;
						
						gameLabelStyle.alignment = TextAnchor.MiddleCenter;
						UIUtils.LabelWithShadow(
							new Rect(Screen.width - labelWidth,
							         Screen.height/9,
							         labelWidth,
							         Screen.height/9),
							allObstaclesCountString,
							gameLabelStyle);
					}
				}
			}
			
			GUI.color = oldColor;
		} catch (Exception e) {
			Debug.Log(e.ToString());
		}
	}

	public override void AnimalDidAction(AnimalActionEventArgs args) {
		try {
			if (args.actionType == ActionTypes.Jumping) {
				JumpAnimalActionEventArgs jumpArgs = args as JumpAnimalActionEventArgs;

				if (horse.routeGoal == null) return;

				// An empty obstacle number marks the start line rather than a real obstacle, so
				// the sequence and start checks are skipped for it.
				if (jumpArgs.obstacleNumber.Length > 0) {
					// Not starting line
					if (!horse.routeGoal.isStarted) {
						disqualificationReasons.Add(TextManager.GetText ("Jumped over an obstacle before going through the start line"));
						return;
					}

					if (!jumpedOverObstacleNumbers.Contains(jumpArgs.obstacleNumber)) {
						jumpedOverObstacleNumbers.Add(jumpArgs.obstacleNumber);
					}

					// Because the number was added just above, a jump out of order breaks the
					// prefix match and disqualifies; the reason text lists every number jumped so
					// far.
					if (!AreJumpedObstacleNumbersSequential) {
						disqualificationReasons.Add(TextManager.GetText("Jumped over an obstacle out of sequence:\n ") +
						                            jumpedOverObstacleNumbersString);
					}

					string lastJumpedOverObstacleNumber = jumpedOverObstacleNumbers[jumpedOverObstacleNumbers.Count - 1];

					// jump ahead a bit, e. g. bush near the back obstacle, Z4a
					for (int i = 0; i < horse.routeGoal.routeToFollow.Waypoints.Count - 1; i++) {
						WaypointScript waypoint = horse.routeGoal.routeToFollow.Waypoints[i];

						if (waypoint.waypointRole == WaypointRoles.Obstacle) {
							ObstacleScript obstacle = waypoint as ObstacleScript;

							if (obstacle.ObstacleNumber == lastJumpedOverObstacleNumber) {
								// If during going to START line, hitting a bush, then CurrentWaypointIndex jumps to last obstacle.
								// This makes it possible by few jumps to skip the start line and go back later.

								if (horse.routeGoal.currentWaypointIndex < i + 1) {
									horse.routeGoal.currentWaypointIndex = i + 1;
								}

								break;
							}
						}
					}
				}

				// Check for borders
				if (jumpArgs.jumpedOverGameObject != null) {
					Transform parent = jumpArgs.jumpedOverGameObject.transform;

					// The border check walks from the jumped object up through its parents, so a
					// tag on any ancestor counts.
					while (parent != null) {
						if (string.Equals(parent.gameObject.tag, "JumpingTerrainBorder")) {
							disqualificationReasons.Add(TextManager.GetText("Left the borders of the arena"));
							return;
						}

						parent = parent.parent;
					}
				}
			} else if (args.actionType == ActionTypes.JumpRefuse) {
				JumpAnimalActionEventArgs jumpRefuseArgs = args as JumpAnimalActionEventArgs;

				numberOfJumpRefusals++;

				float concentrationCoefficient = horse.concentrationCoefficient;
				concentrationCoefficient -= 0.33f;
				
				if (concentrationCoefficient < 0f) {
					concentrationCoefficient = 0f;
				}
				
				horse.concentrationCoefficient = concentrationCoefficient;

				// The second refusal disqualifies and returns before the repair and send-back
				// steps, so neither of those runs again.
				if (numberOfJumpRefusals >= 2) {
					disqualificationReasons.Add(TextManager.GetText ("Second disobedience"));
					return;
				}

				// PlayStatusMessage shows "First disobedience" while this time plus
				// STATUS_MSG_TIME_SECONDS is still in the future.
				firstDisobedienceDateTime = DateTime.Now;

				// Repair the obstacle after a short delay
				int obstacleIndex;

				// A negative index means the refused obstacle has no waypoint on the route; then
				// nothing is queued for repair and the hit list is left alone.
				obstacleIndex = route.FindWaypointIndexForObstacleNumber(jumpRefuseArgs.obstacleNumber);

				// If obstacleIndex is -1 here, the loop further down indexes Waypoints with -1 and
				// throws; the catch below logs it and skips the rest of this handler.
				if (obstacleIndex > -1) {
					// An obstacle knocked down by a refusal does not count as hit
					if (numbersOfHitObstacles.Contains(jumpRefuseArgs.obstacleNumber)) {
						numbersOfHitObstacles.Remove(jumpRefuseArgs.obstacleNumber);
					}

					GameObject gameObject = route.Waypoints[obstacleIndex].gameObject;

					// These locks do not matter on the main thread, where Invoke calls always run;
					// they keep the push and drain from happening together.
					lock (obstaclesToRepair) {
						obstaclesToRepair.Push(gameObject);
					}

					// Repairs run after 2.5 seconds so the knocked bars stay visible for a moment;
					// each Invoke drains the whole stack, so a second Invoke finds it empty.
					Invoke("RepairCurrentObstacle", 2.5f);
				}

				// Send the horse back to the approach of the refused obstacle
				if (horse.routeGoal != null) {
					var waypointIndices = new List<int>();
					// currentWaypointIndex is set to the approach of the refused obstacle, so the
					// horse rides it again; waypointIndices is filled by the call through its out
					// parameter.
					horse.routeGoal.currentWaypointIndex = route.FindApprochWaypointIndexForObstacleNumber(jumpRefuseArgs.obstacleNumber, out waypointIndices);

					foreach (int index in waypointIndices) {
						GameObject gameObject = route.Waypoints[obstacleIndex].gameObject;
						
						lock (obstaclesToRepair) {
							// Each approach waypoint pushes the refused obstacle's object again,
							// not the waypoint at that index, so one obstacle can be queued
							// several times and repaired repeatedly.
							obstaclesToRepair.Push(gameObject);
						}
					}
					
					Invoke("RepairCurrentObstacle", 2.5f);
				}

				if (UnityEngine.Random.value > 0.314f && !courseDesign.training) {
					PlayDisappointmentSound();
				}
			} else if (args.actionType == ActionTypes.Fall ||
				args.actionType == ActionTypes.Graze ||
				args.actionType == ActionTypes.Roll) {

				string disqualificationReason = TextManager.GetText ("Fall");

				if (!disqualificationReasons.Contains(disqualificationReason)) {
					disqualificationReasons.Add(disqualificationReason);
				}

				return;
			}
		} catch (Exception e) {
			Debug.Log(e.ToString());
		}
	}
	
	private void RepairCurrentObstacle() {
		lock (obstaclesToRepair) {
			while (obstaclesToRepair.Count > 0) {
				ObstacleFactory.RepairObstacle(obstaclesToRepair.Pop());
			}
		}
	}

	string jumpedOverObstacleNumbersString {
		get {
			string obstacleNumberString = string.Empty;
			
			for (int i = 0; i < jumpedOverObstacleNumbers.Count; i++) {
				obstacleNumberString += jumpedOverObstacleNumbers[i];
				
				if (i < jumpedOverObstacleNumbers.Count - 1) {
					obstacleNumberString += ",";
				}
			}
			
			return obstacleNumberString;
		}
	}
	
	private bool AreJumpedObstacleNumbersSequential {
		get {
			List<string> routeNumbers = route.ObstacleNumbers;

			// This compares by position: the n-th jumped number must equal the n-th route obstacle
			// number. It indexes routeNumbers by the jumped count, so more jumped numbers than
			// route obstacles throws.
			for (int i = 0; i < jumpedOverObstacleNumbers.Count; i++) {
				if (!string.Equals(routeNumbers[i], jumpedOverObstacleNumbers[i])) {
					return false;
				}
			}

			return true;
		}
	}

    public override void SelectAnimal(string name) {
        HerdFactory.SelectAnimalAsync(name, this, false);
			
        // Picking a horse during BeforePlay starts the game at once.
        if (GameState == GameStates.BeforePlay) {
            SetGameState(GameStates.StartGame);
        }
    }

	public override void ProcessRouteEvent(RouteEventArgs args) {
		// start bell after horse is selected and it's too late
		if (startBellWaypointIndex > 0 && args.waypointIndex == startBellWaypointIndex && !courseDesign.training) {
			PlayStartBell();
		}

		if (args.type == RouteEventTypes.Start) {
			SetGameState(GameStates.StartGame);
		} else if (args.type == RouteEventTypes.Finished) {
			SetGameState(GameStates.EndGame);

			if (totalPenaltyPoints == 0) {
				if (!courseDesign.training) {
					PlayFinishApplause();
				}
			} else if (totalPenaltyPoints < 10 ) {
				if (!courseDesign.training) {
					PlayApplause();
				}
			}
		} else if (args.type == RouteEventTypes.Checkpoint) {
						
		}
	}

	// Sound Effects
	private float RandomVolume {
		get {
			// Volume varies randomly between 0.6 and 1.0 of the sound's relative level.
			return 0.6f + 0.4f * UnityEngine.Random.value;
		}
	}
	
	private void PlayApplause() {
		int soundNumber = 1;
		PlaySound(EffectSoundTypes.Applause, soundNumber, 0.2718f);
	}

	private void PlayStartBell() {
		int soundNumber = 1;
		PlaySound(EffectSoundTypes.StartBell, soundNumber, 0.1f);
	}

	private void PlayDisappointmentSound() {
		int soundNumber = randNumber(1);
		PlaySound(EffectSoundTypes.Disappointment, soundNumber, 0.015f);
	}

	private void PlayFinishApplause() {
		PlaySound(EffectSoundTypes.FinishApplause, 1, 0.314f);
	}
	
	private void PlaySound(EffectSoundTypes type, int number, float relativeLevel) {
		float volume = RandomVolume * relativeLevel;
		string path = Paths.BuiltInSoundPath(type, number);
		AudioClip clip = Resources.Load(path) as AudioClip;
		
		if (clip == null) {
			Debug.Log("Cannot find " + path);
		} else {
			this.GetComponent<AudioSource>().clip = clip;
			this.GetComponent<AudioSource>().volume = volume *
				Settings.AppSettings.MasterSoundVolume;
			this.GetComponent<AudioSource>().Play();
		}
	}
	
	private int randNumber(int num) {
		// Returns a whole number from 1 to num; with num = 1 it is always 1.
		return 1 + Mathf.RoundToInt(UnityEngine.Random.value * (num-1));
	}

	protected override bool RemembersPlayerCameraPreset {
		get {
			return true;
		}
	}
}
