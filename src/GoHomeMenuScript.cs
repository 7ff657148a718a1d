/*
 * Resets the navigation path on start and reloads the current scene.
 */
using UnityEngine;

public class GoHomeMenuScript : MonoBehaviour {
	
	void Start () {
		MenuNavigationPath.NavigationPath.Reset();
		NavigationController.LoadCurrentScene(true);
	}
}
