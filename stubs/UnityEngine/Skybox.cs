// Stand-in for Unity's Skybox component (engine not available here): holds its material.
namespace UnityEngine
{
	public sealed class Skybox : Behaviour
	{
		public Material material { get; set; }
	}
}
