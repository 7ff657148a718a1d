/*
 * Lists the action kinds an animal can run and turns them into AnimalAction objects.
 * CreateActionOfType maps a kind plus ActionParams to a concrete action. SimpleActionGoalProcessor
 * uses it to run a goal's single action until that action completes, and the route processor uses
 * the same factory for waypoint actions.
 */
using UnityEngine;

/// <summary>
/// BodyPose, GoBack, GoToPoint and JumpRefuse have no case in CreateActionOfType, so they log an
/// error there and yield null.
/// </summary>
public enum ActionTypes {
    None,
	Idle,
	Drink,
	Graze,
	Jumping,
	Kick,
	Look,
	Rear,
	Roll,
	ShowsTeeth,
	Smile,
	SlowDown,
	Scratching,
	Dig,
	Shake,
	Neigh,
	Turn,
	TurnBack,
	Fall,
	BodyPose,
	GoBack,
	GoToPoint,
	JumpRefuse
}

public class SimpleActionGoalProcessor : GoalProcessor {

    public SimpleActionGoalProcessor(Animal animal) : base(animal) {
    }

    public override GoalStatus PerformGoalActions(Goal currentGoal) {
        
		var goal = currentGoal as SimpleActionGoal;
		if (goal != null) {
			
			// Ownership is checked through the action's goal reference. While this goal's action
			// exists it reports progress or success; in any other state, each call starts a fresh
			// action.
			if (animal.currentAction != null && animal.currentAction.goal == currentGoal) { // current action
			    if (animal.currentAction.IsCompleted) {
					return GoalStatus.Success;
				} else {
					return GoalStatus.InProgress;
				}
			} 
		    AnimalAction actionToStart = CreateActionOfType(animal, goal.ActionType, goal.actionParams);
		    StartAction(actionToStart, goal);
            return GoalStatus.InProgress;
		}
		
		return GoalStatus.Skipped;
	}

    /// <summary>
    /// Returns null for None, for unhandled kinds and for Turn without its params subtype;
    /// PerformGoalActions passes the result straight to StartAction.
    /// </summary>
    public static AnimalAction CreateActionOfType(Animal animal, ActionTypes type, ActionParams actionParams) {
        
        switch (type) {
            
            case ActionTypes.Drink:
                return new DrinkAnimalAction(animal, 1, actionParams.speed);
                
            case ActionTypes.Graze:
                return new GrazeAnimalAction(animal, 1, actionParams.speed);
                
            case ActionTypes.Jumping:
                // Jump height is 1.5 times magnitude, e.g. magnitude 2 gives 3.
                return new JumpAnimalAction(animal, 1.5f * actionParams.magnitude, 0.1f, 1, actionParams.speed);   //  JumpHeight
                
            case ActionTypes.Kick:
                return new KickAnimalAction(animal, 1, actionParams.speed);
                
            case ActionTypes.Look:
				return new LookAnimalAction(animal, 1, actionParams.speed, actionParams.magnitude);

            case ActionTypes.Rear:
                return new RearAnimalAction(animal, 1, actionParams.speed, actionParams.magnitude);

            case ActionTypes.Roll:
                return new RollAnimalAction(animal, 1, actionParams.speed);

            case ActionTypes.ShowsTeeth:
                return new ShowsTeethAnimalAction(animal, 1, actionParams.speed);

            case ActionTypes.Smile:
                return new SmileAnimalAction(animal, 1, actionParams.speed);
                
			case ActionTypes.SlowDown:
                return new SlowDownAnimalAction(animal);
                
            case ActionTypes.Scratching:
                return new ScratchingAnimalAction(animal);
                
            case ActionTypes.Dig:
                return new DigAnimalAction(animal);

            case ActionTypes.Shake:
                return new ShakeAnimalAction(animal);

            case ActionTypes.Neigh:
                return new NeighAnimalAction(animal);

			case ActionTypes.Idle:
                return new IdleAnimalAction(animal);

            case ActionTypes.Turn:
                // Turn needs the TurnAnimalActionParams subtype; it copies the timeout and sets
                // the animal's speed at once, while the action is only being created.
                TurnAnimalActionParams turnActionParams = actionParams as TurnAnimalActionParams;
                if (turnActionParams != null) {
                    TurnAnimalAction ac = new TurnAnimalAction(animal, turnActionParams.directionChange);
                    ac.timeoutSeconds = turnActionParams.maxDurationSeconds;
                    animal.currentSpeed = turnActionParams.speed;
                    return ac;
                } else {
                    Debug.LogError("Turn action requires TurnAnimalActionParams");
                    return null;
                }

            case ActionTypes.TurnBack:
				// The turn is 180 or -180, picked by a coin flip on Random.value.
				var turnBackAction = new TurnBackAnimalAction(animal, new DirectionChange(animal.Forward, -animal.Forward, Random.value > 0.5 ? 180 : -180));
				return turnBackAction;
				
            case ActionTypes.Fall:
				var fallAction = new FallAnimalAction(animal);
				return fallAction;
				
			// None yields no action without logging, unlike unknown kinds.
			case ActionTypes.None:
                return null;
				
            default:
                Debug.LogError("Unknown action type " + type);
                return null;
        }
    }
}
