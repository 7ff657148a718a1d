using UnityEngine;

public class LoadNextTerrainTileScript : MonoBehaviour {
	
	bool loadingNextTile = false;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnTriggerEnter (Collider other) {
		// Each tile trigger loads at most one more tile, even if several colliders pass through
		// it.
		if (loadingNextTile) {
			return;
		}
		
		loadingNextTile = true;
		
		TileSceneManager.LoadNextTile ();
		
	}
}
