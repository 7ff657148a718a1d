/*
 * Runs a feeding and grooming mode in which a row of food items and grooming tools hangs in front
 * of the main camera and responds to touch. Start picks an apple texture and builds that toolbox
 * under a root object parented to the camera, and OnDestroy removes it again. Each Update reads
 * the current touch event. A touch on a toolbox item selects it, and a later touch on the terrain
 * drops the selected food into the terrain's FoodField and sends the selected animal to graze it.
 * Dragging a selected brush over a horse cleans it and emits dirt particles. Two static flags
 * expose the dragging and grooming state through handleEventAtScreenPoint, and point-to-go control
 * stays off while this component lives.
 */
using UnityEngine;
using System;
using System.Collections.Generic; // Required for Lists

public class FeedAndGroomScript : MonoBehaviour {

	private const string ROOT_NAME = "FoodAndGroom";

	private const float foodScale = 0.4f;
	private const float hayBaleScale = 0.2f;

	private GameObject rootGameObject;
	private GameObject selectedFoodGameObject;

	private GameObject selectedToolGameObject;
	/// <summary>
	/// Where the brush sat in the toolbox when it was picked up; the None case puts it back here
	/// after a drag has moved it onto a horse.
	/// </summary>
	private Vector3 selectedToolGameObjectPositionInToolbox = Vector3.zero;
	private Quaternion selectedToolGameObjectRotationInToolbox = Quaternion.identity;

	/// <summary>
	/// Horse under the brush during the current drag, kept so its behaviour can be switched back on
	/// when the touch ends, then cleared.
	/// </summary>
	private GameObject touchedHorseGameObject;


	private List<GameObject> chooseFoodGameObjects;

	private Texture2D currentAppleTexture;
	/// <summary>
	/// Chooses the root's vertical offset in Update: -0.36 when true, -0.7 otherwise.
	/// </summary>
	public bool highFoodPosition;
    public BreedingGameGUI gui;
    /// <summary>
    /// Set once food has been dropped and never cleared here, so the drop hint in OnGUI stops for
    /// the rest of this component's life.
    /// </summary>
    private bool foodGiven = false;

	/// <summary>
	/// Static so handleEventAtScreenPoint can read them without an instance; OnDestroy resets both
	/// because they outlive the component.
	/// </summary>
	private static bool isDraggingFood;
	private static bool isGrooming;

