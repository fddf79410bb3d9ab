/*
 * Undoable change that inserts a fragment of shape nodes into the palette view next to a target
 * node. Do records the current selection for undo, inserts each node through the view's node
 * collection and selects what it inserted; Undo calls Remove on the same nodes.
 */
using System.Collections.Generic;
using TELTATRO.CoreKit;
using TELTATRO.MarkupKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlKit;

namespace TELTATRO.CapturePaletteViewerKit
{
    public class InsertPaletteViewerChange : PaletteViewerChange
    {
        #region Fields

        List<ShapeNode> mFragment;
        ShapeNode mTargetNode;
        InsertWhere mWhere;

        #endregion

        #region Constructor

        public InsertPaletteViewerChange(List<ShapeNode> fragment, ShapeNode target, InsertWhere where)
        {
            mFragment = fragment;
            mTargetNode = target;
            mWhere = where;
        }

        #endregion

        #region Methods

        public override void Do()
        {
            PaletteView paletteView = PaletteView;

            Operation.SelectionAfterUndo = paletteView.Selection.Duplicate();

            foreach (ShapeNode node in mFragment)
            {
                paletteView.Nodes.Insert(mTargetNode, mWhere, node);
                // Overwritten on every pass, so after Do the selection is the fragment's last
                // node; an empty fragment leaves it unset.
                Operation.SelectionAfterDo = new Selection(node);
            }
        }

        public override void Undo()
        {
            foreach (ShapeNode node in mFragment)
            {
                node.Remove();
            }
        }
        #endregion
    }
}
