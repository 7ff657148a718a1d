using UnityEngine;
using System;
using System.Collections.Generic;
using EpPathFinding.cs;

public class SensoryInput {
	public Animal animal;
	public List<GameObject> herd; // other horses in the herd are included in this
	public List<GameObject> foodItems; // this may be null

	public SensoryInput(Animal parent) {
	   this.animal = parent;

	}

	public static List<string> TAGS_TO_IGNORE = new List<string> {"Terrain", "Floor", "Water", "Fence", "Decoration", "Brush"};

	private static bool Ignore(string tag) {
		if (String.IsNullOrEmpty(tag)) {
			return false;
		}
		if (TAGS_TO_IGNORE.Contains(tag)) {
			return true;
		}
		return false;
	}

	public RaycastHit[] CapsuleCast(Vector3 direction, float distance) {
		List<RaycastHit> hits = new List<RaycastHit>();

		// With crossCountryJumps the capsule starts 1 below the position and is 4 tall, otherwise
		// it starts 0.1 above and is 2 tall.
		Vector3 bottom = animal.gameObject.transform.position + (animal.crossCountryJumps? -Vector3.up * 1 : Vector3.up * 0.1f);
		float height = animal.crossCountryJumps? 4 : 2;
		Vector3 top = bottom + Vector3.up * height;
		
		RaycastHit[] capsuleHits = Physics.CapsuleCastAll(bottom, top, 0.4f, direction, distance);
		
		foreach (RaycastHit hit in capsuleHits) {
			if (Ignore (hit.collider.gameObject.tag)) {
				continue;
			}
			if (hit.collider.gameObject == animal.gameObject) {
				continue;
			}
			// A hit on a child collider of this animal resolves to the animal itself and is
			// skipped along with direct hits.
			if (GameObjectUtils.gameObjectFromHit(hit) == animal.gameObject) {
				continue;
			}
			hits.Add (hit);
		}
		return hits.ToArray();
	}

	public ObstacleCheckInfo CheckForObstacleAhead(float fromDistance, float distance) {
		return CheckForObstacleAhead (fromDistance, distance, true);
	}

	// fromDistance means how far away we should check from where we currently are.
	public ObstacleCheckInfo CheckForObstacleAhead(float fromDistance, float distance, bool determineObstacleSize) {

		RaycastHit[] hits = CapsuleCast(animal.ForwardCorrectedWithTurnDirection, distance);

		if (hits.Length == 0) {
			return null;
		}

		// A default RaycastHit has a null collider, which marks "nothing chosen yet"; the first
		// hit at or beyond fromDistance always replaces it.
		RaycastHit closestHit = new RaycastHit ();

		foreach (RaycastHit hit in hits) {
			// The cast always starts at the animal, so hits nearer than fromDistance are dropped
			// here rather than by moving the capsule forward.
			if (hit.distance < fromDistance) {
				continue;
			}
			if (Ignore (hit.collider.gameObject.tag)) {
				continue;
			}
			if (GameObjectUtils.gameObjectFromHit(hit) == animal.gameObject) {
				continue;
			}
			if (closestHit.collider == null) {
				closestHit = hit;
			}
			if (closestHit.distance > hit.distance) {
				closestHit = hit;
			}
		}
		if (closestHit.collider == null) {
			return null;
		} else {
			ObstacleCheckInfo result = new ObstacleCheckInfo ();
			result.gameObject = closestHit.collider.gameObject;
			result.hit = closestHit;

			if (determineObstacleSize) {
				result.obstacleSize = DetermineObstacleWidthAndHeight (result.gameObject);
			}
			// Reported distance is measured from 1.2 units ahead of the cast origin, so a hit at
			// 3.0 gives 1.8; it can be negative for very close hits.
			result.distance = closestHit.distance - 1.2f;
			return result;
		}
	}

