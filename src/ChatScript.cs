using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Chat controller on the "Chat" object: while the player is signed in, a chat button opens the
/// player's private conversations and closes the chat again; opens public chat windows and new
/// discussions (after the chat terms are accepted), minimizes the chat, shows the unread chat
/// count, and tells the scene scripts when a touch falls on the chat instead of the scene.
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
	/// Hides or shows the chat window and the chat lists.
	/// </summary>
	public bool Minimized {
		set {
			minimized = value;
			foreach (ChatWindowScript chatWindow in gameObject.GetComponents<ChatWindowScript>()) {
				chatWindow.hidden = value;
			}
			foreach (ListItemsMenuScript list in gameObject.GetComponents<ListItemsMenuScript>()) {
				list.hidden = value;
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

	/// <summary>
	/// Opens the list of the player's private conversations in place of the chat shown. Until the
	/// chat terms are accepted, the list stays minimized under the terms and shows on accept.
	/// </summary>
	public void OpenPrivateChats() {
		CloseChat();
		gameObject.AddComponent<ListChatsMenuScript>();
		Minimized = !Settings.UISettings.ChatEulaAccepted;
		if (!Settings.UISettings.ChatEulaAccepted) {
			ShowEula();
		}
	}

	void CloseChat() {
		foreach (MonoBehaviour script in ChatScripts) {
			Destroy(script);
		}
	}

	// Every other script on this object is a chat window, list or dialog, drawn in the chat area.
	IEnumerable<MonoBehaviour> ChatScripts {
		get {
			return gameObject.GetComponents<MonoBehaviour>().Where(script => script != this && !(script is ApiClient));
		}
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
		float width = Screen.width * HorizontalSizeCoeff;
		controlsBoxRect = ChatShown
			? new Rect(Screen.width - width, 0, width, Screen.height * VerticalSizeCoeff + 3 * UIUtils.dialogButtonHeight)
			: SignedIn ? ChatButtonRect : new Rect();
	}

	bool ChatShown {
		get {
			return !minimized && ChatScripts.Any(script => script.enabled);
		}
	}

	static bool SignedIn {
		get {
			return !string.IsNullOrEmpty(ApiClient.Token);
		}
	}

	// Above the chat window, at its right edge.
	static Rect ChatButtonRect {
		get {
			return new Rect(Screen.width - 4 * UIUtils.dialogMargin - UIUtils.dialogButtonWidth, 0, UIUtils.dialogButtonWidth, UIUtils.dialogButtonHeight);
		}
	}

	void OnGUI() {
		if (!SignedIn) {
			return;
		}
		GUI.depth = 0;
		GUIStyle buttonStyle = new GUIStyle(UIUtils.ButtonStyleWhite);
		UIUtils.MakeTextBlue(buttonStyle);
		int unreadCount = unreadChatsCount.Values.Sum();
		if (GUI.Button(ChatButtonRect, unreadCount > 0 ? "Chats (" + unreadCount + ")" : "Chats", buttonStyle)) {
			if (ChatShown) {
				CloseChat();
			}
			else {
				OpenPrivateChats();
			}
		}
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
