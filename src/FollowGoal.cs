/*
 * Holds the data for keeping an animal near another object: a distance band, a side offset, a
 * random per-instance delay and a padding that shrinks the area where food or drink may be sought.
 * The goal never times out and has no practical action limit.
 */
using System;
using UnityEngine;

/* NOTE:
 *      FollowGoal should be as high on the priorities as any other goal
 *      exceept for the goals with priority 256 and above (256 is the MANDATORY_GOAL_PRIORITY)
 *      
 * */
public class FollowGoal : Goal {
	
	public GameObject gameObject;
	public float sideOffset = 0;
    public float minDistance = 10;
    public float maxDistance = 40;

    /// <summary>
    /// Defaults to the adult padding; the foal constants below are alternative values kept beside
    /// it.
    /// </summary>
    public float foodAndDrinkSearchPadding = FOOD_AND_DRINK_SEARCH_PADDING;
    public const float FOAL_MARE_MIN_DISTANCE = 4;
    public const float FOAL_MARE_MAX_DISTANCE = 18;
    public const float FOOD_AND_DRINK_SEARCH_PADDING = 5;
    public const float FOAL_FOOD_AND_DRINK_SEARCH_PADDING = 1.5f;
    /// <summary>
    /// Drawn once per instance from UnityEngine.Random.value, so it lies between 0 and 1.
    /// </summary>
    public float delay = UnityEngine.Random.value;
	
	public FollowGoal(GameObject gameObjectToFollow) {
		this.gameObject = gameObjectToFollow;
	}


	public override int Priority {
		get {
			return 140;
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
			return Int32.MaxValue;
		}
	}
	
	public override int MaximumNumberOfActionsAllowed {
		get {
			return Int32.MaxValue;
		}
	}

	/// <summary>
	/// With the defaults 40 and 5, a point must be closer than 35 to the followed object, and the
	/// comparison is strict.
	/// </summary>
	public bool IsInsideFollowArea(Vector3 point) {
        float distance = Vector3.Distance(point, gameObject.transform.position);
        return ((distance) < maxDistance - foodAndDrinkSearchPadding);
	}



	public override string ToString() {
		return string.Format("[FollowGoal: gameObject={0} position={1} minDistance={2} maxDistance={3} sideOffset={4} delay = {5}]"
                                , gameObject.name, gameObject.transform.position
		                                     ,minDistance, maxDistance, sideOffset, delay);
	}

}
