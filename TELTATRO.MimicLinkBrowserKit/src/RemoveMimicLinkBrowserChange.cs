/*
 * An undoable removal of one frame node from the link view's list. Do remembers the node's index
 * for Undo, which reinserts the node there and selects it.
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

	public class RemoveMimicLinkBrowserChange : MimicLinkBrowserChange
	{
        FrameNode mNode;
		private int mInsertIndex;

        public RemoveMimicLinkBrowserChange(FrameNode src)
        {
            mNode = src;
        }

		public override void Do()
		{
            LinkView linkView = LinkView;
			
			// After removal, the following node is selected, or else the previous one, or else
			// nothing when the node was the only one.
			FrameNode selectMe = mNode.NextNode;
			if (selectMe == null)
			{
				selectMe = mNode.PrevNode;
			}

            // Read before Remove, while the node still has its position.
            mInsertIndex = mNode.ChildIndex;
			mNode.Remove();

			if (selectMe != null)
			{
				Operation.SelectionAfterDo = new Selection(selectMe);
			}
			else
			{
				Operation.SelectionAfterDo = new Selection();
			}
		}

		public override void Undo()
		{
			LinkView linkView = Operation.Originator as LinkView;
            MimicLinkBrowser window = linkView.MimicLinkBrowser;
			linkView.Nodes.Insert(mInsertIndex, mNode);

			Operation.SelectionAfterUndo = new Selection(mNode);
		}
	}
}