	// hacky, but working
	public float DistanceToGameObjectAhead(GameObject gameObject, float maxDistance) {
		RaycastHit[] hits = CapsuleCast (animal.ForwardCorrectedWithTurnDirection, maxDistance);
		float minDistance = float.MaxValue;
		foreach (RaycastHit hit in hits) {
			if (hit.collider.gameObject == gameObject) {
				// Uses the same 1.2 offset as CheckForObstacleAhead so both distances compare
				// directly; returns float.MaxValue when the object is not hit at all.
				if (minDistance > hit.distance - 1.2f) {
				   minDistance = hit.distance - 1.2f;
				}
			}
		}
		return minDistance;
	}

	// in radians
	public float angleToPointAhead(Vector3 point, bool useGrazePosition = false) {
		float distance;
		return angleToPointAhead (point, out distance, useGrazePosition);
	}

	// in radians
	public float angleToPointAhead(Vector3 targetPoint, out float distance, bool useGrazePosition) {

		Vector3 position = useGrazePosition ? animal.GetGrazePosition () : animal.gameObject.transform.position;

		// The target is flattened to the animal's height so the distance is horizontal only.
		Vector3 point = new Vector3 (targetPoint.x, position.y, targetPoint.z);

		distance = Vector3.Distance (position, point);
		
		Vector3 forward = animal.ForwardCorrectedWithTurnDirection;

		Vector3 forwardTo = point - position;
		
		// this was the big fix - interesting that up was previously close enough to point to be inaccurate
		forward.y = 0f;
		forwardTo.y = 0f;
		
		float angle = Vector3.Angle(forwardTo, forward);
		
		// The cross product's y sign gives the side, so the result is signed: non-negative cross y
		// yields a negative angle. Vector3.Angle returns degrees, range -180 to 180.
		if (Vector3.Cross (forwardTo, forward).y >= 0) {
			angle = -angle;
		}
		return angle; // angle over 90 means it's in opposite direction to us - far left or right
	}

	public GameObject FindNearestAnimal(Vector3 position) {
		GameObject nearestAnimal = null;
		float distanceToNearestAnimal = float.MaxValue;

		foreach (GameObject otherGameObject in herd) {
			if (otherGameObject == animal.gameObject) // don't ever try to avoid self
				continue;

			float distance = Vector3.Distance (animal.gameObject.transform.position, otherGameObject.transform.position);
			if (distance < distanceToNearestAnimal) {
				nearestAnimal = otherGameObject;
				distanceToNearestAnimal = distance;
			}
		}
		return nearestAnimal;
	}

	public List<GameObject> FindObjects(Vector3 position, float radius) {
		List<GameObject> result = new List<GameObject> ();

		Collider[] colliders = Physics.OverlapSphere(position, radius);

		foreach (Collider collider in colliders) {
			if (Ignore(collider.gameObject.tag)) {
				continue;
			}
			if (GameObjectUtils.gameObjectFromChild(collider.gameObject.transform) == animal.gameObject) {
				continue;
			}
			// Colliders on this animal or its children never appear in the result.
			if (collider.gameObject != animal.gameObject) {
				result.Add(collider.gameObject);
			}
		}
		return result;
	}

	public TerrainSensoryData CollectSensoryData() {
		return new TerrainSensoryData (animal);
	}

	public bool CanGoToPoint(Vector3 position) {
		List<GameObject> objects = FindObjects (position, 0.4f);
		foreach (GameObject obj in objects) {
			if (Ignore (obj.tag)) {
				continue;
			} else if (obj.tag == Enum.GetName (typeof(AnimalTypes), AnimalTypes.Human)) {
				continue;
			} else if (! String.Equals ("Food", obj.tag)) {
				// VolumeOfGameObject returns a bounds diagonal, not a volume; anything without a
				// MeshFilter counts as 0 and never blocks.
				if (VolumeOfGameObject (obj) > (float)0.2)
				   return false;
			}
		}
		return true;
	}

