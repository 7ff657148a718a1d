// Stand-in for Unity's Debug (engine not available here): the log goes to standard output.
using System;

namespace UnityEngine
{
	public sealed class Debug
	{
		public static void Log(object message) { Console.WriteLine(message ?? "Null"); }

		public static void LogWarning(object message) { Console.WriteLine("Warning: " + (message ?? "Null")); }

		public static void LogError(object message) { Console.WriteLine("Error: " + (message ?? "Null")); }
	}
}
