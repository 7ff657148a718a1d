/*
 * Advances a DrinkGoal each call. Away from the drinking position, it starts one move toward the
 * goal's target point. Once in position, it starts a single drink action and returns Success when
 * that action completes, or when thirst is gone for goals that stop when not thirsty. Every other
 * outcome returns Skipped, including a goal that is not a DrinkGoal.
 */
using UnityEngine;

public class DrinkGoalProcessor : GoalProcessor {
	public DrinkGoalProcessor (Animal animal) : base(animal){
	}
	public override GoalStatus PerformGoalActions (Goal currentGoal) {

		DrinkGoal drinkGoal = currentGoal as DrinkGoal;
		if(drinkGoal!=null){
			bool positionedAtDrinkGameObject = animal.IsInPositionToDrink(drinkGoal.drinkGameObject);
			if(positionedAtDrinkGameObject){
				if(drinkGoal.stopWhenNotThirsty && !animal.IsThirsty){
					return GoalStatus.Success;
				}
				var runningDrinkAction = animal.currentAction as DrinkAnimalAction;
				if(runningDrinkAction!=null){
					if(runningDrinkAction.Stage==ActionStages.Completed){
						return GoalStatus.Success;
					}
				}else{
					DrinkAnimalAction drinkAction = new DrinkAnimalAction(animal);
					StartAction(drinkAction,currentGoal);
					drinkGoal.NumberOfActionsRun++;
				}
			}else{
				bool alreadyTryingToGetInDrinkingPosition = IsRunningGoalActionOfType(currentGoal,typeof(GoToPointAnimalAction));
				if(!alreadyTryingToGetInDrinkingPosition){
					float distance = Vector3.Distance(animal.gameObject.transform.position,drinkGoal.targetPoint);
					// Beyond 5 units it trots at MAX_TROT_SPEED; nearer, it creeps in at 1.2 times
					// the idle threshold.
					float speed = distance>5 ? animal.MAX_TROT_SPEED :  (animal.IDLE_SPEED_THRESHOLD * 1.2f) ;
					GoToPointAnimalAction drinkAction = new GoToPointAnimalAction(animal,drinkGoal.targetPoint,speed, true);
					StartAction(drinkAction,currentGoal);
					drinkGoal.NumberOfActionsRun++;
				}
			}
		}
		return GoalStatus.Skipped;
	}
}
