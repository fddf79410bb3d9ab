using System;
using System.Collections;
using System.Collections.Generic;

namespace TELTATRO.MimicMovieSyncExplorerKit
{
	//This selection stores data as indices.
	//The original selection stored node ptrs. PersistentSelection has them replaced with indices.
	public class PersistentSelection
	{
		public IList<int> Items
		{
			get
			{
				return mItems;
			}
		}

		private List<int> mItems = new List<int>();

		public PersistentSelection()
		{
		}
		
		public PersistentSelection(PersistentSelection other)
		{
			mItems.AddRange(other.Items);
		}

		public PersistentSelection(FrameNode p)
		{
			// The index is taken when this is created, and it becomes stale if nodes are inserted
			// or removed before it.
			mItems.Add(p.ChildIndex);
		}

		public PersistentSelection Duplicate()
		{
			return new PersistentSelection(this);
		}

		/// <summary>
		/// Sort stored data
		/// </summary>
		public void Sort()
		{
			// Sorting puts the indices in view order, which is the order the Selection built from
			// them will have.
			mItems.Sort();
		}
	}
}
