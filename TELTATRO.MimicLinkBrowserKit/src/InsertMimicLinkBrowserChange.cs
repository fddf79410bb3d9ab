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

	/// <summary>
	/// Undoable insertion of frame nodes next to a target; Undo removes the inserted nodes.
	/// </summary>
	public class InsertMimicLinkBrowserChange : MimicLinkBrowserChange
	{
        private Generic.List<FrameNode> mFragment;
        private FrameNode mTargetNode;
        private XmlKit.InsertWhere mWhere;

        public InsertMimicLinkBrowserChange(Generic.List<FrameNode> fragment,
            FrameNode target, XmlKit.InsertWhere where)
        {
            mFragment = fragment;
            mTargetNode = target;
            mWhere = where;
        }

        public override void Do()
        {
            LinkView linkView = LinkView;

            // The selection is copied before the insert so undo restores it unchanged.
            Operation.SelectionAfterUndo = linkView.Selection.Duplicate();

            // The fragment goes in at the target in its own order. Each pass overwrites the
            // previous value, so only the last node in the fragment ends up selected.
            FrameNode target = mTargetNode;
            XmlKit.InsertWhere where = mWhere;
            foreach (FrameNode node in mFragment)
            {
                linkView.Nodes.Insert(target, where, node);
                target = node;
                where = XmlKit.InsertWhere.After;
                Operation.SelectionAfterDo = new Selection(node);
            }
		}

        public override void Undo()
        {
            foreach (FrameNode node in mFragment)
            {
                node.Remove();
            }
        }
	}
}
