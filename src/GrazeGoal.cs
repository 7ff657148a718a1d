/*
 * Describes a non-critical grazing goal at a food object, with a 30-second limit, up to 16 actions
 * and priority 210. Flags cover jumping at the start and kicking, and fields cover when and how
 * far the head is set.
 */
using UnityEngine;

public class GrazeGoal : Goal {
	
	public GameObject grazedFoodGameObject;
    public bool jumpAtStart;
    public bool kickAllowed;
    public bool headPositionSet;
    /// <summary>
    /// Random per instance, between 0.75 and 5.75.
    /// </summary>
    public float headPositionSetDistance = 0.75f + UnityEngine.Random.value*5f;
    public float headPosition = 1;
	/// <summary>
	/// This constructor leaves jumpAtStart and kickAllowed false.
	/// </summary>
	public GrazeGoal(GameObject grazedFoodGameObject) {
		this.grazedFoodGameObject = grazedFoodGameObject;
	}

    public GrazeGoal(GameObject grazedFoodGameObject, bool jumpAtStart, bool kickAllowed) {
        this.grazedFoodGameObject = grazedFoodGameObject;
        this.jumpAtStart = jumpAtStart;
        this.kickAllowed = kickAllowed;
    }

    /// <summary>
    /// Read from the food object's transform on each access.
    /// </summary>
    public Vector3 targetPoint {
		get {
			return grazedFoodGameObject.transform.position;
		}
	}
	
	public override int Priority {
        get {
            return 210;
        }
    }

    public override bool IsCritical
    {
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
			return 16;
		}
	}

    public override string ToString()
    {
        return string.Format("[GrazeGoal: grazedFoodGameObject={0} targetPoint={1}]"
                             , grazedFoodGameObject
                             , targetPoint);
    }

}
