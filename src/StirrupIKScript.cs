using UnityEngine;
using System.Collections.Generic;

public class StirrupIKScript : MonoBehaviour {

	public Transform riderToe;
	public Transform stirrup;
	
	protected Transform[] bonesStirrup;
	public Vector3 offset = Vector3.zero;
	
	//Create an ik solver
	protected IKSolver solver = new IKSimple();
	
	// Use this for initialization
	void Start () {
		List<Transform> bonesStirrup1 = findAllBonesInChain("Bone/Bone_001/Bone_002/Bone_003/Bone_004");
		// The first bone is dropped, so the solver moves only Bone_001 to Bone_004 and the root
		// stays fixed.
		bonesStirrup1.RemoveAt(0);
		bonesStirrup = bonesStirrup1.ToArray ();
	}
	
	// Update is called once per frame
	void LateUpdate () {
		
		if(riderToe != null){
			//Solve each bone chain
			solver.Solve (bonesStirrup, riderToe.position 
			              + transform.forward*offset.x 
			              + transform.up*offset.y 
			              + transform.right*offset.z);
			
			// Only the yaw follows the toe, so the stirrup stays level.
			stirrup.transform.rotation = Quaternion.Euler(0,riderToe.transform.rotation.eulerAngles.y,0);
		}else{
			//Solve each bone chain
			solver.Solve (bonesStirrup, transform.parent.position 
			              + (transform.position-transform.parent.position) * 1.2f
			              + Vector3.down*0.7f);
			
			stirrup.transform.rotation = Quaternion.Euler(0,transform.parent.rotation.eulerAngles.y,0);
		}
	}
	
	// path is each bone path from armature inclusive until last bone effected, e.g. "Bone/Bone_001/Bone_002/Bone_003/Bone_004/Bone_005/Bone_006/Bone_007"
	private List<Transform> findAllBonesInChain(string pathToLastBone)
	{
		List<Transform> bones = new List<Transform>();

		string[] allBones = pathToLastBone.Split(new char[]{'/'});
		string path = "Armature";
		foreach(string bone in allBones)
		{
			path = path + "/" + bone;
			Transform boneTransform = transform.Find(path);

			//Add bone
			bones.Add(boneTransform);
		}

		return bones;
	}

}
