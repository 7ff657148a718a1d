// Stand-in for Unity's Event (engine not available here): one event a frame, made by GUIRecorder; it is a key
// event when the start pressed a key, and its mouse position is the centre of a control clicked by the start.
namespace UnityEngine
{
	public sealed class Event
	{
		public static Event current { get; set; } = new Event();

		internal bool key;

		public bool isKey { get { return key; } }
		public KeyCode keyCode { get; set; }
		public Vector2 mousePosition { get; set; }
	}
}
