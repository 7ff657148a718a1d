/*
 * Serializable grass area: center transform, radius and food item count.
 */
using UnityEngine;

[System.Serializable]
public class GrassArea {
	public Transform center;
	public float radius = 1.0f;
	public int numFoodItems = 1;
}
