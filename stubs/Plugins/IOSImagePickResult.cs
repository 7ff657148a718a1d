// Stand-in for the iOS native plug-in's image pick result (no device here).
using UnityEngine;

public class IOSImagePickResult {

	public Texture2D Image { get; private set; }

	public bool IsSucceeded {
		get { return Image != null; }
	}

	public IOSImagePickResult(Texture2D image) {
		Image = image;
	}
}
