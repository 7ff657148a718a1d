/*
 * Serializable arena width and height in meters; ToString gives a compact form such as 40x60.
 */
using System;

[Serializable]
public class Size {

	public float widthMeters;
	public float heightMeters;

	public Size() { }

	public Size(float widthMeters, float heightMeters) {
		this.widthMeters = widthMeters;
		this.heightMeters = heightMeters;
	}

	public override string ToString() {
		return string.Format ("{0}x{1}", widthMeters, heightMeters);
	}

}
