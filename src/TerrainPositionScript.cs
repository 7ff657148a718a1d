/*
 * Chains terrain tiles end to end: each new tile snaps to the NextTerrainOrigin child of the
 * previous tile, which is remembered in a static field. The first chained tile with obstacles
 * enabled gets a donkey from a coroutine. Later tiles get random forest obstacles every 12 units
 * along x. donkeysAdded is reset by the ride controller's reload.
 */
using UnityEngine;
using System;
using System.Collections;

public class TerrainPositionScript : MonoBehaviour {
	
	private static GameObject lastTerrain;
	
	public static bool donkeysAdded = false;
	
	public bool addObstacles = true;
	
	static TerrainPositionScript () {
	}
	
	// Use this for initialization
	void Start () {
		// The very first tile stays where it is and only becomes the anchor for the next one.
		if (lastTerrain!=null) {
			Transform trans = lastTerrain.transform.Find ("NextTerrainOrigin");
			gameObject.transform.position = trans.position;
			gameObject.transform.rotation = trans.rotation;
			
			if (addObstacles) {
				Terrain terrain = gameObject.GetComponent<Terrain> ();
				
				Vector3 terrainPos = terrain.GetPosition ();
				Vector3 terrainSize = terrain.terrainData.size;
				
				// Obstacles are kept within the middle half of the tile's z range.
				float obstaclesZMin = terrainPos.z + terrainSize.z/4.0f;
				float obstaclesZMax = terrainPos.z + 3.0f*terrainSize.z/4.0f;
				
				if (!donkeysAdded) {
					donkeysAdded = true;
					StartCoroutine (AddDonkeysCoroutine (terrain, terrainPos, terrainSize));
				}
				else {
				
					float step = 12.0f;
					
					string[] obstalces = new string[] {"Ash06WithCollider", "FallenTree", "Ash06WithCollider", "FallenTree", "Bridge", "Gate", "Stone1", "Stone2", "Stone1", "Stone2"};
					
					for (
						float x = terrainPos.x + step; 
						x < terrainPos.x + terrainSize.x; 
						x += step) {
							
						int searchOffsetIndex = RandomUtils.RandomNumber (0, obstalces.Length-1);
						string obstalceName = obstalces[searchOffsetIndex];
						
						float z = Mathf.Lerp (obstaclesZMin, obstaclesZMax, UnityEngine.Random.value);
						
						// Indices 1 to 4 go in one of two rows, at zMax or 10 units below it, and
						// are then pulled back a further 1 to 2 units.
						if (searchOffsetIndex>=1 && searchOffsetIndex<=4) {
							z = UnityEngine.Random.value > 0.5f ? obstaclesZMax - 10f : obstaclesZMax;
							z -= 1 + UnityEngine.Random.value;
						}
						
						GameObject obstacle = (GameObject)Instantiate (Resources.Load ("ForestObstacles/" + obstalceName));
						obstacle.transform.parent = gameObject.transform;
						Vector3 pos = new Vector3 (x, 0.0f, z);
						pos.y = TerrainSensoryData.SampleHeight (pos); 
						obstacle.transform.position = pos;
					}
					
				}
				
			}
		}
		
		lastTerrain = gameObject;
	}
	
	IEnumerator AddDonkeysCoroutine (Terrain terrain, Vector3 terrainPos, Vector3 terrainSize) {
		
		// Waits five frames before spawning.
		for (int i=0; i<5; i++) {
			yield return null;
		}
		
		float zMax = terrainPos.z + 3.0f*terrainSize.z/4.0f;
		
		// Spacing shrinks as levels rise: level 1 gives 14 + 6 = 20, and level 7 gives 14.
		float step = 14 + (TileSceneManager.NUM_GAME_LEVELS - TileSceneManager.Level);
		
		int donkeyIndex = 0;
		
		for (
			float x = terrainPos.x + step / 4.0f;
			x < terrainPos.x + terrainSize.x;
			x += step) {
			
			float z = zMax - 9f - UnityEngine.Random.value * 8f;
			GameObject donkey = HerdFactory.AddAnimal (CreateRideAnimalsScript.defaultDonkeyNames [donkeyIndex]);
			Vector3 pos = new Vector3 (x, 0.0f, z);
			pos.y = TerrainSensoryData.SampleHeight (pos); 
			donkey.transform.position = pos;
			// The loop leaves after its first pass, so one donkey is placed a quarter step in from
			// the tile's start.
			break;
		}
		
		yield return null;
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
