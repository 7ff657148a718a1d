/*
 * Shows the chat EULA text from a built-in resource in a white box with accept and decline
 * buttons. Accepting stores and saves the acceptance, then creates a public discussion, opens the
 * given public chat, or else restores the chat window, checked in that order. Declining stores a
 * refusal, saves it and minimizes the chat window. Either choice removes this component.
 */
using System;
using UnityEngine;

public class ChatEulaWindowScript : MonoBehaviour {
	public bool createPublicDiscussionOnAccept;
	public bool openPublicChatOnAccept;
	public long chatIdToOpenOnAccept;
	public string chatTitleToOpenOnAccept;

	/// <summary>
	/// Empty until Start loads the resource, so the label has a value before the text is read.
	/// </summary>
	string eula = string.Empty;

	// Initialization
	void Start() {
		TextAsset eulaAsset = (TextAsset)Resources.Load(Paths.BuiltInHelpPath + "/ChatEULA");
		eula = eulaAsset.text;
	}

	// Update
	void Update() {

	}

	void OnGUI() {
		try {
			GUI.depth = 0;

			// The box is centered horizontally with 8 percent margins on each side and takes 70
			// percent of the height starting 10 percent down.
			Rect masterRect = new Rect(Screen.width * 0.08f, Screen.height * 0.1f, Screen.width * 0.84f, Screen.height * 0.7f);

			// A copy, so the white backgrounds do not change the shared box style.
			GUIStyle whiteStyle = new GUIStyle(UIUtils.BoxStyle);
			whiteStyle.normal.background = UIUtils.WhiteRoundTexture;
			whiteStyle.active.background = UIUtils.WhiteRoundTexture;
			whiteStyle.hover.background = UIUtils.WhiteRoundTexture;

			GUI.Box(masterRect, string.Empty, whiteStyle);

			GUIStyle eulaStyle = new GUIStyle(UIUtils.LabelStyleBlueCentered);
			// The font is shrunk to 80 percent and rounded, e.g. 20 becomes 16.
			eulaStyle.fontSize = Mathf.RoundToInt(eulaStyle.fontSize * 0.8f);

			// Label height stops above the bottom button row and its margin.
			float buttonRearea = masterRect.height - UIUtils.dialogButtonHeight - UIUtils.dialogMargin;

			Rect labelRect = new Rect(masterRect.x + masterRect.width * 0.03f, masterRect.y + masterRect.height * 0.01f, masterRect.width * 0.94f, buttonRearea);

			GUI.Label(labelRect, eula, eulaStyle);

			// Accept sits left of center and Decline right of it, each half a margin from the
			// center line.
			if (GUI.Button(new Rect(masterRect.x + masterRect.width / 2 - UIUtils.dialogButtonWidth - UIUtils.dialogMargin / 2, masterRect.yMax - UIUtils.dialogButtonHeight - UIUtils.dialogMargin, UIUtils.dialogButtonWidth, UIUtils.dialogButtonHeight), "I ACCEPT", UIUtils.ButtonStyle)) {
				Settings.UISettings.ChatEulaAccepted = true;
				Settings.UISettings.Save();

				// Creating a discussion takes priority over opening a public chat if both flags
				// are set.
				if (createPublicDiscussionOnAccept) {
					gameObject.GetComponent<ChatScript>().CreateNewPublicDiscussion();
				}
				else if (openPublicChatOnAccept) {
					gameObject.GetComponent<ChatScript>().OpenPublicChatWindow(chatIdToOpenOnAccept, chatTitleToOpenOnAccept);
				}
				else {
					// Restore the chat window
					ChatScript chatScript = gameObject.GetComponent<ChatScript>();
					if (chatScript != null) {
						chatScript.Minimized = false;
					}
				}

				Destroy(this);
			}

			if (GUI.Button(new Rect(masterRect.x + masterRect.width / 2 + UIUtils.dialogMargin / 2, masterRect.yMax - UIUtils.dialogButtonHeight - UIUtils.dialogMargin, UIUtils.dialogButtonWidth, UIUtils.dialogButtonHeight), "I DECLINE", UIUtils.ButtonStyle)) {
				Settings.UISettings.ChatEulaAccepted = false;
				Settings.UISettings.Save();

				// Minimize the chat window
				ChatScript chatScript = gameObject.GetComponent<ChatScript>();
				if (chatScript != null) {
					chatScript.Minimized = true;
				}

				Destroy(this);
			}
		}
		catch (Exception ex) {
			Debug.Log(ex);
		}
	}
}
