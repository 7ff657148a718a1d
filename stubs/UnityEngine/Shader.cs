// Stand-in for Unity's Shader (engine not available here): a holder named after the shader asked for.
namespace UnityEngine
{
	public sealed class Shader : Object
	{
		public static Shader Find(string name)
		{
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}
	}
}
