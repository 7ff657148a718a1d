// Stand-in for Unity's GUIElement (engine not available here): base of GUIText.
namespace UnityEngine
{
	public class GUIElement : Behaviour
	{
	}
}
