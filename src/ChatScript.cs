using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Chat controller on the "Chat" object: opens public chat windows and new discussions (after the
/// chat terms are accepted), minimizes the chat window, keeps the unread chat counts, and tells the
/// scene scripts when a touch falls on the chat instead of the scene.
/// </summary>
public class ChatScript : MonoBehaviour {

	/// <summary>
	/// Share of the screen width and height the chat windows take, on the right side.
	/// </summary>
	public const float HorizontalSizeCoeff = 0.45f;
	public const float VerticalSizeCoeff = 0.6f;

	// Area the chat covers, in GUI coordinates; empty while nothing of the chat is shown.
	static Rect controlsBoxRect = new Rect();

	bool minimized;
	Dictionary<EvviTor.ChatTypes, int> unreadChatsCount = new Dictionary<EvviTor.ChatTypes, int>();

	/// <summary>
	/// Hides or shows the chat window.
	/// </summary>
	public bool Minimized {
		set {
			minimized = value;
			foreach (ChatWindowScript chatWindow in gameObject.GetComponents<ChatWindowScript>()) {
				chatWindow.hidden = value;
			}
		}
	}

	public void SetUnreadChatsCount(EvviTor.ChatTypes chatType, int count) {
		unreadChatsCount[chatType] = count;
	}

	/// <summary>
	/// Opens the chat window of the given chat in place of the one open. Until the chat terms are
	/// accepted, the terms are shown first and the chat opens on accept.
	/// </summary>
	public void OpenPublicChatWindow(long chatId, string chatTitle) {
		if (!Settings.UISettings.ChatEulaAccepted) {
			ChatEulaWindowScript eula = ShowEula();
			eula.openPublicChatOnAccept = true;
			eula.chatIdToOpenOnAccept = chatId;
			eula.chatTitleToOpenOnAccept = chatTitle;
			return;
		}
		foreach (ChatWindowScript oldChatWindow in gameObject.GetComponents<ChatWindowScript>()) {
			Destroy(oldChatWindow);
		}
		ChatWindowScript chatWindow = gameObject.AddComponent<ChatWindowScript>();
		chatWindow.chatId = chatId;
		chatWindow.chatTitle = chatTitle;
		Minimized = false;
	}

	public void CreateNewPublicDiscussion() {
		if (!Settings.UISettings.ChatEulaAccepted) {
			ShowEula().createPublicDiscussionOnAccept = true;
			return;
		}
		CreatePublicDiscussionScript script = GetComponent<CreatePublicDiscussionScript>();
		if (script != null) {
			Destroy(script);
		}
		gameObject.AddComponent<CreatePublicDiscussionScript>();
	}

	private ChatEulaWindowScript ShowEula() {
		ChatEulaWindowScript eula = GetComponent<ChatEulaWindowScript>();
		if (eula == null) {
			eula = gameObject.AddComponent<ChatEulaWindowScript>();
		}
		return eula;
	}

	void Update() {
		if (GetComponent<ChatEulaWindowScript>() != null) {
			controlsBoxRect = new Rect(0, 0, Screen.width, Screen.height);
			return;
		}
		// Every other script on this object is a chat window or dialog, drawn in the chat area.
		bool chatShown = false;
		foreach (MonoBehaviour script in gameObject.GetComponents<MonoBehaviour>()) {
			if (script != this && !(script is ApiClient) && script.enabled) {
				chatShown = true;
			}
		}
		float width = Screen.width * HorizontalSizeCoeff;
		controlsBoxRect = chatShown && !minimized
			? new Rect(Screen.width - width, 0, width, Screen.height * VerticalSizeCoeff + 3 * UIUtils.dialogButtonHeight)
			: new Rect();
	}

	void OnDestroy() {
		controlsBoxRect = new Rect();
	}

	/// <summary>
	/// Whether the chat takes a touch at this screen point (origin at the bottom).
	/// </summary>
	public static bool handleEventAtScreenPoint(Vector2 point) {
		return controlsBoxRect.Contains(new Vector2(point.x, Screen.height - point.y));
	}
}
