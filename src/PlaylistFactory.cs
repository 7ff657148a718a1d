/*
 * Builds a Playlist from list items or from local course design names, with the cursor on the
 * selected entry. Both overloads keep the input order. If the selected entry is absent the cursor
 * stays at 0, and if it appears more than once the last match wins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlaylistFactory {
	public PlaylistFactory ()
	{
	}

	public static Playlist CreatePlaylist(IEnumerable<ListItem> listItems, ListItem selectedListItem, bool webBased) {
		List<PlaylistItem> playlist = new List<PlaylistItem> ();

		int i = 0;
		int selectedItemIndex = 0;
		foreach (ListItem item in listItems) {
			playlist.Add (new PlaylistItem(item.guid, item.name));
			// Compares by reference, so an equal but separate ListItem does not count as selected.
			if (item == selectedListItem) {
				selectedItemIndex = i;
			}
			i++;				
		}
		Playlist list = new Playlist (webBased ? 
			PlaylistItemLocations.Web : PlaylistItemLocations.Local, playlist, selectedItemIndex);
		return list;
	}

	public static Playlist CreatePlaylist(IEnumerable<string> localCourseDesignNames, string selectedCourseDesignName) {
		List<PlaylistItem> playlist = new List<PlaylistItem> ();

		int i = 0;
		int selectedItemIndex = 0;
		foreach (string name in localCourseDesignNames) {
			// Local entries get an empty Guid and keep only a name.
			playlist.Add (new PlaylistItem(System.Guid.Empty, name));
			if (string.Equals(name, selectedCourseDesignName)) {
				selectedItemIndex = i;
			}
			i++;				
		}
		Playlist list = new Playlist (PlaylistItemLocations.Local, playlist, selectedItemIndex);
		return list;
	}
}
