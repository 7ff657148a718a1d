/*
 * Test scene setup: spawns one named animal at start, points the main camera's zoom-and-pan script
 * at it, marks it as the selected animal with all controls enabled and attaches the horse controls
 * component.
 */
using UnityEngine;

public class TestAnimalBehaviorScript : MonoBehaviour {

	private GameObject horseGameObject = null;

	// Use this for initialization
	void Start () {
		horseGameObject = HerdFactory.AddAnimal("Appaloosa 2");
		ZoomAndPanScene camScript = Camera.main.GetComponent<ZoomAndPanScene>();
		camScript.setTarget(horseGameObject.transform);
		
		// The selected animal name is set before the controls component is added.
		NavigationController.GameParams.SelectedAnimalName = horseGameObject.name;
		NavigationController.GameParams.SelectedGameControlsType = GameControlsType.AllControls;
		horseGameObject.AddComponent<HorseControlsScript>();
	}
	
	// Update is called once per frame
	void Update () {
	}


}
