// Stand-in for Unity's Random (engine not available here): on a System.Random that setting seed recreates, so runs can be reproduced.
namespace UnityEngine
{
	public sealed class Random
	{
		static int s_Seed = System.Environment.TickCount;
		static System.Random s_Random = new System.Random(s_Seed);

		public static int seed
		{
			get { return s_Seed; }
			set { s_Seed = value; s_Random = new System.Random(value); }
		}

		/// <summary>0..1, both ends inclusive as Unity's.</summary>
		public static float value { get { return s_Random.Next(0x1000001) / (float)0x1000000; } }

		/// <summary>min inclusive, max exclusive (min if they are equal).</summary>
		public static int Range(int min, int max)
		{
			if (min == max)
				return min;
			return min < max ? s_Random.Next(min, max) : s_Random.Next(max + 1, min + 1);
		}
	}
}
