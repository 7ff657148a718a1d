/*
 * Wolf specialisation of Animal that supplies fixed speed limits, smoothing, diet, maturity age
 * and body-part settings through overrides.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class Wolf : Animal {
	
	public override float IDLE_SPEED_THRESHOLD { get { return 2f; } }
	public override float MAX_WALK_SPEED { get { return 6f; } }
	public override float MAX_TROT_SPEED { get { return 16f; } }
	public override float MAX_CANTER_SPEED { get { return 40f; } }
	/// <summary>
	/// Canter, gallop and top speed are all 40, so speeds above the trot limit of 16 have no
	/// separate gallop band.
	/// </summary>
	public override float MAX_GALLOP_SPEED { get { return 40f; } }
	public override float MAX_SPEED { get { return 40f; } }
	public override float SPEED_SMOOTHING_ACCELERATE { get { return 1f; } }
	public override float SPEED_SMOOTHING_DECELERATE { get { return 4f; } }
	/// <summary>
	/// 1.2 times the trot limit, i.e. 19.2.
	/// </summary>
	public override float FOLLOW_IMMEDIATELY_MIN_SPEED { get { return this.MAX_TROT_SPEED * 1.2f; } }
	public override AnimalTypes Type { get { return AnimalTypes.Wolf; } }
	/// <summary>
	/// Only the Horse food type is edible.
	/// </summary>
	public override bool CanEatFoodType(FoodItemTypes foodType) { return foodType == FoodItemTypes.Horse; }
	public override float BreedingMatureAge { get { return 3f; } }
	/// <summary>
	/// Null bone paths and an empty grooming list mean no chest, head, tail or mount bones and no
	/// groomable parts are declared.
	/// </summary>
	public override string ChestBonesPath { get { return null; } }
	public override List<string> GroomingBodyPartNames { get { return new List<string>(); } }
	public override string HeadBonesPath { get { return null; } }
	public override string TailBonesPath { get { return null; } }
	public override string MountedGameObjectPath { get { return null; } }
	
}
