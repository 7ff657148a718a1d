/*
 * At start-up, shifts terrain height inside a width-by-height rectangle centred on this object so
 * the ground sits just below the floor plane, optionally saving the change to the terrain.
 */
using UnityEngine;

public class AddTerrainHeightScript : MonoBehaviour {

	public float width;
	public float height;
	public bool saveChangesToTerrain;
	public Transform floorPlane;

	// Use this for initialization
	void Start () {
		float terrainHeightAtLocation = TerrainSensoryData.SampleHeight(transform.position);
		float altitudeOffset = floorPlane.position.y - terrainHeightAtLocation - 0.015f; //Subtract 0.015 to avoid z-fighting.
		// The rectangle is built in world x and z; e.g. position x 10, z 20 with width 4 and
		// height 6 covers x 8 to 12 and z 17 to 23.
		Rect area = new Rect(transform.position.x - width/2, transform.position.z - height/2, width, height);
		TerrainUtils.AddRelativeTerrainHeight(area, altitudeOffset, saveChangesToTerrain);
	}
}