	public float VolumeOfGameObject(GameObject gameObject) {
		MeshFilter meshFilter = gameObject.GetComponent<MeshFilter> ();
		if (meshFilter != null) {
			// Accessing meshFilter.mesh gives this object its own mesh instance in Unity.
			float result = meshFilter.mesh.bounds.size.magnitude;
			return result;
		}
		return 0f;
	}

	public bool IsHorseGrazingAtPosition(Vector3 position) {
		foreach (GameObject otherGameObject in herd) {
			if (otherGameObject == animal.gameObject) // don't ever try to avoid self
				continue;
			AnimalBehavior animalBehavior = (AnimalBehavior)otherGameObject.GetComponent("AnimalBehavior");
			if (animalBehavior.animal.Type != AnimalTypes.Horse)
				continue;
			float distance = Vector3.Distance (position, animalBehavior.animal.GetGrazePosition());
			// A horse whose graze position is within 8 units counts as occupying the spot.
			if (distance <= 8) {
				return true;
			}
		}
		return false;
	}
		
	// will return null if it cannot be found
	public GameObject FindNearestFoodGameObject(Vector3 bestPosition, float maxDistance) {

		// Searches from strictest to loosest: free and full, free only, full only, then any
		// reachable food, so a nearer taken or partial item loses to a farther free full one.
		GameObject result = findNearestFoodGameObject (bestPosition, maxDistance, true, true);
		if (result != null) {
			return result;
		}
		result = findNearestFoodGameObject (bestPosition, maxDistance, true, false);
		if (result != null) {
			return result;
		}
		result = findNearestFoodGameObject (bestPosition, maxDistance, false, true);
		if (result != null) {
			return result;
		}
		result = findNearestFoodGameObject (bestPosition, maxDistance, false, false);
		return result;
	}

	// will return null if it cannot be found
	private GameObject findNearestFoodGameObject(Vector3 bestPosition, float maxDistance, bool freeOnly, bool fullOnly) {
		GameObject result = null;
		float minDistance = float.MaxValue;
		if (this.foodItems == null) {
		    return result;	
		}
		foreach (GameObject foodObject in foodItems) {

			FoodItem foodItem = (FoodItem)foodObject.GetComponent ("FoodItem");

			// skip it if it's the wrong type
			if (foodItem != null && animal.CanEatFoodType (foodItem.type) && foodItem.quantity > 0f) {
				float distance = Vector3.Distance (bestPosition, foodObject.transform.position);
				if (distance < minDistance && distance <= maxDistance) {
					
					// These filters run only for a candidate nearer than the current best, so
					// skipping never loses a better item.
					if (freeOnly && this.IsHorseGrazingAtPosition (foodObject.transform.position)) {
						continue;						
					}

					if (fullOnly && foodItem.quantity < 100f) {
						continue;
					}
					
					// it's too inaccurate to be close and not ahead (cartesian distance doesn't match the n-dimensional distance needed to get there)
					if (distance < 4 && Mathf.Abs (DirectionUtils.DirectionAngleDegrees(animal, foodObject.transform.position)) > 60) {
						continue;
					}
					if (!CanGoDirectlyToPointFast (foodObject.transform.position, 4)) {
						continue;
					}

					result = foodObject;
					minDistance = distance;
				}
			}
		}
		return result;
	}

	public bool CanGoDirectlyToPointFast(Vector3 targetPosition, float minDistanceFromHorseToCheck) {
		bool result = false;
		Vector3 origin = animal.GetPosition () + Vector3.up * 1;
		Vector3 direction = targetPosition - origin;
		float distance = direction.magnitude;
		// Targets within minDistanceFromHorseToCheck are always reported reachable; beyond it,
		// only the first (minDistance - 0.5) units are tested, e.g. 3.5 units for 4.
		if (distance > minDistanceFromHorseToCheck) {
			RaycastHit[] hits = Physics.RaycastAll (origin, direction.normalized, minDistanceFromHorseToCheck - 0.5f);
			// Does the ray intersect any objects excluding the horse at that position?
			foreach (RaycastHit hit in hits) {
				// Only Border, Door and Barn block; every other hit is ignored.
				if (hit.collider.gameObject.tag == "Border" || hit.collider.gameObject.tag == "Door" || hit.collider.gameObject.tag == "Barn") {
					result = true;
					break;
				}
			}
		}
		return !result;
	}

