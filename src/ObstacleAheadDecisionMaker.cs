/*
 * Checks for an obstacle ahead and turns it into an ObstacleGoal saying how to get past it, or
 * null when nothing needs handling. DecideHowToOvercomeObstacle classifies by tag: camera,
 * borders, doors and barns, course obstacles and food. It then judges other hits by current goal,
 * animal contact or height, weighing speed, route progress and pedigree. CreateGoal calls it once
 * to filter near fences and obstacles and again to fill the goal; barn mode turns Jump into Round,
 * and Ignore produces no goal.
 */
using System;
using UnityEngine;

public class ObstacleAheadDecisionMaker : DecisionMaker {
	public ObstacleAheadDecisionMaker (Animal animal) : base(animal)
	{
	}

	public override Goal CreateGoal ()
	{
		//Determine if there is an obstalce ahead
		ObstacleCheckInfo obstacleCheck = animal.sensoryInput.CheckForObstacleAhead(0, animal.crossCountryJumps ? Animal.OBSTACLE_AHEAD_CHECK_DISTANCE_CROSS_COUNTRY : Animal.OBSTACLE_AHEAD_CHECK_DISTANCE);
		if(obstacleCheck!=null){
			//Ignore an obstacle when it lives at the same height as animal
			if(obstacleCheck.gameObject.tag == "Fence" || obstacleCheck.gameObject.tag == "Obstacle") {
				// Only hits nearer than 1.8 are filtered here, where a Jump decision also returns
				// null; farther hits go straight to goal building.
				if (obstacleCheck.hit.distance < 1.8f) {
					ObstacleOvercomeType obstacleOvercomeType = DecideHowToOvercomeObstacle (obstacleCheck);
					if(obstacleOvercomeType==ObstacleOvercomeType.Jump){
						return null;
					}
					Vector3 hitPoint = obstacleCheck.hit.point;
					if(hitPoint.y - animal.GetPosition().y  < 0.1f){
						return null;
					}
				}

			}
			ObstacleGoal goal = new ObstacleGoal (obstacleCheck.obstacleSize);
			goal.obstacleAhead = obstacleCheck.gameObject;
			goal.obstacleAheadOvercome = DecideHowToOvercomeObstacle (obstacleCheck);
			goal.currentDistanceToObstacle = obstacleCheck.distance;
			//We're not using jump in the barn, so we round the obstacle instead
			if(animal.barnBehaviourEnabled && goal.obstacleAheadOvercome == ObstacleOvercomeType.Jump){
				goal.obstacleAheadOvercome = ObstacleOvercomeType.Round;
			}
			if(goal.obstacleAheadOvercome==ObstacleOvercomeType.Ignore){
				return null;
			}
			return goal;

		}
		return null;
	}

