/*
 * Builds a StuckConditionRecoveryGoal when something blocks the animal. The first candidate is an
 * obstacle within 1 unit ahead, classified by DecideHowToOvercomeObstacle; failing that, it takes
 * the first non-food object within 1 unit of the graze position and gives it Wait or a recently
 * untried overcome type. Most branches of the decision method consult the action history, so
 * repeated calls move on to a different response. Returns null when nothing is found.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StuckConditionsDecisionMaker : DecisionMaker {
	public StuckConditionsDecisionMaker (Animal animal): base (animal){
	}
	public override Goal CreateGoal () {

		ObstacleCheckInfo obstacleCheck = animal.sensoryInput.CheckForObstacleAhead(0, 1);
		if (obstacleCheck != null)
		{
			ObstacleSize size = animal.sensoryInput.DetermineObstacleWidthAndHeight(obstacleCheck.gameObject);
			StuckConditionRecoveryGoal goal = new StuckConditionRecoveryGoal(size.height, size.length);
			goal.obstacleAhead = obstacleCheck.gameObject;
			goal.obstacleAheadOvercome = DecideHowToOvercomeObstacle(obstacleCheck.gameObject, size.height, obstacleCheck.hit);
			return goal;
		}
		List<GameObject> gameObjects = animal.sensoryInput.FindObjects(animal.GetGrazePosition(), 1);
		foreach (GameObject gameObject in gameObjects)
		{
			if (!"Food".Equals(gameObject.tag))
			{
				ObstacleSize size = animal.sensoryInput.DetermineObstacleWidthAndHeight(gameObject);
				StuckConditionRecoveryGoal goal = new StuckConditionRecoveryGoal(size.height, size.length);
				goal.obstacleAhead = gameObject;
				// Round is the default; values above 0.7, about 30%, switch to Wait, and the rest
				// let the loop below replace Round.
				goal.obstacleAheadOvercome = ObstacleOvercomeType.Round;
				//I don't want the horse to get constantly confused
				if(UnityEngine.Random.value>0.7f){
					goal.obstacleAheadOvercome=ObstacleOvercomeType.Wait;
				}else{
					//Improved performance: sometime a different overcome approach
					List<Goal> goals = animal.history.GetGoalsOfType(typeof(StuckConditionRecoveryGoal),20);
					// Every enum value except Undetermined, in declaration order, overwrites the
					// choice when no recent recovery goal used it, so the last untried one wins
					// and Round stays if all were tried.
					foreach(ObstacleOvercomeType overcomeType in (ObstacleOvercomeType[])System.Enum.GetValues(typeof(ObstacleOvercomeType))){
						if(overcomeType == ObstacleOvercomeType.Undetermined){
							continue;
						}
							bool wasTriedOutRecently=false;
							foreach(StuckConditionRecoveryGoal pastGoalToOvercomeObstacle in goals){
								if(pastGoalToOvercomeObstacle.obstacleAheadOvercome == overcomeType){
									wasTriedOutRecently=true;
									break;
								}
							}
							if(!wasTriedOutRecently){
								goal.obstacleAheadOvercome=overcomeType;
							}
					}
				}

				return goal;
			}
		}
		return null;
	}

	public ObstacleOvercomeType DecideHowToOvercomeObstacle(GameObject obstacle, float obstacleHeight, RaycastHit hit)
	{

		// Null yields Undetermined, and Obstacle-tagged objects always jump whatever their height.
		if (obstacle == null)
		{
			return ObstacleOvercomeType.Undetermined;
		}

		if (obstacle.tag == "Obstacle")
		{
			return ObstacleOvercomeType.Jump;
		}


		if (Animal.IsAnimalTag(obstacle.tag))
		{

			//Determine animal we're about to bump into
			var animalToBumpInto = GameObjectUtils.gameObjectFromChild(obstacle.transform);
			var otherAnimalBehaviour = animalToBumpInto.GetComponent<AnimalBehavior>();
			var otherAnimal = otherAnimalBehaviour.animal;
			// The other animal must resolve to an AnimalBehavior; its km/h speed is compared
			// directly with this animal's smoothed speed.
			float speedOfAnimalToBumpIntoInKmH = otherAnimal.velocity.magnitude * 3.6f;

			//Other animal running -> slow down, round or wait
			if (speedOfAnimalToBumpIntoInKmH > animal.MAX_TROT_SPEED && animal.smoothedSpeed > animal.MAX_TROT_SPEED)
			{
				// With both above trot speed, another animal faster than 1.2 times ours means
				// SlowDown, while ours faster than 1.2 times theirs means Round. Otherwise it
				// rounds 70% of the time and waits the rest. For example, ours at 20 and theirs at
				// 25 exceeds 24, so SlowDown.
				if (speedOfAnimalToBumpIntoInKmH > animal.smoothedSpeed * 1.2f)
				{
					return ObstacleOvercomeType.SlowDown;
				}
				if(speedOfAnimalToBumpIntoInKmH*1.2f < animal.smoothedSpeed){
					return ObstacleOvercomeType.Round;
				}
				return UnityEngine.Random.value<0.7 ? ObstacleOvercomeType.Round : ObstacleOvercomeType.Wait;
			}

			//Animal going pretty slow and we see am obstacle that could be considered low enough -> jump it
			if (obstacleHeight <= 2 && !animal.barnBehaviourEnabled)
			{
				return ObstacleOvercomeType.Jump;
			}

			if (animal.smoothedSpeed > animal.MAX_WALK_SPEED)
			{
				//Other animal is also walking
				if(speedOfAnimalToBumpIntoInKmH > animal.smoothedSpeed){
					//We're going too fast for this animal ->slow down or go back
					if(animal.smoothedSpeed < animal.MAX_WALK_SPEED*0.7f){
						if(animal.history.NumberOfActionsOfType(ActionTypes.GoBack,4)==0){
							return ObstacleOvercomeType.GoBack;
						}
						if(animal.history.NumberOfActionsOfType(ActionTypes.Turn,2)==0){
							return ObstacleOvercomeType.Round;
						}
						return ObstacleOvercomeType.Wait;
					}
					return ObstacleOvercomeType.SlowDown;
				}else{
					//Ok, we seem to go faster that this other animal
					//Round it.
					return ObstacleOvercomeType.Round;
				}

			}
				// At walk speed or below, it escalates past responses already in history:
				// SlowDown, then TurnBack, GoBack and Wait, with Round once all have been used
				// recently.
				if(animal.history.NumberOfActionsOfType(ActionTypes.SlowDown,2)==0){
					return ObstacleOvercomeType.SlowDown;
				}
				if(animal.history.NumberOfActionsOfType(ActionTypes.TurnBack,4)==0){
					return ObstacleOvercomeType.TurnBack;
				}
				if(animal.history.NumberOfActionsOfType(ActionTypes.GoBack,4)==0){
					return ObstacleOvercomeType.GoBack;
				}
				if(animal.history.NumberOfActionsOfType(ActionTypes.Idle,2)==0){
					//Maybe they move away
					return ObstacleOvercomeType.Wait;
				}
				return ObstacleOvercomeType.Round;
		}

		if (String.Equals(obstacle.tag, "Border") || String.Equals(obstacle.tag, "Door"))
		{
			// Borders and doors get a Wait when no Idle action appears in recent history,
			// otherwise Ignore.
			if(animal.history.NumberOfActionsOfType(ActionTypes.Idle,3)==0){
				return ObstacleOvercomeType.Wait;
			}
			return ObstacleOvercomeType.Ignore;
		}

		DirectionChange angleToTurnToAvoidCollisionWithWalls = animal.sensoryInput.determineRoundObstacleAngle(1.5f);
		// A sensed turn of more than 90 degrees either way goes back unless a GoBack is already in
		// history, and waits otherwise.
		if(angleToTurnToAvoidCollisionWithWalls!=null && Mathf.Abs(angleToTurnToAvoidCollisionWithWalls.AngleDegrees) > 90){
			if(animal.history.NumberOfActionsOfType(ActionTypes.GoBack,1)==0){
				return ObstacleOvercomeType.GoBack;
			}
			return ObstacleOvercomeType.Wait;
		}

		//Out o random values determine what to do
		if(UnityEngine.Random.value>0.2 && animal.history.NumberOfActionsOfType(ActionTypes.GoBack,10)==0){
			return ObstacleOvercomeType.GoBack;
		}
		// Like the GoBack check above and the SlowDown one below, this draws afresh and passes 80%
		// of the time when the matching action is absent from recent history.
		if(UnityEngine.Random.value>0.2 && animal.history.NumberOfActionsOfType(ActionTypes.TurnBack,10)==0){
			return ObstacleOvercomeType.Round;
		}
		if(UnityEngine.Random.value>0.2 && animal.history.NumberOfActionsOfType(ActionTypes.SlowDown,10)==0){
			return ObstacleOvercomeType.SlowDown;
		}


		// One shared draw: below 0.3 goes back if there is no recent GoBack, and below 0.7 rounds.
		// So 0.2 with a recent GoBack rounds, and 0.8 leaves Undetermined.
		float randomValue = UnityEngine.Random.value;
		if(randomValue<0.3 && animal.history.NumberOfActionsOfType(ActionTypes.GoBack,3)==0){
			return ObstacleOvercomeType.GoBack;
		}

		if(randomValue<0.7){
			return ObstacleOvercomeType.Round;
		}

		return ObstacleOvercomeType.Undetermined;
	}
}
