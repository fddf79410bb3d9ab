/*
 * Records a selection as node positions (ChildIndex values) rather than node references. The
 * positions are read once at construction and are not updated when nodes move; a detached node
 * records -1. Sort orders them ascending.
 */
using System.Collections.Generic;

namespace TELTATRO.MimicProjectExplorerKit
{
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
		public PersistentSelection ()
		{ }
		public PersistentSelection (PersistentSelection other)
		{
			mItems.AddRange (other.Items);
		}
		public PersistentSelection (MovieNode p)
		{
			mItems.Add (p.ChildIndex);
		}
		public PersistentSelection Duplicate ()
		{
			return new PersistentSelection (this);
		}
		public void Sort ()
		{
			mItems.Sort ();
		}
	}
}
