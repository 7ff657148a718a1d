/*
 * Keeps the list of food objects on the map, scatters the initial food around a center object and
 * its grass areas, and spawns single items for other scripts. Every item goes through AddFoodItem.
 * That method places the item, gives it a random tilt, parents it under the center object and
 * records it in foodItems. totalFoodQuantity sums that list and RemoveAllFoodItems clears it.
 */
using UnityEngine;
using System.Collections.Generic; // Required for Lists

public class FoodField : MonoBehaviour
{

	public GameObject centerGameObject;
	public int numHayBales;
	public GameObject foodPlaneGameObject;

	/// <summary>
	/// Assumes every tracked object has a FoodItem component; an object without one makes the
	/// getter throw a null reference exception.
	/// </summary>
	public float totalFoodQuantity
	{
		get
		{
			float total = 0;
			foreach(GameObject obj in foodItems)
			{
				FoodItem foodItem = (FoodItem)obj.GetComponent("FoodItem");
				total += foodItem.quantity;
			}
			return total;
		}
	}
	public int numApples = 10;
	public int numPears = 5;
	public int numCarrots = 10;

	public List<GrassArea> grassAreas = new List<GrassArea>();
	public List<GameObject> foodItems = new List<GameObject>();
	public List<GameObject> trees = new List<GameObject>();

	public float radius = 300;

	public void Start()
	{
		trees = new List<GameObject>();
		trees.AddRange(GameObject.FindGameObjectsWithTag("Tree"));
	}

	public void CreateFoodItems ()
	{
		Vector3 c = centerGameObject.transform.position;

		for (int i = 0; i < numApples; i++) {
			// Items land up to radius/2 either side of c.x and from c.z up to radius ahead. With
			// radius 300 that is x within ±150 and z within 0 to 300 of the center.
			Vector3 p = new Vector3 (c.x + (Random.value - 0.5f) * radius, c.y, c.z + Random.value * radius);
			AddFoodItem (FoodItemTypes.Apple, p);
		}

		for (int i = 0; i < numPears; i++) {
			Vector3 p = new Vector3 (c.x + (Random.value - 0.5f) * radius, c.y, c.z + Random.value * radius);
			AddFoodItem (FoodItemTypes.Pear, p);
		}

		for (int i = 0; i < numCarrots; i++) {
			Vector3 p = new Vector3 (c.x + (Random.value - 0.5f) * radius, c.y, c.z + Random.value * radius);
			AddFoodItem (FoodItemTypes.Carrot, p);
		}

		for (int i = 0; i < numHayBales; i++) {
			Vector3 p = new Vector3 (c.x + (Random.value - 0.5f) * radius, c.y, c.z + Random.value * radius);
			AddFoodItem (FoodItemTypes.HayBale, p);
		}

		if (foodPlaneGameObject!=null)
		{
			// Three extra apples are set at the top of the plane's collider bounds without terrain
			// height sampling, and the collider is then disabled.
			var colliderBounds = foodPlaneGameObject.GetComponent<Collider>().bounds;
			for(int i=0; i<3; i++)
			{
				var x = colliderBounds.min.x + UnityEngine.Random.value*colliderBounds.size.x;
				var z = colliderBounds.min.z + UnityEngine.Random.value*colliderBounds.size.z;
				AddFoodItem(FoodItemTypes.Apple, new Vector3(x,colliderBounds.max.y,z), false);
			}
			// Disable collider
			foodPlaneGameObject.GetComponent<Collider>().enabled = false;
		}

		foreach (GrassArea item in grassAreas)
		{
			for (int i=0; i<item.numFoodItems; i++)
			{
				// Squaring i/n keeps early chunks near the center. With 10 chunks, chunk 0 sits on
				// the center, chunk 5 gets factor 0.25 and at most ±0.125 radius, and chunk 9 at
				// most ±0.405 radius.
				float factor = Mathf.Pow(i/(1.0f*item.numFoodItems),2);
				float xFactor = (0.5f-Random.value)*factor;
				float zFactor = (0.5f-Random.value)*factor;

				Vector3 p = new Vector3(item.center.position.x + (xFactor * item.radius),
				                        item.center.position.y,
				                        item.center.position.z + (zFactor * item.radius)); 
				AddFoodItem(FoodItemTypes.GrassChunk, p);
			}
		}
	}

	public GameObject AddFoodItem (FoodItemTypes type, Vector3 position)
	{
		return AddFoodItem(type, position, true);
	}
	public GameObject AddFoodItem (FoodItemTypes type, Vector3 position, bool autoDetermineVerticalPositionOnTerrain)
	{
		GameObject newGameObject = BuiltInSpritePackages.LoadFoodItem(type, false);
		float yAdjustment = (type==FoodItemTypes.Pear) ? 0.05f : 0; // HACK: Hack pears are little lower than other things; adjust for this
		if (autoDetermineVerticalPositionOnTerrain)
		{
			// Height comes from the terrain at x and z, and the supplied y is ignored.
			newGameObject.transform.position = new Vector3(position.x, TerrainSensoryData.SampleHeight(position)+yAdjustment, position.z);
		}
		else
		{
			newGameObject.transform.position = new Vector3(position.x, position.y+yAdjustment, position.z);
		}
		
		float rotMax = FoodItem.RotationLimitDegrees(type);
		// Each axis gets a random turn within ±rotMax added to the prefab's rotation, and x and z
		// also get the type's default offset.
		newGameObject.transform.rotation = Quaternion.Euler(
			newGameObject.transform.rotation.eulerAngles + new Vector3(FoodItem.DefaultRotationXZ(type)+rotMax - (Random.value*rotMax*2), 
			                                                           +rotMax - (Random.value*rotMax*2), 
			                                                           FoodItem.DefaultRotationXZ(type)+rotMax - (Random.value*rotMax*2)));

		// Assigning the parent after the world position keeps that position, since setting
		// transform.parent preserves world placement.
		newGameObject.transform.parent = centerGameObject.transform;

		foodItems.Add (newGameObject);
		return newGameObject;
	}

	public void RemoveAllFoodItems(){
		// Objects are destroyed from a copy, and a new empty list replaces the old one.
		GameObject[] tempList = new GameObject[foodItems.Count];
		for(int i=0; i<foodItems.Count; i++){tempList[i] = foodItems[i];}
		for(int i=0; i<foodItems.Count; i++){DestroyImmediate(tempList[i]);}
		foodItems = new List<GameObject>();
	}
}
