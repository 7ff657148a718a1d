using UnityEngine;

public class CollisionDetectScript : MonoBehaviour {
	
	public MonoBehaviour parent;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Hands this collider's collisions to the parent, which only takes place when a parent is set.
	/// </summary>
	public void OnCollisionEnter(Collision collisionInfo) {
		if (parent!=null) {
			parent.SendMessage ("OnCollisionEnter", collisionInfo);
		}
		
	}
}
