// Stand-in for the Android native plug-in's image pick result (no device here).
using UnityEngine;

public class AndroidImagePickResult {

	public Texture2D Image { get; private set; }
	public string ImagePath { get; private set; }
	public string code { get; private set; }

	public bool IsSucceeded {
		get { return Image != null; }
	}

	public AndroidImagePickResult(Texture2D image, string imagePath) {
		Image = image;
		ImagePath = imagePath;
		code = image != null ? "-1" : "0";
	}
}
