using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Touch input and picking of objects under a screen point. Touch positions, like the mouse, have
/// their origin at the bottom left of the screen. Without a touch the left mouse button stands in
/// for the first finger, so the same code runs on desktops.
/// </summary>
public static class ScreenUtils
{
	private static bool MouseTouching
	{
		get { return Input.GetMouseButton(0) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0); }
	}

	public static int GetTouchesCount()
	{
		if (Input.touchCount > 0) {
			return Input.touchCount;
		}
		return MouseTouching ? 1 : 0;
	}

	/// <summary>
	/// Where the first finger is, or Vector2.zero when nothing touches the screen.
	/// </summary>
	public static Vector2 GetCurrentTouchPosition()
	{
		if (Input.touchCount > 0) {
			return Input.touches[0].position;
		}
		return MouseTouching ? (Vector2)Input.mousePosition : Vector2.zero;
	}

	public static List<Vector2> GetCurrentTouchesPosition()
	{
		List<Vector2> positions = new List<Vector2>();
		if (Input.touchCount > 0) {
			foreach (Touch touch in Input.touches) {
				positions.Add(touch.position);
			}
		} else if (MouseTouching) {
			positions.Add(Input.mousePosition);
		}
		return positions;
	}

	/// <summary>
	/// What the first finger did in this frame. A finger held still gives None.
	/// </summary>
	public static TouchEvents GetCurrentTouchEvent()
	{
		if (Input.touchCount > 0) {
			switch (Input.touches[0].phase) {
				case TouchPhase.Began:
					return TouchEvents.Began;
				case TouchPhase.Moved:
					return TouchEvents.Moved;
				case TouchPhase.Ended:
					return TouchEvents.Ended;
				case TouchPhase.Canceled:
					return TouchEvents.Canceled;
				default:
					return TouchEvents.None;
			}
		}
		if (Input.GetMouseButtonDown(0)) {
			return TouchEvents.Began;
		}
		if (Input.GetMouseButtonUp(0)) {
			return TouchEvents.Ended;
		}
		return Input.GetMouseButton(0) ? TouchEvents.Moved : TouchEvents.None;
	}

	/// <summary>
	/// The hits of the ray through the screen point, nearest first.
	/// </summary>
	private static RaycastHit[] HitsAtScreenPoint(Camera camera, Vector2 screenPoint)
	{
		if (camera == null) {
			return new RaycastHit[0];
		}
		RaycastHit[] hits = Physics.RaycastAll(camera.ScreenPointToRay(screenPoint));
		Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
		return hits;
	}

	public static GameObject GetGameObjectAtScreenPoint(Camera camera, Vector2 screenPoint, string tag)
	{
		Vector3 hitPoint;
		Collider hitCollider;
		return GetGameObjectAtScreenPoint(camera, screenPoint, new List<string> { tag }, out hitPoint, out hitCollider);
	}

	/// <summary>
	/// The nearest object under the screen point that has, or whose parent has, one of the tags.
	/// Objects without these tags in front of it do not hide it.
	/// </summary>
	public static GameObject GetGameObjectAtScreenPoint(Camera camera, Vector2 screenPoint, List<string> tags, out Vector3 hitPoint, out Collider hitCollider)
	{
		foreach (RaycastHit hit in HitsAtScreenPoint(camera, screenPoint)) {
			foreach (string tag in tags) {
				GameObject gameObject = GetGameObjectOrParentWithTag(hit.collider.gameObject, tag);
				if (gameObject != null) {
					hitPoint = hit.point;
					hitCollider = hit.collider;
					return gameObject;
				}
			}
		}
		hitPoint = Vector3.zero;
		hitCollider = null;
		return null;
	}

	/// <summary>
	/// The point of the terrain under the screen point, or Vector3.zero when the terrain is not
	/// there.
	/// </summary>
	public static Vector3 GetTerrainPointAtScreenPoint(Camera camera, Vector2 screenPoint)
	{
		foreach (RaycastHit hit in HitsAtScreenPoint(camera, screenPoint)) {
			if (hit.collider.gameObject.tag == "Terrain" || hit.collider.GetComponent<Terrain>() != null) {
				return hit.point;
			}
		}
		return Vector3.zero;
	}

	/// <summary>
	/// The tag of the nearest object under the screen point, or null when there is none.
	/// </summary>
	public static string GetObjectTagAtScreenPoint(Camera camera, Vector2 screenPoint)
	{
		RaycastHit[] hits = HitsAtScreenPoint(camera, screenPoint);
		return hits.Length > 0 ? hits[0].collider.gameObject.tag : null;
	}

	public static GameObject GetGameObjectOrParentWithTag(GameObject gameObject, string tag)
	{
		Transform current = gameObject != null ? gameObject.transform : null;
		while (current != null) {
			if (current.gameObject.tag == tag) {
				return current.gameObject;
			}
			current = current.parent;
		}
		return null;
	}

	/// <summary>
	/// Switches a Mac to full screen (or back) one frame after the start, once the window is up.
	/// </summary>
	public static IEnumerator GoFullscreenOnMac(bool fullscreen)
	{
		yield return null;
		if (PlatformUtils.MacOSXPlatform) {
			Screen.fullScreen = fullscreen;
		}
	}
}
