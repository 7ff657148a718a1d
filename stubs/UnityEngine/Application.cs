// Stand-in for Unity's Application (engine not available here): the data folder and the platform are settings of
// the start; OpenURL only logs; CaptureScreenshot writes a blank PNG of the screen size (nothing is rendered).
using System;
using System.IO;

namespace UnityEngine
{
	public sealed class Application
	{
		public static string persistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "PersistentData");

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;

		public static int targetFrameRate { get; set; } = -1;

		public static void CaptureScreenshot(string filename)
		{
			Debug.Log("CaptureScreenshot " + filename);
			string path = Path.Combine(persistentDataPath, filename);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
		}

		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
	}
}
