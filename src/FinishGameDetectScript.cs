using UnityEngine;

public class FinishGameDetectScript : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Any collider entering the finish counts as finishing the level successfully.
	/// </summary>
	void OnTriggerEnter(Collider other) {
		GameController.mainGameController.LevelFailed = false;
		GameController.mainGameController.SetGameState (GameStates.EndGame);
	}
	
}
