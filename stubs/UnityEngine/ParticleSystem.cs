// Stand-in for Unity's ParticleSystem (engine not available here): holds its start settings;
// nothing is simulated or drawn.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public float startSpeed { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public float startLifetime { get; set; } = 5f;
		public Color startColor { get; set; } = Color.white;

		public void Emit(int count)
		{
		}

		public void Emit(EmitParams emitParams, int count)
		{
		}

		public struct EmitParams
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float startSize { get; set; }
			public float startLifetime { get; set; }
			public Color32 startColor { get; set; }
		}
	}
}
