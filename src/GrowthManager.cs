/*
 * Applies growth to animals by turning a growth coefficient into a model level and a scale vector.
 * GrowAnimalGameObject sets the new growth on the object's pedigree and can save it. It then
 * rescales the object in place, or rebuilds it by name when the level changes or an update is
 * forced. Callers must keep using the returned object, because the one passed in may have been
 * destroyed.
 */
using System;

public class GrowthManager
{
	
	public  static float MINIMUM_GROWTH = 0.65f;
	public  static float MAXIMUM_GROWTH = 1.0f;

	// for smooth mesh transition
	public static float GROWTH_MODEL_SWITCH_LEVEL = 0.8f;
	public static int GROWTH_LEVEL_ADULT = 1;

	private const float lengthScaleCoeff = 0.0f;
	private const float widthScaleCoeff = 0.0f;

	public static float DefaultGrowthCoefficientForName(string name) {

		if (string.Equals (name, "Jumpy")) 
			return 1;

		if (string.Equals(name, "Gray")) 
			return 1;

		if (string.Equals(name, "Wolf")) 
			return 1;
		
		return 1;
	}
	

	
	/// <summary>
	/// Values below GROWTH_MODEL_SWITCH_LEVEL map to level 0 and all others to 1, e.g. 0.65 gives 0
	/// while 0.8 and 1.0 give 1.
	/// </summary>
	public static int GrowthLevel(float growthCoefficient) {
		
		if (growthCoefficient < GROWTH_MODEL_SWITCH_LEVEL) 
			return 0;
		
		return 1;
	}
	
	public static UnityEngine.Vector3 ModelScaleCoefficient(float growthCoefficient) {
		
		float lengthScale = growthCoefficient;
		float widthScale = growthCoefficient;
		
		// With both coefficients at 0.0 the adjustment adds nothing, so 0.7 yields (0.7, 0.7,
		// 0.7).
		if (growthCoefficient < 1.0f) {
			lengthScale = growthCoefficient - (1.0f - growthCoefficient) * lengthScaleCoeff;
			widthScale = growthCoefficient - (1.0f - growthCoefficient) * widthScaleCoeff;
		}
		
		// The vector order is width on x, raw growth on y and length on z.
		UnityEngine.Vector3 result = new UnityEngine.Vector3 (widthScale,growthCoefficient,lengthScale);
		
		return result;
	}

	public static UnityEngine.GameObject GrowAnimalGameObject(UnityEngine.GameObject gameObject, float previousGrowth, float newGrowth, bool forceMeshUpdate, bool savePedigree) {
		
		string name = gameObject.name;
		
		Pedigree pedigree = gameObject.GetComponent<AnimalInfoComponent>().pedigree;
		
		int previousLevel = GrowthLevel(previousGrowth);
		int newLevel = GrowthLevel(newGrowth);
		
		// choose what model is appropriate for Interpreting the growth == update the pedigree
		pedigree.growth = newGrowth;
		// Growth is written into the pedigree before saving, so the saved pedigree already holds
		// newGrowth.
		if (savePedigree) SpritePackages.SaveAnimalPedigree(pedigree, name);
		
		// Moving from 0.75 to 0.85 crosses 0.8 and changes the level from 0 to 1, so the mesh is
		// rebuilt; moving from 0.85 to 0.9 only rescales.
		if (newLevel != previousLevel || forceMeshUpdate) {
			
			UnityEngine.Debug.Log("GrowAnimalGameObject change mesh " + name + " " + previousLevel + " to " + newLevel);
			
			Animal animal = gameObject.GetComponent<AnimalBehavior>().animal;
			// Position and rotation are captured here because the object is destroyed below.
			UnityEngine.Vector3 position = gameObject.transform.position;
			UnityEngine.Quaternion rotation = gameObject.transform.rotation;
			
			// cannot update mesh with currently used reference hence need to destroy and recreate
			
			HerdFactory.herd.Remove(gameObject);
			AnimalFactory.DestroyAnimal(gameObject);
			
			gameObject = null;
			// The replacement is built from the same name, and this reference is what the method
			// returns.
			gameObject = HerdFactory.AddAnimal(name);
			
			gameObject.transform.position = position;
			gameObject.transform.rotation = rotation;
			
			AnimalBehavior animalBehavior = gameObject.GetComponent<AnimalBehavior>();
			// Reattaches the animal taken from the destroyed object so its state carries over to
			// the new one.
			animalBehavior.animal = animal;
		}
		else 
		{
			// Rescales using the pedigree, whose growth already holds newGrowth.
			AnimalFactory.ScaleAnimalGameObject(gameObject, pedigree);
		}
		
		return gameObject;
	}
}
