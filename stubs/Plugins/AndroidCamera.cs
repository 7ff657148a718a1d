// Stand-in for the Android native plug-in's gallery picker (no device here): it picks the image that
// DeviceGallery hands in, under its name in the gallery (the file's name), and fails when there is none.
using System;
using UnityEngine;

public class AndroidCamera : SA_Singleton<AndroidCamera> {

	public event Action<AndroidImagePickResult> OnImagePicked;

	public void GetImageFromGallery() {
		Texture2D image = DeviceGallery.LoadPickedImage();
		AndroidImagePickResult result = new AndroidImagePickResult(image, image != null ? image.name : null);
		if (OnImagePicked != null) {
			OnImagePicked(result);
		}
	}
}
