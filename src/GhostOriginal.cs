/*
 * Makes this object a copy that follows the character. Synch copies each legacy Animation state's
 * clip, weight and time onto this object's Animation, adding any missing clips. LateUpdate places
 * the object at the character's position plus offset, with the same rotation.
 */
using UnityEngine;

public class GhostOriginal : MonoBehaviour
{
	public GameObject character;
	public Vector3 offset;
	
	public void Synch()
	{
		foreach (AnimationState state in character.GetComponent<Animation>())
		{
			AnimationState ghostState = GetComponent<Animation>()[state.name];
			if (ghostState == null)
			{
				
				GetComponent<Animation>().AddClip(state.clip, state.name);
				ghostState = GetComponent<Animation>()[state.name];
			}
			// Wrap mode, enabled and speed are copied only when the enabled flags differ, so a
			// speed change on a state that is already enabled is not copied. Weight and time are
			// copied on every call.
			if (ghostState.enabled != state.enabled)
			{
				ghostState.wrapMode = state.wrapMode;
				ghostState.enabled = state.enabled;
				ghostState.speed = state.speed;
			}
			ghostState.weight = state.weight;
			ghostState.time = state.time;
		}
	}
	
	private void LateUpdate()
	{		
		transform.position = character.transform.position + offset;
		transform.rotation = character.transform.rotation;
	}
}
