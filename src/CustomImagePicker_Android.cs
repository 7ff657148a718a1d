/*
 * Opens the Android gallery as soon as the component starts and hands the picked image back to the
 * calling menu. Start subscribes to the AndroidCamera pick event before asking for the gallery,
 * and OnDestroy unsubscribes. The handler stores the texture and its path in
 * NavigationController.TempParams before going back.
 */
using UnityEngine;

public class CustomImagePicker_Android : MenuScriptBase {

	#region implemented abstract members of MenuScriptBase

	public override TextAnchor TitleAlignment {
		get {
			return TextAnchor.MiddleCenter;
		}
	}

	#endregion
	

	// Use this for initialization
	void Start () {
		base.Start ();
		SA_Singleton<AndroidCamera>.instance.OnImagePicked += AndroidCamera_instance_OnImagePicked;
		SA_Singleton<AndroidCamera>.instance.GetImageFromGallery();
	}

	void OnDestroy() {
		SA_Singleton<AndroidCamera>.instance.OnImagePicked -= AndroidCamera_instance_OnImagePicked;
		base.OnDestroy ();
	}

	void AndroidCamera_instance_OnImagePicked (AndroidImagePickResult obj) {
		if (obj.IsSucceeded) {
			// A successful pick with an empty path stays on this menu without going back.
			if (!string.IsNullOrEmpty(obj.ImagePath)) {
				NavigationController.TempParams.LoadedTexture = obj.Image;
				NavigationController.TempParams.LoadedTextureName = obj.ImagePath;
				DefaultGoBack ();
			}
		} else {
			Debug.Log ("AndroidCamera_instance_OnImagePicked failed " + obj.code);
			DefaultGoBack ();
		}
	}
			
	// Update is called once per frame
	void Update () {
	
	}
}
