using System;

/// <summary>
/// Serializable saved local position and Y rotation of one door, keyed by its full name.
/// </summary>
[Serializable]
public class DoorStatus {

	public string doorFullName;
	public float localRotationEulerAnglesY;
	public float localPositionX;
	public float localPositionY;
	public float localPositionZ;

	public DoorStatus () {
	}

	public override string ToString () {
		return string.Format ("[DoorStatus doorFullName={0}, rotationY={1}, translationX={2}, translationY={3}, translationZ={4}]", doorFullName, localRotationEulerAnglesY, localPositionX, localPositionY, localPositionZ);
	}

}
