/*
 * Holds an ordered list of frame nodes in which the last node added is the primary node. Property
 * writes go to every node, and property reads merge the nodes' values. Can flags are cached by
 * Compute: copy, cut, delete and properties need at least one node, while paste before, paste
 * after and label editing need exactly one. In each case every node must allow the action. Add and
 * Remove recompute the flags.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMovieExplorerKit
{
	public class Selection : IPropertyHolder, IEnumerable
	{

		/// <summary>
		/// Nodes are set in list order; the base FrameNode throws, so a throwing node stops the
		/// loop and leaves earlier nodes changed.
		/// </summary>
		public void SetProperty(PropertyPath path, Object value)
		{
			foreach (FrameNode node in mNodes)
			{
				node.SetProperty(path, value);
			}
		}
		/// <summary>
		/// Returns the shared value when every node agrees. Values are compared by value, so
		/// differing values give MultiplePropertyValue.Shared. A null from every node gives
		/// defaultValue.
		/// </summary>
		public Object TryGetProperty(PropertyPath path, Object defaultValue)
		{
			Object val = null;
			int cnt = 0;
			foreach (FrameNode node in mNodes)
			{
				Object ov = node.TryGetProperty(path, null);
				// The first node is never compared. Example: values 5, 5, 7 give
				// MultiplePropertyValue.Shared at the third node; an empty selection returns
				// defaultValue.
				if (cnt > 0 && !object.Equals(val, ov))
				{
					return MultiplePropertyValue.Shared;
				}
				val = ov;
				cnt++;
			}
			if (val == null)
				return defaultValue;
			else
				return val;
		}

		private List<FrameNode> mNodes = new List<FrameNode>();

		public Selection() { }

		/// <summary>
		/// Each stored position is looked up in the view's Nodes list, so the positions must still
		/// be in range.
		/// </summary>
		public Selection(FrameListView view, PersistentSelection other)
		{
			foreach (int ix in other.Items)
			{
				FrameNode node = view.Nodes[ix];
				mNodes.Add(node);
			}
			Compute();
		}

		public Selection(Selection other)
		{
			foreach (FrameNode node in other)
			{
				mNodes.Add(node);
			}
			Compute();
		}

		public Selection(FrameNode p)
		{
			mNodes.Add(p);
			Compute();
		}

		public Selection Duplicate()
		{
			return new Selection(this);
		}

		public int Count
		{
			get { return mNodes.Count; }
		}

		public FrameNode this[int index]
		{
			get { return mNodes[index]; }
			set { mNodes[index] = value; }
		}

		public void Add(FrameNode node)
		{
			mNodes.Add(node);
			Recompute();
		}

		/// <summary>
		/// Adds every node from the primary one to node, walking toward node, so node ends up
		/// primary. An already selected node is removed first and added again at the end. Example:
		/// primary index 2 and node index 5 add 3, 4, 5.
		/// </summary>
		public void AddUpTo(FrameNode node)
		{
			FrameNode pn = PrimaryNode;
			if (pn == null)
			{
				Add(node);
				return;
			}
			int pni = pn.NodeIndex;
			int ni = node.NodeIndex;
			if (ni > pni)
			{
				for (int ix = pni + 1; ix <= ni; ++ix)
				{
					// Each Remove and Add runs Recompute, so a range of n nodes runs Compute 2n
					// times.
					Remove(node.FrameListView.Nodes[ix]);
					Add(node.FrameListView.Nodes[ix]);
				}
			}
			else
			{
				// Walking down: primary index 5 and node index 2 add 4, 3, 2, which leaves node 2
				// primary.
				for (int ix = pni - 1; ix >= ni; --ix)
				{
					Remove(node.FrameListView.Nodes[ix]);
					Add(node.FrameListView.Nodes[ix]);
				}
			}
		}

		/// <summary>
		/// Stops Compute from running again until Recompute clears it.
		/// </summary>
		bool mComputed = false;
		bool mCanCopy = false;
		bool mCanCut = false;
		bool mCanDelete = false;
		bool mCanEditLabel = false;
		bool mCanPasteAfter = false;
		bool mCanPasteBefore = false;
		bool mCanRunProperties = false;


		/// <summary>
		/// Example: two nodes that each allow copying give CanCopy true but CanPasteBefore false,
		/// because the count isn't 1; an empty selection gives all flags false.
		/// </summary>
		protected void Compute()
		{
			if (mComputed) return;
			mComputed = true;
			mCanRunProperties = mNodes.Count > 0;
			foreach (FrameNode node in mNodes)
			{
				if (!node.CanRunProperties)
				{
					mCanRunProperties = false;
					break;
				}
			}
			mCanCopy = mNodes.Count > 0;
			foreach (FrameNode node in mNodes)
			{
				if (!node.CanCopy)
				{
					mCanCopy = false;
					break;
				}
			}
			mCanDelete = mNodes.Count > 0;
			foreach (FrameNode node in mNodes)
			{
				if (!node.CanDelete)
				{
					mCanDelete = false;
					break;
				}
			}
			mCanCut = mNodes.Count > 0;
			foreach (FrameNode node in mNodes)
			{
				if (!node.CanCut)
				{
					mCanCut = false;
					break;
				}
			}
			mCanPasteBefore = mNodes.Count == 1;
			foreach (FrameNode node in mNodes)
			{
				if (!node.CanPasteBefore)
				{
					mCanPasteBefore = false;
					break;
				}
			}
			mCanPasteAfter = mNodes.Count == 1;
			foreach (FrameNode node in mNodes)
			{
				if (!node.CanPasteAfter)
				{
					mCanPasteAfter = false;
					break;
				}
			}
			mCanEditLabel = mNodes.Count == 1;
			foreach (FrameNode node in mNodes)
			{
				if (!node.CanEditLabel)
				{
					mCanEditLabel = false;
					break;
				}
			}
		}

		public bool Contains(FrameNode node)
		{
			return mNodes.Contains(node);
		}

		/// <summary>
		/// Equal only with the same nodes, by reference, in the same order; {A, B} and {B, A}
		/// differ.
		/// </summary>
		public bool EqualTo(Selection sel)
		{
			if (sel == null) return false;
			int n = sel.Count;
			if (n != Count) return false;
			for (int ix = 0; ix < n; ++ix)
			{
				if ((object)this[ix] != (object)sel[ix])
				{
					return false;
				}
			}
			return true;
		}
		public void Invalidate()
		{
			foreach (FrameNode node in mNodes)
			{
				node.Invalidate();
			}
		}
		protected void Recompute()
		{
			mComputed = false;
			Compute();
		}
		public void Remove(FrameNode node)
		{
			mNodes.Remove(node);
			Recompute();
		}
		/// <summary>
		/// Reordering changes which node is primary but not the Can flags, which don't depend on
		/// order.
		/// </summary>
		public void Reverse()
		{
			mNodes.Reverse();
		}
		public void SortOnChildIndex()
		{
			// Uses FrameNode.CompareTo, so after sorting the primary node is the one that comes
			// last in the view.
			mNodes.Sort();
		}
		public IEnumerator GetEnumerator()
		{
			return mNodes.GetEnumerator();
		}
		public FrameNode PrimaryNode
		{
			get
			{
				int n = mNodes.Count;
				if (n == 0) return null;
				return mNodes[n - 1];
			}
		}

		public bool CanCopy
		{
			get { return mCanCopy; }
		}
		
		public bool CanCut
		{
			get { return mCanCut; }
		}

		public bool CanDelete
		{
			get { return mCanDelete; }
		}

		public bool CanEditLabel
		{
			get { return mCanEditLabel; }
		}

		public bool CanPasteAfter
		{
			get { return mCanPasteAfter; }
		}

		public bool CanPasteBefore
		{
			get { return mCanPasteBefore; }
		}

		public bool CanRunProperties
		{
			get { return mCanRunProperties; }
		}

	}
}
