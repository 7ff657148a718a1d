/*
 * Horse supplies the horse parameters the Animal base reads: a speed ladder of 5.5, 12, 20 and 50,
 * where gallop reaches MAX_SPEED, so CANTER_ENABLED and GALLOP_ENABLED are both true. Bones are
 * named by path under Armature/Root/Base, and a rider is found by scanning that node's direct
 * children for the Human tag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Horse : Animal
{
	public Horse()
	{
	}
	
	#region implemented abstract members of Animal
	
	public override AnimalTypes Type { get { return AnimalTypes.Horse; } }

	public override float IDLE_SPEED_THRESHOLD { get { return 2.0f; } }
	
	public override float MAX_WALK_SPEED { get { return 5.5f; } }
	public override float MAX_TROT_SPEED { get { return 12.0f; } }
	public override float MAX_CANTER_SPEED { get { return 20.0f; } }
	/// <summary>
	/// Gallop has no separate cap and goes up to MAX_SPEED, 50.
	/// </summary>
	public override float MAX_GALLOP_SPEED { get { return MAX_SPEED; } }
	
	public override float MAX_SPEED { get { return 50.0f; } }
	public override float SPEED_SMOOTHING_ACCELERATE { get { return 0.5f; } }
	public override float SPEED_SMOOTHING_DECELERATE { get { return 1.0f; } }

	// immediately increses speed to reach following target
	public override float FOLLOW_IMMEDIATELY_MIN_SPEED { get { return MAX_TROT_SPEED * 1.2f; } }
	
	/// <summary>
	/// Any food type except FoodItemTypes.Horse is edible.
	/// </summary>
	public override bool CanEatFoodType(FoodItemTypes foodType) {
		return foodType != FoodItemTypes.Horse;
	}

	public override float BreedingMatureAge {
		get {
			return 3.5f;
		}
	}
	
	public override string ChestBonesPath {
		get {
			return "Armature/Root/Base/Grab1/Vrat7";
		}
	}

	public override List<string> GroomingBodyPartNames {
		get {
			// A fresh list is built on every read, so a caller changing it does not affect later
			// reads.
			var list = new List<string>();
			list.Add("G_Chelust");
			list.Add("Uho_L");
			list.Add("Uho_R");
			list.Add("Vrat4");
			list.Add("Grab1");
			list.Add("Grab3");
			return list;
		}
	}

	public override string HeadBonesPath {
		get {
			return "Armature/Root/Base/Grab1/Vrat7/Vrat6/Vrat5/Vrat4/Vrat3/Vrat2/Vrat1/Glava/G_Chelust";
		}
	}

	public override string TailBonesPath {
		get {
			return "Armature/Root/Base/Grab2/Grab3/Opashka/Opashka_1/Opashka_2/Opashka_3/Opashka_4/Opashka_5";
		}
	}

	public override string MountedGameObjectPath {
		get {
			string basePath = "Armature/Root/Base/";
			var baseTransform = gameObject.transform.Find(basePath);
			// Only direct children of the base node are checked, and the first one tagged Human
			// wins; the returned path is relative to the horse root, as MountedGameObject expects.
			foreach(Transform child in baseTransform) {
				if(string.Equals(child.tag, "Human")) {
					return basePath + child.name;
				}
			}
			return null;		
		}
	}

	#endregion
}
