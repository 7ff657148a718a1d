using UnityEngine;

public class TestTerrainHeightChangeScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Test: raises a 170 by 120 area at x 500, z 500 by 5 units without saving.
		TerrainUtils.AddRelativeTerrainHeight(new Rect(500f, 500f, 170, 120f), 5f, false);
	}
}