	public GameObject FindNearestDrinkGameObject(Vector3 position, float maxDistance) {
		GameObject[] gameObjects = GameObject.FindGameObjectsWithTag ("Water");

		GameObject result = null;
		float minDistance = float.MaxValue;
		foreach (GameObject gameObject in gameObjects) {
			if (!CanGoDirectlyToPointFast (gameObject.transform.position, 4)) {
			   continue;
			}

			float distance = Vector3.Distance (position, gameObject.transform.position);
			// Strict comparison: water exactly at maxDistance is not returned.
			if (distance < maxDistance && distance < minDistance) {
				minDistance = distance;
				result = gameObject;
			}
		}
		return result;
	}

	public DirectionChange determineRoundObstacleAngle(float allowedDistance) {
		
		Vector3 forward = animal.ForwardCorrectedWithTurnDirection;

		// Candidate headings fan out in 12 degree steps alternating sides, 12, -12, 24, -24 and so
		// on up to 168.
		int angle = 12;
		bool hasReturnedFirstFreeAngle = true;
		for (int outerFromAngle = angle; outerFromAngle < 180; outerFromAngle += angle) {
			for (int turnDirection = -1; turnDirection <= 1; turnDirection += 2) {
					float fromAngle = outerFromAngle * -turnDirection;
					Vector3 direction = Quaternion.Euler(0, fromAngle, 0) * forward;
					RaycastHit[] hits = CapsuleCast(direction, allowedDistance);
					if (hits.Length == 0) {
						// The first clear heading is deliberately passed over and the second clear
						// one returned; null if fewer than two are clear.
						if (hasReturnedFirstFreeAngle) {
							hasReturnedFirstFreeAngle = false;
						} else {
							// we haven't returned this angle yet
							return new DirectionChange(forward, direction, fromAngle);
						}
					}
			}
		}
		return null;
	}

	public DirectionChange determineRoundObstacleAngle(float allowedDistance, Vector3 preferredDirection) {
		
		Vector3 forward = animal.ForwardCorrectedWithTurnDirection;
		
		int angle = 12;
		bool hasReturnedFirstFreeAngle = true;
		for (int outerFromAngle = angle; outerFromAngle < 180; outerFromAngle += angle) {
			for (int turnDirection = -1; turnDirection <= 1; turnDirection += 2) {
				float fromAngle = outerFromAngle * -turnDirection;
				Vector3 direction = Quaternion.Euler(0, fromAngle, 0) * forward;
				RaycastHit[] hits = CapsuleCast(direction, allowedDistance);
				if (hits.Length == 0) {
					if (hasReturnedFirstFreeAngle) {
						hasReturnedFirstFreeAngle = false;
					} else if ((preferredDirection == Vector3.left && fromAngle > 0) || (preferredDirection == Vector3.right && fromAngle < 0)) {
						// we have indeed returned another free angle in the correct angle
						return new DirectionChange(forward, direction, fromAngle);
					}
				}
			}
		}
		return null;
	}

