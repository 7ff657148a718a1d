// Stand-in for Unity's SkinnedMeshRenderer (engine not available here): holds its mesh; no skinning.
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }

		internal override Mesh RenderedMesh()
		{
			return sharedMesh;
		}
	}
}
