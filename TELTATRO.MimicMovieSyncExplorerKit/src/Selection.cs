using System;
using System.Collections.Generic;
using System.Collections;
using TELTATRO.CoreKit;

namespace TELTATRO.MimicMovieSyncExplorerKit
{
	public class Selection : IPropertyHolder, IEnumerable
	{
		bool mComputed;

		bool mCanCopy;
		bool mCanCut;
		bool mCanDelete;
		bool mCanEditLabel;
		bool mCanPasteAfter;
		bool mCanPasteBefore;
		bool mCanRunProperties;
		public void SetProperty(PropertyPath path, object value)
		{
			foreach (var n in mNodes)
				n.SetProperty(path, value);
		}
		public object TryGetProperty(PropertyPath path, object defaultValue)
		{
			object v1 = null;
			int index = 0;
			foreach (var n in mNodes)
			{
				var v2 = n.TryGetProperty(path, null);
				// The values are compared by value, so only differing values give
				// MultiplePropertyValue.
				if (index > 0)
				{
					if (!object.Equals(v1, v2))
						return MultiplePropertyValue.Shared;
				}
				else
				{
					v1 = v2;
					index++;
				}
			}

			// An empty selection, or one where every node returns null, yields the default value.
			return v1 == null ? defaultValue : v1;
		}

		public int Count
		{
			get
			{
				return mNodes.Count;
			}
		}

		/// <summary>
		/// The last selected node,"Primary selected", the "focus" of the selection.
		/// </summary>
		public FrameNode PrimaryNode
		{
			get
			{
				if (mNodes.Count == 0)
					return null;
				return mNodes[mNodes.Count - 1];
			}
		}

		#region Properties

		/// <summary>
		/// True if all nodes in the selection CanCopy.
		/// </summary>
		public bool CanCopy
		{
			get { return mCanCopy; }
		}

		/// <summary>
		/// True if all nodes in the selection CanCut.
		/// </summary>
		public bool CanCut
		{
			get { return mCanCut; }
		}

		/// <summary>
		/// True if all nodes in the selection CanDelete.
		/// </summary>
		public bool CanDelete
		{
			get { return mCanDelete; }
		}

		/// <summary>
		/// True if all nodes in the selection CanEditLabel.
		/// </summary>
		public bool CanEditLabel
		{
			get { return mCanEditLabel; }
		}

		/// <summary>
		/// True if all nodes in the selection CanPasteAfter.
		/// </summary>
		public bool CanPasteAfter
		{
			get { return mCanPasteAfter; }
		}

		/// <summary>
		/// True if all nodes in the selection CanPasteBefore.
		/// </summary>
		public bool CanPasteBefore
		{
			get { return mCanPasteBefore; }
		}

		/// <summary>
		/// True if all nodes in the selection CanRunProperties.
		/// </summary>
		public bool CanRunProperties
		{
			get { return mCanRunProperties; }
		}

		#endregion

		#region Construction and Destruction

		public Selection()
		{
		}

		/// <summary>
		/// The stored indices must still be valid in the view, or the indexer throws.
		/// </summary>
		public Selection(FrameListView view, PersistentSelection other)
		{
			foreach (int i in other.Items)
			{
				FrameNode node = view.Nodes[i];
				mNodes.Add(node);
			}
			Compute();
		}

