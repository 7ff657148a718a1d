/*
 * Holds a speed and magnitude pair; RandomActionParams draws speed from 0.8 to 1.2 and magnitude
 * from 0.5 to 1.0 using Random.value.
 */
using UnityEngine;

public class ActionParams {
	public float speed;
	public float magnitude;

	public ActionParams (float speed, float magnitude) {
		this.speed = speed;
		this.magnitude = magnitude;
	}

	public override string ToString ()
	{
		return string.Format ("Speed: {0} magnitude: {1}", speed, magnitude);
	}

	public static ActionParams RandomActionParams {
		get {
			return new ActionParams (0.8f + Random.value * 0.4f, 0.5f + 0.5f * Random.value);
		}
	}
}
