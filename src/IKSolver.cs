using UnityEngine;

/// <summary>
/// Turns a chain of bones, given root first, so that its last bone reaches for a target.
/// </summary>
public abstract class IKSolver {
	public abstract void Solve(Transform[] bones, Vector3 target);
}
