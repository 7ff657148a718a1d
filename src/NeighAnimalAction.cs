/*
 * Plays a neigh animation on layer 3 and, on the first Update only, a neigh sound. The sound set
 * and pool size depend on whether the animal is an adult male, an adult female or neither. The
 * clip plays from an AudioSource on the head bones. didNeigh limits the sound and the
 * lastNeighTime stamp to once per action, although Update runs every frame. Any exception from
 * loading or playing is logged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Settings;

/// <summary>
/// Making the animal neigh. For most animals neigh looks like opening mouth.
/// </summary>
public class NeighAnimalAction : AnimalAction
{
	
	private bool didNeigh;
	private AudioSource audio;

	public NeighAnimalAction (Animal animal) : base(animal, ActionTypes.Neigh)
	{

	}

	public override int AnimationLayerIndex {
		get {
			return 3;
		}
	}

	public override AnimatorCommand AnimatorCommandForAction {
		get {
			return AnimatorCommand.Neigh;
		}
	}

	public override List<int> AnimatorStatesForAction {
		get {
			List<int> states = new List<int>();
			states.Add(AnimatorStates.NeighHeadState);
			return states;
		}
	}

	public override float CancelNormalizedLength {
		get {
			return 0.95f;
		}
	}

	public override float CancelSpeedUpCoeff {
		get {
			return 2f;
		}
	}

	public override bool IsCancellable {
		get {
			return true;
		}
	}

	public override int MaxAnimatonIndex {
		get {
			return 7;
		}
	}

	public override bool MoveTailAllowed {
		get {
			return false;
		}
	}

	public override bool MovingAllowed {
		get {
			return false;
		}
	}

	public override bool RepeatRunningStageAllowed {
		get {
			return true;
		}
	}

	public override float RequiredMinimumSpeed {
		get {
			return 0f;
		}
	}

	public override bool SendsEventWhenCompleted {
		get {
			return true;
		}
	}

	public override float TimeoutSeconds {
		get {
			return 7f;
		}
	}

	public override void Update ()
	{
		if (!didNeigh) {
			didNeigh = true;

			try {
				AnimalBehavior beh = animal.gameObject.GetComponent<AnimalBehavior>();
				Pedigree pedigree = beh.pedigree;
				AnimalSoundTypes neighSoundType;
				int max;
				if (beh.animal.IsAdultMale) {
					neighSoundType = AnimalSoundTypes.StallionNeigh;
					max = 2;
				} else if (beh.animal.IsAdultFemale) {
					neighSoundType = AnimalSoundTypes.Neigh;
					max = 8;
				} else {
					neighSoundType = AnimalSoundTypes.FoalNeigh;
					max = 10;
				}

				// Random.value lies in 0..1 inclusive, so the index runs from 0 to max: with max
				// 2, 0.5 gives floor(1.495) = 1 and 1.0 gives floor(2.99) = 2.
				int randomSound = Mathf.FloorToInt(UnityEngine.Random.value * (max + 0.99f));

				// The breed is fixed to Hanoverian; only the animal type comes from the pedigree.
				string path = Paths.BuiltInSoundPath(neighSoundType, pedigree.animalType, AnimalBreeds.Hanoverian, randomSound);
				AudioClip neighClip = (AudioClip)Resources.Load(path);
								
				GameObject headBones = animal.gameObject.transform.Find(animal.HeadBonesPath).gameObject;
				// A source is added only if the head bones lack one, so later neighs reuse it.
				if (headBones.GetComponent<AudioSource>() == null) {
					headBones.AddComponent<AudioSource>();
				}
				audio = headBones.GetComponent<AudioSource>();
				audio.clip = neighClip;
				audio.spatialBlend = 0.9f;
				audio.volume = 1f * AppSettings.MasterSoundVolume;
				audio.Play();
			} catch (Exception e) {
				Debug.LogError(e);
			}
			
			// This runs outside the try, so the neigh time is recorded even when the sound fails.
			animal.timing.lastNeighTime = System.DateTime.Now;
		}
	}
}