	public ObstacleSize DetermineObstacleWidthAndHeight(GameObject obstacleGameObject) {

		float distance = Vector3.Distance(animal.GetGrazePosition(), obstacleGameObject.transform.position);
		Vector3 direction = obstacleGameObject.transform.position - animal.GetGrazePosition();
		direction.y = 0;
		float obstacleTerrainHeight = TerrainSensoryData.SampleHeight (obstacleGameObject.transform.position);
		Vector3 obstacleTerrainPosition = new Vector3(animal.GetGrazePosition().x, obstacleTerrainHeight, animal.GetGrazePosition().z);

		// Defaults stand when the obstacle is hit at every tested height: height 2.5 and length
		// 100.
		ObstacleSize result = new ObstacleSize (2.5f, 100f);

		Collider firstCollider = null;
		Collider lastCollider = null;
		// Heights step by 0.1 from 0.07; the first height with no hit ends the scan and sets the
		// height 0.05 below it, e.g. first clear at 0.47 gives 0.42.
		for (float height = 0.07f; height < 2.5f; height += 0.1f) {
			List<RaycastHit> hits = new List<RaycastHit> ();

			// attach the bottom of the capsule to the terrain - exactly at the point we've got to
			Vector3 positionAtHeight = obstacleTerrainPosition + Vector3.up * (height + 0.1f);
			
			Vector3 capsuleBottom = positionAtHeight;
			Vector3 capsuleTop = capsuleBottom + Vector3.up * 2;
			float capsuleRadius = 0.1f;
			RaycastHit[] capsuleHits = Physics.CapsuleCastAll(capsuleBottom, capsuleTop, capsuleRadius, direction, distance + 4.7f);
			foreach (RaycastHit hit in capsuleHits) {
				if (hit.collider.gameObject == animal.gameObject) {
					continue;
				}
				if (GameObjectUtils.gameObjectFromHit(hit) == animal.gameObject) {
					continue;
				}
			
				if (Ignore (hit.collider.gameObject.tag)) {
					continue;
				}
				hits.Add (hit);
			}
			foreach (RaycastHit hit in hits) {
				// we may have many, many colliders of a single object, and they may not indicate
				// the entire width (e.g. one collider is at an angle from us)
				// as such, we should test for each collider the distance between firstCollider and lastCollider
				if (firstCollider == null) {
					firstCollider = hit.collider;
				}
				if (lastCollider == null) {
					lastCollider = hit.collider;
				}
				
				// firstCollider and lastCollider carry over across height steps, so the extent
				// covers all heights scanned.
				float distanceFromColliderToStart = Distance2D (firstCollider.transform.position, obstacleTerrainPosition); // we're hacking terrain position with animal.GetGrazePosition() ... urgh!!!
				float distanceToCollider = Distance2D (lastCollider.transform.position, obstacleTerrainPosition);
				Collider hitCollider = hit.collider;
				float distanceFromColliderToOrigin = Distance2D (hitCollider.transform.position, obstacleTerrainPosition);
				
				// we will leave it open for another closer hit worked out in a previous iteration to be considered the real "start"
				// we add a little bit of a bleed in because we don't really know which collider was hit
				// e.g. the date palm trees have four colliders, and the resulting hit position is somewhere between them
				if (distanceFromColliderToOrigin < distanceFromColliderToStart + 0.05f) {
					firstCollider = hitCollider;
				}
				
				if (distanceFromColliderToOrigin > distanceToCollider - 0.05f) {
					lastCollider = hitCollider;
				}
			}
			if (hits.Count == 0) {
				result.height = height - 0.05f;
				result.frontHeight = result.height;
				result.endHeight = result.height;
				break;
			}
		}


		{
			if (lastCollider != null && firstCollider != null) {
				// Length is rounded to two decimals, e.g. 1.236 becomes 1.24.
				result.length = Mathf.RoundToInt(100f * Distance2D(lastCollider.transform.position, firstCollider.transform.position))/100f;
				// Sometimes, our horse fits between a gap in the 'obstacle' so we should not allow that
				float smallestSizeOfTheObstacle = Mathf.RoundToInt(100f * Mathf.Min (new float[] {firstCollider.bounds.size.x, firstCollider.bounds.size.y, firstCollider.bounds.size.z}))/100f;
				// A span shorter than the first collider's smallest bounds side is raised to that
				// side.
				if (result.length < smallestSizeOfTheObstacle) {
					result.length = smallestSizeOfTheObstacle;
					// a sanity check, the roller is often too small at most 0.26f so we have to be able to lift the horse
					if (Mathf.Abs(smallestSizeOfTheObstacle - 0.26f) < 0.05f) {
						result.height += 0.1f;
					}
				}

				result.frontHeight = firstCollider.transform.position.y - TerrainSensoryData.SampleHeight(firstCollider.transform.position);
				result.endHeight = lastCollider.transform.position.y - TerrainSensoryData.SampleHeight(lastCollider.transform.position);
			}
			// this is hacky, clearly something wrong with the above logic, but it will work for now
			if (result.length < 0.12f) {
				result.length = 0.12f;
			}

			return result;
		}
	}

