// Part of the engine stand-in (engine not available here): the player loop that Unity runs. One frame: pending scene
// loads, Start of new behaviours, FixedUpdate and the animators that animate physics (as many fixed steps as the
// frame's time covers), Update, delayed Invoke calls, coroutines, the other animators, LateUpdate, OnGUI between
// GUIRecorder.BeginFrame/EndFrame, WaitForEndOfFrame coroutines, the due Destroy calls, then the scenes loaded during
// the frame. Messages are found by name on the script's class (private ones too, through its base classes) and kept
// per class.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		internal sealed class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public float time;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static float fixedTime;

		public static int FrameCount { get; private set; }

		/// <summary>Loads the first scene now (as Unity does before the first frame): sceneLoaded is raised at once.</summary>
		public static void LoadFirstScene(string name)
		{
			SceneManagement.SceneManager.LoadScene(name);
			SceneManagement.SceneManager.LoadPending();
		}

		public static void RunFrame()
		{
			FrameCount++;
			Time.time += Time.deltaTime;
			Input.NextFrame();
			SceneManagement.SceneManager.LoadPending();
			behaviours.RemoveAll(b => b.destroyed);
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.started && mb.enabled && !mb.destroyed)
				{
					mb.started = true;
					Send(mb, "Start");
				}
			for (int i = 0; i < 20 && fixedTime + Time.fixedDeltaTime <= Time.time; i++)
			{
				fixedTime += Time.fixedDeltaTime;
				Time.inFixedUpdate = true;
				SendAll("FixedUpdate");
				Animator.PlayAll(AnimatorUpdateMode.AnimatePhysics, Time.deltaTime);
				Resume("FixedUpdate");
				Time.inFixedUpdate = false;
			}
			if (fixedTime + Time.fixedDeltaTime <= Time.time)
				fixedTime = Time.time;
			SendAll("Update");
			foreach (Invocation call in invokes.ToArray())
				if (call.time <= Time.time)
				{
					invokes.Remove(call);
					if (!call.target.destroyed)
						Send(call.target, call.method);
				}
			Resume("Update");
			Animator.PlayAll(AnimatorUpdateMode.Normal, Time.deltaTime);
			SendAll("LateUpdate");
			GUIRecorder.BeginFrame();
			try
			{
				SendAll("OnGUI");
			}
			finally
			{
				GUIRecorder.EndFrame();
			}
			Resume("EndOfFrame");
			for (int i = 0; i < destroyQueue.Count; i++)
				if (destroyQueue[i].Value <= Time.time)
				{
					Object obj = destroyQueue[i].Key;
					destroyQueue.RemoveAt(i--);
					Object.DestroyImmediate(obj);
				}
			SceneManagement.SceneManager.LoadPending();
		}

		/// <summary>Sends OnApplicationQuit to every live script, as Unity does when the player quits.</summary>
		public static void Quit()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.awoken && !mb.destroyed)
					Send(mb, "OnApplicationQuit");
		}

		internal static void Awaken(MonoBehaviour mb)
		{
			behaviours.Add(mb);
			Send(mb, "Awake");
			mb.awoken = true;
			if (mb.enabled && !mb.destroyed)
				Send(mb, "OnEnable");
		}

		static void SendAll(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && mb.enabled && !mb.destroyed)
					Send(mb, message);
		}

		static void Resume(string pass)
		{
			foreach (Coroutine c in routines.ToArray())
			{
				if (c.owner.destroyed)
					c.done = true;
				else if (!c.done && c.Ready(pass))
					c.Step();
			}
			routines.RemoveAll(c => c.done);
		}

		/// <summary>Calls the script's method of that name, with the value if it takes a parameter; false if it has none.</summary>
		internal static bool Send(MonoBehaviour target, string name, object value = null)
		{
			MethodInfo m = Find(target.GetType(), name);
			if (m == null)
				return false;
			try
			{
				m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { value });
			}
			catch (Exception e)
			{
				Debug.LogError(e is TargetInvocationException ? e.InnerException : e);
			}
			return true;
		}

		static MethodInfo Find(Type type, string name)
		{
			MethodInfo found;
			if (methods.TryGetValue((type, name), out found))
				return found;
			for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters)
					{
						found = m;
						break;
					}
			methods[(type, name)] = found;
			return found;
		}
	}
}
