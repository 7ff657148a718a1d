// Stand-in for Unity's AnimationState (engine not available here): holds the settings of one clip of
// a legacy Animation.
namespace UnityEngine
{
	public sealed class AnimationState : TrackedReference
	{
		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public bool enabled { get; set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public float weight { get; set; }
		public WrapMode wrapMode { get; set; }
	}
}
