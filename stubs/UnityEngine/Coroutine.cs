// Stand-in for Unity's Coroutine (engine not available here): a running IEnumerator of a MonoBehaviour. A yielded
// IEnumerator runs nested; null waits a frame; WaitForSeconds, WaitForFixedUpdate, WaitForEndOfFrame, a Coroutine
// and a WWW wait as in Unity (the player loop resumes it).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		float resumeAt;
		int lastFrame;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		// Whether the routine may go on in the given pass of the frame: "Update", "FixedUpdate" or "EndOfFrame".
		internal bool Ready(string pass)
		{
			if (wait is WaitForFixedUpdate)
				return pass == "FixedUpdate";
			if (wait is WaitForEndOfFrame)
				return pass == "EndOfFrame";
			if (pass != "Update")
				return false;
			if (wait is WaitForSeconds)
				return Time.time >= resumeAt;
			if (wait is Coroutine)
				return ((Coroutine)wait).done;
			if (wait is WWW)
				return ((WWW)wait).isDone;
			return lastFrame < PlayerLoop.FrameCount;
		}

		internal void Step()
		{
			lastFrame = PlayerLoop.FrameCount;
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogError(e);
					done = true;
					return;
				}
				if (!more)
				{
					stack.Pop();
					done = stack.Count == 0;
					continue;
				}
				wait = top.Current;
				if (wait is IEnumerator)
				{
					stack.Push((IEnumerator)wait);
					continue;
				}
				if (wait is WaitForSeconds)
					resumeAt = Time.time + ((WaitForSeconds)wait).seconds;
				return;
			}
		}
	}
}
