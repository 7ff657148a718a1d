using UnityEngine;

public class MakePersistentScript : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		// Keeps this object alive when the single scene loads.
		DontDestroyOnLoad (gameObject);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
