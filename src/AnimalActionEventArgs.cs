/*
 * Event payload pairing the acting animal with its action type; ToString renders the animal's
 * name, type, current position and action type.
 */
using System;
using UnityEngine;

public class AnimalActionEventArgs : EventArgs{
	public Animal animal;
	public ActionTypes actionType;
	public AnimalActionEventArgs(Animal animal, ActionTypes actionType){
		this.animal = animal;
		this.actionType = actionType;
	}
	public override string ToString ()
	{
		return string.Format ("[AnimalActionEvent name={0} type={1} position={2} actionType={3}]", animal.Name, animal.Type, animal.GetPosition(), actionType);
	}
}
