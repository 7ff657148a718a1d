/*
 * Renders a course design as a square plan texture and writes it out as a PNG. ExportCoursePlan
 * fills the image white and draws a double gray border sized to the arena. It writes the arena
 * size, the course name and the course figures as text, then stamps an image for each obstacle,
 * decoration and plain waypoint. PlanPosition places those images using the same scale and center
 * as the border, so both must change together. SaveCoursePlanExport takes the finished texture.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

public class CourseDesginExporter {

	/// <summary>
	/// Default resolution is 2048 by 2048, which selects the full-size layout (divider 1).
	/// </summary>
	public static Texture2D ExportCoursePlan (CourseDesign courseDesign) {
		return ExportCoursePlan (courseDesign, 2048);
	}

	/// <summary>
	/// Integer pixel coordinate; the float constructor rounds to the nearest pixel, so (10.6f,
	/// 3.4f) becomes (11, 3).
	/// </summary>
	private class VectorInt {
		public int x;
		public int y;

		public VectorInt (int x, int y) {
			this.x = x;
			this.y = y;
		}

		public VectorInt (float x, float y) {
			this.x = Mathf.RoundToInt (x);
			this.y = Mathf.RoundToInt (y);
		}

		public override string ToString() {
			return string.Format ("({0},{1})", x, y);
		}
	}

	public static Texture2D ExportCoursePlan(CourseDesign courseDesign, int wh) {
		var texture = new Texture2D (wh, wh);
		var pixels = texture.GetPixels32 ();
		for (int i = 0; i < pixels.Length; i++) {
			pixels [i] = Color.white;
		}
		texture.SetPixels32 (pixels);
		// Pixels per meter, fitting the longer arena side into 90% of the image: wh 2048 and a 40
		// x 60 m arena give 2048 / 60 * 0.9 = 30.72.
		var scale = (float)wh / Mathf.Max (courseDesign.size.widthMeters, courseDesign.size.heightMeters) * 0.9f;
		// Layout factor is 1 for images of 2048 or more and 0.94 for smaller ones; the smaller
		// value also switches the text block to fixed compact offsets.
		var divider = wh >= 2048 ? 1f :  0.94f;
		var center = new VectorInt (texture.width/2, texture.height/2);
		var widthPixels = courseDesign.size.widthMeters * scale;
		var heightPixels = courseDesign.size.heightMeters * scale;
		var leftTop = new VectorInt (center.x - widthPixels/2, center.y - heightPixels/2);
		var rightTop = new VectorInt( center.x + widthPixels/2, center.y - heightPixels/2);
		var leftBottom = new VectorInt( center.x - widthPixels/2, center.x + heightPixels/2);
		var rightBottom = new VectorInt( center.x + widthPixels/2, center.y + heightPixels/2);

		PaintUtils.DrawLine (texture, leftTop.x, leftTop.y, rightTop.x, rightTop.y, Color.gray);
		PaintUtils.DrawLine (texture, leftTop.x, leftTop.y, leftBottom.x, leftBottom.y, Color.gray);
		PaintUtils.DrawLine (texture, leftBottom.x, leftBottom.y, rightBottom.x, rightBottom.y, Color.gray);
		PaintUtils.DrawLine (texture, rightTop.x, rightTop.y, rightBottom.x, rightBottom.y, Color.gray);

		// Gap for the outer border drawn around the arena border; it rounds to 5 pixels at either
		// divider value.
		int offset = Mathf.RoundToInt (5 * divider);

		PaintUtils.DrawLine (texture, leftTop.x - offset, leftTop.y - offset, rightTop.x + offset, rightTop.y - offset, Color.gray);
		PaintUtils.DrawLine (texture, leftTop.x - offset, leftTop.y - offset, leftBottom.x - offset, leftBottom.y + offset, Color.gray);
		PaintUtils.DrawLine (texture, leftBottom.x - offset, leftBottom.y + offset, rightBottom.x + offset, rightBottom.y + offset, Color.gray);
		PaintUtils.DrawLine (texture, rightTop.x + offset, rightTop.y - offset, rightBottom.x + offset, rightBottom.y + offset, Color.gray);

		var font = (Font)Resources.Load (Paths.BuiltInGUITexturePath ("Font"));
		PaintUtils.DrawText (texture, leftBottom.x + 20 * divider, leftBottom.y - 40 * divider, courseDesign.size.widthMeters + " x " + courseDesign.size.heightMeters, font);

		var dx = 200 * divider;
		var dy = 0f;
		if (divider < 0.99f) {
			dx = 15;
			dy = 40;
		}
		PaintUtils.DrawText (texture, dx + (divider >= 0.99f ? 300 : 50), wh - 100 * divider + dy, courseDesign.name, font);

		PaintUtils.DrawText (texture, dx, wh - 180 * divider + dy, TextManager.GetText ("Height: ") + courseDesign.heightMeters + " m", font);
		PaintUtils.DrawText (texture, dx + 300 * divider, wh - 180 * divider + dy, TextManager.GetText ("Speed: ") + courseDesign.speedMetersPerMinute + " m/min", font);
		PaintUtils.DrawText (texture, dx + 300 * divider, wh - 220 * divider + dy, TextManager.GetText ("Length: ") + (courseDesign.DistanceBetweenStartAndFinishMeters).ToString("0") + " m", font);
		PaintUtils.DrawText (texture, dx + 600 * divider, wh - 180 * divider + dy, TextManager.GetText ("Time allowed: ") + courseDesign.timeAllowedSeconds + " sec", font);
		PaintUtils.DrawText (texture, dx + 600 * divider, wh - 220 * divider + dy, TextManager.GetText ("Time limit: ") + courseDesign.timeLimitSeconds + " sec", font);
		PaintUtils.DrawText (texture, dx + 900 * divider, wh - 180 * divider + dy, TextManager.GetText ("Obstacles: ") + courseDesign.NumObstacles, font);
		PaintUtils.DrawText (texture, dx + 900 * divider, wh - 220 * divider + dy, TextManager.GetText ("Efforts: ") + courseDesign.NumEfforts, font);


		// Decorations come after the course waypoints, so the start and finish flags below are
		// settled before any decoration is reached.
		var waypoints = new List<Waypoint> ();
		waypoints.AddRange(courseDesign.waypoints);
		waypoints.AddRange (courseDesign.decorations);

		var foundStartWayPoint = false;
		var foundFinishWaypoint = false;

		foreach (var waypoint in waypoints) {
			// Each waypoint is drawn in its own try, so a failure such as a missing image is
			// logged and the rest are still drawn.
			try {
				
				var planPosition = PlanPosition (waypoint.Position, new Vector3 (courseDesign.baseX, 0, courseDesign.baseZ), center, scale);

				Texture2D image = null;

				if (waypoint is Obstacle) {
					var obstacle = waypoint as Obstacle;

					image = BuiltInSpritePackages.CoursePlanObstacleImage (obstacle.obstacleType);

					PaintUtils.DrawText (texture, planPosition.x + image.width / 6, planPosition.y + image.height/6, obstacle.obstacleNumber, font);

				} else if (waypoint is Decoration) {
					image = BuiltInSpritePackages.CoursePlanDecorationImage ();
				} else {
					// Plain waypoints get an image only from the start through the finish
					// inclusive, because the start flag is set before the check and the finish
					// flag after it.
					if (waypoint.waypointRole == WaypointRoles.Start) {
						foundStartWayPoint = true;
					}
					if (foundStartWayPoint && !foundFinishWaypoint) {
						image = BuiltInSpritePackages.CoursePlanWaypointImage (WaypointTypes.Point, waypoint.waypointRole);
					}
					if (waypoint.waypointRole == WaypointRoles.Finish) {
						foundFinishWaypoint = true;
					}
				}

				if (image != null) {

					// Obstacles and waypoints are turned by their angle, but decorations stay
					// unrotated.
					if (!(waypoint is Decoration)) {
						image = PaintUtils.RotateTexture (image, waypoint.angle);
					}

					PaintUtils.FlipX (image);
					image.Apply ();

					Texture2D resizedImage = PaintUtils.ResizeTexture(image, image.width/2, image.height/2);
					PaintUtils.DrawTexture (resizedImage, texture, planPosition.x, planPosition.y);

					// The half-size copy exists only for this draw, so it is destroyed immediately
					// to avoid piling up textures per waypoint.
					UnityEngine.Object.Destroy (resizedImage);
					resizedImage = null;
				}
			} catch (Exception e) {
				Debug.Log (e);
			}
		}


		texture.Apply ();

		return texture;
	}

	/// <summary>
	/// Writes the plan as name.png, to the user content path on handheld devices and to the app
	/// pictures path elsewhere. On handheld devices it then starts ScreenshotManager.SaveExisting
	/// as a coroutine on parentScript.
	/// </summary>
	public static void SaveCoursePlanExport (Texture2D coursePlan, string name, MonoBehaviour parentScript) {
		byte[] bytes = coursePlan.EncodeToPNG();
		var screenshotPath = SystemInfo.deviceType != DeviceType.Handheld ? Paths.PathToAppPictures : Paths.UserContentPath;
		var screenshotFilename = name + ".png";
		var path = screenshotPath + Paths.DirectorySeparatorChar + screenshotFilename;
		File.WriteAllBytes (path, bytes);

		if (SystemInfo.deviceType == DeviceType.Handheld) {
			parentScript.StartCoroutine(ScreenshotManager.SaveExisting(path));
		}
	}

	/// <summary>
	/// Subtracts the course origin (1000 plus base on x and z), negates, scales and offsets from
	/// the image center, so both axes are mirrored. Example: baseX 0, scale 30.72 and x 1010 give
	/// -10 * 30.72 + center.x, about 307 pixels left of center.
	/// </summary>
	private static VectorInt PlanPosition(Vector3 coursePosition, Vector3 courseBase, VectorInt bitmapCenter, float scale) {
		var pos = new VectorInt(
			-(coursePosition.x - (1000 + courseBase.x)) * scale + bitmapCenter.x,
			-(coursePosition.z - (1000 + courseBase.z)) * scale + bitmapCenter.y
		);
		return pos;
	}

}
