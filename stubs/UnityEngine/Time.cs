// Stand-in for Unity's Time (engine not available here): time advances by a fixed step each frame of the player loop
// (0.02 s, scaled by timeScale); inside FixedUpdate deltaTime is fixedDeltaTime.
namespace UnityEngine
{
	public sealed class Time
	{
		internal static float step = 0.02f;
		internal static float time;
		internal static float levelLoadTime;
		internal static bool inFixedUpdate;
		static float scale = 1f;

		public static float deltaTime { get { return inFixedUpdate ? fixedDeltaTime : step * scale; } }

		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float smoothDeltaTime { get { return deltaTime; } }

		public static float timeScale
		{
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}

		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
	}
}
