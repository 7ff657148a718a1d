/*
 * Serializable scene snapshot of created animals, door states and animal positions. Arrays start
 * empty rather than null, and ToString prints array type names.
 */
using System;

[Serializable]
public class SceneConfig {

	public bool animalsCreated = false;
	public string[] sceneAnimalNames = new string[0];
	public DoorStatus[] doorStatuses = new DoorStatus[0];
	public AnimalPosition[] animalPositions = new AnimalPosition[0];

	public SceneConfig () {
	}

	public override string ToString () {
		return string.Format ("[SceneConfig animalsCreated={0}, sceneAnimalNames={1}, doorStatuses={2}, animalPositions={3}]", animalsCreated, sceneAnimalNames, doorStatuses, animalPositions);
	}

}
