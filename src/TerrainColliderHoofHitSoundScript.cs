/*
 * Plays a hoof sound and emits dust particles when a hoof collides with the terrain this component
 * sits on. Each collision's contacts are scanned for a hoof object by name, the owning animal is
 * found by walking up the hierarchy, and effects fire only if that animal is moving fast enough.
 * Volume and particle size grow with the animal's speed, and at most one hoof is handled per
 * collision.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TerrainColliderHoofHitSoundScript : MonoBehaviour {

	/// <summary>
	/// Only colliders whose object has one of these exact names are treated as hooves.
	/// </summary>
	static List<string> hoofNames = new List<string>() { "PKrak5_L", "PKrak5_R", "ZKrak4_L", "ZKrak4_R" };
	public AudioClip hoofHitAudioClip;
	private GameObject lastHoofGameObject;
	/// <summary>
	/// Together with the last hoof object, used to skip repeat hits from the same hoof within 0.05
	/// seconds.
	/// </summary>
	private DateTime lastHitDateTime = DateTime.Now;

	// Use this for initialization
	void Start () {
		// Falls back to a built-in sound when no clip is assigned in the inspector.
		if (hoofHitAudioClip == null)
			hoofHitAudioClip = (AudioClip)Resources.Load(Paths.BuiltInSoundPath(AnimalSoundTypes.HoofHit, AnimalTypes.Horse, AnimalBreeds.Hanoverian, 1));
	}

	void OnCollisionEnter(Collision collision)
	{
		// Ignore in first 3 seconds when the level is loaded.
		if (Time.timeSinceLevelLoad < 3f) return;

		try {
			foreach (ContactPoint contact in collision.contacts) {

				var hoofGameObject = contact.otherCollider.gameObject;

				if (hoofNames.Contains(hoofGameObject.name)) {
					// Don't let multiple hoof sounds to play at the same time.
					if (lastHoofGameObject == hoofGameObject && lastHitDateTime.AddSeconds(0.05f) > DateTime.Now) continue;
					
					Transform root = hoofGameObject.transform;
					// Climbs at most 15 parents to the top-level object, where the animal's
					// behaviour component is expected.
					for (int i = 0; i < 15; i++) {
						if (root.parent == null) break;
						else root = root.parent;
					}

					AnimalBehavior animalBehavior = root.GetComponent<AnimalBehavior>();
					if (animalBehavior == null) continue;			

					// Skips slow or near-idle animals so that standing horses make no sound.
					if (animalBehavior.animal.velocity.magnitude < 0.5f ||
						Mathf.Abs(animalBehavior.animal.smoothedSpeed) < animalBehavior.animal.IDLE_SPEED_THRESHOLD) continue;

					// Add audio source if not added already.
					if (hoofGameObject.GetComponent<AudioSource>() == null) {
						var audioSource = hoofGameObject.AddComponent<AudioSource>();
						audioSource.clip = hoofHitAudioClip;
						audioSource.spatialBlend = 0.9f; //On Android spatialBlend does not have any affect and the sound is stereo
					}

					// Volume is scaled by speed; e.g. speed 5 with MAX_SPEED 36 gives 3.6 × 5 / 36
					// = 0.5, times the master volume, and it is clamped to 0 to 1 before that.
					hoofGameObject.GetComponent<AudioSource>().volume =
						Mathf.Clamp(3.6f * animalBehavior.animal.velocity.magnitude / animalBehavior.animal.MAX_SPEED, 0f, 1f) * Settings.AppSettings.MasterSoundVolume;

					hoofGameObject.GetComponent<AudioSource>().Play();

					// Play animation effect when hoof hits.
					GameObject impactParticleSystem = transform.gameObject;
					float scaleMultiplier = 1f;
					Color color = new Color(0.25f, 0.25f, 0.25f, 0.5f);
					if (impactParticleSystem.GetComponent<ParticleSystem>() != null) {
							ParticleSystem.EmitParams particlesParams = new ParticleSystem.EmitParams();
							particlesParams.position = hoofGameObject.transform.position;
							particlesParams.velocity = Vector3.up;
							particlesParams.startSize = scaleMultiplier * Mathf.Clamp(2.3f * ((3.6f*animalBehavior.animal.velocity.magnitude) / animalBehavior.animal.MAX_SPEED), 0f, 1f);
							particlesParams.startColor = color;
							impactParticleSystem.GetComponent<ParticleSystem>().Emit(particlesParams, 5);
					}

					this.lastHoofGameObject = hoofGameObject;
					this.lastHitDateTime = DateTime.Now;
					// Only the first hoof contact in a collision plays a sound.
					break;
				}
			}
		}
		catch (Exception e){
			Debug.Log(e);
		}
	}

}
