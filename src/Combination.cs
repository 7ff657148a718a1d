/*
 * Groups obstacles that share a decoded obstacle number. Add grows the array by copying it,
 * distances yields the gaps between consecutive obstacles, and Number reads the first obstacle's
 * decoded number, or -1 when empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


[Serializable]
public class Combination {
	public const float maxCombinationDistance = 14.6f;
	public Obstacle[] obstacles;

	public Combination() {
		
	}
	
	/// <summary>
	/// Gives one value per adjacent pair, so three obstacles give two distances.
	/// </summary>
	public float[] distances
	{
		get
		{
			List<float> list = new List<float>();
			for (int n=0; n<obstacles.Length-1; n++) {
				float dist = (float)Vector3.Distance(obstacles[n].Position,obstacles[n+1].Position);
				list.Add (dist);
			}
			
			return list.ToArray();
		}
	}

	public int Number 
	{
		get
		{
			if (obstacles != null && obstacles.Length > 0) {
				string decodedSuffix;
				return Obstacle.DecodeObstacleNumber(obstacles[0].obstacleNumber,out decodedSuffix);
			}
			return -1;
		}
	}
	
	public void Add (Obstacle obstacle) {
		List<Obstacle> list = new List<Obstacle>();
		
		if (obstacles != null)
			list.AddRange(obstacles);
		
		list.Add(obstacle);
		
		obstacles = list.ToArray();
	}
	
}
