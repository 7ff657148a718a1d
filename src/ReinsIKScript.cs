/*
 * Drives two 13-bone rein chains under the "Armature" child with an IK solver each frame after
 * animation. Start resolves the bone chains and cuts them into sub-chains by thumb and pinky
 * index. When both thumb targets are set, LateUpdate pulls the chains to the rider's hands and to
 * a point above the saddle and stretches the chain root toward the hands; otherwise, if a saddle
 * placeholder is set, it lets each rein hang toward a point ahead of and below the saddle.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReinsIKScript : MonoBehaviour {

	private const string pathToBonesLeftReins = "Bone_01_L/Bone_02_L/Bone_03_L/Bone_04_L/Bone_05_L/Bone_06_L/Bone_07_L/Bone_08_L/Bone_09_L/Bone_10_L/Bone_11_L/Bone_12_L/Bone_13_L";
	private const string pathToBonesRightReins = "Bone_01_R/Bone_02_R/Bone_03_R/Bone_04_R/Bone_05_R/Bone_06_R/Bone_07_R/Bone_08_R/Bone_09_R/Bone_10_R/Bone_11_R/Bone_12_R/Bone_13_R";

	/// <summary>
	/// Zero-based bone indexes into each 13-bone chain, used as lengths and start points for the
	/// sub-chains.
	/// </summary>
	private const int thumbIndex = 11;
	private const int pinkyIndex = 12;

	public Transform leftHandThumb;
	public Transform rightHandThumb;
	public Transform leftHandPinky;
	public Transform rightHandPinky;
	public Transform saddlePlaceholder;
	
	protected Transform[] allBonesLeftReins;
	protected Transform[] allBonesRightReins;
	protected Transform[] beforeThumbLeftReins;
	protected Transform[] beforeThumbRightReins;
	protected Transform[] thumbToPinkyLeftReins;
	protected Transform[] thumbToPinkyRightReins;
	protected Transform[] afterPinkyLeftReins;
	protected Transform[] afterPinkyRightReins;
	
	protected IKSolver solver = new IKSimple();
	
	/// <summary>
	/// Smoothed stretch factors that carry over between frames.
	/// </summary>
	private float scaleR = 1.0f;
	private float scaleL = 1.0f;

	/// <summary>
	/// Small nudge of 0.01 along the saddle's forward axis, shared by both hand targets; the hand
	/// versions add 0.01 sideways along the saddle's left axis in opposite directions.
	/// </summary>
	protected Vector3 corr {
		get{
			return saddlePlaceholder.TransformDirection(Vector3.forward) * 0.01f;
		}
	}

	protected Vector3 handCorrLeft {
		get{
			return corr - saddlePlaceholder.TransformDirection(Vector3.left) * 0.01f;
		}
	}
	
	protected Vector3 handCorrRight {
		get{
			return corr + saddlePlaceholder.TransformDirection(Vector3.left) * 0.01f;
		}
	}

	/// <summary>
	/// Resting target: 1.2 ahead along the saddle's forward axis, 1.0 down in world space, and 0.05
	/// out to each side.
	/// </summary>
	protected Vector3 saddleCorrLeft {
		get{
			return saddlePlaceholder.TransformDirection(Vector3.forward) * 1.2f 
				- Vector3.up * 1.0f 
				+ saddlePlaceholder.TransformDirection(Vector3.left) * 0.05f;
		}
	}

	protected Vector3 saddleCorrRight {
		get{
			return saddlePlaceholder.TransformDirection(Vector3.forward) * 1.2f 
				- Vector3.up * 1.0f 
				- saddlePlaceholder.TransformDirection(Vector3.left) * 0.05f;
		}
	}
	
	protected Vector3 saddleCorrUp {
		get{
			return saddlePlaceholder.TransformDirection(Vector3.forward) * 0.2f 
				+ Vector3.up * 0.095f;
		}
	}
	
	// Use this for initialization
	void Start () {
		allBonesLeftReins = findAllBonesInChain(pathToBonesLeftReins);
		allBonesRightReins = findAllBonesInChain(pathToBonesRightReins);
		beforeThumbLeftReins = SubArray(allBonesLeftReins, 0, thumbIndex);
		beforeThumbRightReins = SubArray(allBonesRightReins, 0, thumbIndex);
		thumbToPinkyLeftReins = SubArray(allBonesLeftReins, 0, pinkyIndex);
		thumbToPinkyRightReins = SubArray(allBonesRightReins, 0, pinkyIndex);
		// Copies bones at indexes 11 and 12, the last two of the 13.
		afterPinkyLeftReins = SubArray(allBonesLeftReins, thumbIndex, 2); // end of bone path is for controlling reins, set last two bones instead of later
		afterPinkyRightReins = SubArray(allBonesRightReins, thumbIndex, 2);
	}
	
	void Update () {
		
	}
	
	/// <summary>
	/// Runs in LateUpdate so the IK result overrides the animated bone poses for this frame.
	/// </summary>
	void LateUpdate () {
		
		if(leftHandThumb != null && rightHandThumb != null){
			
			//Solve each bone chain
			solver.Solve (beforeThumbLeftReins, leftHandThumb.position + handCorrLeft);
			solver.Solve (beforeThumbRightReins, rightHandThumb.position + handCorrRight);

			//Solve each bone chain
			solver.Solve (thumbToPinkyLeftReins, leftHandPinky.position + 0.75f*handCorrLeft);
			solver.Solve (thumbToPinkyRightReins, rightHandPinky.position + 0.75f*handCorrRight);

			//Solve each bone chain
			solver.Solve (afterPinkyLeftReins, saddlePlaceholder.position + saddleCorrUp);
			solver.Solve (afterPinkyRightReins, saddlePlaceholder.position + saddleCorrUp);

			// Distance from each chain root to its hand target drives the stretch.
			float targetLength = Vector3.Distance (allBonesLeftReins [0].position, leftHandThumb.position + handCorrLeft);
			float targetLength2 = Vector3.Distance (allBonesRightReins [0].position, rightHandThumb.position + handCorrRight);
			// Moves a quarter of the way toward distance/1.04 each frame and never drops below 1;
			// e.g. from 1.0 with a distance of 1.56, scaleL becomes 0.75 + 0.25 * 1.5 = 1.125.
			scaleL = 0.75f*scaleL + 0.25f*targetLength/1.04f;
			if(scaleL < 1.0f){
				scaleL = 1.0f;
			}
			// The loop breaks after the first bone, so only the chain root is scaled and the bones
			// below inherit it through the hierarchy.
			foreach (Transform bone in allBonesLeftReins) {
				bone.localScale = new Vector3 (scaleL, scaleL, scaleL);
				break;
			}
			
			// The right rein uses 1.1 instead of 1.04 as its reference length.
			scaleR = 0.75f*scaleR + 0.25f*targetLength2/1.1f;
			if(scaleR < 1.0f){
				scaleR = 1.0f;
			}
			foreach (Transform bone in allBonesRightReins) {
				bone.localScale = new Vector3 (scaleR, scaleR, scaleR);
				break;
			}
		}else if(saddlePlaceholder != null){
			
			//Solve each bone chain
			solver.Solve (allBonesLeftReins, saddlePlaceholder.position + saddleCorrLeft);
			solver.Solve (allBonesRightReins, saddlePlaceholder.position + saddleCorrRight);
		}
	}
	
	// path is each bone path from armature inclusive until last bone effected by reins in its chain, e.g. "Bone/Bone_001/Bone_002/Bone_003/Bone_004/Bone_005/Bone_006/Bone_007"
	private Transform[] findAllBonesInChain(string pathToLastBone)
	{
		List<Transform> bones = new List<Transform>();
		
		string[] allBones = pathToLastBone.Split(new char[]{'/'});
		string path = "Armature";
		foreach(string bone in allBones)
		{
			path = path + "/" + bone;
			Transform boneTransform = this.transform.Find(path);
			
			//Add bone
			bones.Add(boneTransform);
		}
		
		return bones.ToArray ();
	}
	
	/// <summary>
	/// Array.Copy throws if index plus length runs past the end of data.
	/// </summary>
	public static T[] SubArray<T>(T[] data, int index, int length)
	{
		T[] result = new T[length];
		System.Array.Copy(data, index, result, 0, length);
		return result;
	}
}
