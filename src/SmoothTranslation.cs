/*
 * Tracks a camera-target move through a new proxy GameObject placed at the starting transform's
 * position and rotation. It records the start time and straight-line start distance, and reports
 * the live distance left from proxy to destination.
 */
using System;
using UnityEngine;

public class SmoothTranslation
{
	public Vector3 origin;
	public Transform nextTarget;
	public GameObject intermediateTargetObject;
	public DateTime startDateTime;
	protected float initialDistance;
	
	public SmoothTranslation(Transform fromTarget, Transform nextTarget) {
		this.origin = fromTarget.transform.position;
		this.nextTarget = nextTarget;
		this.intermediateTargetObject = new GameObject();
		this.intermediateTargetObject.transform.position = fromTarget.transform.position;
		this.intermediateTargetObject.transform.rotation = fromTarget.transform.rotation;
		this.startDateTime = DateTime.Now;
		this.initialDistance = Vector3.Distance(origin, nextTarget.transform.position);
	}
	
	public float InitialDistance {
		get {
			return this.initialDistance;
		}
	}
	
	/// <summary>
	/// Unity's overloaded null check is also true for destroyed objects; check this before
	/// DistanceLeft, which reads both transforms.
	/// </summary>
	public bool IsDestroyed {
		get {
			return nextTarget == null || intermediateTargetObject == null;
		}
	}
	
	public float DistanceLeft {
		get {
			return Vector3.Distance(intermediateTargetObject.transform.position, nextTarget.transform.position);
		}
	}
}
