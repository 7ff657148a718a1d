/*
 * Loads a cached screenshot texture at start; OnGUI only resets GUI.color to opaque white and
 * draws nothing.
 */
using UnityEngine;

public class LoadJpegTestForGUI : MonoBehaviour {

	private Texture2D tex;

	// Use this for initialization
	void Start () {
		tex = SpritePackages.LoadCachedScreenshot("Jumping Training 1.jpeg");
	}

	void OnGUI() {
		GUI.color = new Color(1f, 1f, 1f);
	}

}
