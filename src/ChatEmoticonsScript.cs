/*
 * Shows a panel of eight emoticon picture slots and lets the player either pick one, which is
 * handed to NavigationController.TempParams before the component removes itself, or switch to
 * customize mode and open a CustomizeEmoticonScript on a slot. Start subscribes to the ApiClient
 * events and asks for the player's emoticon IDs. The ID handler builds the slot IDs and starts a
 * coroutine that fills each slot from the disk cache or requests a download. Each downloaded
 * picture is cached and turned into a slot texture. Textures are destroyed on re-enable and on
 * destroy, and the hidden parent script is re-enabled when the panel goes away.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChatEmoticonsScript : MonoBehaviour {
	ApiClient apiClient;
	string[] playerEmoticonPictureEmbedIDs;
	Texture2D[] playerEmoticonPictures;
	bool customizeMode;
	bool destroying;

	// Initialization
	void Start() {
		// Fixed at eight slots, matching the 4 by 2 grid drawn in OnGUI and the cap in
		// LoadPlayerEmoticonPictures.
		playerEmoticonPictures = new Texture2D[8];

		// Get or add the ApiClient component
		apiClient = gameObject.GetComponent<ApiClient>();
		if (apiClient == null) {
			apiClient = gameObject.AddComponent<ApiClient>();
		}

		// Register ApiClient events
		apiClient.GetPlayerEmoticonPictureIdsEvent += ApiClient_GetPlayerEmoticonPictureIdsEvent;
		apiClient.GetPlayerChatPictureEvent += ApiClient_GetPlayerChatPictureEvent;

		// Get the user's pre-established emoji
		apiClient.GetPlayerEmoticonPictureIdsAsync();

		// The parent is disabled for as long as this panel lives; OnDestroy turns it back on.
		if (parentScript != null) {
			parentScript.enabled = false;
		}
	}

	void OnEnable() {
		// Unity calls OnEnable before Start, so on the first enable both the array and apiClient
		// are still null and nothing is cleared or requested here.
		try {
			// Clear the old pictures
			if (playerEmoticonPictures != null) {
				for (int i = 0; i < playerEmoticonPictures.Length; i++) {
					if (playerEmoticonPictures[i] != null) {
						Destroy(playerEmoticonPictures[i]);
						playerEmoticonPictures[i] = null;
					}
				}
			}

			// Grab new pictures
			if (apiClient != null) {
				apiClient.GetPlayerEmoticonPictureIdsAsync();
			}

			customizeMode = false;

			// Clearing the selection means a value left over from an earlier pick is not read as a
			// new choice.
			NavigationController.TempParams.SelectedEmoticonPictureEmbedId = null;
		}
		catch (Exception ex) {
			Debug.Log(ex);
		}
	}

	// On destroy, remove event listeners
	void OnDestroy() {
		// Prohibit any cache saves that come after this point
		destroying = true;

		// Stop all coroutines
		StopAllCoroutines();

		// Remove event handlers
		try {
			apiClient.GetPlayerEmoticonPictureIdsEvent -= ApiClient_GetPlayerEmoticonPictureIdsEvent;
			apiClient.GetPlayerChatPictureEvent -= ApiClient_GetPlayerChatPictureEvent;

			// Destroy PictureBox textures
			for (int i = 0; i < playerEmoticonPictures.Length; i++) {
				if (playerEmoticonPictures[i] != null) {
					Destroy(playerEmoticonPictures[i]);
					playerEmoticonPictures[i] = null;
				}
			}
		}
		catch (Exception ex) {
			Debug.Log(ex);
		}

		// A separate try block, so the parent script is re-enabled even if unsubscribing or
		// texture cleanup throws.
		try {
			// Don't let the chat window stay hidden
			if (parentScript != null) {
				parentScript.enabled = true;
			}
		}
		catch (Exception ex) {
			Debug.Log(ex);
		}
	}

	// Update
	void Update() {

	}

	// GUI
	public MonoBehaviour parentScript;

	public bool Modal {
		// True only when a parent script was assigned, which is the script Start hides.
		get {
			return parentScript != null;
		}
	}

	float Width {
		get {
			// Panel width is the chat's horizontal share of the screen less four dialog margins.
			return ((Screen.width * ChatScript.HorizontalSizeCoeff) - 4 * UIUtils.dialogMargin);
		}
	}

	void OnGUI() {
		try {
			GUI.depth = 0;

			float thinnestPortraitHeight = Screen.width <= Screen.height ? 1.33f * UIUtils.dialogButtonHeight : UIUtils.dialogButtonHeight;

			float w = Width;
			float h = (Screen.height * ChatScript.VerticalSizeCoeff) - UIUtils.dialogButtonHeight + 6 * UIUtils.dialogMargin;
			// Anchored so its right edge sits four margins in from the screen's right edge, since
			// x + w equals Screen.width minus 4 margins.
			Rect masterRect = new Rect(Screen.width - w - 4 * UIUtils.dialogMargin, UIUtils.dialogButtonHeight, w, h);

			Rect targetRect = new Rect(masterRect.x, masterRect.y, masterRect.width, UIUtils.dialogButtonHeight);
			if (GUI.Button(targetRect, customizeMode ? "Tap emoticon to customize" : "Choose emoticon or tap here to make your own", UIUtils.BreedingButtonStyle)) {
				// The header button only flips the mode; the slot buttons below read it to decide
				// what a tap does.
				customizeMode = !customizeMode;
			}

			int columns = 4;
			// With eight slots and four columns this gives two rows.
			int rows = 8 / columns;

			float columnWidth = masterRect.width / columns;
			float rowHeight = (masterRect.height - targetRect.height - 8 * UIUtils.dialogMargin) / rows;

			for(int y = 0; y < rows; y++) {
				for(int x = 0; x < columns; x++) {
					// Row-major slot index: row 1, column 2 gives 1 * 4 + 2 = 6.
					int index = y * columns + x;

					Rect buttonRect = new Rect(masterRect.x + columnWidth * x, masterRect.y + targetRect.height + UIUtils.dialogMargin * 4 + rowHeight * y, columnWidth, rowHeight);

					Texture2D emoticonTexture = playerEmoticonPictures[index];
					// An invisible button covers the slot, and the texture is drawn over it
					// afterwards so the picture shows while the whole cell stays clickable.
					if (GUI.Button(buttonRect, string.Empty, UIUtils.InvisibleButtonStyle)) {
						if (customizeMode) {
							CustomizeEmoticonScript customizeEmoticonScript = gameObject.GetComponent<CustomizeEmoticonScript>();
							if (customizeEmoticonScript == null) {
								customizeEmoticonScript = gameObject.AddComponent<CustomizeEmoticonScript>();
								// The parent link is set only when the component is first added;
								// an existing one just gets its slot and texture updated.
								customizeEmoticonScript.parentScript = this;
							}

							customizeEmoticonScript.emoticonIndex = index;
							customizeEmoticonScript.emoticonTexture = emoticonTexture;

							NavigationController.TempParams.SelectedEmoticonPictureEmbedId = null;
						}
						else {
							// Use an empty string for unset pictures
							string tpicture = playerEmoticonPictureEmbedIDs[index];
							if (string.IsNullOrEmpty(tpicture)) {
								tpicture = string.Empty;
							}
							NavigationController.TempParams.SelectedEmoticonPictureEmbedId = tpicture;

							// Destroying this component triggers OnDestroy, which re-enables the
							// parent script.
							Destroy(this);
						}
					}

					if (emoticonTexture != null) {
						GUI.DrawTexture(buttonRect, emoticonTexture, ScaleMode.ScaleToFit);
					}
				}
			}

			// Half of 25 scaled units, used to move the close button up and left of the panel's
			// top-left corner.
			float closeButtonSize = 25 * UIUtils.GUIScale / 2;
			Rect closeRect;
			if (UIUtils.CloseButton(masterRect.x - closeButtonSize, masterRect.yMin - closeButtonSize, out closeRect)) {
				Destroy(this);
			}
		}
		catch (Exception ex) {
			Debug.Log(ex);
		}
	}

	// Event Handlers
	void ApiClient_GetPlayerEmoticonPictureIdsEvent(object resp, string error, object userObject) {
		EvviTor.GetPlayerEmoticonPictureIdsResponse ectResponse = resp as EvviTor.GetPlayerEmoticonPictureIdsResponse;
		if (resp != null) {
			// Store the emoticons IDs
			playerEmoticonPictureEmbedIDs = new string[ectResponse.EmoticonPictureIds.Length];
			for (int i = 0; i < playerEmoticonPictureEmbedIDs.Length; i++) {
				// For now, test picture embed IDs for unset pictures
				if (string.IsNullOrEmpty(ectResponse.EmoticonPictureIds[i])) {
					// An unset slot gets a fixed prefix plus its index as two uppercase hex
					// digits, so slot 10 ends in "0A".
					playerEmoticonPictureEmbedIDs[i] = "0:fed3e1f0-748c-41a5-b24c-c7e5bbceab" + i.ToString("X2");
					Debug.Log(playerEmoticonPictureEmbedIDs[i]);
				}
				else {
					// Set slots are keyed as "PlayerId:pictureId"; this same string is later the
					// cache name and the request's user object.
					playerEmoticonPictureEmbedIDs[i] = ectResponse.PlayerId + ":" + ectResponse.EmoticonPictureIds[i];
				}
			}

			// Load the pictures
			StartCoroutine(LoadPlayerEmoticonPictures());
		}
		else {
			Debug.Log(error);
		}
	}

	void ApiClient_GetPlayerChatPictureEvent(object resp, string error, object userObject) {
		EvviTor.GetPlayerChatPictureResponse gpcpResponse = resp as EvviTor.GetPlayerChatPictureResponse;
		if (gpcpResponse != null) {
			// Save them to the cache
			if (gpcpResponse.PictureBytes != null && gpcpResponse.PictureBytes.Length > 0) {
				// Save the picture so we don't have to reload it a bunch
				SaveCachedImageAsync(ListItemImageTypes.PlayerChatPicture, userObject.ToString(), gpcpResponse.PictureBytes);

				// Create a texture out of the downloaded image data
				for (int i = 0; i < playerEmoticonPictureEmbedIDs.Length; i++) {
					if (string.Equals(playerEmoticonPictureEmbedIDs[i], userObject.ToString(), StringComparison.OrdinalIgnoreCase)) {
						playerEmoticonPictures[i] = TextureLoader.CreateLinearTexture(gpcpResponse.PictureBytes, true);
					}
				}
			}
		}
		else {
			Debug.Log(error);
		}
	}

	IEnumerator LoadPlayerEmoticonPictures() {
		// Capped at eight so a longer ID list cannot index past the texture array.
		for (int i = 0; i < Mathf.Min(playerEmoticonPictureEmbedIDs.Length, 8); i++) {
			string pictureEmbedId = playerEmoticonPictureEmbedIDs[i];
			if (!string.IsNullOrEmpty(pictureEmbedId)) {
				// Attempt to load the picture from cache first
				Texture2D sharedPicture = LoadCachedImage(ListItemImageTypes.PlayerChatPicture, pictureEmbedId);

				// If we don't have it, download it
				if (sharedPicture == null) {
					// The embed ID is passed again as user state so the response handler can find
					// the matching slot.
					apiClient.GetPlayerChatPictureAsync(pictureEmbedId, 512, pictureEmbedId);

					// Waits a quarter second after each download request, spacing requests out;
					// cache hits go on after only one frame.
					yield return new WaitForSeconds(0.25f);
				}
				else {
					// Assign the picture
					playerEmoticonPictures[i] = sharedPicture;
				}
			}

			// Yields one frame per slot so loading is spread across frames.
			yield return null;
		}
	}

	protected Texture2D LoadCachedImage(ListItemImageTypes cachedImageType, string name) {
		// Colons become underscores so the ID works as a file name, e.g. "5:abc" becomes "5_abc";
		// saving applies the same mapping, so lookups find saved files.
		name = name.Replace(":", "_");
		string imagePath = Paths.ListItemImageCachePath(cachedImageType, name);
		return TextureLoader.CreateLinearTexture(imagePath, true);
	}

	protected void SaveCachedImageAsync(ListItemImageTypes cachedImageType, string name, byte[] imageBytes) {
		try {
			name = name.Replace(":", "_");

			if (!destroying) {
				StartCoroutine(SaveCachedImageCoroutine(cachedImageType, name, imageBytes));
			}
		}
		catch (Exception ex) {
			Debug.Log(ex);
		}
	}

	protected IEnumerator SaveCachedImageCoroutine(ListItemImageTypes cachedImageType, string name, byte[] imageBytes) {
		// Waits one frame before writing, so the disk write does not happen inside the response
		// callback.
		yield return null;

		try {
			// The name has already been mapped by SaveCachedImageAsync; with no colons left,
			// replacing again changes nothing.
			name = name.Replace(":", "_");
			SpritePackages.SaveCachedImage(cachedImageType, name, imageBytes);
		}
		catch (Exception ex) {
			Debug.Log(ex);
		}

		yield return null;
	}
}
