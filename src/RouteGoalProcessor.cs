/*
 * Drives an animal along a RouteGoal's waypoints and raises start, checkpoint and finish events
 * through RouteEventDelegate. Each PerformGoalActions call measures the 2D distance to the current
 * waypoint and decides whether it has been traversed. If so, it runs the waypoint's action, sends
 * events and advances the index. Otherwise, on mandatory routes outside follow-only mode, it
 * starts or retargets a go-to-point action. The goal's isStarted and isFinished flags keep start
 * and finish events to one each.
 */
using UnityEngine;

public delegate void RouteEventHandler(RouteEventArgs e);

public class RouteGoalProcessor : GoalProcessor
{

    AnimalBehavior ab;
    /// <summary>
    /// When true, waypoints are still tracked and events are still sent, but no actions are
    /// started.
    /// </summary>
    public bool followOnlyMode = false;

    public RouteGoalProcessor(Animal animal)
        : base(animal)
    {
        this.ab = animal.gameObject.GetComponent<AnimalBehavior>();
    }

    public event RouteEventHandler RouteEventDelegate;

	public override GoalStatus PerformGoalActions(Goal currentGoal) {
		RouteGoal goal = currentGoal as RouteGoal;
		if (goal != null) {
			Route route = goal.routeToFollow;
			
			// A null current waypoint ends the route: the finish event is sent once, and the goal
			// stays in progress while IsRunningGoalAction still reports true.
			if (goal.CurrentWaypoint == null) {
				
				if (!goal.isFinished) {
					goal.isFinished = true;
					SendRouteFinishedEvent(route, goal.currentWaypointIndex);
				}
				
				if (IsRunningGoalAction(currentGoal))
					return GoalStatus.InProgress;
				else
					return GoalStatus.Success;
			}
			
		//### Starting waypoint
			if (!goal.isStarted && route.StartWaypoint != null) {
				// Before the start event, reaching the start waypoint can skip ahead; e.g. a start
				// waypoint numbered 3, reached while the current one is numbered 1, sets the index
				// to 2.
				double distanceToStartWaypoint = route.StartWaypoint.DistanceFromPoint2D(animal.GetGrazePosition());
				
				if (distanceToStartWaypoint < route.waypointReachedDistance) {
					
					if (route.StartWaypoint.Number > goal.CurrentWaypoint.Number) {
						goal.currentWaypointIndex = route.StartWaypoint.Number - 1;
					}
					
					if (!goal.isStarted) {
						goal.isStarted = true;
						SendRouteStartedEvent(route, goal.currentWaypointIndex);
					}
				}
				
			}
			
		//###
			
			double distanceToWaypoint = goal.CurrentWaypoint.DistanceFromPoint2D(animal.GetGrazePosition());
			
			//Angle between animal's forward direction and direction to waypoint
			float angleAheadToWaypoint = animal.sensoryInput.angleToPointAhead(goal.CurrentWaypoint.transform.position, false);

			// Traversed inside the reach distance, or inside 1.65 times it when the waypoint is
			// more than 60 degrees off ahead; e.g. reach 4, distance 5 and angle 70 counts, since
			// 5 is under 6.6.
			bool traversedWayPoint =  distanceToWaypoint < route.waypointReachedDistance // Traversed
												|| 
												(distanceToWaypoint < route.waypointReachedDistance * 1.65f && Mathf.Abs(angleAheadToWaypoint) > 60);

			
			//## Free Movement
			
			if (route.type == RouteTypes.Free && distanceToWaypoint < route.waypointReachedDistance * 4	
											&& goal.CurrentWaypoint.waypointRole == WaypointRoles.Normal) {
				
				// Free routes also treat a normal waypoint within four reach distances as
				// traversed when the angle between its forward and the waypoint-to-animal
				// direction exceeds 90; both y components are first set to their mean.
				Vector3 animalForwardDirection = goal.CurrentWaypoint.Forward;
				Vector3 wayPointToAnimalDirection = animal.GetPosition() - goal.CurrentWaypoint.Position;
				
				Vector3 animalDir = animalForwardDirection;
				Vector3 waypointDir = wayPointToAnimalDirection.normalized;
				
				float meanY = (animalDir.y + waypointDir.y) / 2;
				animalDir.y = meanY;
				waypointDir.y = meanY;
				
				float directionChange = DirectionUtils.AngleBetweenDirections(waypointDir, animalDir);
				
				if (Mathf.Abs(directionChange) > 90) { // Waypoint has already been passed
					traversedWayPoint = true;
				}
				
			}
			
			if (traversedWayPoint)  {
				
				//## Waypoint Action
				if (!followOnlyMode && route.type == RouteTypes.Mandatory && goal.CurrentWaypoint.ActionType != ActionTypes.None) {
				   
					ActionParams actionParams = ActionParams.RandomActionParams;
                    actionParams.speed *= ab.pedigree.agility;
					AnimalAction action = SimpleActionGoalProcessor.CreateActionOfType(animal
																                       , goal.CurrentWaypoint.ActionType
																                       , actionParams);
					StartAction( action, goal);
				}
				
				// Events carry the index of the waypoint just traversed; on the last waypoint the
				// goal succeeds without advancing.
				SendRouteEvents(goal);

				//## Next waypoint
				if (goal.currentWaypointIndex >= route.NumWaypoints - 1) { // Arrived
					return GoalStatus.Success;
				} else {
					goal.currentWaypointIndex++;
				}

			} else if (route.type == RouteTypes.Mandatory && !followOnlyMode) {
				
				//## Go to Waypoint
				
				float moveSpeed = goal.CurrentWaypoint.Speed * Mathf.Sqrt(this.ab.pedigree.agility)*1.08f;

			    // Speed is the waypoint speed times sqrt(agility) times 1.08, e.g. 20 at agility
			    // 1.21 gives 23.76. Above 25 it is boosted by 1.2 and the breed coefficient, then
			    // divided by the z scale.
			    if (moveSpeed > 25) {
			        moveSpeed = moveSpeed * 1.2f*BuiltInSpritePackages.CrossCountrySpeedBoostCoeff(ab.pedigree.animalBreed) / animal.gameObject.transform.localScale.z;
			    }


				// A new action starts only when no goal action is running or the running one has
				// completed; each start adds to NumberOfActionsRun.
				if (IsRunningGoalAction(currentGoal) == false || IsCompletedGoalAction(currentGoal)) {
					
					GoToPointAnimalAction action = new GoToPointAnimalAction(animal
										, goal.CurrentWaypoint.Position
                                        , moveSpeed, false);
					action.smoothDirectionChange = false;
					StartAction(action, goal);
					goal.NumberOfActionsRun++;
					
				} 
				
				//If already running, send new meaningful point It's crucial for GoTo Actions to continue in infinite generated trails
				GoToPointAnimalAction runningAction = animal.currentAction as GoToPointAnimalAction;
				if (runningAction != null) {
					
					//  Slow down when close
					Vector3 targetPoint = goal.CurrentWaypoint.Position;

					// Vector3.Lerp clamps t, so within 4.5 of the waypoint the target is Position,
					// at 9.5 it is midway from AlignPosition, and farther away it nears
					// AlignPosition.
					targetPoint = Vector3.Lerp(goal.CurrentWaypoint.AlignPosition
                                                       , goal.CurrentWaypoint.Position
                                                       , (float)(5 / (distanceToWaypoint + 0.5)));
                     
					runningAction.targetPoint = targetPoint;
					runningAction.targetSpeed = moveSpeed;
                       
                    if (animal.ChildFoal != null)
                    {
                        Animal child = animal.ChildFoal.GetComponent<AnimalBehavior>().animal;
                        if
                        (child.followGoal != null)
                        {
                            // A foal more than its follow maxDistance plus 2 away, and more than
                            // 90 degrees off the direction to the last waypoint, makes the animal
                            // stop and look.
                            if (Vector3.Distance(animal.GetPosition(), animal.ChildFoal.transform.position) > child.followGoal.maxDistance + 2
                                  && Mathf.Abs(DirectionUtils.AngleBetweenDirections(goal.routeToFollow.Waypoints[goal.routeToFollow.Waypoints.Count - 1].Position - animal.GetPosition(), animal.ChildFoal.transform.position - animal.GetPosition())) > 90)
                            {
                                runningAction.targetSpeed = 0;
                                var look = new LookAnimalAction(this.animal);
                                StartAction(look, currentGoal);
                            }
                        }
                    }
				}
			}
			
			return GoalStatus.InProgress;
		}
		
		return GoalStatus.Skipped;
	}

