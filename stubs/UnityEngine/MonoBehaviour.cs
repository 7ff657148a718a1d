// Stand-in for Unity's MonoBehaviour (engine not available here): the base of the game's scripts; the player loop
// (PlayerLoop) sends them their messages, runs their coroutines and their delayed Invoke calls.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		public bool useGUILayout { get; set; } = true;

		public void Invoke(string methodName, float time)
		{
			PlayerLoop.invokes.Add(new PlayerLoop.Invocation { target = this, method = methodName, time = Time.time + time });
		}

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				Debug.LogError("Coroutine couldn't be started: the routine is null.");
				return null;
			}
			Coroutine c = new Coroutine(this, routine);
			PlayerLoop.routines.Add(c);
			c.Step();
			return c;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in PlayerLoop.routines)
				if (c.owner == this)
					c.done = true;
		}
	}
}
