/*
 * A waypoint that places a named model at a scale and labels itself by number.
 */
using System;

[Serializable]
public class Decoration : Waypoint {
	public string modelName;
	public float scale = 1f;
	public Decoration() : base() {
	}
	
    public override string ToString ()
    {
		return string.Format("Decoration {0}",number);
	}
}
