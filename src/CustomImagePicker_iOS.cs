/*
 * Lets the player pick a photo from the iOS album and hands it, with a name, back to the previous
 * screen through NavigationController.TempParams. Start requests the pick and ImagePicked receives
 * the result. When askForImageName is set, OnGUI shows a name field with Save and Cancel;
 * otherwise the picked image returns at once under the default name.
 */
using UnityEngine;
using System;

public class CustomImagePicker_iOS : MenuScriptBase {
	private Texture2D imageTexture;
	public bool askForImageName = true;
	private string imageName = "Picture Name";

	public override TextAnchor TitleAlignment {
		get { 
			return TextAnchor.MiddleCenter;
		}
	}
	
	void Start () {
		base.Start();
		// The handler is attached before the pick is requested so the result has somewhere to go;
		// OnDestroy detaches it again.
		IOSCamera.OnImagePicked += ImagePicked;
		ISN_Singleton<IOSCamera>.Instance.PickImage(ISN_ImageSource.Album);
	}

	void OnDestroy() {
		
		try {
			IOSCamera.OnImagePicked -= ImagePicked;
			base.OnDestroy (); 
		} catch(Exception ex) {
			Debug.Log(ex); 
		}
	}
	
	private void ImagePicked(IOSImagePickResult result) {
		if(result.IsSucceeded)  {
			imageTexture = result.Image;
			// Without the naming dialog the image returns straight away under imageName, which
			// still holds its initial value here.
			if(!askForImageName && !string.IsNullOrEmpty(imageName)) {
				NavigationController.TempParams.LoadedTexture = imageTexture;
				NavigationController.TempParams.LoadedTextureName = imageName;
				DefaultGoBack();
			}
		} else {
			DefaultGoBack();
		}
	}

	void OnGUI() {
		if(!askForImageName) {
			return;
		}

		try {
			GUI.depth = -100;
			float x = (Screen.height / 3);
			float y = x;
			float width = UIUtils.dialogButtonWidth;

			if(imageTexture != null) {
				imageName = GUI.TextField(new Rect(Screen.width / 2 - width / 2, y , width, UIUtils.dialogButtonHeight), imageName, UIUtils.TextFieldStyle);
				y += UIUtils.dialogButtonHeight + UIUtils.dialogMargin;
				if(GUI.Button(new Rect(Screen.width / 2 - width / 2, y , width, UIUtils.dialogButtonHeight), "Save", UIUtils.ButtonStyleSelected)) {
					// An empty name keeps the dialog open; Save does nothing until a name is
					// typed.
					if(!string.IsNullOrEmpty(imageName)) {
						NavigationController.TempParams.LoadedTexture = imageTexture;
						NavigationController.TempParams.LoadedTextureName = imageName;
						DefaultGoBack();
					}
				}
				// The two row steps leave an empty row between Save and Cancel.
				y += UIUtils.dialogButtonHeight + UIUtils.dialogMargin;
				y += UIUtils.dialogButtonHeight + UIUtils.dialogMargin;
			}
			
			if(GUI.Button(new Rect(Screen.width / 2 - width / 2, y , width, UIUtils.dialogButtonHeight), "Cancel", UIUtils.ButtonStyle)) {
				DefaultGoBack();
				return;
			}
			
		} catch(Exception ex) {
			Debug.Log(ex); 
		}
	}



}
