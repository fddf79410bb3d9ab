/*
 * Implements removing a gradient entry from the palette file as an undoable change, recording its
 * position in Do so that Undo puts it back in the same slot.
 */
using System;
using System.Collections.Generic;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;

namespace TELTATRO.GradientEditorKit
{
    public class RemoveGradientPaletteChange : PaletteChange
    {
        PaletteFileEntry mNode;
        int mInsertIndex;

        public RemoveGradientPaletteChange(PaletteFileEntry node)
        {
            mNode = node;
        }

        public override void Do()
        {
            var view = this.PaletteView;

            // The index must be read before removal; if Undo runs without a prior Do, it inserts
            // at the default index 0.
            mInsertIndex = view.PaletteFile.IndexOf(mNode);
            view.PaletteFile.Remove(mNode);

            // The removed entry is still named as the selection after Do.
            Operation.SelectionAfterDo = mNode;
        }

        public override void Undo()
        {
            var view = this.PaletteView;

            view.PaletteFile.Insert(mInsertIndex, mNode);
        }
    }
}