	// Use this for initialization
	void Start () {
		LoadAppleRandomTexture();
		AttachFoodAndTools();

		// Point-to-go is switched off while this mode runs, and OnDestroy switches it back on.
		ControlsScript.GotoPointEnabled = false;
                                
        gui = new BreedingGameGUI();
	}
    void OnGUI()
    {
        try
        {
            // The hint shows only while no food has been given, no tool is selected and a food
            // item is selected; in every other case hit stays empty and nothing is drawn.
            if ((!foodGiven)&&(selectedToolGameObject==null))
            {
                string hit;
                if (selectedFoodGameObject != null)
                {
                    hit = TextManager.GetText("Touch the ground\nto give me food");
                }
                else
                {
                    hit = "";
                }
                if (!string.IsNullOrEmpty(hit))
                {
                    gui.ShowHint(hit);
                }

            }
        }
        catch(Exception ex)
        {
            // Any exception from the text lookup or hint drawing is logged here and not rethrown.
            Debug.Log(ex);
        }
       
        

    }
	// Update is called once per frame
	void Update () {

		ZoomAndPanScene cameraPanAndZoomScript = Camera.main.GetComponent<ZoomAndPanScene>();
		// Keeps the camera's zoom distance between 4.25 and 15 every frame, whatever the
		// pan-and-zoom script set.
		cameraPanAndZoomScript.currentCameraPreset.distance = Mathf.Clamp(cameraPanAndZoomScript.currentCameraPreset.distance, 4.25f, 15f);

		float widthFactor = (Screen.width<=Screen.height) ? 1.6f : 1f;
		// The toolbox depth is inversely proportional to field of view and is pushed further on
		// portrait screens: at 60 degrees a landscape screen gives 50/60 ≈ 0.83 and a portrait
		// screen 1.6 × 0.83 ≈ 1.33.
		rootGameObject.transform.localPosition = new Vector3( 0, (!highFoodPosition) ? -0.7f : -0.36f, widthFactor * 50/Camera.main.fieldOfView);

		TouchEvents currentEvent = ScreenUtils.GetCurrentTouchEvent();
		Vector2 touch = ScreenUtils.GetCurrentTouchPosition();
		switch(currentEvent)
		{
		    case TouchEvents.Began:
			// Both lookups run on every touch start, and a food hit takes priority over a brush
			// hit.
			GameObject touchedFoodGameObject = ScreenUtils.GetGameObjectAtScreenPoint(Camera.main,touch,"Food");
			GameObject touchedBrushGameObject = ScreenUtils.GetGameObjectAtScreenPoint(Camera.main, touch, GroomingToolsTypes.Brush.ToString());
			if (touchedFoodGameObject!=null)
			{
				selectedFoodGameObject = touchedFoodGameObject;
				selectedToolGameObject = null;
				// Rescaling enlarges the newly selected item to 1.5 times and shrinks any previous
				// selection.
				UpdateSelectedAttachedFoodAndToolsScale();
					
				FeedAndGroomScript.isDraggingFood = true;
			}
			else if (touchedBrushGameObject!=null)
			{
                
				selectedToolGameObject = touchedBrushGameObject;
				// The toolbox pose is saved before the drag moves and turns the brush.
				selectedToolGameObjectPositionInToolbox = selectedToolGameObject.transform.localPosition;
				selectedToolGameObjectRotationInToolbox = selectedToolGameObject.transform.localRotation;
				selectedFoodGameObject = null;

				UpdateSelectedAttachedFoodAndToolsScale();
			}
			else if (selectedFoodGameObject!=null)
			{
				// A zero vector counts as no terrain under the touch, so nothing is dropped and
				// the food stays selected.
				Vector3 spawnFoodPoint = ScreenUtils.GetTerrainPointAtScreenPoint(Camera.main,touch);
				if(spawnFoodPoint != Vector3.zero){
					FoodField foodField = Terrain.activeTerrain.GetComponent<FoodField>();
					
					// The type must be read before the apple branch rebuilds the toolbox, because
					// that rebuild destroys the selected toolbox item.
					FoodItemTypes type = selectedFoodGameObject.GetComponent<FoodItem>().type;
					
					GameObject foodItemGameObject = foodField.AddFoodItem(type, spawnFoodPoint);
					
					if (type==FoodItemTypes.Apple)
					{
						// The dropped apple takes the current texture. A new texture is then
						// picked and the toolbox rebuilt, so the toolbox apple shows the next one.
						ApplyAppleRandomTexture(foodItemGameObject);
						LoadAppleRandomTexture();
						AttachFoodAndTools();
					}
					
					selectedFoodGameObject = null;
					UpdateSelectedAttachedFoodAndToolsScale();
                    foodGiven = true;
					// The fed animal is always the herd's selected one, whatever horse is near the
					// drop point; its goal becomes grazing this item unless it is already grazing.
					AnimalBehavior animalBehavior = HerdFactory.GetSelectedAnimal().GetComponent<AnimalBehavior>();
					animalBehavior.EnableAnimalBehaviour();
					if (!(animalBehavior.animal.currentGoal is GrazeGoal)){
						animalBehavior.animal.currentGoal = new GrazeGoal(foodItemGameObject); 
					}
				}
			}			
			break;
		    case TouchEvents.Moved:
			// Grooming needs both a selected tool and a moving touch; the horse under the touch is
			// looked up again every frame.
			if (selectedToolGameObject!=null)			
			{
				Vector3 touchedPointOnTouchedGameObject;
				Collider touchedGameObjectCollider;
				touchedHorseGameObject = ScreenUtils.GetGameObjectAtScreenPoint(Camera.main, touch, new List<string>(){AnimalTypes.Horse.ToString()}, out touchedPointOnTouchedGameObject, out touchedGameObjectCollider);
				if (touchedHorseGameObject!=null)
				{
					isGrooming = true;

					AnimalBehavior animalBehavior = touchedHorseGameObject.GetComponent<AnimalBehavior>();
					// Behaviour stays off for the whole stroke; the None case switches it back on.
					animalBehavior.DisableAnimalBehaviour();

					// Clean
					animalBehavior.animal.dirtyQuantity -= 0.02f * Time.deltaTime; // Clean 1 unit every 50 seconds (2 full units are being cleaned)
					// Clamped so a long stroke cannot push dirtiness below zero.
					if (animalBehavior.animal.dirtyQuantity<0){animalBehavior.animal.dirtyQuantity=0;}

					// Align Tool with touched point but with a little Offset towards the camera
					selectedToolGameObject.transform.position = touchedPointOnTouchedGameObject + (Camera.main.transform.position - touchedPointOnTouchedGameObject).normalized * 0.5f;

					// Rotate Brush towards the horse's type
					selectedToolGameObject.transform.localRotation = Quaternion.Euler(290,0,0);

					// Full scale while on the horse; the rescale in the None case restores the
					// toolbox size.
					selectedToolGameObject.transform.localScale = Vector3.one * 1;
					// Emit particles
					ParticleSystem particles = selectedToolGameObject.GetComponent<ParticleSystem>();
					ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
					emitParams.position = touchedPointOnTouchedGameObject;
					emitParams.velocity = Vector3.up * particles.startSpeed;
					// Particle size follows the remaining dirt: at dirtyQuantity 0.5 particles are
					// the base size, and a clean horse emits zero-sized ones.
					emitParams.startSize = particles.startSize*2 * animalBehavior.animal.dirtyQuantity;
					emitParams.startLifetime = particles.startLifetime;
					emitParams.startColor = particles.startColor;
					// One particle per frame, so the emission rate follows the frame rate.
					particles.Emit(emitParams,1);
				}
			}
			break;
		    // Nothing happens on end or cancel; cleanup waits for the following None event.
		    case TouchEvents.Ended:
		    case TouchEvents.Canceled:
			
			break;
		    // None arrives on frames with no touch, so this cleanup repeats every idle frame. It
		    // returns the brush to its toolbox pose and size but leaves it selected.
		    case TouchEvents.None:
			if (selectedToolGameObject!=null)
			{
				selectedToolGameObject.transform.localPosition = selectedToolGameObjectPositionInToolbox;
				selectedToolGameObject.transform.localRotation = selectedToolGameObjectRotationInToolbox;

				UpdateSelectedAttachedFoodAndToolsScale();
			}
			FeedAndGroomScript.isDraggingFood = false;
			if (touchedHorseGameObject!=null)
			{
				AnimalBehavior animalBehavior = touchedHorseGameObject.GetComponent<AnimalBehavior>();
				animalBehavior.EnableAnimalBehaviour();
				GameObject selectedAnimal = HerdFactory.GetSelectedAnimal();
				// When the groomed horse is also the selected animal, the single call above covers
				// both.
				if (selectedAnimal!=touchedHorseGameObject)
				{
					AnimalBehavior selectedAnimalBehavior = selectedAnimal.GetComponent<AnimalBehavior>();
					selectedAnimalBehavior.EnableAnimalBehaviour();
				}
			}
			isGrooming = false;
			touchedHorseGameObject = null;
			break;
		}
	}
	
