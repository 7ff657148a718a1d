/*
 * Abstract base for simulated animals: it holds shared tuning constants and per-frame movement and
 * goal state. It derives hunger, thirst, health, grazing reach and maturity from those fields and
 * from the Pedigree on the attached AnimalInfoComponent. Subclasses supply species speeds, bone
 * paths, food rules and the mount path, which the base reads through abstract members such as
 * MAX_SPEED and MountedGameObjectPath. CreateAnimalOfType picks the subclass from an AnimalTypes
 * value, and the constructor builds the Randomization and a SensoryInput bound to this instance.
 * The position helpers dereference gameObject, so it must be assigned before they are used.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public abstract class Animal
{
	// close enough for eating 
	public const float GRAZE_REACH_DISTANCE = 1;
	// fully eaten at this else
	public const float FULL_GRAZE_QUANTITY = 1000; 
	/// <summary>
	/// Together with FULL_GRAZE_QUANTITY this splits eatenFoodQuantity into three bands: below 1000
	/// the animal is hungry, from 1000 up to 3000 it is sated but CanEat is still true, and at 3000
	/// or more CanEat is false.
	/// </summary>
	public const float MAX_GRAZE_QUANTITY = 3000;
	
	/// <summary>
	/// IsInPositionToDrink needs the water depth to exceed this plus the per-animal
	/// RandomWaterDepthCoefficient, so the required depth varies between animals.
	/// </summary>
	public const float MIN_WATER_DEPTH_DETECTION = 0.05f;
	public const float FULL_WATER_DRINK_QUANTITY = 100.0f;
	/// <summary>
	/// Same banding for drunkWaterQuantity: below 100 thirsty, 100 up to 300 still able to drink,
	/// 300 or more CanDrink is false.
	/// </summary>
	public const float MAX_WATER_DRINK_QUANTITY = 300.0f;

	// how far away can we see the food (unit = terrain pieces, 1 piece = 0.5 meters)
	public const float MAX_FIND_FOOD_DISTANCE_HUNGRY = 50f;
	public const float MAX_FIND_FOOD_DISTANCE_NOT_HUNGRY = 20f;

	// how far away can we see the water (unit = terrain pieces, 1 piece = 0.5 meters)
	public const float MAX_FIND_DRINK_DISTANCE_HUNGRY = 100f;
	public const float MAX_FIND_DRINK_DISTANCE_NOT_HUNGRY = 20f;

	// reaction speeds
	public const float MAX_ROTATION_DEGREES_PER_SECOND = 360.0f;
	public const float ROTATION_SMOOTHING = 5.0f;
	
	public const float OBSTACLE_AHEAD_CHECK_DISTANCE = 12.0f;
	public const float OBSTACLE_AHEAD_CHECK_DISTANCE_CROSS_COUNTRY = 16.0f;

	public GameObject gameObject;

	public SensoryInput sensoryInput;
	public Randomization randomization;
	
	public FollowGoal followGoal = null;
	public RunAwayGoal runAwayGoal = null;
	public RouteGoal routeGoal = null;
	public MatingGoal matingGoal = null;
	public Goal currentGoal = null;
	public Goal previousGoal = null;
	public Goal longTermGoal = null;
	public AnimalAction currentAction = null;

	public float currentFrontBackRotationAngleDeg = 0;

	public bool backgroundAnimal = false;
	public bool barnBehaviourEnabled = false;
	public bool jumpOnCommandOnly = false;
	public bool jumpOnCommandImmediate = false;

	public float eatenFoodQuantity;
	public float drunkWaterQuantity;

	public Timing timing = new Timing();

	public ActionHistory history = new ActionHistory();

	/// <summary>
	/// smoothedSpeed is what IsStuck compares against the real velocity.
	/// </summary>
	public float currentSpeed = 0;
	public float smoothedSpeed = 0;
	public float prevSpeed = 0;
	public float acceleration = 0;
	public bool currentSpeedSetByPlayerOnly = false;
	public float lastSpeedSetByPlayer = 0;
	public float directionChangeDegreesPerSecond = 0;
	public float lookAngleDegrees = 0;
	public bool crossCountryJumps = false;
	public int damage = 0;
	public float headPosition = 1.0f;
	public bool wildlifeBehaviorEnabled = true;
	public Vector3 barnMandatoryPosition = Vector3.zero;
	public float activityCoefficient = 1.0f;
	public float idleSecondsAfterPlayerAction = 5.0f;
	public float dirtyQuantity = 0.5f;
	public float terrainOffset = -0.01f;
	public bool autoBehaviourCorrectionEnabled = true;
	public float concentrationCoefficient = 1.0f;

	public GameObject ChildFoal = null;
	
	public bool collectMotionData = false;
	public MotionDataCollection motionDataCollection = new MotionDataCollection();

	public TerrainSensoryData terrainSensoryData;
	/// <summary>
	/// Measured movement, compared with smoothedSpeed in IsStuck.
	/// </summary>
	public Vector3 velocity = Vector3.zero;

	public Animal()
	{
		randomization = new Randomization();
		sensoryInput = new SensoryInput(this);
	}
	
	/// <summary>
	/// A gait is enabled when the species' MAX_SPEED is above the next lower gait's cap: Horse (50
	/// &gt; 20) can gallop, while Human, whose trot, canter and maximum are all 30, can neither
	/// canter nor gallop.
	/// </summary>
	public bool GALLOP_ENABLED {
		get { return MAX_SPEED > MAX_CANTER_SPEED; }
	}
	
	public bool CANTER_ENABLED {
		get { return MAX_SPEED > MAX_TROT_SPEED; }
	}
	
	public Pedigree GetPedigree()
	{
		if(gameObject != null) {
			AnimalInfoComponent info = gameObject.GetComponent<AnimalInfoComponent>();
			if(info != null) {
				return info.pedigree;
			}
		}
		return null;
	}

	public int Health {
		get {
			// Maps damage onto a 0..100 health value: damage 30 gives 70, damage 100 or more gives
			// 0.
			return damage >= 100 ? 0 : 100 - damage;
		}
	}

	public bool IsHungry {
		get { return eatenFoodQuantity < FULL_GRAZE_QUANTITY; }
	}

	public bool CanEat {
		get { return eatenFoodQuantity < MAX_GRAZE_QUANTITY; }
	}

	public bool IsThirsty {
		get { return drunkWaterQuantity < FULL_WATER_DRINK_QUANTITY; }
	}
	
	public bool CanDrink {
		get { return drunkWaterQuantity < MAX_WATER_DRINK_QUANTITY; }
	}

	public bool IsJumpInProgress {
		get { return currentAction != null && currentAction.Type == ActionTypes.Jumping; }
	}
	
	/// <summary>
	/// Reach ahead grows as y nears 1.3 and shrinks on both sides: y = 1.3 gives 1.2 + 1.3 / 1.5 ≈
	/// 2.07 ahead, y = 0 or y = 2.6 gives 1.2, and y outside 0..2.6 gives less than 1.2.
	/// </summary>
	public Vector3 GrazePositionAtY(float y) {
		float anteriorHeight = 1.3f;
		Vector3 pos = gameObject.transform.position + Forward * (1.2f + (anteriorHeight - Mathf.Abs(y - anteriorHeight)) / (float) 1.5);
		pos = pos + Vector3.up * y;
		return pos;
	}

	public Vector3 GetGrazePosition() {
		// Fixed point 1.2 ahead at the animal's own height; IsInPositionToGraze measures food
		// distance from here.
		Vector3 p = gameObject.transform.position + Forward * 1.2f;
		return p;
	}

	// 2D comparison for x and z
	public bool IsInPositionToGraze(GameObject foodGameObject) {
		if(foodGameObject == null) {
			return false;
		}
		// Height is ignored so food on uneven ground still counts: food 0.8 away horizontally from
		// the graze point is in reach, food 1.1 away is not.
		Vector3 grazePosition = GetGrazePosition();
		Vector2 pos2D = new Vector2(foodGameObject.transform.position.x, foodGameObject.transform.position.z);
		Vector2 graze2D = new Vector2(grazePosition.x, grazePosition.z);
		float horzDist = Vector2.Distance(pos2D, graze2D);
		return horzDist <= GRAZE_REACH_DISTANCE;
	}

	public bool IsInPositionToDrink(GameObject drinkGameObject) {
		if(drinkGameObject == null) {
			return false;
		}
		// The drink object itself is only null-checked; whether the animal can drink depends on
		// the sensed water under it.
		bool inPosition = terrainSensoryData.IsInsideWater && terrainSensoryData.WaterDepth > MIN_WATER_DEPTH_DETECTION + randomization.RandomWaterDepthCoefficient;
		return inPosition;
	}
	
	public float OneDrinkQuantity {
		get { 
			// Three such amounts add up to 105, which passes FULL_WATER_DRINK_QUANTITY of 100.
			return 35.0f;
		}
	}

	public bool IsStuck {
		get {
			// Stuck when actual speed, scaled by 3.6, is under half of smoothedSpeed: velocity
			// magnitude 2 gives 7.2, so the animal is stuck once smoothedSpeed exceeds 14.4.
			return velocity.magnitude * 3.6 < smoothedSpeed * 0.5;
		}
	}
	
	public Vector3 GetPosition () {
		return gameObject.transform.position;
	}

	public Vector3 Forward
	{
		get
		{
			return gameObject.transform.TransformDirection(Vector3.forward);
		}	
	}

	public Vector3 ForwardCorrectedWithTurnDirection
	{
		get
		{
			Vector3 fwd = this.Forward;
			// Leans the forward vector into the current turn by an eighth of the turn rate:
			// turning at 80 degrees per second rotates it 10 degrees about the vertical axis.
			Vector3 corrected = Quaternion.Euler(0, this.directionChangeDegreesPerSecond / 8.0f, 0) * fwd;
			return corrected;
		}	
	}
	
	public string Name {
		get { return gameObject.name; }
	}

	public static bool IsAnimalTag(string tag) {
		// Case-sensitive match against the AnimalTypes names, so "horse" does not match "Horse".
		string[] validTags = Enum.GetNames(typeof(AnimalTypes));
		foreach (string aTag in validTags) {
			if (string.Equals(tag, aTag)) {
				return true;
			}
		}
		return false;
	}

	public static bool IsAnimal(GameObject obj) {
		// Climbs to the hierarchy root first, so a bone or child object counts as an animal when
		// its root carries an animal tag.
		Transform transform = obj.transform;
		while (transform.parent != null) {
			transform = transform.parent;
		}
		
		string[] validTags = Enum.GetNames(typeof(AnimalTypes));
		foreach (string aTag in validTags) {
			if (string.Equals(transform.tag, aTag)) {
				return true;
			}
		}
		return false;
	}

	
	public bool IsAdult {
		get {
			// Reads the pedigree through GetPedigree, so it relies on an AnimalInfoComponent with
			// a pedigree being attached.
			return GrowthManager.GrowthLevel(GetPedigree().growth) == GrowthManager.GROWTH_LEVEL_ADULT; 
		}
	}
	
	public bool IsAdultFemale {
		get {
			return IsAdult && GetPedigree().gender == Gender.Female;
		}
	}
	
	public bool IsAdultMale {
		get {
			return IsAdult && GetPedigree().gender == Gender.Male;
		}
	}
	
	public bool IsBreedingMature {
		get {
			// Needs growth at 1 or more and age at least the species' BreedingMatureAge, which is
			// 3.5 for Horse and 18 for Human.
			return GetPedigree().growth >= 1f && GetPedigree().age >= BreedingMatureAge;
		}
	}
	
	public bool IsPregnant {
		get {
			return GetPedigree().pregnancy != null;
		}
	}

	public Transform GetGroomingBodyPart(string name) {
		// Searches the whole hierarchy by name, as given in GroomingBodyPartNames.
		return GameObjectUtils.SearchHierarchy(gameObject.transform, name);
	}
	
	public GameObject MountedGameObject
	{
		get {
			string path = MountedGameObjectPath;
			// A null or empty path means the species has no mount point, and the animal is
			// reported as not mounted.
			if(String.IsNullOrEmpty(path)) {
				return null;
			}
			Transform mountedTransform = gameObject.transform.Find(path);
			if(mountedTransform == null)
			{
				return null;
			}
			return mountedTransform.gameObject;
		}
	}
	
	public bool IsMounted {
		get {
			return MountedGameObject != null;
		}
	}
	
	public float BodyLength {
		get {
			// Twice the local z scale: a z scale of 1.1 gives a body length of 2.2.
			return 2f * gameObject.transform.localScale.z;
		}
	}

	public static Animal CreateAnimalOfType(AnimalTypes type) {
		Animal animal = null;
		switch(type) {
		case AnimalTypes.Wolf:
			animal = new Wolf();
			break;
		case AnimalTypes.Human:
			animal = new Human();
			break;
		// Every type other than Wolf and Human, including Horse itself, yields a Horse.
		default:
			animal = new Horse();
			break;
		}
		
		return animal;
	}
	
	// Parameters with suggested values for Horse;
	
	public abstract AnimalTypes Type { get; }
	
	// in m/sec, speed when conductor can be "idle" only, and properties like
	// FromPrevSpeed do not make sense (not enough time left)
	public abstract float IDLE_SPEED_THRESHOLD { get; }
	
	// these numbers are in meters per seconds

	public abstract float MAX_WALK_SPEED { get; }
	public abstract float MAX_TROT_SPEED { get; }
	public abstract float MAX_CANTER_SPEED { get; }
	
	// galloping
	public abstract float MAX_GALLOP_SPEED { get; }
	
	// maximum possible speed
	public abstract float MAX_SPEED { get; }
	
	// smoothing of speed change between updates (simulated acceleration)
	public abstract float SPEED_SMOOTHING_ACCELERATE { get; }
	public abstract float SPEED_SMOOTHING_DECELERATE { get; }
	
	// should speed immediately if following other animal and its speed is greater
	// than this
	public abstract float FOLLOW_IMMEDIATELY_MIN_SPEED { get; }
	
	/// <summary>
	/// Subclasses decide which food types the animal can eat.
	/// </summary>
	public abstract bool CanEatFoodType(FoodItemTypes foodType);
	
	public abstract float BreedingMatureAge { get; }
	
	// should be set for each animal
	public abstract string HeadBonesPath { get; }
	public abstract string TailBonesPath { get; }
	public abstract string ChestBonesPath { get; }
	
	public abstract List<string> GroomingBodyPartNames { get; }
	
	/// <summary>
	/// Path relative to gameObject.transform used by MountedGameObject; null or empty means nothing
	/// is mounted.
	/// </summary>
	public abstract string MountedGameObjectPath { get; }
}
