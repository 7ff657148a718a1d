/*
 * Represents a tree node that holds a value, a parent link and a NodeList of children.
 * AddChildNode sets the child's parent to this node before adding the child to the list.
 */
using System;

public class Node<T> {

	private T data;
	private Node<T> parent;
	private NodeList<T> childNodes = new NodeList<T>();

	public Node(Node<T> parent) {
		this.parent = parent;
	}

	/// <summary>
	/// Chains with a null list, so childNodes is null until ChildNodes is set; AddChildNode and
	/// ToString need a list to be set first.
	/// </summary>
	public Node(T data, Node<T> parent) : this(data, parent, null) {}		

	public Node(T data, Node<T> parent, NodeList<T> childNodes) {
		this.data = data;
		this.parent = parent;
		this.childNodes = childNodes;
	}

	public T Value {
		get {return data;}
		set {data = value;}	
	}

	public Node<T> Parent {
		get {return parent;}
	}

	public NodeList<T> ChildNodes {
		set {childNodes = value;}
		get {return childNodes;}
	}

	public void AddChildNode(Node<T> node) {
		node.parent = this;
		childNodes.Add(node);
	}

	public override string ToString ()
	{
		return string.Format ("[Node: Value={0}, ChildNodes={1}]", Value, ChildNodes.Count);
	}
}
