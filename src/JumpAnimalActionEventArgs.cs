/*
 * Action event payload for jumps that adds the game object jumped over and an obstacle number,
 * kept as a string; ToString prints both after the base event fields.
 */
using System;
using UnityEngine;

public class JumpAnimalActionEventArgs:AnimalActionEventArgs {
	public GameObject jumpedOverGameObject;
	public string obstacleNumber;
	public JumpAnimalActionEventArgs(Animal animal, ActionTypes actionType, GameObject jumpedOverGameObject,string obstacleNumber):base (animal,actionType){
		this.jumpedOverGameObject = jumpedOverGameObject;
		this.obstacleNumber=obstacleNumber;
	}
	public override string ToString ()
	{
		return string.Format ("[JumpAnimalActionEventArgs name={0} type={1} position={2} actionType={3} jumpedOverGameObject={4} obstacleNumber={5}]", animal.Name, animal.Type, animal.GetPosition(), actionType, jumpedOverGameObject, obstacleNumber);
	}
}
