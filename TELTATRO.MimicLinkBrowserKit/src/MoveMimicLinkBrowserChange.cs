/*
 * An undoable move of one frame node to a place beside a target in the link view's node list. Do
 * keeps the node's old index so that Undo can put it back, and both steps select the moved node.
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
	using XmlKit = TELTATRO.XmlKit;

	public class MoveMimicLinkBrowserChange : MimicLinkBrowserChange
	{
        FrameNode mNode;
        FrameNode mTargetNode;
		XmlKit.InsertWhere mWhere;
		private int mInsertIndex;

        public MoveMimicLinkBrowserChange(FrameNode src, FrameNode target,
            XmlKit.InsertWhere where)
        {
            mNode = src;
            mTargetNode = target;
            mWhere = where;
        }

		public override void Do()
		{
            LinkView linkView = LinkView;
            // Insert refuses a node still in the list, so it is taken out after its index is kept.
            mInsertIndex = mNode.ChildIndex;
            mNode.Remove();
			linkView.Nodes.Insert(mTargetNode, mWhere, mNode);

			Operation.SelectionAfterDo = new Selection(mNode);
		}

		public override void Undo()
		{
			LinkView linkView = Operation.Originator as LinkView;
            MimicLinkBrowser window = linkView.MimicLinkBrowser;
			
            // The node is taken out of its new place before being reinserted at the kept index.
            // Example: a node moved from index 2 to after index 5 is removed and put back at index
            // 2, which restores the earlier order.
            mNode.Remove();
			linkView.Nodes.Insert(mInsertIndex, mNode);

			Operation.SelectionAfterUndo = new Selection(mNode);
		}
	}
}
