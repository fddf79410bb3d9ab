using System.Collections.Generic;
using TELTATRO.AppKit;
using TELTATRO.XmlKit;
using TELTATRO.CoreKit;
using System.Windows.Forms;
using TELTATRO.MimicProjectKit;
using TELTATRO.MoviePlayerKit;

namespace TELTATRO.MimicTimeLineKit
{
    /// <summary>
    /// Undoable insertion of a list of nodes near a target node.
    /// </summary>
    public class InsertMimicTimeLineEditorChange : MimicTimeLineEditorChange
    {
        List<TimeLineNode> mFragment;
        TimeLineNode mTargetNode;
        InsertWhere mWhere;

        public InsertMimicTimeLineEditorChange(List<TimeLineNode> fragment, 
											   TimeLineNode target, 
											   InsertWhere where)
        {
            mFragment = fragment;
            mTargetNode = target;
            mWhere = where;
        }

        public override void Do()
        {
	        TimeLineView    v = TimeLineView;

	        // The selection is copied before the change so Undo restores it even if the live
	        // selection changes later.
	        Operation.SelectionAfterUndo = v.Selection.Duplicate();

            TimeLineNode target = mTargetNode;
            InsertWhere where = mWhere;
            foreach (TimeLineNode n in mFragment)
            {
		        // The fragment goes in at the target in its own order. Each pass overwrites the
		        // previous selection, so only the last node of the fragment ends up selected.
		        v.ShapeNodes.Insert(target, where, n);
		        target = n;
		        where = InsertWhere.After;
		        Operation.SelectionAfterDo = new Selection(n);
            }
        }

        public override void Undo()
        {
	        foreach (TimeLineNode n in mFragment)
	        {
	    	    n.Remove();
            }
        }
    }
}
