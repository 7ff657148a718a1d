// Stand-in for Unity's TrackedReference (engine not available here): the base of handles such as AnimationState.
namespace UnityEngine
{
	public class TrackedReference
	{
		public static bool operator ==(TrackedReference x, TrackedReference y) { return ReferenceEquals(x, y); }

		public static bool operator !=(TrackedReference x, TrackedReference y) { return !ReferenceEquals(x, y); }
	}
}
