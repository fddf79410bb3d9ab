/*
 * Records a selection as child indices rather than node references, so it can be copied, sorted
 * and later turned back into a Selection against a LinkView's current nodes.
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

	public class PersistentSelection
	{
        public Generic.IList<int> Items
        {
            get { return mItems; }
        }

        Generic.List<int> mItems = new Generic.List<int>();

		public PersistentSelection()
		{
		}

		public PersistentSelection(PersistentSelection other)
		{
			mItems.AddRange(other.Items);
		}

		public PersistentSelection(FrameNode p)
		{
			mItems.Add(p.ChildIndex);
		}

		public PersistentSelection Duplicate()
		{
			return new PersistentSelection(this);
		}

		/// <summary>
		/// Sorts in ascending order, so indices 4, 1, 3 become 1, 3, 4.
		/// </summary>
		public void Sort()
		{
			mItems.Sort();
		}
	}
}
