/*
 * Holds the ordered frame nodes of one FrameListView and ties each added node to that view. Every
 * insertion path, meaning Add, both Insert overloads and the indexer setter, first rejects a node
 * already in the list. It then sets the node's FrameListView, calls Init and calls PerformUpdate.
 * Remove and Clear only change the list and update.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicMovieSyncExplorerKit
{
	public class FrameNodeCollection : System.Collections.IEnumerable
	{
		private List<FrameNode> mNodes = new List<FrameNode>();
		private FrameListView mView;

		// Construction/Destruction
		public FrameNodeCollection(FrameListView view)
		{
			mView = view;
		}

		// Operations
		public FrameNode this[int index]
		{
			get
			{
				return mNodes[index];
			}
			set
			{
				// A node may be reassigned to its own slot, but a node already held at another
				// index is rejected.
				int existing = IndexOf(value);
				if (existing >= 0 && existing != index)
					throw new Exception("Set: Node already in sequence");

				mNodes[index] = value;
				// FrameListView must be set before Init, because Init returns early without a view
				// and would leave the text and change counts unset.
				value.FrameListView = mView;
				value.Init();
				mView.PerformUpdate();
			}
		}

		public int Count
		{
			get
			{
				return mNodes.Count;
			}
		}

		public void Add(FrameNode node)
		{
			if (IndexOf(node) >= 0)
				throw new Exception(S.Get(7, "Add: Node already in sequence"));

			mNodes.Add(node);
			node.FrameListView = mView;
			node.Init();
			mView.PerformUpdate();
		}

		/// <summary>
		/// Clears the nodes
		/// </summary>
		public void Clear()
		{
			mNodes.Clear();
			mView.PerformUpdate();
		}

		public int IndexOf(FrameNode node)
		{
			return mNodes.IndexOf(node);
		}

		public void Insert(int index, FrameNode node)
		{
			if (IndexOf(node) >= 0)
				throw new Exception(S.Get(8, "Insert: Node already in sequence"));

			mNodes.Insert(index, node);
			node.FrameListView = mView;
			node.Init();
			mView.PerformUpdate();
		}

		public void Insert(FrameNode target, InsertWhere where, FrameNode node)
		{
			if (target == null)
			{
				Add(node);
				return;
			}

			if (IndexOf(node) >= 0)
				throw new Exception(S.Get(9, "Insert: Node already in sequence"));

			// The target's position is looked up in this list. Before inserts at that index and
			// After inserts one past it, so a target at 2 gives 2 or 3.
			int j = target.ChildIndex;
			if (where == InsertWhere.Before)
			{
				mNodes.Insert(j, node);
				node.FrameListView = mView;
				node.Init();
				mView.PerformUpdate();
				return;
			}
			if (where == InsertWhere.After)
			{
				mNodes.Insert(j + 1, node);
				node.FrameListView = mView;
				node.Init();
				mView.PerformUpdate();
				return;
			}
			throw new ArgumentException(S.Get(10, "Unsupported insert: ") + where.ToString());
		}

		public void Remove(FrameNode node)
		{
			// Removing a node that is not in the list changes nothing but still triggers an
			// update, and the node keeps its FrameListView.
			mNodes.Remove(node);
			mView.PerformUpdate();
		}

		#region IEnumerable Members

		public System.Collections.IEnumerator GetEnumerator()
		{
			return mNodes.GetEnumerator();
		}

		#endregion
	}
}
