// Stand-in for the Android native plug-in's message popup (a device service, not available here): the
// message goes to the log.
using UnityEngine;

public static class AndroidMessage {

	public static void Create(string title, string message) {
		Debug.Log(title + ": " + message);
	}
}
