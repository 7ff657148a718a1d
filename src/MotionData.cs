/*
 * Holds serializable snapshots of an animal's motion while it approaches and jumps an obstacle.
 * Each MotionData records one sample: distances, approach steps, animator state, speeds, position
 * and heading. MotionDataCollection gathers these samples, together with the ordered body parts
 * that hit the obstacle and the overall jump result, in a form meant for saving to XML.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class MotionData
{
	public DateTime time;
	
	public string obstacleNumber;

	public ObstacleSize obstacleSize;

	public float jumpStartBeforeObstacleDistance;

	public float distanceToObstacle;
	public float distanceToJumpPosition { 
		get {
			// With distanceToObstacle 5 and jumpStartBeforeObstacleDistance 1.5 this gives 3.5; it
			// turns negative once the animal has passed the jump start point.
			return distanceToObstacle - jumpStartBeforeObstacleDistance;
		}
	}
	
	public int numApproachStepsToObstacle;
	public float approachStepsToObstacleLength;
	public float approachErrorLength;
	
	public string currentAnimatorState;
	public float currentAnimationCycleDistance;
	public float currentActionFinishDistance;
	
	public float currentSpeed;
	public float smoothedSpeed;
	public float velocity;
	public float directionChangeDegreesPerSecond;
	
	public Vector3 position;
	public float rotationAngleY;

	public MotionData ()
	{
		
	}
	
	public override string ToString ()
	{
		// The derived distanceToJumpPosition is printed rather than distanceToObstacle, and the
		// approach step fields are left out.
		return string.Format ("[MotionStatus: time = {0}, obstacleNumber={1}, obstacleSize = {2}, jumpStartBeforeObstacleDistance = {3}, distanceToJumpPosition = {4}, currentAnimatorState = {5},currentAnimationCycleDistance = {6}, currentActionFinishDistance = {7}, currentSpeed = {8}, smoothedSpeed = {9}, velocity = {10}, directionChangeDegreesPerSecond = {11}, position = {12}, rotationAngleY = {13} ]",
		                      this.time, this.obstacleNumber, this.obstacleSize, this.jumpStartBeforeObstacleDistance, this.distanceToJumpPosition, this.currentAnimatorState, this.currentAnimationCycleDistance, this.currentActionFinishDistance, this.currentSpeed, this.smoothedSpeed, this.velocity, this.directionChangeDegreesPerSecond, this.position, this.rotationAngleY);
	}
}

[Serializable]
// this collection is used for saving to XML
public class MotionDataCollection
{
	public List<MotionData> data = new List<MotionData> ();
	
	public List<string> bodyPartsHitObstacleOrdered = new List<string> ();
	/// <summary>
	/// Stays Success unless some other code sets a different result.
	/// </summary>
	public JumpObstacleResult jumpObstacleResult = JumpObstacleResult.Success;
	
	public MotionDataCollection ()
	{
	}
}