	/// <summary>
	/// Checkpoint events repeat for each traversed waypoint whose role is neither Start nor Finish.
	/// </summary>
	public void SendRouteEvents(RouteGoal goal) {
		if (goal.CurrentWaypoint.waypointRole == WaypointRoles.Start) {
			if (!goal.isStarted) {
				goal.isStarted = true;
				SendRouteStartedEvent(goal.routeToFollow, goal.currentWaypointIndex);
			}
		} else if (goal.CurrentWaypoint.waypointRole == WaypointRoles.Finish) {
			if (!goal.isFinished) {
				goal.isFinished = true;
				SendRouteFinishedEvent(goal.routeToFollow
				                      , goal.currentWaypointIndex);
			}
		} else {
			SendRouteCheckpointEvent(goal.routeToFollow, goal.currentWaypointIndex);
		}
	}
	

	private void SendRouteStartedEvent(Route route, int checkpointIndex) {
		
		var eventArgs = new RouteEventArgs(animal
											, route
											, RouteEventTypes.Started
											, checkpointIndex);
		
		// The null check lets the event be raised with no subscribers.
		if (RouteEventDelegate != null) {
			RouteEventDelegate(eventArgs);
		}
	}

	private void SendRouteCheckpointEvent(Route route, int checkpointIndex) {
		
		var eventArgs = new RouteEventArgs(animal
											,route
											,RouteEventTypes.Checkpoint
											,checkpointIndex);
		
		if (RouteEventDelegate != null) {
			RouteEventDelegate(eventArgs);
		}
	}
	
	private void SendRouteFinishedEvent(Route route, int checkpointIndex) {
		
		var eventArgs = new RouteEventArgs(animal
											, route
											, RouteEventTypes.Finished
											, checkpointIndex);
		
		if (RouteEventDelegate != null) {
			RouteEventDelegate(eventArgs);
		}
	}

}
