/*
 * Takes a snapshot of the current state of four Animator layers: body and feet, tail, neck and
 * head, at indices 0 to 3. It turns that snapshot into a readable debug string and a list of
 * commands currently playing. Update must run before the fields are read each frame, and the
 * constructor calls it once so they are valid at once. Each layer is matched by fullPathHash
 * against AnimatorStates through an else-if chain, so at most one state per layer matches. The
 * list therefore holds at most three entries, from body, neck and head, while the tail only sets
 * movesTail.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimatorStatus
{
	private Animator animator;

	/// <summary>
	/// AnimatorStateInfo is a struct, so these fields are copies from the last Update and do not
	/// follow the animator afterwards.
	/// </summary>
	public AnimatorStateInfo currentBodyAndFeetLayerState;
	public AnimatorStateInfo currentTailLayerState;
	public AnimatorStateInfo currentNeckLayerState;
	public AnimatorStateInfo currentHeadLayerState;

	private string _debugString = string.Empty;
	/// <summary>
	/// Replaced by a new list on every Update, so a reference kept from an earlier frame still
	/// holds old contents. Read the field again after each Update.
	/// </summary>
	public List<AnimatorCommand> commandsInProgress = new List<AnimatorCommand>();

	public bool movesTail;

	public AnimatorStatus(Animator animator)
	{
		this.animator = animator;
		Update();
	}

	public string DebugString
	{
		get
		{
			return _debugString;
		}
	}
	
	public void Update() 
	{
		// Layer indices are fixed, so this expects the controller to order its layers as body and
		// feet, tail, neck, head.
		currentBodyAndFeetLayerState = animator.GetCurrentAnimatorStateInfo(0);		
		currentTailLayerState = animator.GetCurrentAnimatorStateInfo(1);
		currentNeckLayerState = animator.GetCurrentAnimatorStateInfo(2);
		currentHeadLayerState = animator.GetCurrentAnimatorStateInfo(3);
	
		string bodyAndFeet = string.Empty;		
		commandsInProgress = new List<AnimatorCommand>();
		
		// Body & Feet 
		if(currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.WalkBackwardsLeftState) 
		{
			bodyAndFeet += "Walk Backwards Left";
		}
		else if(currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.WalkBackwardsRightState) 
		{
			bodyAndFeet += "Walk Backwards Right";
		}
		else if(currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.IdleState) 
		{			
			bodyAndFeet += "Idle";
		}
		else if(currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.WalkStateLeft) 
		{
			bodyAndFeet += "Walk Left";
		}
		else if(currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.WalkStateRight) 
		{
			bodyAndFeet += "Walk Right";
		}
		else if(currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.TrotState) 
		{
			bodyAndFeet += "Trot";
		}
		else if(currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.CanterState) 
		{
			bodyAndFeet += "Canter";
		}
		else if(currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.GallopLeftState) 
		{
			bodyAndFeet += "Gallop Left";
		}
		else if(currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.GallopRightState) 
		{			
			bodyAndFeet += "Gallop Right";
		}
		else if(currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.RollState) 
		{
			// Locomotion states above only add text. From here on, action states also record the
			// command they belong to.
			bodyAndFeet += "Roll";
			commandsInProgress.Add(AnimatorCommand.Roll);
		}
		else if(currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.TurnBackState) 
		{
			bodyAndFeet += "Turn";
			commandsInProgress.Add(AnimatorCommand.TurnBack);
		}
		else if(currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.RearState) 
		{
			bodyAndFeet += "Rear";
			commandsInProgress.Add(AnimatorCommand.Rear);
		}
		else if(currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.KickState) 
		{
			bodyAndFeet += "Kick";
			commandsInProgress.Add(AnimatorCommand.Kick);
		}
		else if(currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.KickFromIdleState) 
		{
			bodyAndFeet += "Kick From Idle";
			// Both kick states map to Kick, so a kick started from idle still counts as the Kick
			// command being in progress.
			commandsInProgress.Add(AnimatorCommand.Kick);
		}
		else if(currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.JumpState) 
		{
			bodyAndFeet += "Jump";
			commandsInProgress.Add(AnimatorCommand.Jump);
		}
		else if(currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.JumpingAfterJumpingState) 
		{
			bodyAndFeet += "JumpingAfterJumpingState";
			// This state is recorded as its own command value, so it does not match a lastCommand
			// of Jump.
			commandsInProgress.Add(AnimatorCommand.JumpingAfterJumping);
		}
		else if(currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.JumpRefuseState) 
		{
			bodyAndFeet += "JumpRefuse";
			commandsInProgress.Add(AnimatorCommand.JumpRefuse);
		}
		else if(currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.FallState) 
		{
			bodyAndFeet += "Fall";
			commandsInProgress.Add(AnimatorCommand.Fall);
		}
		else if(currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.FallState2) 
		{
			bodyAndFeet += "Fall2";
			// The second fall state is also recorded as Fall.
			commandsInProgress.Add(AnimatorCommand.Fall);
		}
        else if(currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.GrazeState) 
		{
			bodyAndFeet += "Graze";
			commandsInProgress.Add(AnimatorCommand.Graze);
		}
		else if(currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.DrinkState) 
		{
			bodyAndFeet += "Drink";
			commandsInProgress.Add(AnimatorCommand.Drink);
		}
		else if(currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.ScratchingState) 
		{
			bodyAndFeet += "Scratching";
			commandsInProgress.Add(AnimatorCommand.Scratching);
		}
		else if(currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.DiggingState) 
		{
			bodyAndFeet += "Digging";
			commandsInProgress.Add(AnimatorCommand.Dig);
		}
		else if(currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.ShakingState) 
		{
			bodyAndFeet += "Shaking";
			commandsInProgress.Add(AnimatorCommand.Shake);
		}
				
		// Each layer adds its state text, a space, an optional transition marker and another
		// space. A layer that matches nothing leaves adjacent spaces, so Idle with no transition
		// starts the string as "Idle  ".
		bodyAndFeet += " ";
		// IsInTransition uses the same layer index as the GetCurrentAnimatorStateInfo call above
		// it.
		if (animator.IsInTransition(0)) 
		{
			bodyAndFeet += "(transition)";
		}
		bodyAndFeet += " ";
		
		// Tail
		if(currentTailLayerState.fullPathHash == AnimatorStates.MoveTailState) 
		{
			bodyAndFeet += "MoveTail";
			// The tail is tracked by a flag rather than a list entry. It is recomputed every
			// Update, so it turns false as soon as layer 1 leaves MoveTail.
			movesTail = true;
		}
		else
		{
			movesTail = false;
		}
		
		bodyAndFeet += " ";
		if (animator.IsInTransition(1)) 
		{
			bodyAndFeet += "(transition) ";
		}
		bodyAndFeet += " ";
		
		// Neck
		if(currentNeckLayerState.fullPathHash == AnimatorStates.LookLeftRightUpDownNeckState) 
		{
			bodyAndFeet += "LookLeftRightUpDown";
			// Both neck look states map to the Look command.
			commandsInProgress.Add(AnimatorCommand.Look);
		}
		else if(currentNeckLayerState.fullPathHash == AnimatorStates.LookAroundNeckState) 
		{
			bodyAndFeet += "LookAround";
			commandsInProgress.Add(AnimatorCommand.Look);
		}
		else if(currentNeckLayerState.fullPathHash == AnimatorStates.GallopLeftHeadUpNeckState) 
		{
			// The gallop head-up states describe posture and add no command.
			bodyAndFeet += "GallopLeftHeadUp";
		}
		else if(currentNeckLayerState.fullPathHash == AnimatorStates.GallopRightHeadUpNeckState) 
		{
			bodyAndFeet += "GallopRightHeadUp";
		}
		
		bodyAndFeet += " ";
		if (animator.IsInTransition(2)) 
		{
			bodyAndFeet += "(transition) ";
		}
		bodyAndFeet += " ";
		
		// Head
		if(currentHeadLayerState.fullPathHash == AnimatorStates.SmileHeadState) 
		{
			bodyAndFeet += "Smile";
			commandsInProgress.Add(AnimatorCommand.Smile);
		}
		else if(currentHeadLayerState.fullPathHash == AnimatorStates.ShowTeethHeadState) 
		{
			bodyAndFeet += "ShowTeeth";
			commandsInProgress.Add(AnimatorCommand.ShowsTeeth);
		}
		else if(currentHeadLayerState.fullPathHash == AnimatorStates.NeighHeadState) 
		{
			bodyAndFeet += "Neigh";
			commandsInProgress.Add(AnimatorCommand.Neigh);
		}	
		
		bodyAndFeet += " ";
		if (animator.IsInTransition(3)) 
		{
			bodyAndFeet += "(transition) ";
		}
		bodyAndFeet += " ";
		
		// Assigned only at the end, so DebugString always returns a complete string from the last
		// Update.
		_debugString = bodyAndFeet;
	}
    
}
