/*
 * Builds and maintains the Unity scene objects that show a course design: each waypoint, obstacle
 * and decoration becomes a direct child of one route object, and later calls find it again by a
 * name made of a prefix plus the item number. The Add methods walk the design's arrays and call
 * the Update methods, which replace or reuse the child with that name. The Delete methods find
 * children by tag and parse the number at the end of each name, so names and numbers must stay in
 * step. Lines, the course border, the grid and the ruler are stretched cube primitives, and the
 * preview path is a built mesh. In every range-taking overload a negative fromNumber selects all
 * items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Settings;
using UnityEngine;
public class RouteGameObjectFactory
{
    /// <summary>
    /// Looks up a child by the same naming scheme the Update methods use. For example, a Decoration
    /// numbered 3 is sought as "Decoration3" and any other waypoint numbered 3 as "Waypoint3".
    /// Returns null when no such child exists.
    /// </summary>
    public static GameObject FindRouteGameObject(GameObject routeGameObject, Waypoint wpt)
    {
        var waypointName = (wpt is Decoration ? "Decoration" : "Waypoint") + wpt.number;
        var waypoint = routeGameObject.transform.FindChild(waypointName);
        if (waypoint != null)
        {
            return waypoint.gameObject;
        }
        return null;
    }

    /// <summary>
    /// Collects the direct children tagged Waypoint, LineBetweenWaypoints or WaypointLabel, in
    /// child order. The pieces made by Add3dLineOnGround carry the same tag but sit one level down
    /// under their container, so only that container is returned here.
    /// </summary>
    public static List<GameObject> FindRouteWaypointsLinesAndLabels(GameObject routeGameObject)
    {
        var lines = new List<GameObject>();
        foreach (Transform obj in routeGameObject.transform)
        {
            if (obj.gameObject.tag == "Waypoint")
            {
                lines.Add(obj.gameObject);
            }
            else if (String.Equals(obj.gameObject.tag, "LineBetweenWaypoints"))
            {
                lines.Add(obj.gameObject);
            }
            else if (String.Equals(obj.gameObject.tag, "WaypointLabel"))
            {
                lines.Add(obj.gameObject);
            }
        }
        return lines;
    }

    /// <summary>
    /// Only direct children with the Decoration tag are returned; their names are not checked.
    /// </summary>
    public static List<GameObject> FindRouteDecorations(GameObject routeGameObject)
    {
        var decorations = new List<GameObject>();
        foreach (Transform obj in routeGameObject.transform)
        {
            if (obj.gameObject.tag == "Decoration")
            {
                decorations.Add(obj.gameObject);
            }
        }
        return decorations;
    }

    public static void DeleteRouteWaypointsAndLines(GameObject routeGameObject)
    {
        // The -1 range makes the overload below delete every matching child.
        DeleteRouteWaypointsAndLines(routeGameObject, -1, -1);
    }

    /// <summary>
    /// Deletes each waypoint, line container and label whose trailing name number lies in
    /// fromNumber..toNumber inclusive, or all of them when fromNumber is negative. The list is
    /// built before anything is destroyed, so the transform enumeration is not changed while it
    /// runs. For example, with 2..4, "Waypoint3" and "WaypointLine4" are removed and
    /// "WaypointLabel5" stays.
    /// </summary>
    public static void DeleteRouteWaypointsAndLines(GameObject routeGameObject, int fromNumber, int toNumber)
    {
        var waypoints = FindRouteWaypointsLinesAndLabels(routeGameObject);
        foreach (var wp in waypoints)
        {
            // A name without trailing digits yields 0, so such objects are deleted by any range
            // that includes 0.
            var waypointNumber = RouteWaypointOrLineGameObjectNumber(wp);
            if (fromNumber < 0 || (waypointNumber >= fromNumber && waypointNumber <= toNumber))
            {
                // Immediate destruction frees the name at once, so a rebuild in the same frame
                // cannot find the old object by name.
                UnityEngine.Object.DestroyImmediate(wp);
            }
        }
    }

    public static void DeleteRouteDecorations(GameObject routeGameObject)
    {
        DeleteRouteDecorations(routeGameObject, -1, -1);
    }

    /// <summary>
    /// Same range rule as for waypoints, applied to Decoration-tagged children through the number
    /// at the end of their names.
    /// </summary>
    public static void DeleteRouteDecorations(GameObject routeGameObject, int fromNumber, int toNumber)
    {
        var decorations = FindRouteDecorations(routeGameObject);
        foreach (var wp in decorations)
        {
            var waypointNumber = RouteWaypointOrLineGameObjectNumber(wp);
            if (fromNumber < 0 || (waypointNumber >= fromNumber && waypointNumber <= toNumber))
            {
                UnityEngine.Object.DestroyImmediate(wp);
            }
        }
    }

    public static void AddRouteWaypointsToGameObject(CourseDesign courseDesign, GameObject routeGameObject, float waypointScale, bool withWholeCollider, bool connectedWithLines, bool showNumbers, bool showWaypointArrows, float verticalOffset)
    {
        AddRouteWaypointsToGameObject(courseDesign, routeGameObject, waypointScale, withWholeCollider, connectedWithLines, showNumbers, showWaypointArrows, -1, -1, verticalOffset);
    }

    /// <summary>
    /// Creates or refreshes the object for each waypoint in range, in array order. When
    /// connectedWithLines is set, each one is also joined to the previous waypoint object by a line
    /// that follows the ground. Waypoints outside the range are not rebuilt, but their existing
    /// objects are still tracked, so the first rebuilt waypoint connects back to its unchanged
    /// predecessor.
    /// </summary>
    public static void AddRouteWaypointsToGameObject(CourseDesign courseDesign, GameObject routeGameObject, float waypointScale, bool withWholeCollider, bool connectedWithLines, bool showNumbers, bool showWaypointArrows, int fromNumber, int toNumber, float verticalOffset)
    {
        // A design without a waypoint array adds nothing.
        if (courseDesign.waypoints == null) return;
        var lineColor = AppSettings.WaypointColor;
        // The line colour is the waypoint colour darkened to 75% for cross-country and to 50%
        // otherwise, at half alpha. For example, white gives (0.75,0.75,0.75,0.5) or
        // (0.5,0.5,0.5,0.5).
        var factor = (float) (courseDesign.type == CourseDesignTypes.CrossCountry ? 0.75f : 0.5f);
        Color color = new Color(lineColor.r * factor, lineColor.g * factor, lineColor.b * factor, 0.5f);
        GameObject prevWaypoint = null;
        foreach (var wpt in courseDesign.waypoints)
        {
            if (fromNumber < 0 || (wpt.number >= fromNumber && wpt.number <= toNumber))
            {
                GameObject waypoint = UpdateRouteGameObject(courseDesign, wpt, wpt.number, waypointScale, routeGameObject, withWholeCollider, showNumbers, showWaypointArrows, verticalOffset);
                // The first waypoint that has no previous object gets no line.
                if (prevWaypoint != null)
                {
                    if (connectedWithLines)
                    {
                        // Cross-country lines are four times as wide as the others.
                        var lineWidth = (float) (courseDesign.type == CourseDesignTypes.CrossCountry ? 0.2f : 0.05f);
                        // Each end is nudged 0.05 down when its y is above 0.05 and 0.05 up
                        // otherwise. Add3dLineOnGround overwrites every sample height, so the
                        // nudge only changes the 3D length used to space the samples along the
                        // same ground track. The line is numbered after the later waypoint, which
                        // ties it to that waypoint's delete range.
                        Add3dLineOnGround(prevWaypoint.transform.position - (prevWaypoint.transform.position.y > 0.05f ? Vector3.up*0.05f  : -Vector3.up*0.05f), waypoint.transform.position - (waypoint.transform.position.y > 0.05f ? Vector3.up*0.05f :  - Vector3.up*0.05f),  lineWidth, color, "WaypointLine" + wpt.number, "LineBetweenWaypoints", routeGameObject);
                    }
                }
                prevWaypoint = waypoint;
            }
            else
            {
                // An existing object outside the range becomes the previous endpoint. A partial
                // rebuild of 3..5 therefore still draws the line from Waypoint2 to Waypoint3. If
                // no such object exists, the older previous object is kept.
                var waypointName = "Waypoint" + wpt.number;
                var waypointTransform = routeGameObject.transform.FindChild(waypointName);
                if (waypointTransform != null)
                {
                    prevWaypoint = waypointTransform.gameObject;
                }
            }
        }
    }

    public static void AddRouteDecorationsToGameObject(CourseDesign courseDesign, GameObject routeGameObject, bool destroyRigidbody)
    {
        AddRouteDecorationsToGameObject(courseDesign, routeGameObject, -1, -1, destroyRigidbody);
    }

    public static void AddRouteDecorationsToGameObject(CourseDesign courseDesign, GameObject routeGameObject, int fromNumber, int toNumber, bool destroyRigidbody)
    {
        // A design without a decoration array adds nothing.
        if (courseDesign.decorations == null) return;

        foreach (var decoration in courseDesign.decorations)
        {
            // The range is inclusive on both ends; each decoration in it is rebuilt completely by
            // UpdateRouteDecoration.
            if (fromNumber < 0 || (decoration.number >= fromNumber && decoration.number <= toNumber))
            {
                UpdateRouteDecoration(decoration, routeGameObject, destroyRigidbody);
            }
        }
    }

    /// <summary>
    /// Rebuilds one decoration from scratch. Any child with the same name is destroyed, and a new
    /// instance of its model prefab is placed at its x,z on the sampled ground height. The instance
    /// is turned by its angle about the vertical, scaled, and parented under the route object, and
    /// then it is returned.
    /// </summary>
    public static GameObject UpdateRouteDecoration(Decoration decoration, GameObject routeGameObject, bool destroyRigidbody)
    {
		var decorationName = "Decoration" + decoration.number;
		var toRemove = routeGameObject.transform.FindChild(decorationName);
		GameObject decorationGameObject = null;
		if (toRemove != null)
		{
			// Immediate destruction keeps the old and new objects from both carrying the same name
			// under the route object.
			UnityEngine.Object.DestroyImmediate(toRemove.gameObject);
		}

		GameObject decoPrefab = (GameObject)Resources.Load(Paths.BuiltInDecorationPath(decoration.modelName));
        // When the model name loads nothing, the first entry of the built-in decorations list is
        // used instead.
        if (decoPrefab == null) decoPrefab = (GameObject)Resources.Load(Paths.BuiltInDecorationPath(BuiltInSpritePackages.DecorationsList[0]));		
		decorationGameObject = (GameObject)GameObject.Instantiate(decoPrefab);

        decorationGameObject.name = decorationName;
        decorationGameObject.tag = "Decoration";

        var pos = new Vector3(decoration.x, 0, decoration.z);
        pos.y = TerrainSensoryData.SampleHeight(pos);
        decorationGameObject.transform.rotation = Quaternion.Euler(0, decoration.angle, 0);
        decorationGameObject.transform.position = pos;
        // A scale of zero or less keeps the prefab's own scale. Otherwise each axis is multiplied;
        // for example, a prefab scale of (1,2,1) with scale 1.5 becomes (1.5,3,1.5).
        if (decoration.scale > 0)
        {
            decorationGameObject.transform.localScale = new Vector3(decorationGameObject.transform.localScale.x * decoration.scale, decorationGameObject.transform.localScale.y * decoration.scale, decorationGameObject.transform.localScale.z * decoration.scale);
        }
        // Setting the parent after placement keeps the world position, rotation and scale already
        // set.
        decorationGameObject.transform.parent = routeGameObject.transform;

        // With destroyRigidbody, the Rigidbody is removed and any capsule collider's radius is
        // quadrupled. A box collider is added, grown to 1.2 times its initial size, only when the
        // object has no collider of any kind.
        if (destroyRigidbody)
        {
            var rigidBody = decorationGameObject.GetComponent<Rigidbody>();
            if (rigidBody != null)
            {
                UnityEngine.Object.DestroyImmediate(rigidBody);
            }
            var capsuleCollider = decorationGameObject.GetComponent<CapsuleCollider>();
            if (capsuleCollider != null)
            {
                capsuleCollider.radius *= 4;
            }
            var collider = decorationGameObject.GetComponent<Collider>();
            if (collider == null)
            {
                var boxCollider = decorationGameObject.AddComponent<BoxCollider>();
                boxCollider.size = boxCollider.size*1.2f;
            }

        }

		return decorationGameObject;
    }

    /// <summary>
    /// Builds or refreshes the object for one waypoint and returns it. An existing child named
    /// Waypoint plus the number is reused after its scripts and children are stripped and its scale
    /// is reset from the prefab. Otherwise a start/finish prefab or a Line or Cube waypoint prefab
    /// is instantiated. The object is then placed and scaled and, for obstacles, given fences and a
    /// number sign. It gets its collider and optional label, and finally a fresh WaypointScript or
    /// ObstacleScript filled from the waypoint.
    /// </summary>
    public static GameObject UpdateRouteGameObject(CourseDesign courseDesign, Waypoint waypoint, int waypointNumber, float waypointScale, GameObject routeGameObject, bool withWholeCollider, bool showNumbers, bool showWaypointArrows, float verticalOffset)
    {
        Obstacle obstacle = waypoint as Obstacle;
        // Plain waypoints use the Line shape; obstacles and start or finish waypoints use Cube.
        // The shape also decides the rotation further down.
        var waypointType = obstacle == null && waypoint.waypointRole != WaypointRoles.Start && waypoint.waypointRole != WaypointRoles.Finish ? WaypointTypes.Line : WaypointTypes.Cube;
        var waypointName = "Waypoint" + waypointNumber;
        var waypointTransform = routeGameObject.transform.FindChild(waypointName);
        GameObject waypointGameObject = null;
        if (waypointTransform == null)
        {
            if (waypoint.waypointRole == WaypointRoles.Start || waypoint.waypointRole == WaypointRoles.Finish)
            {
                waypointGameObject = (GameObject)GameObject.Instantiate(Resources.Load(Paths.BuiltInStartFinishWaypointPath(courseDesign.type, courseDesign.MainFencesSetName)));
            }
            else
            {
                waypointGameObject = (GameObject)GameObject.Instantiate(Resources.Load(Paths.BuiltInWaypointPath(waypointType)));                
            }
            // Scripts carried by the prefab are removed so that the script added at the end is the
            // only one.
            if (waypointGameObject.GetComponent<WaypointScript>() != null)
            {
                UnityEngine.Object.DestroyImmediate(waypointGameObject.GetComponent<WaypointScript>());
            }
            if (waypointGameObject.GetComponent<ObstacleScript>() != null)
            {
                UnityEngine.Object.DestroyImmediate(waypointGameObject.GetComponent<ObstacleScript>());
            }
        }
        else
        {
            waypointGameObject = waypointTransform.gameObject;
            if (waypointGameObject.GetComponent<WaypointScript>() != null)
            {
                UnityEngine.Object.DestroyImmediate(waypointGameObject.GetComponent<WaypointScript>());
            }
            if (waypointGameObject.GetComponent<ObstacleScript>() != null)
            {
                UnityEngine.Object.DestroyImmediate(waypointGameObject.GetComponent<ObstacleScript>());
            }
            // Removing the children drops the old number sign and anything else parented here
            // earlier; the obstacle branch below adds them again.
            RemoveChildGameObjects(waypointGameObject);
            var prefabObject = (GameObject)Resources.Load(waypoint.waypointRole == WaypointRoles.Start || waypoint.waypointRole == WaypointRoles.Finish ? Paths.BuiltInStartFinishWaypointPath(courseDesign.type, courseDesign.MainFencesSetName) : Paths.BuiltInWaypointPath(waypointType));
            // With no parent, the prefab's local scale acts as the world scale. The re-parenting
            // at the end keeps that world scale.
            waypointGameObject.transform.parent = null;
            waypointGameObject.transform.localScale = prefabObject.transform.localScale;
        }
        waypointGameObject.GetComponent<Renderer>().material.color = AppSettings.WaypointColor;
        waypointGameObject.tag = "Waypoint";
        waypointGameObject.name = waypointName;
        var pos = new Vector3(waypoint.x, 0, waypoint.z);
        // Obstacles sit on the sampled ground height; all other waypoints are raised by
        // verticalOffset.
        pos.y = TerrainSensoryData.SampleHeight(pos) + (obstacle != null ? 0 : verticalOffset);
        // Line objects are turned by angle-90 about the vertical, and Cube objects are also tipped
        // by -90 about x. For example, angle 90 gives (0,0,0) for a Line and (-90,0,0) for a Cube.
        waypointGameObject.transform.rotation = waypointType == WaypointTypes.Line ? Quaternion.Euler(0, waypoint.angle - 90, 0) : Quaternion.Euler(-90, waypoint.angle - 90, 0);
        waypointGameObject.transform.position = pos;
        // Jump and Obstacle roles get a thin, tall scale that replaces the prefab's own; for
        // example, waypointScale 2 gives (0.5,4,0.5).
        if (waypoint.waypointRole == WaypointRoles.Jump || waypoint.waypointRole == WaypointRoles.Obstacle)
        {
            waypointGameObject.transform.localScale = new Vector3(waypointScale*0.25f, waypointScale*2, waypointScale*0.25f);
        }
        // Cross-country non-obstacles with a whole collider are then enlarged fourfold. A
        // cross-country Jump with scale 2 therefore ends at (2,16,2).
        if (courseDesign.type == CourseDesignTypes.CrossCountry && obstacle == null)
        {
            if (withWholeCollider)
            {
                waypointGameObject.transform.localScale *= 4;
            }
        }
        waypointGameObject.transform.parent = routeGameObject.transform;
        // showWaypointArrows controls visibility here; obstacles are hidden below in every case.
        waypointGameObject.GetComponent<Renderer>().enabled = showWaypointArrows;
        Texture2D numberTexture = null;
        // if waypoint is obstacle, create obstacle number sign
        if (obstacle != null)
        {
            waypointGameObject.GetComponent<Renderer>().enabled = false; // HIDE THIS WAYPOINT OBJECT - OBSTACLE WILL BE DISPLAYED
            // Each fence is added against this waypoint object.
            for (int i = 0; i < obstacle.fences.Length; i++)
            {
                var fence = obstacle.fences[i];
                ObstacleFactory.AddFence(courseDesign.type, obstacle, fence, withWholeCollider, waypointGameObject);
            }
            var numberSign = (GameObject)GameObject.Instantiate(Resources.Load(Paths.BuiltInFencesPath(courseDesign.type) + "/NumberSign"));
            // The sign sits 2.15 along the object's forward and to its right by 1.1 for
            // cross-country or 0.55 for other types. Open water adds 0.22, and half the obstacle
            // spread is added as well. For example, a non-cross-country obstacle with spread 2
            // sits 1.55 to the right.
            var addedOffset = courseDesign.type == CourseDesignTypes.CrossCountry ? 1.1f : 0.55f;
            if (obstacle.obstacleType == ObstacleTypes.OpenWater)
            {
                addedOffset += 0.22f;
            }
            numberSign.transform.position = waypointGameObject.transform.position + waypointGameObject.transform.TransformDirection(Vector3.forward).normalized * 2.15f + waypointGameObject.transform.TransformDirection(Vector3.right).normalized * (addedOffset + obstacle.obstacleSpread/2) + Vector3.up * 0.25f;
            // The height is replaced by the ground height at the sign plus 0.18, so the 0.25 raise
            // above has no effect on the final y.
            numberSign.transform.position = new Vector3(numberSign.transform.position.x, TerrainSensoryData.SampleHeight(numberSign.transform.position) + 0.18f, numberSign.transform.position.z);
            numberSign.transform.rotation = waypointGameObject.transform.rotation;
            numberSign.transform.parent = waypointGameObject.transform;
            numberSign.name = "Sign " + obstacle.obstacleNumber;
            numberSign.tag = "Fence";
            numberSign.AddComponent<BoxCollider>();
            ObstacleFactory.AddRigidbody(numberSign);
            // After the Rigidbody is added, it is made non-kinematic so physics moves the sign.
            numberSign.GetComponent<Rigidbody>().isKinematic = false;
            
            // create texture with new number
            numberTexture = new Texture2D(48, 48);
            Font textFont = (Font)Resources.Load(Paths.BuiltInGUITexturePath("Font"));
            string textToWrite = obstacle.obstacleNumber;
            // The text is first drawn only to get its width. The texture is then painted white and
            // the text drawn again at x = (48 - width) / 2 to centre it; for example, a width of
            // 20 starts at 14. Apply uploads the pixel changes.
            var textWidth = PaintUtils.DrawText(numberTexture, 0, 12, textToWrite, textFont);
            PaintUtils.Paint(numberTexture, Color.white);
            PaintUtils.DrawText(numberTexture, (numberTexture.width - textWidth) / 2, 12, textToWrite, textFont);
            numberTexture.Apply();
            numberSign.GetComponent<Renderer>().material.mainTexture = numberTexture;
        }
        // Any existing box collider is removed first so that at most one remains, and a new one is
        // added only when withWholeCollider is set.
        if (waypointGameObject.GetComponent<BoxCollider>())
        {
            UnityEngine.Object.DestroyImmediate(waypointGameObject.GetComponent<BoxCollider>());
        }
        if (withWholeCollider)
        {
            // The trigger box is widened 2.6 times in x and 1.2 times in y and z, with its centre
            // x scaled by 0.75. Start and finish widen x by a further 8 and z by a further 1.2. A
            // box starting at size 1 on each axis thus ends at x 20.8 and z 1.44.
            var boxCollider = waypointGameObject.AddComponent<BoxCollider>();
            boxCollider.size = new Vector3(boxCollider.size.x * 2.6f, boxCollider.size.y * 1.2f, boxCollider.size.z * 1.2f);
            boxCollider.center = new Vector3(boxCollider.center.x * 0.75f, boxCollider.center.y, boxCollider.center.z);
            boxCollider.isTrigger = true;
            if (waypoint.waypointRole == WaypointRoles.Start || waypoint.waypointRole == WaypointRoles.Finish)
            {
                var size = boxCollider.size;
                size.x = size.x * 8;
                size.z = size.z * 1.2f;
                boxCollider.size = size;
            }
        }
        if (showNumbers)
        {
            // The old label is destroyed first so that each number keeps a single label.
            var oldLabel = routeGameObject.transform.FindChild("WaypointLabel" + waypoint.number);
            if (oldLabel != null)
            {
                UnityEngine.Object.DestroyImmediate(oldLabel.gameObject);
            }
            GameObject labelObject = (GameObject)GameObject.Instantiate(Resources.Load(Paths.BuiltInWaypointLabelPath));
            labelObject.tag = "WaypointLabel";
            labelObject.name = "WaypointLabel" + waypoint.number;
            labelObject.transform.parent = routeGameObject.transform;
            // Obstacle labels are twice as large and show the obstacle number. Other labels show
            // waypointNumber and sit 0.3 up and 0.3 along world z from the object.
            labelObject.transform.localScale = obstacle == null ? Vector3.one : 2 * Vector3.one;
            labelObject.transform.position = pos + Vector3.up*0.3f + Vector3.forward*0.3f;
            labelObject.transform.localRotation = Quaternion.Euler(45, -180, 0);
            var textMesh = labelObject.GetComponent<TextMesh>();
            var meshRenderer = labelObject.GetComponent<MeshRenderer>();
            meshRenderer.material.color = Color.black;
            textMesh.text = obstacle == null ? waypointNumber.ToString() : obstacle.obstacleNumber.ToString();
        }
        WaypointScript waypointScript = null;
        // if waypoint is obstacle, add obstacle script
        if (obstacle != null)
        {
            var obstacleScript = waypointGameObject.AddComponent<ObstacleScript>();
            obstacleScript.ObstacleNumber = obstacle.obstacleNumber;
            // The number texture is created new on each call and handed to the script.
            obstacleScript.NumberTextureToDestroyOnDestroy = numberTexture;
            waypointScript = obstacleScript;
        }
        else
        {
            waypointScript = waypointGameObject.AddComponent<WaypointScript>();
        }

        // ObstacleScript is used through the WaypointScript variable, so both kinds receive the
        // same role, action, speed, angle and camera preset.
        waypointScript.waypointRole = waypoint.waypointRole;
        waypointScript.ActionType = waypoint.ActionType;
        waypointScript.Speed = waypoint.speed;
        waypointScript.Angle = waypoint.angle;
        waypointScript.CameraPresetType = waypoint.CameraPresetType;

        return waypointGameObject;
    }

    /// <summary>
    /// Children are copied to a list before being destroyed, because destroying them while
    /// enumerating the transform would change the child list mid-loop.
    /// </summary>
    public static void RemoveChildGameObjects(GameObject obj)
    {
        var children = new List<Transform>();
        foreach (Transform t in obj.transform) 
        {
            children.Add(t);
        }                
        foreach (var t in children)
        {
            UnityEngine.Object.DestroyImmediate(t.gameObject);
        }
    }

    /// <summary>
    /// Draws four border lines forming a rectangle centred on the parent, widthMeters along x and
    /// heightMeters along z, all at the ground height sampled at the centre. It then draws an
    /// optional grid of small posts and applies the course design texture.
    /// </summary>
    public static void AddCourseDesignTerrainAndBorders(CourseDesign courseDesign, GameObject parentGameObject, float gridStep)
    {
        float borderWidth = 0.4f;
        Color borderColor = new UnityEngine.Color(1f, 0.6f, 0f, 0.5f);
        Color gridColor = new UnityEngine.Color(0.6f, 0.5f, 0f, 0.5f);
        var borderName = "BorderLine";
        var gridName = "Grid";

        float ax = TerrainSensoryData.SampleHeight(parentGameObject.transform.position);
        Add3dLine(new Vector3(parentGameObject.transform.position.x - courseDesign.size.widthMeters / 2, ax, parentGameObject.transform.position.z + courseDesign.size.heightMeters / 2),
                    new Vector3(parentGameObject.transform.position.x - courseDesign.size.widthMeters / 2, ax, parentGameObject.transform.position.z - courseDesign.size.heightMeters / 2),
                    borderWidth, borderColor, borderName, "Border", parentGameObject);
        Add3dLine(new Vector3(parentGameObject.transform.position.x - courseDesign.size.widthMeters / 2, ax, parentGameObject.transform.position.z - courseDesign.size.heightMeters / 2),
                    new Vector3(parentGameObject.transform.position.x + courseDesign.size.widthMeters / 2, ax, parentGameObject.transform.position.z - courseDesign.size.heightMeters / 2),
                    borderWidth, borderColor, borderName, "Border", parentGameObject);
        Add3dLine(new Vector3(parentGameObject.transform.position.x + courseDesign.size.widthMeters / 2, ax, parentGameObject.transform.position.z - courseDesign.size.heightMeters / 2),
                    new Vector3(parentGameObject.transform.position.x + courseDesign.size.widthMeters / 2, ax, parentGameObject.transform.position.z + courseDesign.size.heightMeters / 2),
                    borderWidth, borderColor, borderName, "Border", parentGameObject);
        Add3dLine(new Vector3(parentGameObject.transform.position.x - courseDesign.size.widthMeters / 2, ax, parentGameObject.transform.position.z + courseDesign.size.heightMeters / 2),
                    new Vector3(parentGameObject.transform.position.x + courseDesign.size.widthMeters / 2, ax, parentGameObject.transform.position.z + courseDesign.size.heightMeters / 2), 
                    borderWidth, borderColor, borderName, "Border", parentGameObject);
        // Posts start at the minimum corner and advance by gridStep while strictly below the far
        // edge. For example, width 10 with step 3 gives x offsets -5, -2, 1 and 4, so the far
        // edges get no post. A step of zero or less skips the grid, which also avoids a loop that
        // never ends.
        if (gridStep > 0)
        {
            for (float x = parentGameObject.transform.position.x - courseDesign.size.widthMeters / 2; x < parentGameObject.transform.position.x + courseDesign.size.widthMeters / 2; x += gridStep)
            {
                // Despite its name, y holds the z coordinate of each post.
                for (float y = parentGameObject.transform.position.z - courseDesign.size.heightMeters / 2; y < parentGameObject.transform.position.z + courseDesign.size.heightMeters / 2; y += gridStep)
                {
                    var u = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    u.name = gridName;
                    u.transform.position = new Vector3(x, ax, y);
                    u.transform.localScale = new Vector3(0.05f, 0.2f, 0.05f);
                    u.GetComponent<Renderer>().material.color = gridColor;
                    u.transform.parent = parentGameObject.transform;
                }
            }
        }
        ArenaFactory.ApplyCourseDesignTextureOnJumpingPlane(courseDesign);
    }

    /// <summary>
    /// Splits the segment into pieces of at most 3.6 units, or 7.2 on handheld devices. Both ends
    /// of each piece are set to the sampled ground height plus 0.075, so the line follows the
    /// terrain. The pieces are placed under an empty container that carries the same name and tag.
    /// For example, a distance of 10 on desktop gives pieces 0-3.6, 3.6-7.2 and 7.2-10. Equal ends
    /// give an empty container.
    /// </summary>
    public static GameObject Add3dLineOnGround(Vector3 start, Vector3 end,  float width,  Color color, string name, string tag, GameObject parent)
    {
        GameObject myLine = new GameObject();
        myLine.transform.parent = parent.transform;
        myLine.transform.localPosition = Vector3.zero;
        myLine.name = name;
        myLine.tag = tag;
        var distance = Vector3.Distance(start, end);
        Vector3 direction = (end-start).normalized;
        var step = SystemInfo.deviceType == DeviceType.Handheld ? 7.2f : 3.6f;
        var at = 0f;
        while (at < distance)
        {
            // Min clips the last piece to the remaining distance, so it does not run past the end.
            var to = Mathf.Min(at+step, distance);
			Vector3 sSeg = start + at*direction;
			Vector3 eSeg = start + to*direction;
            sSeg.y = TerrainSensoryData.SampleHeight(sSeg) + 0.075f;
            eSeg.y = TerrainSensoryData.SampleHeight(eSeg) + 0.075f;
			Add3dLine(sSeg, eSeg, width, color, name, tag, myLine);
            at += step;
        }
        return myLine;
    }

    /// <summary>
    /// Draws a line as a cube scaled to width x width x length, centred between the ends and turned
    /// so its z axis points toward end. The cube's box collider is removed, so the line takes no
    /// part in collisions. An empty name falls back to "Line".
    /// </summary>
    public static GameObject Add3dLine(Vector3 start, Vector3 end,  float width,  Color color, string name, string tag, GameObject parent)
    {
        var myLine = GameObject.CreatePrimitive(PrimitiveType.Cube);
        if (string.IsNullOrEmpty(name))
        {
            myLine.name = "Line";
        }
        else
        {
            myLine.name = name;
        }
        myLine.tag = tag;
        var length = Vector3.Distance(start, end);
        Vector3 center = (start + end) / 2;
        // A fresh cube has no rotation, so its forward is world z and this rotation maps z onto
        // the direction toward end.
        Quaternion rotation = Quaternion.FromToRotation(myLine.transform.forward, (end - center));

        myLine.transform.position = center;
        myLine.transform.localScale = new Vector3 (width, width, length);
        myLine.transform.rotation = rotation;
        myLine.GetComponent<Renderer>().material.color = color;
        myLine.transform.parent = parent.transform;
        if (myLine.GetComponent<BoxCollider> () != null)
        {
            GameObject.DestroyImmediate(myLine.GetComponent<BoxCollider>());
        }
        return myLine;
    }

    /// <summary>
    /// Draws a ruler line and a label showing the distance to two decimals; for example, ends 3.456
    /// apart show "3.46 m". The label sits at the midpoint offset by (-2,-0.5,0.5) with a fixed
    /// rotation.
    /// </summary>
    public static void ShowRuler(Vector3 start, Vector3 end, float width, Color color, GameObject parent)
    {
        var myLine = Add3dLine(start, end, width, color, "Ruler", "Ruler", parent);
        var rulerLabel = (GameObject)GameObject.Instantiate(Resources.Load(Paths.BuiltInWaypointLabelPath));            
        rulerLabel.name = "Ruler Label";
        rulerLabel.transform.parent = parent.transform;
        rulerLabel.transform.position = (start + end) / 2 + new Vector3(-2, -0.5f, 0.5f);
        var textAngle = Vector3.Angle(rulerLabel.transform.forward, myLine.transform.forward);
        if (Vector3.Cross(rulerLabel.transform.forward, myLine.transform.forward).y >= 0)
        {
            textAngle = -textAngle;
        }
        rulerLabel.transform.rotation = Quaternion.Euler(90, 270, 0);
        var textMesh = rulerLabel.GetComponent<TextMesh>();
        var meshRenderer = rulerLabel.GetComponent<MeshRenderer>();
        meshRenderer.material.color = Color.black;
        textMesh.text = Vector3.Distance(start, end).ToString("0.00") + " m";
    }

    /// <summary>
    /// Each Find returns at most one active object, so each loop repeats until no object with that
    /// name is left: first the ruler lines, then their labels.
    /// </summary>
    public static void ClearRuler()
    {
        var found = false;
        do
        {
            var existingRuler = GameObject.Find("Ruler");
            found = existingRuler != null;
            if (existingRuler)
            {
                GameObject.DestroyImmediate(existingRuler);
            }
        } while (found);
        var found2 = false;
        do
        {
            var existingRuler = GameObject.Find("Ruler Label");
            found2 = existingRuler != null;
            if (existingRuler)
            {
                GameObject.DestroyImmediate(existingRuler);
            }
        } while (found2);
    }

    /// <summary>
    /// Reads the run of digits at the end of the object's name. For example, "WaypointLine12" gives
    /// 12, while "Sign 3a" gives 0 because its name does not end in a digit. When parsing fails, as
    /// with no digits or a run too long for an int, TryParse leaves 0 and not the initial -1.
    /// </summary>
    public static int RouteWaypointOrLineGameObjectNumber(GameObject obj)
    {
        string name = obj.name;
        string nrStr = string.Empty;
        for (var i = name.Length-1; i >= 0; i--)
        {
            var c = name[i].ToString();
            if ("0123456789".Contains(c))
            {
                nrStr = c + nrStr;
            }
            else
            {
                break;
            }
        }
        int intValue = -1;
        int.TryParse(nrStr, out intValue);
        return intValue;
    }

    /// <summary>
    /// Replaces the child PreviewMesh with a new empty object that has a mesh filter and a
    /// half-transparent blue material. It then collects path points from the Start waypoint through
    /// the Finish waypoint, smooths them four times and hands them to MeshBuilder.
    /// </summary>
    public static void DrawPreviewLine(CourseDesign courseDesign, GameObject parentGameObject, bool animated, MonoBehaviour parentScript)
    {
        Transform preview = parentGameObject.transform.FindChild("PreviewMesh");
        if (preview != null)
            UnityEngine.Object.Destroy(preview.gameObject);
        preview       = new GameObject().transform;
        preview.name  = "PreviewMesh";
        preview.parent = parentGameObject.transform;
        preview.position = Vector3.zero;
        preview.rotation = Quaternion.identity;

        preview.gameObject.AddComponent<MeshFilter>();

        MeshRenderer meshRenderer = preview.gameObject.AddComponent<MeshRenderer>();
        meshRenderer.sharedMaterial       = new Material(Shader.Find("Diffuse"));
        meshRenderer.sharedMaterial.color = new Color(0, 0, 1, 0.5f);

        // create path
        MeshBuilder meshBuilder = new MeshBuilder();
		List<Vector3> path = new List<Vector3>();
		float lineHeight = 0.2f; // arbitrary height of the line above the ground
        bool start = false;
		// Waypoints before the first Start are skipped. The loop ends after the first Finish, or
		// at the end of the array if there is none.
		for (int i = 0; i < courseDesign.waypoints.Length; i++)
		{
            var wp = courseDesign.waypoints[i];
            if (wp.waypointRole == WaypointRoles.Start)
            {
                start = true;
            }
            if (!start) continue;
            // An obstacle with neighbours on both sides becomes three points. Two are 0.2 up and
            // half the spread plus 1 from its centre, one toward each neighbour, and the middle
            // one is 1.1 above its highest fence, forming an arc over it. For example, spread 3
            // puts the side points 2.5 away.
            if (wp is Obstacle && i > 0 && i < courseDesign.waypoints.Length - 1)
            {
                var obstacle = (Obstacle) wp;
                var prevWp = courseDesign.waypoints[i-1];
                var nextWp = courseDesign.waypoints[i + 1];
                var vec = prevWp.Position - wp.Position;
                var difVec1 = vec.normalized;
                var difVec2 = (nextWp.Position - wp.Position).normalized;
                var pt1 = wp.Position + difVec1 * (obstacle.obstacleSpread / 2 + 1);
                var pt2 = wp.Position + difVec2 * (obstacle.obstacleSpread / 2 + 1);
				path.Add(pt1 + lineHeight * Vector3.up);
				path.Add(wp.Position + Vector3.up * (obstacle.MaxFenceHeight+1.1f));
				path.Add(pt2 + lineHeight * Vector3.up);
            }
            else
            {
				path.Add(wp.Position + lineHeight * Vector3.up);
            }

            if (wp.waypointRole == WaypointRoles.Finish)
            {
                break;
            }
		}

        // Each pass turns every inner point into two, so n points become 2n-2; for example, 5
        // points become 8, 14, 26 and then 50. The radius limit shrinks from 2 to 0.5 so that
        // later passes round the corners more finely.
        List<Vector3> smoothedPath = SmoothPath(path, 2f);
        smoothedPath = SmoothPath(smoothedPath, 1.5f);
        smoothedPath = SmoothPath(smoothedPath, 1f);
        smoothedPath = SmoothPath(smoothedPath, 0.5f);

		preview.GetComponent<MeshFilter>().mesh = meshBuilder.mesh;

        // draw path
		meshBuilder.BuildPath(smoothedPath, animated, parentScript);
    }

    /// <summary>
    /// Cuts each inner corner by replacing the point with two points on its adjoining segments.
    /// Each new point lies a third of the shorter segment's length from the corner, capped at
    /// minRadius, and the end points are kept. For example, neighbours 6 and 9 away with minRadius
    /// 1.5 give points 1.5 along each side, since 6/3 = 2 exceeds the cap. A duplicated point gives
    /// radius 0, and both new points equal the corner.
    /// </summary>
    private static List<Vector3> SmoothPath(List<Vector3> path, float minRadius)
    {
        List<Vector3> smoothedPath = new List<Vector3>();
        for (int i = 0; i < path.Count; i++)
        {
            Vector3 currentPoint = path[i];
            if (i > 0 && i < path.Count - 1)
            {
                Vector3 previousPoint = path[i - 1];
                Vector3 nextPoint = path[i + 1];

                Vector3 dirToPrevious = previousPoint - currentPoint;
                Vector3 dirToNext = nextPoint - currentPoint;

                float distToPrevious = dirToPrevious.magnitude;
                float distToNext = dirToNext.magnitude;

                float curveRadius = Mathf.Min(distToPrevious / 3f, distToNext / 3f);

                if (curveRadius > minRadius)
                {
                    curveRadius = minRadius;
                }

                Vector3 p1 = currentPoint + curveRadius * dirToPrevious.normalized;
                Vector3 p2 = currentPoint + curveRadius * dirToNext.normalized;

                smoothedPath.Add(p1);
                smoothedPath.Add(p2);
            }
            else
            {
                smoothedPath.Add(currentPoint);
            }
        }
        return smoothedPath;
    }

}