	// Basically capsule cast from animal's grazing position to the targetPoint.
	// If any object appears in between, then the horse cannot go directly to the target point.
	// Just used to determine if we can get, safely, to food etc or whether we need to explore around.
	public bool CanGoDirectlyToPoint(Vector3 targetPoint) {
		bool canGoDirectlyToPoint = true;

		float distance = Vector3.Distance(animal.GetGrazePosition(), targetPoint);

		// the distance from the grazeposition (the closest point on the circumference of the horse to the ground) + 0.5f
		// is a slightly flawed method because not all food has it's centre directly in the middle - e.g. oil drum or hay bale
		// therefore, these items can only really serve as goals
		RaycastHit[] hits = CapsuleCast((targetPoint - animal.GetGrazePosition()).normalized, distance + 0.5f);

		List<String> tags = new List<String>();
		tags.Add("Barn");
		tags.Add("Border");
		tags.Add("Door");

		foreach (RaycastHit hit in hits) {
			string tag = hit.collider.gameObject.tag;
			if (!String.IsNullOrEmpty(tag) && tags.Contains(tag)) {
				canGoDirectlyToPoint = false;				
			}

			// Checks both the hit collider and the object resolved from it, so a blocking tag on
			// either level counts.
			tag = GameObjectUtils.gameObjectFromHit(hit).tag;
			if (!String.IsNullOrEmpty(tag) && tags.Contains(tag)) {
				canGoDirectlyToPoint = false;				
			}
		}

		return canGoDirectlyToPoint;
	}
		
	// Must only be called from within a co-routine in AnimalBehavior so
	// we don't really have to be super quick, as long as we don't return a value?
	public List<Vector3> findRouteToPoint(Vector3 targetPoint) {
		List<Vector3> resultPath = null;
		resultPath = this.findRouteToPoint (targetPoint, 1f);
		// Retries with smaller radii, 1, 0.85, then 0.5, so narrower gaps are tried only when
		// wider clearance fails; the last result may be empty.
		if (resultPath.Count > 0) {
			return resultPath;
		}
		resultPath = this.findRouteToPoint (targetPoint, 0.85f);
		if (resultPath.Count > 0) {
			return resultPath;
		}
		return this.findRouteToPoint (targetPoint, 0.5f);
	}

