/*
 * Samples the ground and water under an animal's front and back feet once, in the constructor, and
 * exposes the results as read-only properties. Ground height is the terrain height, raised to any
 * higher "Floor"-tagged collider hit by a downward ray. Water depth is measured from the
 * "Water"-tagged hit above the front feet to the front-feet ground, and the depth thresholds set
 * the in-water, deep-water and swimming flags.
 */
using UnityEngine;
using System;

public class TerrainSensoryData {

	private float minWaterDepthToSwim;
	private bool isInsideWater;
	private bool isInsideDeepWater;
	private bool isSwimming;
	private Vector3 waterRaycastHitPoint;
	private float waterDepth;
	private float gZeroFrontFeet;
	private float gZeroBackFeet;
	private float gZero;

	public TerrainSensoryData(Animal animal) {
		float bodyLength = animal.BodyLength;
		// Scales with the animal: with localScale.y 1, depth must exceed 1.5 to swim.
		minWaterDepthToSwim = 1.5f * animal.gameObject.transform.localScale.y;
		// Front and back feet points lie half a body length ahead of and behind the animal's
		// position along its forward direction.
		Vector3 frontFootsPosition = animal.GetPosition() + (animal.Forward * (bodyLength / 2));
		Vector3 backFootsPosition = animal.GetPosition() - (animal.Forward * (bodyLength / 2));

		// The terrain under the front feet is used to sample both feet, even when the back feet
		// lie over a neighbouring terrain.
		Terrain terrain = GetTerrainAtPoint(frontFootsPosition);
		gZeroFrontFeet = terrain.SampleHeight(frontFootsPosition);
		gZeroBackFeet = terrain.SampleHeight(backFootsPosition);

		waterRaycastHitPoint = Vector3.zero;
		Vector3 floorRaycastHitPointFrontFeet = Vector3.zero;
		Vector3 floorRaycastHitPointBackFeet = Vector3.zero;

		float raycastHeight = 50;
		// Ray starts 50 above the feet and is 150 long, so it reaches 100 below them.
		RaycastHit[] hitsOverFrontFeet = Physics.RaycastAll(frontFootsPosition + (Vector3.up * raycastHeight), Vector3.down, raycastHeight * 3);
		foreach (RaycastHit hit in hitsOverFrontFeet) {
			// If several water colliders are hit, the last one in the returned array wins.
			if (string.Equals(hit.collider.gameObject.tag, "Water")) {
				waterRaycastHitPoint = hit.point;
			}
			else if (string.Equals(hit.collider.gameObject.tag, "Floor")) {
				// Floor hits more than 2.5 above the animal are ignored; among the rest the
				// highest is kept, with a zero vector meaning no hit yet.
				if ((hit.point.y < animal.GetPosition().y + 2.5f)) {
					if ((floorRaycastHitPointFrontFeet == Vector3.zero) || (floorRaycastHitPointFrontFeet.y < hit.point.y))
						floorRaycastHitPointFrontFeet = hit.point;
				}
			}
		}

		// Only floor is checked under the back feet; water depth comes from the front feet alone.
		RaycastHit[] hitsOverBackFeet = Physics.RaycastAll(backFootsPosition + (Vector3.up * raycastHeight), Vector3.down, raycastHeight * 3);
		foreach (RaycastHit hit in hitsOverBackFeet) {
			if (string.Equals(hit.collider.gameObject.tag, "Floor")) {
				if ((hit.point.y < animal.GetPosition().y + 2.5f)) {
					if ((floorRaycastHitPointBackFeet == Vector3.zero) || (floorRaycastHitPointBackFeet.y < hit.point.y))
						floorRaycastHitPointBackFeet = hit.point;
				}
			}
		}

		// A floor hit only replaces the terrain height when it is higher, e.g. a platform above
		// the ground.
		if ((floorRaycastHitPointFrontFeet != Vector3.zero) && (floorRaycastHitPointFrontFeet.y > gZeroFrontFeet))
			gZeroFrontFeet = floorRaycastHitPointFrontFeet.y;
		if ((floorRaycastHitPointBackFeet != Vector3.zero) && (floorRaycastHitPointBackFeet.y > gZeroBackFeet))
			gZeroBackFeet = floorRaycastHitPointBackFeet.y;

		gZero = (gZeroFrontFeet + gZeroBackFeet) / 2;

		
		// Example: water surface at 10.3 over ground at 10 gives depth 0.3, inside water (above
		// 0.05) but not deep (0.4 or less); a surface below the ground gives a negative depth,
		// clamped to 0 with isInsideWater false.
		if (waterRaycastHitPoint != Vector3.zero) {
			waterDepth = waterRaycastHitPoint.y - gZeroFrontFeet;
			isInsideWater = waterDepth > 0.05f;
			if (waterDepth < 0)
				waterDepth = 0;
		} else {
			waterDepth = 0;
		}

		isInsideDeepWater = waterDepth > 0.4f;

		isSwimming = (waterDepth > minWaterDepthToSwim);
	}

	public float MinWaterDepthToSwim { get { return minWaterDepthToSwim; } }
	public bool IsInsideWater { get { return isInsideWater; } }
	public bool IsInsideDeepWater { get { return isInsideDeepWater; } }
	public bool IsSwimming { get { return isSwimming; } }
	public Vector3 WaterRaycastHitPoint { get { return waterRaycastHitPoint; } }
	public float WaterDepth { get { return waterDepth; } }
	public float GZeroFrontFeet { get { return gZeroFrontFeet; } }
	public float GZeroBackFeet { get { return gZeroBackFeet; } }
	public float GZero { get { return gZero; } }

	/// <summary>
	/// The first active terrain whose XZ rectangle contains the point wins; if none does,
	/// Terrain.activeTerrain is returned.
	/// </summary>
	public static Terrain GetTerrainAtPoint(Vector3 point) {
		Terrain result = Terrain.activeTerrain;
		Terrain[] terrains = Terrain.activeTerrains;
		foreach (Terrain t in terrains) {
			Vector3 pos = t.GetPosition();
			Vector3 dimensions = t.terrainData.size;
			Rect terrainRect = new Rect(pos.x, pos.z, dimensions.x, dimensions.z);
			if (terrainRect.Contains(new Vector2(point.x, point.z))) {
				result = t;
				break;
			}
		}
		return result;
	}

	public static float SampleHeight(Vector3 point) {
		return GetTerrainAtPoint(point).SampleHeight(point);
	}

}
