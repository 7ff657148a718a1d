/*
 * Records the local positions of every bone under the front and back body roots when
 * CollectIdlePoseBonesScaleInfo is called. Every LateUpdate, which runs after animation is
 * applied, writes those positions back. Animated bone translations are thus replaced by the
 * recorded pose while rotations stay animated. Until the collect call both roots are null, so
 * LateUpdate does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class GenericAnimationCorrector : MonoBehaviour 
{
	private Transform armatureFront;
	private Transform armatureBack;
	private Dictionary<Transform, Vector3> armaturePositionsDictionary = new Dictionary<Transform, Vector3>();
	
	private void Start ()
	{
	}
	
	private void GetPositions(Transform t)
	{
		if (t != null)
		{		
			// The first recorded position wins, so collecting again does not overwrite earlier
			// values.
			if (!armaturePositionsDictionary.ContainsKey(t))
			{
				armaturePositionsDictionary.Add(t, new Vector3(t.localPosition.x, t.localPosition.y, t.localPosition.z));
			}

			foreach(Transform child in t)
			{
				GetPositions(child);
			}
		}
	}

	private void ApplyPositions(Transform t)
	{
		if (t != null)
		{
			// Recursion stops at the first unrecorded transform, so bones added below it later are
			// never reset.
			if (armaturePositionsDictionary.ContainsKey(t))
			{
				t.localPosition = armaturePositionsDictionary[t];
			
				foreach(Transform child in t)
				{
					ApplyPositions(child);
				}
			}
		}
	}
	
	public void CollectIdlePoseBonesScaleInfo()
	{
		armatureFront = this.transform.FindChild("Armature/Root/Base/Grab1");
		armatureBack = this.transform.FindChild("Armature/Root/Base/Grab2");
		
		GetPositions(armatureFront);
		GetPositions(armatureBack);
	}
	
	private void FixedUpdate()
	{			
	}
	
	private void LateUpdate () 
	{
		ApplyPositions(armatureFront);
		ApplyPositions(armatureBack);
	}
}
