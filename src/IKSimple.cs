using UnityEngine;

/// <summary>
/// Cyclic coordinate descent: each pass turns every bone, from the one before the tip back to the
/// root, so that the tip points at the target. Missing bones (null) are skipped.
/// </summary>
public class IKSimple : IKSolver {
	private const int ITERATIONS = 10;
	private const float TOLERANCE = 0.001f;

	public override void Solve(Transform[] bones, Vector3 target) {
		if (bones == null || bones.Length < 2) {
			return;
		}
		Transform tip = bones[bones.Length - 1];
		if (tip == null) {
			return;
		}
		for (int iteration = 0; iteration < ITERATIONS; iteration++) {
			for (int i = bones.Length - 2; i >= 0; i--) {
				Transform bone = bones[i];
				if (bone == null) {
					continue;
				}
				bone.rotation = Quaternion.FromToRotation(tip.position - bone.position, target - bone.position) * bone.rotation;
			}
			if ((tip.position - target).magnitude < TOLERANCE) {
				return;
			}
		}
	}
}
