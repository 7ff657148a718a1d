// Stand-in for the native "save image to the photo gallery" plug-in (a device service, not available
// here): the gallery is the folder Gallery under Application.persistentDataPath.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public static class ScreenshotManager {

	public static event Action ImageFinishedSaving;
	public static event Action ScreenshotFinishedSaving;

	public static IEnumerator SaveExisting(string filePath) {
		string gallery = Path.Combine(Application.persistentDataPath, "Gallery");
		Directory.CreateDirectory(gallery);
		File.Copy(filePath, Path.Combine(gallery, Path.GetFileName(filePath)), true);
		yield return null;
		if (ImageFinishedSaving != null) {
			ImageFinishedSaving();
		}
	}
}
