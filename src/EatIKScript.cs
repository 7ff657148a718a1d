/*
 * Points chains of bones at target positions through an IKSolver. Start caches the neck and head
 * chain by walking a path under "Armature" and keeping only nodes whose names contain given
 * keywords. EatAppleUpdate and HeadPositionUpdate solve that chain toward a point, the first one
 * raised by 0.5 units. The private helpers build a leg or tail chain on each call, and the leg and
 * look helpers ease their target toward a scene object named "Apple".
 */
using UnityEngine;
using System.Collections.Generic;


[RequireComponent (typeof (Animator))] 
public class EatIKScript : MonoBehaviour {
	protected Animator animator;
	
	protected Transform[] bonesHead;
	protected IKSolver solver = new IKSimple();

	public Vector3 LastHeadBonePosition
	{
		get
		{
			// The last array element is the deepest kept bone, the "G_Chelust" node, which is the
			// end of the chain. This throws if Start has not run or no bone matched.
			return bonesHead[bonesHead.Length - 1].transform.position;
		}
	}

	private void Start () {
		animator = GetComponent<Animator>();		
		// The keywords keep Vrat1 to Vrat7, Glava and G_Chelust in order from the root outward,
		// and drop Root, Base and Grab1, so only the neck and head bend.
		bonesHead = findAllBonesInChain("Root/Base/Grab1/Vrat7/Vrat6/Vrat5/Vrat4/Vrat3/Vrat2/Vrat1/Glava/G_Chelust", new List<string>(){"Vrat", "Glava", "G_Chelust"});
	}
	
	private void LateUpdate()
	{		
	}
		
	private void MoveFootTowardsAppleUpdate(Foot foot)
	{
		string boneChain = null;
		
		switch (foot)
		{
		case Foot.FrontLeft:
			boneChain = "Root/Base/Grab1/Holka_L/Holka1_L/PKrak1_L/PKrak2_L/PKrak3_L/PKrak4_L/PKrak5_L";
			break;
		case Foot.FrontRight:
			boneChain = "Root/Base/Grab1/Holka_R/Holka1_R/PKrak1_R/PKrak2_R/PKrak3_R/PKrak4_R/PKrak5_R";
			break;
		case Foot.RearLeft:
			boneChain = "Root/Base/Grab2/Grab3/Krupa/Krupa1_L/ZKrak1_L/ZKrak2_L/ZKrak3_L/ZKrak4_L";
			break;
		case Foot.RearRight:
			boneChain = "Root/Base/Grab2/Grab3/Krupa/Krupa1_R/ZKrak1_R/ZKrak2_R/ZKrak3_R/ZKrak4_R";	
			break;
		}
		
		GameObject apple = GameObject.Find("Apple");
		
		// "Krak" matches both PKrak and ZKrak leg bones, and "Krupa1" adds the rear hip. Front
		// chains therefore start at PKrak1 and rear chains at Krupa1_L or Krupa1_R.
		Transform[] bones = findAllBonesInChain(boneChain, new List<string>(){"Krupa1", "Krak"});
		
		Vector3 lastBonePosition = bones[bones.Length-1].transform.position;
		
		// A Slerp with t = Time.deltaTime * 2 moves the target part of the way each frame. At 60
		// fps t is about 0.033, so the target moves about 3% toward the point above the apple.
		// GameObject.Find returns null when no active "Apple" exists, and the next line then
		// throws.
		solver.Solve(bones, Vector3.Slerp(lastBonePosition, apple.transform.position + Vector3.up * 0.5f, Time.deltaTime * 2));
	}

	private void LookTowardsAppleUpdate()
	{
		GameObject apple = GameObject.Find("Apple");
	
		solver.Solve(bonesHead, Vector3.Slerp(LastHeadBonePosition, apple.transform.position + Vector3.up * 0.5f, Time.deltaTime * 2));
	}
		
	public void EatAppleUpdate(Vector3 applePosition)
	{
		solver.Solve(bonesHead, applePosition + Vector3.up * 0.5f);
	}
	
	public void HeadPositionUpdate(Vector3 pos)
	{
		solver.Solve(bonesHead, pos);
	}
	
	private void MoveTailUpdate()
	{
		string boneChain = "Root/Base/Grab2/Grab3/Opashka/Opashka_1/Opashka_2/Opashka_3/Opashka_4/Opashka_5";
		
		Transform[] bones = findAllBonesInChain(boneChain, new List<string>(){"Opashka_"});
		
		Vector3 lastBonePosition = bones[bones.Length-1].transform.position;
		
		// The target is the current tip moved 0.05 in x and y, so each call pushes the tail
		// further from wherever it now is.
		solver.Solve(bones, lastBonePosition + new Vector3(0.05f, 0.05f, 0));
	}
	
	private Transform[] findAllBonesInChain(string pathToLastBone, List<string> keywords)
	{
		List<Transform> list = new List<Transform>();
		
		string[] pathNodes = pathToLastBone.Split(new char[]{'/'});
		// The path grows one node at a time from "Armature", and every node is appended whether or
		// not it is kept. This gives transform.Find the full path relative to this object.
		string path = "Armature";
		
		foreach(var node in pathNodes)
		{
			path += "/" + node;
			
			bool doesContainKeyword = false;
			foreach(var keyword in keywords)
			{
				// Matching is by substring, so "Vrat" matches Vrat1 through Vrat7.
				if (node.Contains(keyword))
				{
					doesContainKeyword = true;
					break;
				}
			}
			
			if (doesContainKeyword)
			{
				Transform bone = transform.Find(path);
				// Transform.Find returns null for a missing path, and that null is added to the
				// list as it is.
				list.Add(bone);
			}
		}
		
		return list.ToArray();		
	}
}
