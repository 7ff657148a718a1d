using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A GUI scroll view that a finger can also drag. While a drag scrolls it, and while the chat
/// window covers the pointer, BlockButtonsForScroll tells the caller to ignore its buttons, so
/// the touch that ends a drag selects nothing. The caller closes it with GUI.EndScrollView, or
/// with GUILayout.EndScrollView after BeginLayout.
/// </summary>
public class ScrollView {
	// Finger travel in pixels after which a touch counts as a drag, not a tap.
	private const float DRAG_THRESHOLD = 10f;

	public Vector2 scrollPosition;
	public bool scrolledToSelection;
	public bool checkIfCoveredByChatWindow = true;

	private bool touchInside;
	private bool dragging;
	private float touchStartY;
	private float scrollStartY;
	private float maxScrollY = float.MaxValue;

	public bool BlockButtonsForScroll {
		get {
			return dragging || (checkIfCoveredByChatWindow && ChatScript.handleEventAtScreenPoint(Input.mousePosition));
		}
	}

	public void Begin(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical) {
		this.scrollPosition = scrollPosition;
		maxScrollY = Mathf.Max(0, viewRect.height - position.height);
		Drag(position);
		this.scrollPosition = GUI.BeginScrollView(position, this.scrollPosition, viewRect, alwaysShowHorizontal, alwaysShowVertical);
	}

	/// <summary>
	/// For GUILayout contents, inside GUILayout.BeginArea(position).
	/// </summary>
	public void BeginLayout(Rect position, float height, Vector2 scrollPosition) {
		this.scrollPosition = scrollPosition;
		maxScrollY = float.MaxValue;
		Drag(position);
		this.scrollPosition = GUILayout.BeginScrollView(this.scrollPosition, GUILayout.Height(height));
	}

	public void ScrollToSelectedString(IList<string> items, string selectedItem, int itemHeight) {
		ScrollToIndex(items.IndexOf(selectedItem), itemHeight);
	}

	public void ScrollToSelectedItem(List<ListItem> items, ListItem selectedItem, int itemHeight) {
		ScrollToIndex(items.IndexOf(selectedItem), itemHeight);
	}

	/// <summary>
	/// Puts the item at the top, as far as the contents allow; an item not in the list changes
	/// nothing.
	/// </summary>
	private void ScrollToIndex(int index, int itemHeight) {
		if (index >= 0) {
			scrollPosition.y = Mathf.Clamp(index * itemHeight, 0, maxScrollY);
		}
	}

	/// <summary>
	/// The position follows the finger from where the touch began, so it does not matter how
	/// many times a frame the GUI is drawn.
	/// </summary>
	private void Drag(Rect position) {
		if (Input.touchCount != 1) {
			touchInside = false;
			dragging = false;
			return;
		}
		Touch touch = Input.touches[0];
		if (touch.phase == TouchPhase.Began) {
			// Touch positions count from the bottom of the screen, GUI rects from the top.
			touchInside = position.Contains(new Vector2(touch.position.x, Screen.height - touch.position.y));
			dragging = false;
			touchStartY = touch.position.y;
			scrollStartY = scrollPosition.y;
		} else if (touchInside && touch.phase != TouchPhase.Ended) {
			float offset = touch.position.y - touchStartY;
			if (Mathf.Abs(offset) > DRAG_THRESHOLD) {
				dragging = true;
			}
			if (dragging) {
				scrollPosition.y = Mathf.Clamp(scrollStartY + offset, 0, maxScrollY);
			}
		}
	}
}