	// returned value is List<Vector3> (Waypoints)
	public List<Vector3> findRouteToPoint(Vector3 targetPoint, float horseRadius) {

		Debug.Log ("findRouteToPoint " + targetPoint + " horseRadius = " + horseRadius);

		List<Vector3> result = new List<Vector3> ();

		float distance = Vector3.Distance(animal.GetGrazePosition(), targetPoint);

		// Make a grid that is an intelligent size
		// Each values in the double-int array says whether the square is free or not (bool[][])
		// and is square shaped.
		// Let's add another 50% space around both the horse and the food to be able to go round.

		Vector3 middlePoint = Vector3.Lerp (animal.GetPosition (), targetPoint, 0.5f);

		// Grid side is 1.5 times the distance, at least 4 and rounded up to even, e.g. distance 5
		// gives 7.5, ceil 8.
		int gridSize = Mathf.CeilToInt (distance * 1.5f);
		if (gridSize < 4) {
			gridSize = 4;
		}
		// ensure the size is even
		if (gridSize % 2 == 1 ) {
			gridSize++;
		}

		// The grid is centred on the midpoint of the animal's position and the target, while the
		// start cell uses the graze position.
		Vector3 topLeftCornerOfGrid = new Vector3 (middlePoint.x - gridSize / 2, middlePoint.y, middlePoint.z - gridSize / 2);

		Debug.Log (animal.Name + " grid size = "+gridSize);

		int accuracy = 2;
		// Two cells per unit, so an 8 unit grid has 16 by 16 cells.
		StaticGrid grid = new StaticGrid(gridSize * accuracy, gridSize * accuracy, null);
		grid.originX = topLeftCornerOfGrid.x;
		grid.originZ = topLeftCornerOfGrid.z;
		grid.scale = accuracy;
		grid.horseRadius = horseRadius;
		grid.gameObjectToIgnore = animal.gameObject;

		// World coordinates map to cells by offset from the corner times scale, e.g. 3.26 units
		// gives cell round(6.52) = 7.
		GridPos gpStart = new GridPos(Mathf.RoundToInt((animal.GetGrazePosition().x - topLeftCornerOfGrid.x) * grid.scale), Mathf.RoundToInt((animal.GetGrazePosition().z - topLeftCornerOfGrid.z) * grid.scale));
		GridPos gpEnd = new GridPos(Mathf.RoundToInt((targetPoint.x - topLeftCornerOfGrid.x) * grid.scale), Mathf.RoundToInt((targetPoint.z - topLeftCornerOfGrid.z) * grid.scale));

		JumpPointParam jpParam = new JumpPointParam (grid, gpStart, gpEnd, false, false, false, HeuristicMode.EUCLIDEAN);
		List<GridPos> pathPositions = JumpPointFinder.FindPath (jpParam);

		foreach (GridPos pathPosition in pathPositions) {
			// Cells convert back by dividing by scale, and waypoints are lifted by 0.05.
			result.Add(new Vector3(topLeftCornerOfGrid.x + (float)pathPosition.x/(float)grid.scale, pathPosition.y, topLeftCornerOfGrid.z + (float)pathPosition.z/(float)grid.scale) + Vector3.up * 0.05f);
		}

		return result;
	}

	private float Distance2D(Vector3 v1, Vector3 v2) {
		Vector3 vector = v2 - v1;
		vector.y = 0f;
		return vector.magnitude;
	}

	public float foodYOverTerrain(GameObject foodGameObject) {
		float y = foodGameObject.transform.position.y - TerrainSensoryData.SampleHeight(foodGameObject.transform.position);
		return y;
	}

	// gets absolutely all the other horses
	// and returns one of them, randomly, but only if they===
	// - is of the opposite sex
	// - is not already pregnant (or being a stallion without a female available not too bad)
	// - don't worry about the age, we assume filterGameObjectsForProspectiveCandidates got that right
	public Animal findMatingPartner(List<GameObject> otherAnimalGameObjects) {

		Gender oppositeGender = (this.animal.GetPedigree().gender == Gender.Male) ? Gender.Female : Gender.Male;

		List<Animal> possibles = new List<Animal> ();
		foreach (GameObject gameObject in otherAnimalGameObjects) {
			AnimalBehavior animalBehaviour = gameObject.GetComponent<AnimalBehavior> ();
			if (animalBehaviour != null) {
				Animal candidate = animalBehaviour.animal;
				if (candidate.IsBreedingMature) {
					if (candidate.GetPedigree().gender == oppositeGender) {
						if (! candidate.IsPregnant) {
							// Only partners with no Barn, Border or Door in the way are
							// candidates.
							if (this.CanGoDirectlyToPoint(candidate.GetPosition())) {
								possibles.Add (candidate);
							}
						}
					}
				}
			}
		}

		if (possibles.Count == 1) {
			return possibles [0];
		}
		if (possibles.Count > 1) {
			// Seeding with the current millisecond gives only 1000 possible seeds, and calls
			// within the same millisecond pick the same index.
			System.Random random = new System.Random (DateTime.Now.Millisecond);
			int index = Mathf.Clamp(random.Next (possibles.Count), 0, possibles.Count -1);
			return possibles [index];
		}
		return null;
	}
}
