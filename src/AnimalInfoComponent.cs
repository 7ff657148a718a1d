/*
 * Keeps an animal's Pedigree on its GameObject and, on destroy, destroys each listed texture,
 * logging any exception.
 */
using System;
using UnityEngine;

public class AnimalInfoComponent : MonoBehaviour
{
	public Pedigree pedigree;
	public System.Collections.Generic.List<UnityEngine.Texture2D> texturesToDestroyOnDestroy;
	
	void OnDestroy() {
		try {
			if(texturesToDestroyOnDestroy != null) {
				foreach(Texture2D texture in texturesToDestroyOnDestroy) {
					Destroy(texture);
				}
			}
		}
		catch(Exception e) {
			Debug.Log(e);
		}
	}
}
