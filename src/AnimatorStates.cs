/*
 * Holds precomputed hashes of full state paths, written as "Layer name.State name", from the
 * Animator Controller. AnimatorStatus compares them with AnimatorStateInfo.fullPathHash to learn
 * which state each layer is in. Hashing once into static readonly fields avoids hashing the
 * strings every frame. Each string must match the layer name and state name exactly, spaces
 * included; otherwise the hash simply never matches and no error is raised.
 */
using UnityEngine;

public class AnimatorStates 
{
    // Body & Feet States
    public static readonly int WalkBackwardsLeftState = Animator.StringToHash("Body&Feet Layer.WalkBackLeft");
    /// <summary>
    /// Walking backwards, walking and galloping each have separate left and right states.
    /// AnimatorStatus reports them apart but adds no command for them.
    /// </summary>
    public static readonly int WalkBackwardsRightState = Animator.StringToHash("Body&Feet Layer.WalkBackRight");
    public static readonly int IdleState = Animator.StringToHash("Body&Feet Layer.Idle");
    public static readonly int WalkStateLeft = Animator.StringToHash("Body&Feet Layer.WalkLeft");
    public static readonly int WalkStateRight = Animator.StringToHash("Body&Feet Layer.WalkRight");
    public static readonly int TrotState = Animator.StringToHash("Body&Feet Layer.Trot");
    public static readonly int CanterState = Animator.StringToHash("Body&Feet Layer.Canter");
    public static readonly int GallopLeftState = Animator.StringToHash("Body&Feet Layer.GallopLeft");
    public static readonly int GallopRightState = Animator.StringToHash("Body&Feet Layer.GallopRight");
    public static readonly int RollState = Animator.StringToHash("Body&Feet Layer.Roll");
    public static readonly int TurnBackState = Animator.StringToHash("Body&Feet Layer.TurnBack");
    public static readonly int RearState = Animator.StringToHash("Body&Feet Layer.Rear");
    public static readonly int KickState = Animator.StringToHash("Body&Feet Layer.Kick");
    /// <summary>
    /// The space-separated state name is hashed exactly as written.
    /// </summary>
    public static readonly int KickFromIdleState = Animator.StringToHash("Body&Feet Layer.Kick From Idle");
    public static readonly int JumpState = Animator.StringToHash("Body&Feet Layer.Jumping");
    public static readonly int JumpingAfterJumpingState = Animator.StringToHash("Body&Feet Layer.JumpingAfterJumping");
    public static readonly int JumpingAfterLeftState = Animator.StringToHash("Body&Feet Layer.JumpingAfterLeft");
    public static readonly int JumpingAfterRightState = Animator.StringToHash("Body&Feet Layer.JumpingAfterRight");
    public static readonly int GrazeState = Animator.StringToHash("Body&Feet Layer.Graze");
    public static readonly int DrinkState = Animator.StringToHash("Body&Feet Layer.Drink");
    public static readonly int ScratchingState= Animator.StringToHash("Body&Feet Layer.Scratching");
    public static readonly int JumpRefuseState = Animator.StringToHash("Body&Feet Layer.JumpRefuse");
    public static readonly int FallState = Animator.StringToHash("Body&Feet Layer.Fall");
    /// <summary>
    /// AnimatorStatus reports both fall states as the Fall command.
    /// </summary>
    public static readonly int FallState2 = Animator.StringToHash("Body&Feet Layer.Fall2");
    public static readonly int DiggingState = Animator.StringToHash("Body&Feet Layer.Digging");
    public static readonly int ShakingState = Animator.StringToHash("Body&Feet Layer.Shake");

	// Tail state
    public static readonly int MoveTailState = Animator.StringToHash("Tail Layer.MoveTail");
    /// <summary>
    /// These two carry the "Neck Layer" prefix, so they match only neck-layer states, and
    /// AnimatorStatus checks them against the neck layer's info.
    /// </summary>
    public static readonly int LookAroundNeckState = Animator.StringToHash("Neck Layer.Look Around"); 
    public static readonly int LookLeftRightUpDownNeckState = Animator.StringToHash("Neck Layer.LookLeftRightUpDown");    

    // Neck States
    public static readonly int GallopLeftHeadUpNeckState = Animator.StringToHash("Neck Layer.GallopLeft2");
    /// <summary>
    /// Neck posture states used while galloping. AnimatorStatus shows them as text only.
    /// </summary>
    public static readonly int GallopRightHeadUpNeckState = Animator.StringToHash("Neck Layer.GallopRight2");

    // Head State
    public static readonly int SmileHeadState = Animator.StringToHash("Head Layer.Smile");
    /// <summary>
    /// Head-layer states, checked against layer index 3.
    /// </summary>
    public static readonly int ShowTeethHeadState = Animator.StringToHash("Head Layer.Show Teeth");
    public static readonly int NeighHeadState = Animator.StringToHash("Head Layer.Neigh");

    // Накладные анимации
    public static readonly int RiderJumpState = Animator.StringToHash("Body&Feet Layer.RideJumping");
    /// <summary>
    /// Both paths are on the body and feet layer.
    /// </summary>
    public static readonly int BeforeFallState = Animator.StringToHash("Body&Feet Layer.BeforeFall");
}
