// Stand-in for Unity's Input (engine not available here): no device is read. The start scripts input with
// SimulateTouch (a tap: a touch that begins in one frame and ends in the next, with mouse button 0 down then up),
// SimulateDrag (a touch that begins, moves a step a frame and ends) and SimulateKey (the key is down for the next
// frame); the player loop moves them on each frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Input
	{
		static readonly Queue<Touch> touchQueue = new Queue<Touch>();
		static readonly List<KeyCode> pendingKeys = new List<KeyCode>();
		static List<KeyCode> keysDown = new List<KeyCode>();
		static List<KeyCode> keysUp = new List<KeyCode>();
		static Touch[] current = new Touch[0];
		static bool mouseDown, mouseHeld, mouseUp;

		public static void SimulateTouch(Vector2 screenPoint) { SimulateDrag(screenPoint, screenPoint, 0); }

		public static void SimulateDrag(Vector2 from, Vector2 to, int steps)
		{
			touchQueue.Enqueue(new Touch { position = from, phase = TouchPhase.Began });
			for (int i = 1; i <= steps; i++)
				touchQueue.Enqueue(new Touch { position = from + (to - from) * i / steps, deltaPosition = (to - from) / steps, phase = TouchPhase.Moved });
			touchQueue.Enqueue(new Touch { position = to, phase = TouchPhase.Ended });
		}

		public static void SimulateKey(KeyCode key) { pendingKeys.Add(key); }

		internal static void NextFrame()
		{
			keysUp = keysDown;
			keysDown = new List<KeyCode>(pendingKeys);
			pendingKeys.Clear();
			current = new Touch[0];
			mouseDown = mouseUp = false;
			if (touchQueue.Count == 0)
				return;
			Touch touch = touchQueue.Dequeue();
			touch.deltaTime = Time.deltaTime;
			current = new[] { touch };
			mousePosition = touch.position;
			mouseDown = touch.phase == TouchPhase.Began;
			mouseUp = touch.phase == TouchPhase.Ended;
			mouseHeld = !mouseUp;
		}

		public static bool anyKeyDown { get { return keysDown.Count > 0 || mouseDown; } }

		public static Vector3 mousePosition { get; private set; }

		public static int touchCount { get { return current.Length; } }

		public static Touch[] touches { get { return (Touch[])current.Clone(); } }

		public static float GetAxis(string axisName) { return 0f; }

		public static float GetAxisRaw(string axisName) { return 0f; }

		public static string[] GetJoystickNames() { return new string[0]; }

		public static bool GetKey(KeyCode key) { return keysDown.Contains(key); }

		public static bool GetKey(string name) { return false; }

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }

		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }

		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
	}
}
