using System;
using UnityEngine;

/// <summary>
/// Scene Game Controller Manager.
/// 
/// Associates a scene with a particular game controller type. Sets the cameras etc. to defaults for the scene.
/// </summary>
public class SceneGameControllerManager : MonoBehaviour {
	public string defaultGameControllerName;

	// Use this for initialization
	void Start () {
		// A controller picked from the menu wins over the scene default. Both are added as
		// components on this object.
		if (NavigationController.GameParams.SelectedGameControllerType != null) {
			transform.gameObject.AddComponent(NavigationController.GameParams.SelectedGameControllerType);
		} else if (defaultGameControllerName != null) {
			// Type.GetType returns null for an unresolved name, and AddComponent then fails. An
			// empty string counts as set, because only null is checked.
			transform.gameObject.AddComponent(Type.GetType(defaultGameControllerName));
		} else {
			// This message reads the grandparent's name, so this object has to sit two levels
			// below a root object.
			Debug.LogError("No game controller specified for scene " + transform.parent.parent.name);
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
}
