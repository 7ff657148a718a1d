/*
 * Builds fence GameObjects for obstacles from Resources prefabs, and later restores them after
 * they have been knocked about. AddFence picks a prefab, places it on the waypoint and adds
 * colliders and bodies by fence type. It then adds bars, cups, water or wall parts and finally
 * applies stored colours. Each movable part is named "Bar | position | rotation" from its local
 * pose when built, so RepairObstacle can parse that name to put it back and re-attach it.
 * GetColors, SetColors and ApplyColors move colours between materials named "ColorN" and the
 * fence's string array.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;

/// <summary>
/// Every member is static, so an instance holds no state.
/// </summary>
public class ObstacleFactory
{
	public ObstacleFactory ()
	{
	}

	/// <summary>
	/// Falls back to fence number 1 of the same set, then to "Set 1" number 1, when a prefab path
	/// does not load. The result is parented under wptGameObject and returned.
	/// </summary>
	public static GameObject AddFence(CourseDesignTypes courseDesignType, Obstacle obstacle, Fence fence, bool withWholeCollider, GameObject wptGameObject)
	{
		string path = Paths.BuiltInFencePath(courseDesignType, fence.fencesSetName, fence.fenceType, fence.fenceNumber);
		GameObject fenceSourceGameObject = (GameObject)Resources.Load(path);
		if (fenceSourceGameObject == null)
		{
			path = Paths.BuiltInFencePath(courseDesignType, fence.fencesSetName, fence.fenceType, 1);
			fenceSourceGameObject = (GameObject)Resources.Load(path);
			if (fenceSourceGameObject == null)
			{
				path = Paths.BuiltInFencePath(courseDesignType, "Set 1", fence.fenceType, 1);
				fenceSourceGameObject = (GameObject)Resources.Load(path);
			}
		}

		GameObject fenceGameObject = (GameObject)UnityEngine.Object.Instantiate(fenceSourceGameObject);

		fenceGameObject.tag = "Fence";
		fenceGameObject.name = "Fence of Obstacle " + obstacle.obstacleNumber;
		// Only direct children are visited; a child keeps its tag and name only if it is tagged
		// "Obstacle" and has a Collider.
		foreach (Transform child in fenceGameObject.transform)
		{
			if (!child.gameObject.tag.Equals("Obstacle") || child.gameObject.GetComponent<Collider>() == null)
			{
				child.gameObject.tag = "Fence";
				child.gameObject.name = "Fence of Obstacle " + obstacle.obstacleNumber;
			}
		}

		fenceGameObject.transform.rotation = wptGameObject.transform.rotation;
		// The fence is shifted along the waypoint's negative right axis, so relativeX = 2 puts it
		// 2 units to the waypoint's left.
		fenceGameObject.transform.position = wptGameObject.transform.position - wptGameObject.transform.right * fence.relativeX ;
		fenceGameObject.transform.parent = wptGameObject.transform;

		if (fence.fenceType != FenceTypes.Water) {
			
				// A kinematic body on the fence root is not moved by physics; water fences get
				// none.
				Rigidbody rigidbody = fenceGameObject.AddComponent<Rigidbody> ();
				rigidbody.mass = 100f;
				rigidbody.isKinematic = true;

		}

		// With a whole collider the fence is a single trigger box, larger for cross-country.
		// Otherwise there are two solid end colliders and no trigger.
		if (withWholeCollider) {
			BoxCollider boxCollider = fenceGameObject.AddComponent<BoxCollider> ();
			boxCollider.size = courseDesignType == CourseDesignTypes.CrossCountry ? new Vector3 (8f, 4f, 6f) : new Vector3 (2.4f, 2.2f, 6f);
			boxCollider.center += Vector3.up * 1f;
			boxCollider.isTrigger = true;
		} else {
			if (fence.fenceType != FenceTypes.Water) {
				// Moves both end colliders 0.28 further out along local forward for "Set 2" and
				// "Chess".
				float fenceSetCorrection = string.Equals (fence.fencesSetName, "Set 2") || string.Equals (fence.fencesSetName, "Chess") ? 0.28f : 0f;
				
				BoxCollider boxCollider = fenceGameObject.AddComponent<BoxCollider> ();
				boxCollider.size = new Vector3 (0.1f, 1.8f, 0.4f);
				boxCollider.center += Vector3.up * 1f + Vector3.forward * (2.16f + fenceSetCorrection);
				boxCollider.isTrigger = false;
				
				CapsuleCollider capsuleCollider = fenceGameObject.AddComponent<CapsuleCollider> ();
				capsuleCollider.radius = 0.2f;
				capsuleCollider.height = 1.6f;
				capsuleCollider.center += Vector3.up * 0.8f;
				capsuleCollider.center -= Vector3.forward * (2.18f + fenceSetCorrection);
				capsuleCollider.isTrigger = false;
			}
		}

		// Walls add no bars here, bars with height 0 or less are skipped, and Liverpool obstacles
		// drop bars under 0.15.
		foreach (Bar bar in fence.bars) {
			if (fence.fenceType == FenceTypes.Wall) {
				continue;
			}
			if (bar.height <= 0) {
				continue;
			}
			if (obstacle.obstacleType == ObstacleTypes.Liverpool && bar.height < 0.15f) {
				continue;
			}

			GameObject barSourceGameObject = (GameObject)Resources.Load (Paths.BuiltInBarPath (courseDesignType, fence.fencesSetName, fence.fenceType, fence.fenceNumber));
			if (barSourceGameObject == null) {
				barSourceGameObject = (GameObject)Resources.Load (Paths.BuiltInBarPath (courseDesignType, "Set 1", fence.fenceType, 1));
			}

			GameObject barGameObject = (GameObject)UnityEngine.Object.Instantiate (barSourceGameObject);
			// Uses the diagonal of the world-space renderer bounds as the bar length; the cups
			// below are placed from it.
			float barLength = barGameObject.GetComponent<Renderer> ().bounds.size.magnitude;
			barGameObject.tag = "Obstacle";
			barGameObject.transform.rotation = fenceGameObject.transform.rotation;
			barGameObject.transform.position = fenceGameObject.transform.position + Vector3.up * bar.height;
			barGameObject.transform.parent = fenceGameObject.transform;
			barGameObject.name = BarGameObjectNameFromPositionAndRotation(barGameObject);
			// Cross bars get their joints only after they are tilted below, so the joint is
			// created at the final pose.
			if (!withWholeCollider && fence.fenceType != FenceTypes.CrossBars) {
				AddRigidbodyAndFixedJoint (barGameObject);
			}

			// Cups sit 0.025 inside each bar end and 0.05 below it, or 0.15 below for cross bars.
			float cupOffset = fence.fenceType != FenceTypes.CrossBars ? 0.05f : 0.15f;
			GameObject leftCupGameObject = (GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load(Paths.BuiltInCupsLeftPath));
			leftCupGameObject.tag = "Fence";
			leftCupGameObject.transform.position = barGameObject.transform.position - barGameObject.transform.forward * (barLength / 2 - 0.025f) + Vector3.down * cupOffset;
			leftCupGameObject.transform.rotation = fenceGameObject.transform.rotation;
			leftCupGameObject.transform.parent = fenceGameObject.transform;
			GameObject rightCupGameObject = (GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load(Paths.BuiltInCupsRightPath));
			rightCupGameObject.tag = "Fence";
			rightCupGameObject.transform.position = barGameObject.transform.position + barGameObject.transform.forward * (barLength / 2 - 0.025f) + Vector3.down * cupOffset;
			rightCupGameObject.transform.rotation = fenceGameObject.transform.rotation;
			rightCupGameObject.transform.parent = fenceGameObject.transform;

			if (fence.fenceType == FenceTypes.CrossBars) {
				// The clone is taken before the bar is moved. It is not parented, so it is
				// parented next and given the bar's local scale.
				GameObject crossPartGameObject = UnityEngine.Object.Instantiate (barGameObject);
				float a = 0.07f;
				float c = 0.15f; // height of the center of the cups
				float length = barGameObject.GetComponent<Renderer>().bounds.size.magnitude;
				// Tilt in degrees from the height left above the cups (c * 1.3 = 0.195). For
				// example, height 1.0 and length 4 give asin(0.805 / 4), about 11.6°. Heights up
				// to 0.195 give 0°, that is, flat bars.
				float alpha = Mathf.Asin(Mathf.Clamp(bar.height - c * 1.3f, 0, float.MaxValue) / length) * Mathf.Rad2Deg;

				barGameObject.transform.position = fenceGameObject.transform.position;
				barGameObject.transform.localRotation = Quaternion.Euler(alpha, -2, 0);
				// Raises the bar centre by half the rise of the tilted bar plus c. With the
				// example above that is 4 * 0.201 / 2 + 0.15, about 0.55.
				barGameObject.transform.localPosition += Vector3.up * (length * Mathf.Sin(alpha * Mathf.Deg2Rad) / 2 + c);
				barGameObject.transform.localPosition -= Vector3.right * a;
				// Shifts the bar along forward by a third of the length lost to the tilt. The
				// cross part below moves the opposite way and also 0.07 to the other side, so the
				// two bars form an X.
				barGameObject.transform.localPosition -= length * Vector3.forward * (1 - Mathf.Cos(alpha * Mathf.Deg2Rad)) / 3;
				barGameObject.name = BarGameObjectNameFromPositionAndRotation(barGameObject);
				if (!withWholeCollider) {
					AddRigidbodyAndFixedJoint (barGameObject);
				}

				crossPartGameObject.transform.parent = fenceGameObject.transform;
				crossPartGameObject.transform.localScale = barGameObject.transform.localScale;
				
				crossPartGameObject.transform.position = fenceGameObject.transform.position;
				crossPartGameObject.transform.localRotation = Quaternion.Euler(-alpha, -2, 0);
				crossPartGameObject.transform.localPosition += Vector3.up * (length * Mathf.Sin(alpha * Mathf.Deg2Rad) / 2 + c);
				crossPartGameObject.transform.localPosition += Vector3.right * a;
				crossPartGameObject.transform.localPosition += length * Vector3.forward * (1 - Mathf.Cos(alpha * Mathf.Deg2Rad)) / 3;
				crossPartGameObject.name = BarGameObjectNameFromPositionAndRotation(crossPartGameObject);
				if (!withWholeCollider) {
					AddRigidbodyAndFixedJoint (crossPartGameObject);
				}
			}
		}

		if (fence.fenceType == FenceTypes.Water)
		{
			// Water is lifted 0.04 and stretched along x by obstacleSpread.
			fenceGameObject.transform.position += Vector3.up * 0.04f;

			fenceGameObject.transform.localScale = new Vector3 (fenceGameObject.transform.localScale.x * obstacle.obstacleSpread, fenceGameObject.transform.localScale.y, fenceGameObject.transform.localScale.z);

			if (!withWholeCollider)
			{
				// Without a whole collider the water's mesh collider is removed; the invisible
				// bars added below take its place.
				MeshCollider meshCollider = fenceGameObject.GetComponentInChildren<MeshCollider>();

				if (meshCollider != null)
					UnityEngine.Object.DestroyImmediate(meshCollider);
			}

			// i runs -1 then 1, giving two invisible bars 0.25 up at half the spread on either
			// side of the centre.
			for (int i = -1; i < 2; i+=2)
			{
				var barSourceGameObject = (GameObject)Resources.Load(Paths.BuiltInBarPath(courseDesignType, fence.fencesSetName, FenceTypes.Bars, fence.fenceNumber));

				var barGameObject = (GameObject)UnityEngine.Object.Instantiate(barSourceGameObject);
				float barLength = barGameObject.GetComponent<Renderer> ().bounds.size.magnitude;
				barGameObject.tag = "Obstacle";

				barGameObject.transform.rotation = fenceGameObject.transform.rotation;
				barGameObject.transform.position = fenceGameObject.transform.position + Vector3.up * 0.25f + (float)i * fenceGameObject.transform.right * (obstacle.obstacleSpread / 2);
				barGameObject.transform.parent = fenceGameObject.transform;
				barGameObject.GetComponent<Renderer>().enabled = false;
				barGameObject.name = BarGameObjectNameFromPositionAndRotation(barGameObject);
				if (!withWholeCollider) {
					AddRigidbodyAndFixedJoint (barGameObject);
				}
			}

			// A third invisible bar lies at the water's centre, scaled to 80% of the spread along
			// x.
			GameObject barSourceUpGameObject = (GameObject)Resources.Load (Paths.BuiltInBarPath (courseDesignType, fence.fencesSetName, fence.fenceType, fence.fenceNumber));
			GameObject barUpGameObject = (GameObject)UnityEngine.Object.Instantiate (barSourceUpGameObject);
			float barLengthUp = barUpGameObject.GetComponent<Renderer> ().bounds.size.magnitude;
			barUpGameObject.tag = "Obstacle";
			barUpGameObject.transform.rotation = fenceGameObject.transform.rotation;
			barUpGameObject.transform.position = fenceGameObject.transform.position;
			barUpGameObject.transform.localScale = new Vector3(obstacle.obstacleSpread * 0.8f, 1f, 1f);
			barUpGameObject.transform.parent = fenceGameObject.transform;
			barUpGameObject.GetComponent<Renderer>().enabled = false;
			barUpGameObject.name = BarGameObjectNameFromPositionAndRotation(barUpGameObject);
			if (!withWholeCollider) {
				AddRigidbodyAndFixedJoint (barUpGameObject);
			}
		}
		else
		{
			if (fence.fenceType == FenceTypes.Solid)
			{
			}
			else
			{
				// Builds the wall from brick rows plus a row of top bricks, and sets
				// bars[0].height as the wall height.
				if (fence.fenceType == FenceTypes.Wall)
				{
					var wallBrickSourceBrickPartGameObject = (GameObject)Resources.Load(Paths.BuiltInWallBrickPath(courseDesignType, fence.fencesSetName, fence.fenceNumber));
					if (wallBrickSourceBrickPartGameObject == null) {
						wallBrickSourceBrickPartGameObject = (GameObject)Resources.Load(Paths.BuiltInWallBrickPath(courseDesignType, fence.fencesSetName, 1));
					}

					float wallBrickTweak = 0;
					float wallHeight = fence.bars[0].height;

					float wallBrickHeight = wallBrickSourceBrickPartGameObject.GetComponent<Renderer>().bounds.size.y - wallBrickTweak;
					float wallBrickDepth = wallBrickSourceBrickPartGameObject.GetComponent<Renderer>().bounds.size.z - wallBrickTweak;

					var wallTopBrickSourceBrickPartGameObject = (GameObject)Resources.Load(Paths.BuiltInWallTopBrickPath(courseDesignType, fence.fencesSetName, fence.fenceNumber));
					if (wallTopBrickSourceBrickPartGameObject == null) {
						wallTopBrickSourceBrickPartGameObject = (GameObject)Resources.Load(Paths.BuiltInWallTopBrickPath(courseDesignType, fence.fencesSetName, 1));
					}

					float wallTopBrickHeight = wallTopBrickSourceBrickPartGameObject.GetComponent<Renderer>().bounds.size.y - wallBrickTweak;

					// Rows needed below the top brick. For example, wall 1.3, top brick 0.2 and
					// brick 0.25 give ceil(4.4) = 5 rows, with the last one filled to (1.3 - 1.2)
					// / 0.25 = 0.4. A wall no taller than the top brick gives zero or fewer rows,
					// so none are built.
					int nRows = Mathf.CeilToInt((wallHeight - wallTopBrickHeight) / wallBrickHeight);
					float topRowNormalizedDepth = (wallHeight - (wallBrickHeight * (nRows - 1) + wallTopBrickHeight)) / wallBrickHeight;

					for (int i = 0; i < nRows; i++)
					{
						// Each row has five bricks, spaced by brick depth from local z -1.275.
						for (int j = 0; j < 5; j++)
						{
							GameObject brickGameObject = UnityEngine.Object.Instantiate<GameObject>(wallBrickSourceBrickPartGameObject);
							brickGameObject.tag = "Obstacle";

							var rigidbody = brickGameObject.AddComponent<Rigidbody>();
							// Lower rows are heavier: row 0 weighs 40, row 8 weighs 8, and from
							// row 9 on every row weighs 5.
							float mass = 40 - i * 4;
							if (mass < 5) {
								mass = 5;
							}
							rigidbody.mass = mass;

							BoxCollider boxCollider = brickGameObject.AddComponent<BoxCollider> ();
							// boxCollider.transform is the brick's own Transform, so this scales
							// the brick itself. The top regular row later overwrites it.
							boxCollider.transform.localScale = new Vector3 (0.98f, 1f, 0.98f);

							brickGameObject.transform.parent = fenceGameObject.transform;
							brickGameObject.transform.localRotation = Quaternion.Euler (-90f, 0, 0);
							brickGameObject.transform.localPosition = new Vector3 (-0.021f, 0.12f + i * wallBrickHeight, -1.275f + j * wallBrickDepth);
							if (i == nRows - 1) {
								// The last row is squashed to the remaining fraction and lowered
								// by the part that was removed, so its top meets the top-brick
								// row. In the example it is lowered by 0.25 * 0.6 = 0.15.
								brickGameObject.transform.localScale = new Vector3(1, 1, topRowNormalizedDepth);
								brickGameObject.transform.localPosition = new Vector3(brickGameObject.transform.localPosition.x, brickGameObject.transform.localPosition.y - wallBrickHeight * (1 - topRowNormalizedDepth), brickGameObject.transform.localPosition.z);
							}
						}
					}
					
					for (int i = 0; i < 5; i++)
					{
						GameObject brickGameObject = UnityEngine.Object.Instantiate(wallTopBrickSourceBrickPartGameObject);
						brickGameObject.tag = "Obstacle";
						brickGameObject.AddComponent<Rigidbody>();
						BoxCollider boxCollider = brickGameObject.AddComponent<BoxCollider> ();
						boxCollider.transform.localScale = new Vector3 (0.98f, 1f, 0.98f);
						
						brickGameObject.transform.parent = fenceGameObject.transform;
						brickGameObject.transform.localRotation = Quaternion.Euler (-90f, 0, 0);
						// Top bricks sit with their base at wallHeight minus the top-brick height,
						// so the wall ends at wallHeight.
						brickGameObject.transform.localPosition = new Vector3(-0.021f, wallHeight - wallTopBrickHeight, -1.275f + i * wallBrickDepth);
						brickGameObject.name = BarGameObjectNameFromPositionAndRotation(brickGameObject);
						// The joint helper replaces the body with a non-kinematic one. Marking the
						// script as wall makes RepairObstacle leave this fence's bar-named parts
						// as built.
						if (!withWholeCollider) {
							AddRigidbodyAndFixedJoint (brickGameObject);
							brickGameObject.GetComponent<BarColliderScript>().wall = true;
						}
						// Removing the joint leaves each top brick as a free, non-kinematic body.
						UnityEngine.Object.Destroy(brickGameObject.GetComponent<FixedJoint>());
					}

					// Uses an invisible plain bar 0.2 up and 0.4 to the right as a solid capsule
					// along local z. It gets no Rigidbody.
					var barSourceGameObject = (GameObject)Resources.Load(Paths.BuiltInBarPath(courseDesignType, fence.fencesSetName, FenceTypes.Bars, 1));
					
					var barGameObject = (GameObject)UnityEngine.Object.Instantiate(barSourceGameObject);
					float barLength = barGameObject.GetComponent<Renderer> ().bounds.size.magnitude;
					barGameObject.tag = "Obstacle";

					barGameObject.transform.rotation = fenceGameObject.transform.rotation;
					barGameObject.transform.position = fenceGameObject.transform.position + Vector3.up * 0.2f + fenceGameObject.transform.right * 0.4f;
					barGameObject.transform.parent = fenceGameObject.transform;
					barGameObject.GetComponent<Renderer>().enabled = false;
					barGameObject.name = BarGameObjectNameFromPositionAndRotation(barGameObject);
					CapsuleCollider capsuleCollider = barGameObject.AddComponent<CapsuleCollider> ();
					capsuleCollider.direction = 2;
					capsuleCollider.radius = 0.0475f; // == 2.5f / 2f * 3.8f / 100f, see definition of bar with specific id
					capsuleCollider.height = barLength;
					capsuleCollider.isTrigger = false;
				}
				else {
					// Cross-country fences are scaled by crossCountryHeight: x is capped at a
					// per-type maximum, y is not capped, and z is always 1.5. For example, a coop
					// at 1.4 gives x * 1.2 and y * 1.4.
					if (courseDesignType == CourseDesignTypes.CrossCountry) {
						float scaleHeight;
						switch (fence.fenceType) {
						case FenceTypes.CrossCountryRollTop:
						case FenceTypes.CrossCountrySkiJump:
						case FenceTypes.CrossCountryChair:
						case FenceTypes.CrossCountryWall:
							scaleHeight = 1.15f;
							break;
						case FenceTypes.CrossCountryCoop:
							scaleHeight = 1.2f;
							break;
						default:
							scaleHeight = 1.25f;
							break;
						}
						fenceGameObject.transform.localScale = new Vector3(fenceGameObject.transform.localScale.x * Mathf.Clamp(fence.crossCountryHeight, 0, scaleHeight), fenceGameObject.transform.localScale.y * fence.crossCountryHeight, fenceGameObject.transform.localScale.z * 1.5f);
						// Direct children tagged "Obstacle" get a kinematic mass-100 body, so they
						// stay in place until something makes them non-kinematic.
						foreach (Transform child in fenceGameObject.transform) {
							if (child.tag == "Obstacle") {
								var rigidbody = child.gameObject.AddComponent<Rigidbody> ();
								
								rigidbody.mass = 100f;
								rigidbody.drag = 0.5f;
								rigidbody.angularDrag = 0.05f;
								rigidbody.useGravity = true;
								rigidbody.isKinematic = true;
								rigidbody.interpolation = RigidbodyInterpolation.None;
								rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
							}
						}
					}
				}
			}
		}

		/* colors */
		if (fence.colors != null)
		{
			// Colours are applied last, after every part exists, so the bar, cup and brick
			// materials are coloured too.
			ApplyColors(fence.colors, fenceGameObject);
		}

		return fenceGameObject;
	}

	/// <summary>
	/// Returns one colour per distinct colourable material name; slot i reads "Color{i+1}" or its "
	/// (Instance)" variant. A slot with no match stays default(Color), with all channels zero.
	/// </summary>
	public static Color[] GetColors(GameObject fenceGameObject)
	{
		var materialLibrary = GetColorableMaterials(fenceGameObject);
		
		var colors = new Color[materialLibrary.Count];
		
		for (int i = 0; i < materialLibrary.Count; i++)
		{
			var materialName = NameForColorAtIndex(i);

			if (!materialLibrary.ContainsKey(materialName))
			{
				// Falls back to the name carried by a material instance.
				materialName = string.Format("{0} (Instance)", materialName);
			}
			
			if (materialLibrary.ContainsKey(materialName))
			{
				var list = materialLibrary[materialName];
				
				if (list.Count > 0)
				{
					var material = list[0];

					colors[i] = material.color;
				}
			}
		}
		
		return colors;
	}

	/// <summary>
	/// Only writes the fence data as strings. The GameObject changes when AddFence runs again and
	/// calls ApplyColors.
	/// </summary>
	public static void SetColors(Fence fence, Color[] colors)
	{
		var colorStrings = new string[colors.Length];

		for (int i = 0; i < colors.Length; i++)
		{
			colorStrings[i] = ColorUtils.StringFromColor(colors[i]);
		}

		fence.colors = colorStrings;
	}

	/// <summary>
	/// String i colours every material under "Color{i+1}" or its " (Instance)" name; strings with
	/// no matching material are ignored.
	/// </summary>
	private static void ApplyColors(string[] colors, GameObject fenceGameObject)
	{
		var materialLibrary = GetColorableMaterials(fenceGameObject);

		for (int i = 0; i < colors.Length; i++)
		{
			var materialName = NameForColorAtIndex(i);
			var value = colors[i];
			var color = ColorUtils.ColorFromString(value);

			if (!materialLibrary.ContainsKey(materialName))
			{
				materialName = string.Format("{0} (Instance)", materialName);
			}

			if (materialLibrary.ContainsKey(materialName))
			{
				var materials = materialLibrary[materialName];

				 foreach (var material in materials)
				 {
					material.color = color;
				 }
			}
		}
	}

	/// <summary>
	/// The index is zero-based, while material names are one-based: 0 gives "Color1".
	/// </summary>
	private static string NameForColorAtIndex(int i)
	{
		return string.Format("Color{0}", i + 1);
	}

	/// <summary>
	/// Groups every material whose name contains "Color" (case-sensitive) by its exact name, and
	/// adds each material only once per key.
	/// </summary>
	public static Dictionary<string, List<Material>> GetColorableMaterials(GameObject fenceGameObject)
	{
		var materials = GameObjectUtils.GetAllMaterials(fenceGameObject);
		
		var materialLibrary = new Dictionary<string, List<Material>>();
		
		foreach (var material in materials)
		{
			if (material.name.Contains("Color"))
			{
				var key = material.name;
				
				if (!materialLibrary.ContainsKey(key))
				{
					materialLibrary.Add(key, new List<Material>());
				}
				
				var array = materialLibrary[key];
				
				if (!array.Contains(material))
					array.Add(material);
				
				materialLibrary[key] = array;
			}
		}
		
		return materialLibrary;
	}

	/// <summary>
	/// This overload always adds a BarColliderScript.
	/// </summary>
	private static void AddRigidbodyAndFixedJoint(GameObject barGameObject)
	{
		AddRigidbodyAndFixedJoint (barGameObject, true);
	}

	/// <summary>
	/// Replaces any joint and body, adds a FixedJoint with no connected body, and then turns the
	/// body non-kinematic with continuous collision detection. With no connected body the joint
	/// holds the part to its world pose at creation until the force passes 120 or the torque passes
	/// 40; after that the part falls freely.
	/// </summary>
	private static void AddRigidbodyAndFixedJoint(GameObject barGameObject, bool addBarColliderScript)
	{
		var fixedJoint = barGameObject.GetComponent<FixedJoint>();
		
		if (fixedJoint != null)
		{
			UnityEngine.Object.DestroyImmediate(fixedJoint);
		}
		
		AddRigidbody(barGameObject);
		
		FixedJoint f = barGameObject.AddComponent<FixedJoint>();
		f.connectedBody = null;
		f.breakForce = 120;
		f.breakTorque = 40;
		
		Rigidbody rigidbody = barGameObject.GetComponent<Rigidbody>();
		rigidbody.isKinematic = false;
		
		rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous; // for fast horse and moving bar
		
		if (addBarColliderScript)
			barGameObject.AddComponent<BarColliderScript>();
	}

	/// <summary>
	/// Removes any existing Rigidbody and adds a fresh kinematic one with mass 8, which callers may
	/// turn non-kinematic.
	/// </summary>
	public static void AddRigidbody(GameObject barGameObject)
	{
		Rigidbody rigidbody1 = barGameObject.GetComponent<Rigidbody>();

		if (rigidbody1 != null)
		{
			rigidbody1.isKinematic = true;
		}

		if (rigidbody1 != null)
		{
			UnityEngine.Object.DestroyImmediate(rigidbody1);
		}

		Rigidbody rigidbody = barGameObject.AddComponent<Rigidbody>();
		
		rigidbody.mass = 8f;
		rigidbody.drag = 0.5f;
		rigidbody.angularDrag = 0.05f;
		rigidbody.useGravity = true;
		rigidbody.isKinematic = true;
		rigidbody.interpolation = RigidbodyInterpolation.None;
		rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
	}

	/// <summary>
	/// Gives "Bar | (x, y, z) | (x, y, z, w)" from the local pose. The pose is kept only as
	/// precisely as Vector3 and Quaternion ToString print it.
	/// </summary>
	private static string BarGameObjectNameFromPositionAndRotation(GameObject gameObject)
	{
		string result = "Bar | " + gameObject.transform.localPosition.ToString () + " | " + gameObject.transform.localRotation.ToString ();

		return result;
	}

	/// <summary>
	/// Expects the "Bar | (x, y, z) | (...)" name format. Any other number of '|' parts gives
	/// Vector3.zero.
	/// </summary>
	public static Vector3 BarGameObjectPositionFromName(string name) {
		// Strips the brackets and splits on commas. float.Parse allows the spaces left around each
		// number.
		var names = name.Split(new Char [] {'|'});
		if (names.Length == 3) {
			string position = names[1];
			position = position.Replace("(", string.Empty).Replace(")", string.Empty);
			var listCoordinates = position.Split(new Char[] {','});
			return new Vector3 (float.Parse (listCoordinates [0], CultureInfo.InvariantCulture), 
			                      float.Parse (listCoordinates [1], CultureInfo.InvariantCulture), 
			                      float.Parse (listCoordinates [2], CultureInfo.InvariantCulture));
		}
		return Vector3.zero;
	}

	/// <summary>
	/// Parses the same name format as BarGameObjectPositionFromName and also restores rotation as
	/// quaternion x, y, z, w. A name without exactly three '|' parts leaves the transform
	/// unchanged.
	/// </summary>
	private static void ApplyBarGameObjectPositionAndRotationFromName(GameObject gameObject)
	{
		var names = gameObject.name.Split(new Char [] {'|'});

		if (names.Length == 3)
		{
			string position = names[1];

			position = position.Replace("(", string.Empty).Replace(")", string.Empty);

			var listCoordinates = position.Split(new Char[] {','});

			gameObject.transform.localPosition = new Vector3(float.Parse(listCoordinates[0], CultureInfo.InvariantCulture), 
			                                                 float.Parse(listCoordinates[1], CultureInfo.InvariantCulture), 
			                                                 float.Parse(listCoordinates[2], CultureInfo.InvariantCulture));

			string rotation = names[2];
			
			rotation = rotation.Replace("(", string.Empty).Replace(")", string.Empty);
			
			var listQuaternions = rotation.Split(new Char[] {','});
			
			gameObject.transform.localRotation = new Quaternion(float.Parse(listQuaternions[0], CultureInfo.InvariantCulture),
			                                                   float.Parse(listQuaternions[1], CultureInfo.InvariantCulture),
			                                                   float.Parse(listQuaternions[2], CultureInfo.InvariantCulture),
			                                                   float.Parse(listQuaternions[3], CultureInfo.InvariantCulture));
		}
	}

	/// <summary>
	/// Every child whose name starts with "Bar" is reset to the pose stored in its name; all but the
	/// parts of a wall are given a fresh body and joint.
	/// </summary>
	public static void RepairObstacle(GameObject obstacleGameObject)
	{
		// The list also holds the root and every depth below it, not just direct children.
		var transforms = obstacleGameObject.GetComponentsInChildren<Transform>();

		foreach (var t in transforms)
		{
			if (t.gameObject.name.StartsWith("Bar"))
			{
				ApplyBarGameObjectPositionAndRotationFromName(t.gameObject);
				// Wall parts stay as built: top bricks loose, the invisible bar without a body.
				if (t.parent != null && t.parent.GetComponentsInChildren<BarColliderScript>().Any(s => s.wall))
				{
					continue;
				}
				// The pose is restored before the joint is rebuilt, so the new joint holds the
				// part at its built place.
				AddRigidbodyAndFixedJoint(t.gameObject);
			}
		}
	}

	/// <summary>
	/// Counts only direct children tagged "Fence", starting at 1, and returns null when fewer exist
	/// than fenceNumber.
	/// </summary>
	public static GameObject GetFence(GameObject obstacleGameObject, int fenceNumber)
	{
		int i = 1;
		foreach (var transform in obstacleGameObject.transform)
		{
			if (string.Equals(((Transform)transform).tag, "Fence"))
			{
				if (fenceNumber == i) {
					return ((Transform)transform).gameObject;
				}
				i++;
			}
		}

		return null;
	}
}
