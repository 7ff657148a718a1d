// Stand-in for the iOS native plug-in's photo-album picker (no device here): it picks the image that
// DeviceGallery hands in, and fails when there is none.
using System;

public class IOSCamera : ISN_Singleton<IOSCamera> {

	public static event Action<IOSImagePickResult> OnImagePicked;

	public void PickImage(ISN_ImageSource source) {
		IOSImagePickResult result = new IOSImagePickResult(DeviceGallery.LoadPickedImage());
		if (OnImagePicked != null) {
			OnImagePicked(result);
		}
	}
}
