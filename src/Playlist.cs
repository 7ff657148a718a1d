/*
 * Holds an ordered list of playlist items, a cursor into it, and where the items come from, local
 * or web. CurrentItem is null when the cursor is negative or past the end. Reset puts the cursor
 * at -1, so NextItem and Next then refer to the first item.
 */
using UnityEngine;
using System.Collections.Generic;

public enum PlaylistItemLocations {
	Local = 0,
	Web = 1
}

public class Playlist {
	PlaylistItemLocations location;
	List<PlaylistItem> items = new List<PlaylistItem> ();
	int currentItemIndex;

	public Playlist(PlaylistItemLocations location, List<PlaylistItem> items, int selectedListItemIndex) {
		this.location = location;
		this.items = items;
		this.currentItemIndex = selectedListItemIndex;
	}		

	public PlaylistItemLocations Location {
		get { return location; }
	}

	public PlaylistItem CurrentItem {
		get { 
			if (currentItemIndex < 0) {
				return null;
			}
			if (items.Count > currentItemIndex) {
				return items [currentItemIndex];
			}
			return null;
		}
	}

	public PlaylistItem NextItem {
		get {
			// After Reset this checks index 0. With 3 items and the cursor at 2, it returns null.
			if (items.Count > currentItemIndex + 1) {
				return items [currentItemIndex + 1];
			}
			return null;
		}
	}

	public bool HasNext { 
		get {
			// With 3 items, HasNext is true for cursors -1, 0 and 1, and false from 2 onward.
			return currentItemIndex < items.Count - 1;
		}
	}

	public bool Next() {
		if (currentItemIndex < items.Count - 1) {
			currentItemIndex++;
			return true;
		}
		return false;
	}

	public bool IsEmpty {
		get { return items.Count == 0; }
	}

	public void Reset() {
		currentItemIndex = -1;
	}

	public override string ToString ()
	{
		return string.Format ("[Playlist: Location={0}, currentItemIndex={1} NumItems = {2} HasNext={3}]", Location, currentItemIndex, items.Count, HasNext);
	}
}
