using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Saves and restores the state of the current scene that the scene config keeps: the doors
/// (tagged "Door", found again by their path in the hierarchy) and the positions of the animals.
/// </summary>
public static class SceneUtils
{
	public static List<DoorStatus> FindAllDoorStatusesInCurrentScene()
	{
		List<DoorStatus> statuses = new List<DoorStatus>();
		foreach (GameObject door in GameObject.FindGameObjectsWithTag("Door")) {
			DoorStatus status = new DoorStatus();
			status.doorFullName = GameObjectUtils.GetGameObjectPath(door.transform);
			status.localRotationEulerAnglesY = door.transform.localRotation.eulerAngles.y;
			status.localPositionX = door.transform.localPosition.x;
			status.localPositionY = door.transform.localPosition.y;
			status.localPositionZ = door.transform.localPosition.z;
			statuses.Add(status);
		}
		return statuses;
	}

	public static void RestoreDoorStatusesInCurrentScene(DoorStatus[] statuses)
	{
		if (statuses == null) {
			return;
		}
		foreach (DoorStatus status in statuses) {
			GameObject door = GameObject.Find(status.doorFullName);
			// A door that is no longer in the scene is skipped.
			if (door == null) {
				continue;
			}
			Vector3 euler = door.transform.localRotation.eulerAngles;
			door.transform.localRotation = Quaternion.Euler(euler.x, status.localRotationEulerAnglesY, euler.z);
			door.transform.localPosition = new Vector3(status.localPositionX, status.localPositionY, status.localPositionZ);
		}
	}

	public static List<AnimalPosition> FindAllAnimalPositionsInCurrentScene(string tag)
	{
		List<AnimalPosition> positions = new List<AnimalPosition>();
		foreach (GameObject animal in GameObject.FindGameObjectsWithTag(tag)) {
			AnimalPosition position = new AnimalPosition();
			position.animalName = animal.name;
			position.x = animal.transform.position.x;
			position.y = animal.transform.position.y;
			position.z = animal.transform.position.z;
			positions.Add(position);
		}
		return positions;
	}
}
