/*
 * Shows a full-screen dialog that draws a Cancel button every frame. Once buf holds image data, it
 * also shows a name field and a Save button. Save with a non-empty name stores the texture and the
 * name in NavigationController.TempParams and goes back. Cancel goes back without storing
 * anything.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CustomImagePicker_WP8 : MenuScriptBase {

	#region implemented abstract members of MenuScriptBase

	public override TextAnchor TitleAlignment {
		get {
			return TextAnchor.MiddleCenter;
		}
	}

	#endregion

	private byte[] buf;
	private Texture2D imageTexture;
	private string imageName = "Picture Name";

	// Use this for initialization
	void Start () {
		base.Start ();
		StartCoroutine (ShowPicturePickerCoroutine ());
	}

	IEnumerator ShowPicturePickerCoroutine()
	{
		yield return null;

		try {			
		} catch (Exception e) {
			Exception noUse = e;
			Debug.Log (noUse);
		}
		yield return null;
	}


	void OnGUI () {
		
		try {
			GUI.depth = -100;

			// Rows start a third of the way down the screen and are centred horizontally. Each row
			// moves buttonY down by one button height plus one margin.
			float y = Screen.height / 3;
			float buttonY = y;
			float buttonWidth = UIUtils.dialogButtonWidth;

			if (imageTexture == null && buf != null && buf.Length > 0) {
				// Builds a texture from buf once, on the first GUI call where buf holds data;
				// LoadImage resizes the 2x2 placeholder to fit the image.
				imageTexture = new Texture2D (2, 2, TextureFormat.RGBA32, false);
				imageTexture.LoadImage (buf);

				imageTexture.Apply (false, false);
			}
			if (imageTexture != null) {
				imageName = GUI.TextField (new Rect (Screen.width / 2 - buttonWidth / 2, buttonY, buttonWidth, UIUtils.dialogButtonHeight), 
					imageName, UIUtils.TextFieldStyle);
				buttonY += UIUtils.dialogButtonHeight + UIUtils.dialogMargin;

				if (GUI.Button (new Rect (Screen.width / 2 - buttonWidth / 2, buttonY, buttonWidth, UIUtils.dialogButtonHeight), "Save", UIUtils.ButtonStyleSelected)) {
					// An empty name keeps the dialog open.
					if (!string.IsNullOrEmpty(imageName)) {
						NavigationController.TempParams.LoadedTexture = imageTexture;
						NavigationController.TempParams.LoadedTextureName = imageName;
						DefaultGoBack ();
					}
				}
				buttonY += UIUtils.dialogButtonHeight + UIUtils.dialogMargin;

				// This second advance leaves one empty row between Save and Cancel.
				buttonY += UIUtils.dialogButtonHeight + UIUtils.dialogMargin;
			}

			if (GUI.Button (new Rect (Screen.width / 2 - buttonWidth / 2, buttonY, buttonWidth, UIUtils.dialogButtonHeight), "Cancel", UIUtils.ButtonStyle)) {
				DefaultGoBack ();
			}

		} catch (Exception e) {
			Debug.Log ("" + e);
		}
	}		
}
