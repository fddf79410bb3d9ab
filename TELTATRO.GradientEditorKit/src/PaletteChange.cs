/*
 * Gives palette undo steps access to the palette view they act on, and implements inserting a
 * gradient entry as a reversible change; Do adds the entry and marks it for selection, Undo
 * removes that same entry.
 */
using System.Collections.Generic;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;

namespace TELTATRO.GradientEditorKit
{
    public abstract class PaletteChange : Change
    {
        public PaletteViewer PaletteViewer
        {
            // The cast requires the operation's originator to be a PaletteViewer; any other
            // originator throws InvalidCastException.
            get { return (PaletteViewer)Operation.Originator; }
        }

        public PaletteView PaletteView
        {
            get { return this.PaletteViewer.PaletteView; }
        }
    }

    public class InsertGradientPaletteChange : PaletteChange
    {
        /// <summary>
        /// The entry is held by reference, so Do and Undo act on the same instance.
        /// </summary>
        PaletteFileEntry mNode;

        public InsertGradientPaletteChange(PaletteFileEntry node)
        {
            mNode = node;
        }

        public override void Do()
        {
            var view = this.PaletteView;

            // The entry is inserted with index -1, whereas the removal change passes a recorded
            // position.
            view.PaletteFile.Insert(-1, mNode);
            Operation.SelectionAfterDo = mNode;
        }

        public override void Undo()
        {
            var view = this.PaletteView;
            // Removal is by instance, so Undo depends on the entry Do inserted still being in the
            // palette file.
            view.PaletteFile.Remove(mNode);
        }
    }
}
