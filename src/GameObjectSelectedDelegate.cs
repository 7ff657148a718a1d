/*
 * Callback receiving screen and world points, two GameObjects and an Animal.
 */
using UnityEngine;

public delegate void GameObjectSelectedDelegate(Vector2 screenPoint, Vector3 worldPoint, GameObject obj, GameObject root, Animal animal);
