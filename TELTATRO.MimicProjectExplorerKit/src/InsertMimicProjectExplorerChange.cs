using System.Collections.Generic;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicProjectExplorerKit
{
    public class InsertMimicProjectExplorerChange : MimicProjectExplorerChange
    {
        private List<MovieNode> mFragment;
        private MovieNode mTargetNode;
        private InsertWhere mWhere;

        public InsertMimicProjectExplorerChange( List<MovieNode> fragment, MovieNode target, InsertWhere where )
        {
            mFragment = fragment;
            mTargetNode = target;
            mWhere = where;
        }

        public override void Do()
        {
            MovieListView view = MovieListView;

            // Keeps a separate copy, so later changes to the view's live selection do not alter
            // what undo restores.
            Operation.SelectionAfterUndo = view.Selection.Duplicate();

            // The fragment goes in at the target in its own order, each node after the one before;
            // after Do only the last node of the fragment is selected.
            MovieNode target = mTargetNode;
            InsertWhere where = mWhere;
            foreach ( MovieNode n in mFragment )
            {
                view.Nodes.Insert( target, where, n );
                target = n;
                where = InsertWhere.After;
                Operation.SelectionAfterDo = new Selection( n );
            }
        }

        public override void Undo()
        {
            // Undo only removes the inserted nodes; the target and position stored in the
            // constructor are not used here.
            foreach ( MovieNode n in mFragment )
            {
                n.Remove();
            }
        }
    }
}
