using UnityEngine;

public static class RandomUtils
{
	/// <summary>
	/// A whole number from min to max, both included, e.g. RandomNumber(1, 2) gives 1 or 2.
	/// </summary>
	public static int RandomNumber(int min, int max)
	{
		return Random.Range(min, max + 1);
	}
}
