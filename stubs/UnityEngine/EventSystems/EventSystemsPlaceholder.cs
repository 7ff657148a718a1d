// Part of the engine stand-in (engine not available here): the game imports UnityEngine.EventSystems but uses none
// of its types; a namespace exists only with a type in it.
namespace UnityEngine.EventSystems
{
	internal class EventSystemsPlaceholder
	{
	}
}