		public Selection(Selection other)
		{
			foreach (FrameNode n in other)
				mNodes.Add(n);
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

		/// <summary>
		/// Accesses the nth node within the selection.
		/// </summary>
		/// <param name="index">
		/// The index of the node to fetch.  This value should not be negative
		/// and less than Count.
		/// <b>Warning:</b> stability of ordering is NOT guaranteed!
		/// </param>
		public FrameNode this[int index]
		{
			get
			{
				return mNodes[index];
			}
			set
			{
				mNodes[index] = value;
			}
		}

		public void Add(FrameNode node)
		{
			mNodes.Add(node);
			Recompute();
		}

		public void AddUpTo(FrameNode node)
		{
			if (PrimaryNode == null)
			{
				Add(node);
				return;
			}
			// The range is taken from NodeIndex, not ChildIndex, so NodeIndex must match the
			// position in the view; the anchor itself is not added again.
			int ipanchor = PrimaryNode.NodeIndex;
			int ip = node.NodeIndex;
			if (ip > ipanchor)
			{
				for (int i = ipanchor + 1; i <= ip; i++)
				{
					// Add does not check for duplicates, so nodes that are already selected are
					// removed first and then added again at the end.
					Remove(node.FrameListView.Nodes[i]);
					Add(node.FrameListView.Nodes[i]);
				}
			}
			else
			{
				for (int i = ipanchor - 1; i >= ip; i--)
				{
					Remove(node.FrameListView.Nodes[i]);
					Add(node.FrameListView.Nodes[i]);
				}
			}
		}

		/// <summary>
		/// Compute all the readonly properties.
		/// </summary>
		protected void Compute()
		{
			// The mComputed flag makes Compute run only once; Recompute clears it first.
			if (mComputed)
				return;
			mComputed = true;

			mCanRunProperties = mNodes.Count > 0;
			foreach (FrameNode n in mNodes)
			{
				if (!n.CanRunProperties)
				{
					mCanRunProperties = false;
					break;
				}
			}

			mCanCopy = mNodes.Count > 0;
			foreach (FrameNode n in mNodes)
			{
				if (!n.CanCopy)
				{
					mCanCopy = false;
					break;
				}
			}

			mCanDelete = mNodes.Count > 0;
			foreach (FrameNode n in mNodes)
			{
				if (!n.CanDelete)
				{
					mCanDelete = false;
					break;
				}
			}

			mCanCut = mNodes.Count > 0;
			foreach (FrameNode n in mNodes)
			{
				if (!n.CanCut)
				{
					mCanCut = false;
					break;
				}
			}

			// The paste and label-edit actions need exactly one node, while the others need at
			// least one.
			mCanPasteBefore = (mNodes.Count == 1);
			foreach (FrameNode n in mNodes)
			{
				if (!n.CanPasteBefore)
				{
					mCanPasteBefore = false;
					break;
				}
			}

			mCanPasteAfter = (mNodes.Count == 1);
			foreach (FrameNode n in mNodes)
			{
				if (!n.CanPasteAfter)
				{
					mCanPasteAfter = false;
					break;
				}
			}

			mCanEditLabel = (mNodes.Count == 1);
			foreach (FrameNode n in mNodes)
			{
				if (!n.CanEditLabel)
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
		/// Is selection equal to another.  Requirement is same number of nodes
		/// in both selections and same nodes in both selections
		/// </summary>
		/// <param name="sel">Target of comparison</param>
		/// <returns>true => equal</returns>
		public bool EqualTo(Selection sel)
		{
			if (sel == null)
				return false;
			int i, n;
			n = sel.Count;
			if (n != Count)
				return false;
			for (i = 0; i < n; i++)
			{
				// Order matters here, so the same nodes in a different order are not equal.
				if (this[i] != sel[i])
					return false;
			}
			return true;
		}

		/// <summary>
		/// Invalidate all graph's nodes in this selection.
		/// </summary>
		public void Invalidate()
		{
			foreach (var n in mNodes)
				n.Invalidate();
		}

		/// <summary>
		/// Recompute all the readonly properties.
		/// </summary>
		protected void Recompute()
		{
			mComputed = false;
			Compute();
		}

		/// <summary>
		/// Removes a node from this selection.  If node isn't in selection,
		/// this function does nothing.
		/// </summary>
		/// <param name="node">The node to be removed from the selection.</param>
		public void Remove(FrameNode node)
		{
			mNodes.Remove(node);
			Recompute();
		}

		/// <summary>
		/// Reverses the order of selection.
		/// </summary>
		public void Reverse()
		{
			// Reverse and sort do not change membership, so the computed flags stay valid.
			mNodes.Reverse();
		}

		public void SortOnChildIndex()
		{
			mNodes.Sort();
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return mNodes.GetEnumerator();
		}

		#endregion

		/// <summary>
		/// Storage for selection's children.
		/// </summary>
		private List<FrameNode> mNodes = new List<FrameNode>();
	}
}
