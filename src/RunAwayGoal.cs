using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A class of goals leads a horse from one position to another
/// avoiding other animals, trying to get to the destination before
/// the rider's horse does.
/// </summary>
/// 
public class RunAwayGoal : Goal
{
	public const float DEFAULT_MIN_DISTANCE = 15.0f;
	public const float FOOD_AND_DRINK_SEARCH_PADDING = 5.0f;

	public List<GameObject> gameObjects = null;
	public float minDistance = DEFAULT_MIN_DISTANCE;
	public float sideOffset = 0.0f;
	/// <summary>
	/// Random value in [0,1] picked when the goal is created, so animals fleeing together do not
	/// all react on the same frame.
	/// </summary>
	public float delay = UnityEngine.Random.value;

	public RunAwayGoal (List<GameObject> gameObjectsToRunAwayFrom)
	{
		this.gameObjects = gameObjectsToRunAwayFrom;
	}

	public override int Priority {
		get {
			return 120;
		}
	}

	public override bool IsCritical {
		get {
			return false;
		}
	}

	// There is no limit because the animals that chase us are moving, so
	// we would spot them, by vision senses the chase must leastwise be
	// stopped manually.
	public override float MaximumDurationSeconds {
		get {
			return float.MaxValue;
		}
	}
	
	// There is no limit because the animals that chase us are moving, so
	// we would spot them, by vision senses the chase must leastwise be
	// stopped manually.
	public override int MaximumNumberOfActionsAllowed {
		get {
			return int.MaxValue;
		}
	}

	private List<string> gameObjectNames {

		get {
			List<string> animalNames = new List<string> ();
			// Throws if the list is null; the constructor stores whatever list it is given.
			foreach (GameObject animalGameObject in gameObjects) {
				animalNames.Add (animalGameObject.name);
			}
			return animalNames;
		}

	}

	/// <summary>
	/// Determines if is inside run away area regardless of direction
	/// </summary>
	/// <returns><c>true</c> if is inside run away area the specified point; otherwise, <c>false</c>.</returns>
	/// <param name="point">Point.</param>
	public bool IsInsideRunAwayArea(Vector3 point)
	{
		// Every listed object is checked, and the first one within range ends the check; an empty
		// list means never inside.
		foreach (GameObject gameObject in gameObjects) {

			float distance = Vector3.Distance(point, gameObject.transform.position);
			
			// The area is enlarged by the padding, e.g. 15 + 5 = 20 metres with the default
			// minimum distance.
			if (distance < minDistance + FOOD_AND_DRINK_SEARCH_PADDING)
			{
				return true;
			}
		}

		return false;
	}

	public override string ToString ()
	{
		string animalsToRunAwayFromString = string.Empty;
		foreach (string animalName in gameObjectNames) {
			animalsToRunAwayFromString += animalName + " ";
		}
		return string.Format ("[RunAwayGoal animalsToRunAwayFrom=[{0}] animalToRunAwayFromDistanceX={1}]",
		                       animalsToRunAwayFromString, minDistance);
	}
}
