/*
 * Serializable record of a named animal's x, y, z position, with ToString for logging.
 */
using System;

[Serializable]
public class AnimalPosition {

	public string animalName;
	public float x;
	public float y;
	public float z;

	public AnimalPosition () {
	}

	public override string ToString () {
		return string.Format ("[AnimalPosition animalName={0}, x={1}, y={2}, z={3}]", animalName, x, y, z);
	}

}
