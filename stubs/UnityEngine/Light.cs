// Stand-in for Unity's Light (engine not available here): holds its settings; nothing is lit.
namespace UnityEngine
{
	public sealed class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
	}
}
