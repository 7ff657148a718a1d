// Stand-in for the device's photo gallery, shared by the image-picker plug-in stand-ins (no device
// here): a picker returns the image at PickedImagePath, which the start or a test hands in, and no
// image when none is given.
using System.IO;
using UnityEngine;

public static class DeviceGallery {

	public static string PickedImagePath;

	internal static Texture2D LoadPickedImage() {
		if (string.IsNullOrEmpty(PickedImagePath) || !File.Exists(PickedImagePath)) {
			return null;
		}
		Texture2D texture = new Texture2D(2, 2);
		if (!texture.LoadImage(File.ReadAllBytes(PickedImagePath))) {
			return null;
		}
		texture.name = Path.GetFileNameWithoutExtension(PickedImagePath);
		return texture;
	}
}
