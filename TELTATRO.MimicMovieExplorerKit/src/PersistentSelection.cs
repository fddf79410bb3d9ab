/*
 * Keeps a selection as node positions rather than node references, so it can be copied and later
 * turned back into a Selection against a view's Nodes list.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMovieExplorerKit
{
	public class PersistentSelection
	{
		List<int> mItems = new List<int>();

		public IList<int> Items
		{
			get { return mItems; }
		}

		public PersistentSelection() { }

		public PersistentSelection(PersistentSelection other)
		{
			mItems.AddRange(other.Items);
		}

		/// <summary>
		/// The position is taken from ChildIndex once, at construction.
		/// </summary>
		public PersistentSelection(FrameNode p)
		{
			mItems.Add(p.ChildIndex);
		}

		public PersistentSelection Duplicate()
		{
			return new PersistentSelection(this);
		}

		public void Sort()
		{
			mItems.Sort();
		}
	}
}