	public ObstacleOvercomeType DecideHowToOvercomeObstacle(ObstacleCheckInfo info){



		// Negative distances are ignored, and a hit with no game object is rounded.
		if(info.distance<0){
			return ObstacleOvercomeType.Ignore;
		}
		if(info.gameObject==null){
			return ObstacleOvercomeType.Round;
		}
		//is main camera?
		if(string.Equals(info.gameObject.tag,"MainCamera")) {
			// The camera is rounded only when nearer than 0.5.
			if (info.distance < 0.5f) {
				return ObstacleOvercomeType.Round;
			}
			return ObstacleOvercomeType.Ignore;
		}
		if(string.Equals (info.gameObject.tag, "Border") || string.Equals (info.gameObject.tag, "Door") || string.Equals (info.gameObject.tag, "Barn")) {
			// Scales the speed-banded limits below: 4 without a route goal, 1 on a route, 0.3 at
			// waypoint index 1 and 0.2 from index 2, so route-following animals react only much
			// closer.
			float multiplier = 4f;
			if(animal.routeGoal!=null){
				bool horseCanJumpPaddockBorders = animal.GetPedigree().canJumpPaddockBorder;
				bool horseCanJumpPaddockDoors = animal.GetPedigree().canJumpPaddockDoor;
				if(horseCanJumpPaddockBorders || horseCanJumpPaddockDoors){
					// Pedigrees allowing border or door jumps duck under within 3 units and jump
					// from farther away.
					return info.distance < 3 ? ObstacleOvercomeType.DuckUnder : ObstacleOvercomeType.Jump;
				}

				bool horseCanBreakPaddockBorders = animal.GetPedigree().canBreakPaddockBorder;
				bool horseCanBreakPaddockDoors = animal.GetPedigree().canBreakPaddockDoor;
				bool horseCanUnlockPaddockDoors = animal.GetPedigree().canUnlockPaddockDoor;

				//Let the horse break out of the paddock to achieve its goal
				if(horseCanBreakPaddockBorders || horseCanBreakPaddockDoors || horseCanUnlockPaddockDoors){
					return ObstacleOvercomeType.Ignore;
				}

				multiplier=1;

				if(animal.routeGoal.currentWaypointIndex>1){
					multiplier=0.2f;
				}else if(animal.routeGoal.currentWaypointIndex>0){
					multiplier=0.3f;
				}
			}
			// Faster animals react from farther. At speed 8 on waypoint 2 the limit is 1 × 0.2 =
			// 0.2, so a border 0.5 away is ignored and one 0.15 away is rounded; at speed 14 or
			// more it always rounds.
			if(animal.smoothedSpeed < 5) {
				if (info.distance > 0.12f*multiplier) {
					return ObstacleOvercomeType.Ignore;
				}
			} else if(animal.smoothedSpeed < 6) {
				if (info.distance > 0.18f*multiplier) {
					return ObstacleOvercomeType.Ignore;
				}
			} else if(animal.smoothedSpeed < 7) {
				if (info.distance > 0.3f*multiplier) {
					return ObstacleOvercomeType.Ignore;
				}
			} else if(animal.smoothedSpeed < 9) {
				if (info.distance > 1*multiplier) {
					return ObstacleOvercomeType.Ignore;
				}
			} else if(animal.smoothedSpeed < 11) {
				if (info.distance > 2*multiplier) {
					return ObstacleOvercomeType.Ignore;
				}
			} else if(animal.smoothedSpeed < 14) {
				if (info.distance > 3*multiplier) {
					return ObstacleOvercomeType.Ignore;
				}
			} 
			return ObstacleOvercomeType.Round;
		}
		if(string.Equals (info.gameObject.tag, "Obstacle")) {
			if(info.ParentWaypoint!=null){
				// Angle between the flat forward and the waypoint's local -X axis, with its sign
				// flipped by the cross product; only its magnitude is used below.
				Vector3 waypointForward = info.ParentWaypoint.transform.TransformDirection(-Vector3.right);
				waypointForward.y=0;
				Vector3 forward=animal.Forward;
				forward.y=0;
				float forwardAngle = Vector3.Angle(forward,waypointForward);
				Vector3 cross = Vector3.Cross(forward,waypointForward);
				if(cross.y >= 0){
					forwardAngle=-forwardAngle;
				}

				// Stays true unless the route's next obstacle has a different number from this
				// one.
				bool willPlanToFollowJumpConnectedWithObstacleAhead=true;
				if(animal.routeGoal!=null){
					Route route = animal.routeGoal.routeToFollow;
					if(route!=null){
						ObstacleScript nextObstacleInRoute = animal.routeGoal.NextObstacle;
						ObstacleScript obstacleAhead = info.ParentWaypoint as ObstacleScript;
						if(obstacleAhead!=null && nextObstacleInRoute!=null && nextObstacleInRoute.Number!=obstacleAhead.Number){
							willPlanToFollowJumpConnectedWithObstacleAhead=false;
						}
					}
				}
				// Within 60 degrees of the waypoint direction it jumps if the jump is planned;
				// beyond 120 degrees it rounds within 6 units; every other case is ignored.
				if(Mathf.Abs(forwardAngle)<60) {
					if(willPlanToFollowJumpConnectedWithObstacleAhead){
						return ObstacleOvercomeType.Jump;
					}
				}else if(Mathf.Abs(forwardAngle)>120){
					if(info.distance<6){
						return ObstacleOvercomeType.Round;
					}
				}
				//Obstacle either left or right of the animal
				//Obstacle to close, can't round it. Ignore it instead
				return ObstacleOvercomeType.Ignore;
			}else{

				// Obstacle-tagged hits with no parent waypoint are always jumped.
				return ObstacleOvercomeType.Jump;
			}
		}
		if(string.Equals(info.gameObject.tag,"Food")){
			//Just go to the food
			return ObstacleOvercomeType.Ignore;
		}
		//terrain and surrounding detection

		float raycastLength = info.hit.distance;

		// When a go-to-point or graze target is nearer the graze position than the ray hit, the
		// target comes first, so the hit is ignored.
		if(animal.currentGoal is GoToPointGoal){
			GoToPointGoal goal = animal.currentGoal as GoToPointGoal;
			float distanceToTarget = Vector3.Distance(animal.GetGrazePosition(), goal.targetPoint);
			if(distanceToTarget<raycastLength){
				return ObstacleOvercomeType.Ignore;
			}
		}
		if(animal.currentGoal is GrazeGoal){
			GrazeGoal goal = animal.currentGoal as GrazeGoal;
			float distanceToTarget = Vector3.Distance(animal.GetGrazePosition(), goal.targetPoint);
			if(distanceToTarget<raycastLength){
				return ObstacleOvercomeType.Ignore;
			}
		}

		//animal detection
		if(Animal.IsAnimal(info.gameObject)){

			//HEAD TARGET ACTION GOAL
			HeadTargetActionGoal headTargetGoal = null;
			// Later checks win, so the current goal beats the long-term goal, which beats the
			// previous one; bumping into that goal's head target is ignored.
			if(animal.previousGoal is HeadTargetActionGoal){
				headTargetGoal = animal.previousGoal as HeadTargetActionGoal;
			}
			if(animal.longTermGoal is HeadTargetActionGoal){
				headTargetGoal = animal.longTermGoal as HeadTargetActionGoal;
			}
			if(animal.currentGoal is HeadTargetActionGoal){
				headTargetGoal = animal.currentGoal as HeadTargetActionGoal;
			}

			if(headTargetGoal!=null && GameObjectUtils.gameObjectFromChild(headTargetGoal.headTarget)==GameObjectUtils.gameObjectFromChild(info.gameObject.transform)){
				return ObstacleOvercomeType.Ignore;
			}

			// Barn mode shrinks the distance limits to 75%; for example, below speed 6 another
			// animal is ignored beyond 0.375 instead of 0.5.
			float MULTIPLIER_CONSIDERABLY_AWARE_OF_ANMAL_AHEAD = (animal.barnBehaviourEnabled ? 0.75f : 1f); //UNITY-367

			//ANIMAL IDLE
			if (animal.smoothedSpeed < 6) {
				if(info.distance > 0.5f * MULTIPLIER_CONSIDERABLY_AWARE_OF_ANMAL_AHEAD ){
					return ObstacleOvercomeType.Ignore;
				}
			} else if (animal.smoothedSpeed < 9) {
				if(info.distance > 1 * MULTIPLIER_CONSIDERABLY_AWARE_OF_ANMAL_AHEAD){
					return ObstacleOvercomeType.Ignore;
				}
			} else if (animal.smoothedSpeed < 14) {
				if(info.distance > 2 * MULTIPLIER_CONSIDERABLY_AWARE_OF_ANMAL_AHEAD){
					return ObstacleOvercomeType.Ignore;
				}
			} else if (animal.smoothedSpeed < 18) {
				if(info.distance > 4 * MULTIPLIER_CONSIDERABLY_AWARE_OF_ANMAL_AHEAD){
					return ObstacleOvercomeType.Ignore;
				}
			} 

			//ANIMAL RUNNING
			if (animal.smoothedSpeed > animal.MAX_TROT_SPEED) {
				return ObstacleOvercomeType.Round;
			}
			// Once past the distance filter, any speed above trot rounds, as does walking above
			// walk speed with no Turn completed in the last 7 seconds.
			if (animal.smoothedSpeed > animal.MAX_WALK_SPEED && animal.history.SecondsSinceLastActionOfTypeCompleted(ActionTypes.Turn)>7) {
				return ObstacleOvercomeType.Round;
			}

			//Determine animal we're about to bump into
			Transform parent = info.gameObject.transform;
			// Climbs to the root transform; a root without AnimalBehavior falls through to Round.
			while(parent.parent!=null){
				parent=parent.parent;
			}
			AnimalBehavior otherAnimalBehaviour = parent.GetComponent<AnimalBehavior>();
			if(otherAnimalBehaviour!=null){
				Animal otherAnimal = otherAnimalBehaviour.animal;

				//ANIMAL WALKING
				if (animal.currentSpeed < animal.MAX_TROT_SPEED) {
					if(UnityEngine.Random.value>0.2 && animal.smoothedSpeed > animal.IDLE_SPEED_THRESHOLD){
						if(animal.history.NumberOfActionsOfType(ActionTypes.SlowDown, 3)>2){
							return ObstacleOvercomeType.Ignore;
						}
						return ObstacleOvercomeType.SlowDown;
					}else{
						return ObstacleOvercomeType.Round;
					}
				} else {
					//I'm scared of loosing control
					if (otherAnimal.velocity.magnitude * 3.6f > animal.MAX_TROT_SPEED) {
						return UnityEngine.Random.value > 0.33 ? ObstacleOvercomeType.Wait : ObstacleOvercomeType.Round;
					}
					return ObstacleOvercomeType.Round;
				}
			}

		}else{

			//obstacle detection
			if(info.obstacleSize.height<=2 ){
				return ObstacleOvercomeType.Jump;
			}
		}

		return ObstacleOvercomeType.Round;
	}
}
