// Stand-in for Unity's Touch (engine not available here).
namespace UnityEngine
{
	public struct Touch
	{
		public Vector2 position { get; set; }

		public Vector2 deltaPosition { get; set; }

		public float deltaTime { get; set; }

		public TouchPhase phase { get; set; }
	}
}
