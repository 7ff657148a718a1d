/*
 * Describes a non-critical drinking goal aimed at a given object. It has a 30-second limit, at
 * most 6 actions and priority 205. The flag says whether the goal should be dropped once the
 * animal is no longer thirsty.
 */
using UnityEngine;

public class DrinkGoal : Goal {
	
	public GameObject drinkGameObject;

    //If true, then if animal is not thirsty at the moment, then stop running this goal
    public bool stopWhenNotThirsty;

	public DrinkGoal(GameObject gameObjectToDrink, bool stopWhenNotThirsty) {
		this.drinkGameObject = gameObjectToDrink;
	    this.stopWhenNotThirsty = stopWhenNotThirsty;

	}

	/// <summary>
	/// Read from the object's transform on each access, so it follows the object if it moves.
	/// </summary>
	public Vector3 targetPoint {
		get {
			return drinkGameObject.transform.position;
		}
	}

	public override bool IsCritical {
	    get {
	        return false;
	    }
	}

	public override float MaximumDurationSeconds {
		get {
			return 30;
		}
	}
	
	public override int MaximumNumberOfActionsAllowed {
		get {
			return 6;
		}
	}

	public override int Priority {
		get {
			return 205;
		}
	}

    public override string ToString()
    {
        return string.Format("[DrinkGoal: drinkGameObject={0} targetPoint={1}]"
                             , drinkGameObject
                             , targetPoint);
    }

}
