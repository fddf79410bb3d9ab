/*
 * Removes one timeline node as an undoable change, recording its child index so Undo can reinsert
 * it at the same place and select it again.
 */
using System.Collections.Generic;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using System.Windows.Forms;

namespace TELTATRO.MimicTimeLineKit
{
    public class RemoveMimicTimeLineEditorChange : MimicTimeLineEditorChange
    {
        TimeLineNode mNode;
        int mInsertIndex;

        public RemoveMimicTimeLineEditorChange(TimeLineNode src)
        {
	        mNode = src;
        }
        public override void Do()
        {
	        TimeLineView    v = TimeLineView;

	        // The selection after removal goes to the following node, or to the preceding one when
	        // the node was last, or becomes empty when it was the only node.
	        TimeLineNode prev = mNode.NextNode;
	        if (prev == null)
		        prev = mNode.PrevNode;

            mInsertIndex = mNode.ChildIndex;
            mNode.Remove();

	        if (prev != null)
		        Operation.SelectionAfterDo = new Selection(prev);
	        else
		        Operation.SelectionAfterDo = new Selection();
        }

        public override void Undo()
        {
	        TimeLineView v = Operation.Originator as TimeLineView;
	        MimicTimeLineEditor e = v.MimicTimeLineEditor;

            // The node goes back at the index it held before Do removed it.
            v.ShapeNodes.Insert(mInsertIndex, mNode);

	        Operation.SelectionAfterUndo = new Selection(mNode);
        }
    }
}
