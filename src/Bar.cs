/*
 * Holds a bar height, orders bars by that height, and copies a bar into a new instance.
 */
using System;

[Serializable]
public class Bar : IComparable {
	
	public Single height;

	public int CompareTo (object obj)
	{
		Bar bar = obj as Bar;
		if (bar!=null) {
			if (height < bar.height) return -1;
			if (height > bar.height) return 1;
			return 0;
		}
		// A null or non-Bar argument ranks below this bar.
		return 1;
	}

	public Bar Copy ()
	{
		Bar result = new Bar ();
		result.height = height;
		return result;
	}
}
