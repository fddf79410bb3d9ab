/*
 * Moves one timeline node next to a target node as an undoable change. Do records the node's child
 * index, detaches it, reinserts it before or after the target and selects it. Undo detaches it
 * again, puts it back at the recorded index and selects it after undo.
 */
using System.Collections.Generic;
using TELTATRO.XmlKit;
using TELTATRO.CoreKit;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.MimicMovieEditorKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MoviePlayerKit;

namespace TELTATRO.MimicTimeLineKit
{
    public class MoveMimicTimeLineEditorChange : MimicTimeLineEditorChange
    {
        TimeLineNode mNode;
        TimeLineNode mTargetNode;
        InsertWhere mWhere;
        int mInsertIndex;

        public MoveMimicTimeLineEditorChange(TimeLineNode src, 
									          TimeLineNode target, 
									          InsertWhere where)
	    {
	        mNode = src;
	        mTargetNode = target;
	        mWhere = where;
        }

        public override void Do()
        {
	        TimeLineView v = TimeLineView;

            // The collection's Insert throws if the node is still in the list, so it is detached
            // first; its old index is kept for Undo.
            mInsertIndex = mNode.ChildIndex;
            mNode.Remove();
            v.ShapeNodes.Insert(mTargetNode, mWhere, mNode);

	        Operation.SelectionAfterDo = new Selection(mNode);
        }

        public override void Undo()
        {
	        TimeLineView v = Operation.Originator as TimeLineView;
	        MimicTimeLineEditor e = v.MimicTimeLineEditor;

            // Undo depends on Do having run first, because mInsertIndex is only set there; the
            // index counts positions before the node was taken out.
            mNode.Remove();
            v.ShapeNodes.Insert(mInsertIndex, mNode);

	        Operation.SelectionAfterUndo = new Selection(mNode);
        }
    }
}
