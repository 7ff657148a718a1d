// Stand-in for Unity's MeshRenderer (engine not available here): renders the mesh of the MeshFilter
// beside it; nothing is drawn.
namespace UnityEngine
{
	public sealed class MeshRenderer : Renderer
	{
	}
}
