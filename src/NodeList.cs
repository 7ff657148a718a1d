using System;
using System.Collections.ObjectModel;

/// <summary>
/// List of tree nodes that can be prefilled with null entries.
/// </summary>
public class NodeList<T> : Collection<Node<T>> {

	public NodeList() : base() {}

	public NodeList(int initialSize) {
		// Add the specified number of items
		for (int i = 0; i < initialSize; i++)
			base.Items.Add ((Node<T>)null);
	}
	        
	/// <summary>
	/// Returns the first match, or null if nothing matches. Null entries are skipped,
	/// and the list built with a size holds only nulls.
	/// </summary>
	public Node<T> FindByValue(T value) {
		// search the list for the value
		foreach (Node<T> node in Items)
			if (node != null && object.Equals(node.Value, value))
				return node;

		// if we reached here, we didn't find a matching node
		return null;
	}
}
