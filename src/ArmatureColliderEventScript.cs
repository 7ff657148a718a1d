using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Forwards Unity collision callbacks to subscribers, dropping contacts with ground, scenery and
/// other colliders of the same object.
/// </summary>
public class ArmatureColliderEventScript : MonoBehaviour
{
	/// <summary>
	/// Delegate to receive collision events.
	/// </summary>
	/// <param name='collision'>
	/// The collision.
	/// </param>	
	public delegate void CollisionEnterEventHandler(Collision collision);

	/// <summary>
	/// Fired when this object start collision with other object.
	/// </summary>
	public event CollisionEnterEventHandler CollisionEnter;

	/// <summary>
	/// Delegate to receive collision events.
	/// </summary>
	/// <param name='collision'>
	/// The collision.
	/// </param>	
	public delegate void CollisionStayEventHandler(Collision collision);

	/// <summary>
	/// Fired when this object collide with other object.
	/// </summary>
	public event CollisionStayEventHandler CollisionStay;

	/// <summary>
	/// Delegate to receive collision events.
	/// </summary>
	/// <param name='collision'>
	/// The collision.
	/// </param>	
	public delegate void CollisionExitEventHandler(Collision collision);

	/// <summary>
	/// Fired when this object ends collision with other object.
	/// </summary>
	public event CollisionExitEventHandler CollisionExit;

	private static List<string> tagsToIgnore = new List<string>{"Terrain", "Floor", "Water", "Human", "Brush", "Food"};
	
	private static List<string> namesStartToIgnore = new List<string> {"Bar", "Brick", "TopBrick"};
	
	private static List<string> namesStartWithRigidbodyToIgnore = new List<string> {"Decoration", "Border", "Door"};

	/// <summary>
	/// This method receives the contact info for collisions.
	/// </summary>
	/// <param name='collisionInfo'>
	/// The collision info.
	/// </param>
	void OnCollisionEnter(Collision collisionInfo) 
	{
		// Handlers fire once per contact that passes the filter, so a collision with several such
		// contacts raises the event several times with the same Collision.
		foreach (var contact in collisionInfo.contacts)
		{
			if (Ignore(contact.thisCollider, contact.otherCollider)) 
			{
				continue;
			}
			if (CollisionEnter != null)
			{
				CollisionEnter(collisionInfo);
			}
		}
	}

	void OnCollisionStay(Collision collisionInfo) 
	{
		foreach (var contact in collisionInfo.contacts)
		{
			if (Ignore(contact.thisCollider, contact.otherCollider)) 
			{
				continue;
			}
			if (CollisionStay != null)
			{
				CollisionStay(collisionInfo);
			}
		}
	}

	void OnCollisionExit(Collision collisionInfo) 
	{
		// An exit carries no contacts, so the two colliders are filtered instead.
		if (collisionInfo.contacts.Length == 0)
		{
			if (!Ignore(GetComponent<Collider>(), collisionInfo.collider) && CollisionExit != null)
			{
				CollisionExit(collisionInfo);
			}
			return;
		}
		foreach (var contact in collisionInfo.contacts)
		{
			if (Ignore(contact.thisCollider, contact.otherCollider)) 
			{
				continue;
			}
			if (CollisionExit != null)
			{
				CollisionExit(collisionInfo);
			}
		}
	}
	
	bool Ignore(Collider thisCollider, Collider otherCollider)
	{
		
		// Contacts between two colliders that resolve to the same object through
		// GameObjectUtils.gameObjectFromChild count as self-contact and are dropped.
		if (GameObjectUtils.gameObjectFromChild(thisCollider.transform) == GameObjectUtils.gameObjectFromChild(otherCollider.transform)) 
		{
			return true;
		}
		if (tagsToIgnore.Contains(otherCollider.gameObject.tag) || 
			tagsToIgnore.Contains(thisCollider.gameObject.tag)) 
		{
			return true;
		}
		// Prefix match: a name such as "BarLeft" is skipped because it starts with "Bar".
		foreach (var name in namesStartToIgnore)
		{
			if (otherCollider.gameObject.name.StartsWith(name))
			{
				return true;
			}
			if (thisCollider.gameObject.name.StartsWith(name))
			{				
				return true;
			}
		}
		// The first matching prefix decides the result; a "Door" without a Rigidbody returns false
		// right away, and the later prefixes are not checked.
		foreach (var name in namesStartWithRigidbodyToIgnore)
		{
			if (otherCollider.gameObject.name.StartsWith(name))
			{
				return otherCollider.transform.GetComponent<Rigidbody>() != null;
			}
			if (thisCollider.gameObject.name.StartsWith(name))
			{
				return thisCollider.transform.GetComponent<Rigidbody>() != null;
			}
		}
		return false;
	}
}
