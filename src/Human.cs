/*
 * Human fills in the Animal parameters for a person: every speed cap above walking is 30, so
 * neither CANTER_ENABLED nor GALLOP_ENABLED holds, and FOLLOW_IMMEDIATELY_MIN_SPEED works out to
 * 36, above MAX_SPEED.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Human : Animal
{
	public Human()
	{
	}
	
	#region implemented abstract members of Animal
	
	public override AnimalTypes Type { get { return AnimalTypes.Human; } }

	public override float IDLE_SPEED_THRESHOLD { get { return 2.0f; } }

	public override float MAX_WALK_SPEED { get { return 12.0f; } }
	public override float MAX_TROT_SPEED { get { return 30.0f; } }
	public override float MAX_CANTER_SPEED { get { return 30.0f; } }
	public override float MAX_GALLOP_SPEED { get { return 30.0f; } }
	
	public override float MAX_SPEED { get { return 30.0f; } }
	public override float SPEED_SMOOTHING_ACCELERATE { get { return 1f; } }
	public override float SPEED_SMOOTHING_DECELERATE { get { return 4.0f; } }
	
	// immediately increses speed to reach following target
	public override float FOLLOW_IMMEDIATELY_MIN_SPEED { get { return MAX_TROT_SPEED * 1.2f; } }
	
	/// <summary>
	/// Returns false for every food type.
	/// </summary>
	public override bool CanEatFoodType(FoodItemTypes foodType) {
		return false;
	}

	public override float BreedingMatureAge {
		get {
			return 18;
		}
	}
	
	public override string ChestBonesPath {
		get {
			return null;
		}
	}

	public override List<string> GroomingBodyPartNames {
		get {
			// Empty, so no grooming parts are offered.
			var list = new List<string>();
			return list;
		}
	}

	public override string HeadBonesPath {
		get {
			return null;
		}
	}
	
	public override string TailBonesPath {
		get {
			return null;
		}
	}
	
	/// <summary>
	/// A null path makes MountedGameObject return null, so IsMounted is false for every Human.
	/// </summary>
	public override string MountedGameObjectPath {
		get {
			return null;
		}
	}

	#endregion
}