	void OnDestroy()
	{
		// Clearing the static flags stops handleEventAtScreenPoint from reporting a drag after
		// this component is gone.
		FeedAndGroomScript.isDraggingFood = false;
		FeedAndGroomScript.isGrooming = false;
		ControlsScript.GotoPointEnabled = true;

		DetachFoodAndTools();
	}
	
	void AttachFoodAndTools()
	{
		// A fresh list is made on each rebuild, and entries from the previous toolbox go with its
		// destroyed root.
		chooseFoodGameObjects = new List<GameObject>();
		
		if (rootGameObject!=null) {
			// DestroyImmediate removes the old toolbox at once, before the new items are created.
			DestroyImmediate(rootGameObject);
		}
		
		rootGameObject = new GameObject();
		rootGameObject.name = ROOT_NAME;
		// Parented to the camera so the toolbox moves with the view; Update sets its local
		// position each frame.
		rootGameObject.transform.parent = Camera.main.transform;
		rootGameObject.transform.localRotation = Quaternion.Euler(22.6f, -19, 0);
		
		// Foods step by 0.1 from x = -0.5, giving -0.5, -0.4 and -0.3. After the 0.6 gap xOffset
		// is 0.9, so the first tool sits at 0.4 and later tools step by 0.25.
		float xOffset = 0;
		
		FoodItemTypes[] fruitTypes = {FoodItemTypes.Apple, FoodItemTypes.Pear, FoodItemTypes.Carrot};
		foreach (FoodItemTypes i in fruitTypes)
		{
			GameObject newItem = BuiltInSpritePackages.LoadFoodItem(i, true);
			newItem.transform.parent = rootGameObject.transform;
			newItem.transform.localPosition = new Vector3(-0.5f + xOffset, 0.5f, 0);
			newItem.transform.localRotation = Quaternion.Euler(210, 0, 0);
			if (i==FoodItemTypes.Carrot)
			{
				// Colliders let the touch lookups in Update find these items: a box for the
				// carrot, a sphere for the apple and pear.
				newItem.AddComponent<BoxCollider>();
			}
			else if (i==FoodItemTypes.HayBale)
			{
				newItem.transform.localScale = new Vector3(hayBaleScale, hayBaleScale, hayBaleScale);
				newItem.transform.localRotation = Quaternion.Euler(25, 180, 180);
				Destroy(newItem.GetComponent<DragRigidbody>());
				Destroy(newItem.GetComponent<Rigidbody>());
			}
			else
			{
				newItem.AddComponent<SphereCollider>();
			}

			if (i==FoodItemTypes.Apple)
			{
				ApplyAppleRandomTexture(newItem);
			}
			DisableShadows(newItem);

			chooseFoodGameObjects.Add(newItem);
            xOffset += 0.1f;
		}
        //Additional space between food and tools
        xOffset += 0.6f;
		// One tool is made for each GroomingToolsTypes value. Each gets a box collider and joins
		// the same list, so selection scaling covers tools too.
		foreach (GroomingToolsTypes i in Enum.GetValues(typeof(GroomingToolsTypes)))
		{
			GameObject newItem = GroomingToolsFactory.LoadGroomingTool(i, (i.ToString()+" 1"));
			newItem.transform.parent = rootGameObject.transform;
			newItem.transform.localPosition = new Vector3(-0.5f + xOffset, 0.5f, 0);
			newItem.transform.localRotation = Quaternion.Euler(210, 0, 0);
			newItem.AddComponent<BoxCollider>();
			DisableShadows(newItem);

			chooseFoodGameObjects.Add(newItem);
			xOffset += 0.25f;
		}
        
		{
		// Point light near the left end of the toolbox; range 1 keeps its light within one unit of
		// it.
		GameObject lightHolder = new GameObject();
		lightHolder.transform.parent = rootGameObject.transform;
		lightHolder.transform.localPosition = new Vector3(-0.44f, 0.5f, -0.14f);
		
		Light chooseFoodLight = lightHolder.AddComponent<Light>();
		chooseFoodLight.type = LightType.Point;
		// Intensity reuses foodScale, so it is 0.4.
		chooseFoodLight.intensity = foodScale;
		chooseFoodLight.range = 1;
		
		// Nothing in the new list matches the current selection references, so every new item
		// starts at the unselected size.
		UpdateSelectedAttachedFoodAndToolsScale();
		}


	}
	void LoadAppleRandomTexture()
	{
		// Random.value lies in [0, 1], so CeilToInt(value × 5) is 0 to 5, and the clamp turns the
		// rare 0 into 1. For example 0.43 gives 2.15, which rounds up to 3 and loads AppleHQ3.
		int randomAppleTextureNumber = Mathf.Clamp(Mathf.CeilToInt(UnityEngine.Random.value * 5),1,5);
		// The as cast leaves currentAppleTexture null if the loaded asset is not a Texture2D.
		currentAppleTexture = Resources.Load("Food/Apple/AppleHQ" + randomAppleTextureNumber) as Texture2D;
	}
	void ApplyAppleRandomTexture(GameObject appleGameObject)
	{
		List<Material> materialsList = new List<Material>();
		// Shared materials are changed as well as the instance ones; a change to a shared material
		// affects every renderer that uses it.
		materialsList.AddRange(appleGameObject.GetComponent<MeshRenderer>().sharedMaterials);
		materialsList.AddRange( appleGameObject.GetComponent<MeshRenderer>().materials ); // HACK: Apparently we don't have material Instancies yet at this moment!
		foreach(Material material in materialsList)
		{
			material.mainTexture = currentAppleTexture;
		}
	}
	/// <summary>
	/// Only one renderer is changed: the object's own, or else the first one found among its
	/// children. Any further child renderers keep casting shadows.
	/// </summary>
	void DisableShadows(GameObject obj)
	{
		if (obj.GetComponent<Renderer>()!=null)
		{
			obj.GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		}
		else
		{
			Renderer renderer = obj.GetComponentInChildren<Renderer>();
			if (renderer!=null)
			{
				renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			}
		}
	}
	
