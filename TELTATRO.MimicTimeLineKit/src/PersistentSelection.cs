/*
 * Stores a selection as a list of integer child indices rather than node references. It can be
 * built empty, copied from another selection, or seeded with one node's ChildIndex.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicTimeLineKit
{
	public class PersistentSelection
	{
		public IList<int> Items
		{
			get {
				return mItems;
			}
		}

		List<int> mItems = new List<int>();

		public PersistentSelection()
		{
		}

		public PersistentSelection(PersistentSelection other)
		{
			mItems.AddRange(other.Items);
		}

		public PersistentSelection(TimeLineNode p)
		{
			mItems.Add(p.ChildIndex);
		}

		public PersistentSelection Duplicate()
		{
			return new PersistentSelection(this);
		}

		/// <summary>
		/// Sorts the indices in ascending order in place and keeps any duplicates.
		/// </summary>
		public void Sort()
		{
			mItems.Sort();
		}
	}
}
