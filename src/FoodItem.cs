/*
 * FoodItemTypes lists edible items followed by decor objects. FoodItem keeps a type and a
 * remaining quantity in percent; biteQuantity and the static helpers map each type to a bite size,
 * a rotation limit and a default XZ rotation. Every 25th Update on an item that is not full, hay
 * and straw bales shrink in proportion to what remains and are lifted back above the terrain. Once
 * quantity reaches exactly zero, all renderers are hidden and Update stops for good.
 */
using UnityEngine;

public enum FoodItemTypes {
	Unknown,

	Flowers,
	Anethum,
	Anethum2,
	Apium,

	Apple,
	Pear,
	Carrot,
	Foliage,
	GrassChunk,
	GrassChunkSmall,

	HayBale,
	StrawBale,
	Watermelon,

	// decor objects
	Bench,
	Lamppost,
	Milestone,
	RockSmall,
	StoneObelisk,
	Tree,
	TreeStump,
	TreeSpruce,
	Cookie,
	Grass,
	Horse
}

[RequireComponent (typeof (Rigidbody))]
public class FoodItem : MonoBehaviour {
	public const string FOOD_TAG = "Food";
	public const float QUANTITY_FULL = 100f;
	
	public FoodItemTypes type;
	public float quantity = 100f; // percent
	
	/// <summary>
	/// Counts this component's own Update calls, not the global frame count.
	/// </summary>
	long frameIndex;
	bool eaten;
	
	public float biteQuantity {
		get {
			switch (type) {
			case FoodItemTypes.Unknown:
				return 1.0f;
				
			case FoodItemTypes.Flowers:
			case FoodItemTypes.Anethum:
			case FoodItemTypes.Apium:
				return 10.0f;

			case FoodItemTypes.Anethum2:
				return 5.0f;

			case FoodItemTypes.Apple:
				return 50.0f;

			case FoodItemTypes.Pear:
				return 50.0f;
				
			case FoodItemTypes.Carrot:
				return 50.0f;
				
			case FoodItemTypes.GrassChunk:
			case FoodItemTypes.GrassChunkSmall:
				// Grass chunks yield 8 per bite while more than half remains, then 6.
				return (quantity > 50.0f) ? 8.0f : 6.0f;

			case FoodItemTypes.StrawBale:
				return 0.33f; // 3 food items to full increase

			case FoodItemTypes.HayBale:
				return 0.33f; // 3 food items to full increase
			}
			
			// Types without a case, such as Foliage, Watermelon and all decor objects, default to
			// 1.
			return 1.0f;
		}
	}
	
	public static float RotationLimitDegrees( FoodItemTypes type )
	{
		switch (type)
		{
		case FoodItemTypes.Unknown:
			return 0.0f;
			
		case FoodItemTypes.Flowers:
		case FoodItemTypes.Anethum:
		case FoodItemTypes.Apium:
			return 10.0f;

		case FoodItemTypes.Anethum2:
			return 5.0f;

		case FoodItemTypes.Apple:
			return 40.0f;

		case FoodItemTypes.Pear:
			return 20.0f;
			
		case FoodItemTypes.Carrot:
			return 60.0f;
			
		case FoodItemTypes.GrassChunk:
		case FoodItemTypes.GrassChunkSmall:
			return 4.0f;

		case FoodItemTypes.StrawBale:
			return 2.0f;
		}

		// Unlisted types, including HayBale, get no rotation limit.
		return 0.0f;
	}
	
	public static float DefaultRotationXZ( FoodItemTypes type )
	{
		switch (type)
		{
		case FoodItemTypes.Pear:
			return 90.0f;
		}
		
		return 0.0f;
	}
	
	void Update() {
		if (eaten)
			return;

		frameIndex += 1;
		
		try {
			// The work runs on every 25th Update only, and full items are skipped entirely.
			if ((frameIndex % 25) == 0 && quantity < QUANTITY_FULL) {
				if (type == FoodItemTypes.HayBale || type == FoodItemTypes.StrawBale) {
					// Scale follows the remaining fraction; a quantity of 40 gives a uniform scale
					// of 0.4.
					float scale = 1.0f * quantity / QUANTITY_FULL;
					
					transform.localScale = new Vector3( scale, scale, scale );

					// If shrinking leaves the bale below local zero, it is placed 0.1 above the
					// terrain height sampled at its world position.
					if (transform.localPosition.y < 0.0f) {
						Vector3 newPos = transform.localPosition;

						newPos.y = TerrainSensoryData.SampleHeight( transform.position ) + 0.1f;
						
						transform.localPosition = newPos;
					}
				}
				
				// This is an exact comparison, so the item is hidden only when quantity is exactly
				// 0.
				if (quantity == 0.0f) {
					eaten = true;
					Renderer[] renderers = gameObject.GetComponents<Renderer>();
					
					foreach (Renderer renderer in renderers) {
						renderer.enabled = false;
					}
					
					renderers = gameObject.GetComponentsInChildren<Renderer>();

					foreach (Renderer renderer in renderers) {
						renderer.enabled = false;
					}
				}
			}
		} catch (System.Exception e) {
			Debug.Log( e );
		}
	}
	
	public override string ToString() {
		return string.Format("[FoodItem: {0} {1}]", type.ToString(), quantity);
	}
}
