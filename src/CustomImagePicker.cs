/*
 * Attaches a CustomImagePicker_Android component to the caller's game object and links it back to
 * the caller; if one is already attached, Show adds nothing.
 */
using UnityEngine;

public class CustomImagePicker
{
    public static void Show ( MonoBehaviour parent, bool askForImageName) {
		if (parent.gameObject.GetComponent<CustomImagePicker_Android> () == null) {
			CustomImagePicker_Android newComponent = parent.gameObject.AddComponent<CustomImagePicker_Android> ();
			newComponent.parentScript = parent;
		}
    }
}
