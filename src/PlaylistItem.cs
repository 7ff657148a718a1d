/*
 * Pairs an item's Guid with its name, both fixed when the item is built.
 */
using UnityEngine;

public class PlaylistItem {
	System.Guid id;
	string name;

	public PlaylistItem (System.Guid id, string name)
	{
		this.id = id;
		this.name = name;
	}

	public System.Guid Id {
		get { return id; }
	}

	public string Name {
		get { return name; }
	}
}
