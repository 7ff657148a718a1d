/*
 * Handles physics contacts for one obstacle bar. When a collision starts, it plays a bar-hit or
 * terrain-hit sound. When a collision ends, it decides whether the bar left its resting place and,
 * if so, raises ObstacleHit with the obstacle number and the touching collider's name. A bar that
 * touches the terrain or a horse is retagged Terrain, and exits from colliders tagged Terrain
 * raise no event.
 */
using UnityEngine;

public class ObstacleHitEventArgs : System.EventArgs {
	
	public string obstacleNumber;
	public string bodyPartName;
}

public class BarColliderScript : MonoBehaviour {
		
	AudioClip barHitAudioClip;
	AudioClip barHitTerrainAudioClip;
	
	public bool wall;
	
	public event ObstacleHitEventHandler ObstacleHit;
	
	void Start() {
		barHitAudioClip = (AudioClip)Resources.Load(Paths.BuiltInSoundPath(EffectSoundTypes.BarHit, 1)); 
		barHitTerrainAudioClip = (AudioClip)Resources.Load(Paths.BuiltInSoundPath(EffectSoundTypes.BarHitTerrain, 1)); 
	}
	
	void OnCollisionEnter(Collision collision) {
		try {
			// Contacts during the first second after a level loads make no sound.
			if (Time.timeSinceLevelLoad < 1f)
				return;
			
			AudioSource audioSource = gameObject.GetComponent<AudioSource>();
			if (audioSource == null)
				audioSource = gameObject.AddComponent<AudioSource>();
			
			var terrainHit = false;
			foreach(var contact in collision.contacts)
			{
				var otherGameObject = contact.otherCollider.gameObject;
				if (string.Equals(otherGameObject.name,"Terrain")) {
					terrainHit = true;
					// Once the bar has touched the ground, its Terrain tag makes other bars' exit
					// handlers ignore contacts with it.
					gameObject.tag = "Terrain";
				}
				
				var horseGameObject = GameObjectUtils.gameObjectFromChild(otherGameObject.transform);
				if (string.Equals(horseGameObject.tag,"Horse")) {
					gameObject.tag = "Terrain";
				}
			}
			
			if (terrainHit) {
				audioSource.clip = barHitTerrainAudioClip;
			}
			else {
				audioSource.clip = barHitAudioClip;	
			}
			
			audioSource.volume = 0.33f * Settings.AppSettings.MasterSoundVolume;
			// A spatialBlend of 1 makes the sound fully 3D. Playback starts 0.05 seconds later.
			audioSource.spatialBlend = 1;
			audioSource.PlayDelayed(0.05f);
		}
		catch (System.Exception e) {
			Debug.Log(e);
		}
	}
	
	void OnCollisionExit(Collision collisionInfo) {
		// A bar held by a FixedJoint never raises an event; only free bars do.
		var joint = GetComponent<FixedJoint>();
		if (joint == null) {
			// A wall ignores exits from colliders under its own root object.
			if (wall && GameObjectUtils.gameObjectFromChild(collisionInfo.collider.gameObject.transform) == GameObjectUtils.gameObjectFromChild(transform))
				return;
			
			if (string.Equals(collisionInfo.collider.gameObject.tag,"Terrain"))
				return;
			
			// pos0 is the bar's resting place: the parent position plus the offset ObstacleFactory
			// reads from the bar's name. For walls only the vertical drift counts; a drop of 0.3
			// is ignored and 0.6 is reported. Other bars report any exit.
			var pos0 = transform.parent.position + ObstacleFactory.BarGameObjectPositionFromName(name);
			var diff = transform.position - pos0;
			if (wall && Mathf.Abs(diff.y) < 0.5f) {
				//slight movement 
				return;
			}
			
			ObstacleScript obstacleScript = null;
			var parentTransform = transform;
			// Walks up from the bar's parent to the nearest ancestor with an ObstacleScript; the
			// bar's own object is not checked.
			while (parentTransform.parent != null) 
			{
				parentTransform = parentTransform.parent;
				if (parentTransform.GetComponent<ObstacleScript>()) 
				{
					obstacleScript = parentTransform.GetComponent<ObstacleScript>();
					break;
				}
			}
			
			if (obstacleScript != null) {
				
				var obstacleNumber = obstacleScript.ObstacleNumber;
				// An obstacle with an empty number raises no event.
				if (obstacleNumber.Length > 0)
				{
					if (ObstacleHit != null) {
						ObstacleHitEventArgs eventArgs = new ObstacleHitEventArgs();
						eventArgs.obstacleNumber = obstacleNumber;
						eventArgs.bodyPartName = collisionInfo.collider.gameObject.name;
						ObstacleHit(eventArgs);
					}
				}
			}
		}
	}
}
