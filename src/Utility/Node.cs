/*
 * A tree node holding a value, a parent and children; SetParent links a node once and also adds it
 * to the parent's child list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ElteVan.Mimicry.Utility
{
	public class Node<T>
	{
		public T Value { get; }

		public Node<T> Parent { get; private set; }

		public ReadOnlyCollection<Node<T>> Children => children.AsReadOnly();

		private readonly List<Node<T>> children = new();

		public Node(T value)
		{
			Value = value;
		}

		public void SetParent(Node<T> parent)
		{
			if (Parent != null)
			{
				throw new NotImplementedException("Re-set parent is not supported");
			}

			Parent = parent;
			parent.children.Add(this);
		}
	}
}