	void UpdateSelectedAttachedFoodAndToolsScale()
	{
		foreach(GameObject item in chooseFoodGameObjects)
		{
			var isSelected = (item==selectedFoodGameObject || item==selectedToolGameObject);
			// Unselected items show at 0.4 and the selected food or tool at 0.6; hay bales use 0.2
			// and 0.3 instead.
			item.transform.localScale = (!isSelected) ? Vector3.one * foodScale : Vector3.one * foodScale * 1.5f;
			FoodItem foodItem = item.GetComponent<FoodItem>();
			if (foodItem!=null && foodItem.type==FoodItemTypes.HayBale)
			{
				item.transform.localScale = (!isSelected) ? Vector3.one * hayBaleScale : Vector3.one * hayBaleScale * 1.5f;
			}
		}
	}
	
	void DetachFoodAndTools()
	{
		if (rootGameObject!=null) {
			DestroyImmediate(rootGameObject);
		}
	}
	
	/// <summary>
	/// The point argument is not read. The result is true whenever any instance is dragging food or
	/// grooming a horse.
	/// </summary>
	public static bool handleEventAtScreenPoint(Vector2 point){
		bool handleEvent = false;
		
		if (FeedAndGroomScript.isDraggingFood || FeedAndGroomScript.isGrooming) {
			handleEvent = true;
		}
		
		return handleEvent;
	}
}
