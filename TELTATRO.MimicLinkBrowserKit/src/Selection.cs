/*
 * A list of selected frame nodes with cached permission flags. Compute derives the flags once from
 * all nodes; Add and Remove clear the cache and recompute, and the copying constructors compute on
 * creation. Property reads and writes fan out to every node, and PrimaryNode is the last node in
 * the list.
 */
namespace TELTATRO.MimicLinkBrowserKit
{
	using Generic = System.Collections.Generic;
	using IO = System.IO;
	using Data = System.Data;
	using Drawing = System.Drawing;
	using Text = System.Text;
	using Forms = System.Windows.Forms;
	using AppKit = TELTATRO.AppKit;
	using CoreKit = TELTATRO.CoreKit;

	public class Selection : CoreKit.IPropertyHolder, System.Collections.IEnumerable
	{
		private bool mComputed;
		private bool mCanCopy;
		private bool mCanCut;
		private bool mCanDelete;
		private bool mCanEditLabel;
		private bool mCanPasteAfter;
		private bool mCanPasteBefore;
		private bool mCanRunProperties;

		public void SetProperty(CoreKit.PropertyPath path, object value)
		{
			// Writes the same value to each node in turn; an empty selection changes nothing.
			foreach (FrameNode node in mNodes)
			{
				node.SetProperty(path, value);
			}
		}

		/// <summary>
		/// Returns the shared value, MultiplePropertyValue when values differ, or
		/// defaultValue when the list is empty or the value is null.
		/// </summary>
		public object TryGetProperty(CoreKit.PropertyPath path, object defaultValue)
		{
			// Example: values 5 and 5 give 5, while 5 and 7 give the shared multiple marker. Null
			// followed by 5 also counts as differing.
			object firstValue = null;

			int i = 0;
			object thisValue;

			foreach (FrameNode node in mNodes)
			{
				thisValue = node.TryGetProperty(path, null);

				// Compares by value, so equal boxed values from different nodes count as the same.
				if (i > 0 && !object.Equals(firstValue, thisValue))
				{
					return CoreKit.MultiplePropertyValue.Shared;
				}

				firstValue = thisValue;
				i++;
			}

			if (firstValue == null)
			{
				return defaultValue;
			}

			return firstValue;
		}

		public int Count
		{
			get { return mNodes.Count; }
		}

		public FrameNode PrimaryNode
		{
			get
			{
				if (mNodes.Count == 0)
					return null;
				// This is the most recently added node, since Add appends to the end.
				return mNodes[mNodes.Count-1];
			}
		}

		public bool CanCopy
		{
			get { return mCanCopy;  }
		}

		public bool CanCut
		{
			get { return mCanCut; }
		}

		public bool CanDelete
		{
			get { return mCanDelete;  }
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

		Generic.List<FrameNode> mNodes = new Generic.List<FrameNode>();

		public Selection()
		{
		}

		public Selection(LinkView view, PersistentSelection other)
		{
		    // Each stored index must be valid in view.Nodes at this point, and the order of the
		    // indices becomes the order of the nodes.
		    foreach (int i in other.Items)
			{
				FrameNode node = view.Nodes[i];

				mNodes.Add(node);
			}

			Compute();
		}

		public Selection(Selection other)
		{
			foreach (FrameNode p in other)
			{
				mNodes.Add(p);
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
		
		public FrameNode this[int index]
		{
			get {return mNodes[index];}
			set {mNodes[index] = value;}
		}
		
		public void Add(FrameNode node)
		{            
			mNodes.Add(node);
			Recompute();
		}

		/// <summary>
		/// Each flag starts from a count test and is cleared by the first node that refuses it.
		/// Copy, cut, delete and properties need at least one node; paste before, paste after and
		/// label editing need exactly one. So two nodes that both allow pasting still give false.
		/// </summary>
		protected void Compute()
		{
		    // Skips the work once the flags are computed; Recompute clears this flag first.
		    if (mComputed)
				return;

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

		public bool EqualTo(Selection sel)
		{
			if (sel == null)
				return false;

			int count = sel.Count;
			if (count != Count)
				return false;

			// The comparison is position by position, so a selection of A, B is not equal to B, A.
			for (int i = 0; i < count; i++)
			{
				if (this[i] != sel[i])
					return false;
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
		/// Reorders without recomputing, since each flag depends only on the count and on every
		/// node, not on order.
		/// </summary>
		public void Reverse()
		{
			mNodes.Reverse();
		}

		public void SortOnChildIndex()
		{
			// Uses FrameNode's default comparison.
			mNodes.Sort();
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return mNodes.GetEnumerator();
		}
	}
}
