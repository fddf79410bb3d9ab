/*
 * Removes one XML node and its shape from the capture editor view as an undoable change. Do
 * records where both the node and the shape sat, then detaches the node from its parent and the
 * shape from its list. It then picks a nearby selectable shape to select and notifies the pane
 * view. Undo builds a fresh shape from the kept node and puts the shape and the node back at the
 * recorded indexes.
 */
using System.Windows.Forms;
using System.Xml;

using TELTATRO;
using TELTATRO.CaptureEditorKit.XmlFormat;
using TELTATRO.AppKit;
using TELTATRO.XmlKit;
using TELTATRO.MoviePlayerKit;

namespace TELTATRO.CaptureEditorKit
{
    //--------------------------------------------------------------------------
    /// <summary>
    /// Undo-Redoable remove of an XmlNode in a source or view.
    /// </summary>
    public class RemoveCaptureEditorChange : CaptureEditorChange
    {
        //----------------------------------------------------------------------
        #region Fields
        //----------------------------------------------------------------------
        private readonly XmlNode mNode;
        /// <summary>
        /// Holds the shape's position among its siblings before removal; Undo uses it to reinsert
        /// into cepv.Shapes.
        /// </summary>
        private int mInsertIndex;
        /// <summary>
        /// Holds the node's index among its XML parent's children, taken before removal.
        /// </summary>
        private int mInsertSourceIndex;
        //----------------------------------------------------------------------
        #endregion
        //----------------------------------------------------------------------
        #region Public methods
        //----------------------------------------------------------------------
        /// <summary>
        /// Initialize a new RemoveCaptureEditorChange instance.
        /// </summary>
        /// <param name="src">The source node to be removed.</param>
        public RemoveCaptureEditorChange(XmlNode src)
        {
            mNode = src;
        }
        //----------------------------------------------------------------------
        /// <summary>
        /// Override of Do.
        /// Called by Operation.Do.
        /// Remove the Shape of the source node.
        /// </summary>
        public override void Do()
        {
            CaptureEditorPaneView cepv = CaptureEditorPaneView;
            Shape curShape = cepv.Shapes.FindSource(mNode);
            // The source index is read here, before RemoveChild detaches the node from its parent.
            mInsertSourceIndex = XmlNodeWrapper.GetChildIndex(mNode);
            //  remove from source
            mNode.ParentNode.RemoveChild(mNode);
            //  remove from pane
            Shape newSelection = curShape.NextNode;
            // The search runs forward for the next selectable sibling, then backward from the
            // previous one if none is found. For siblings A (selectable), B (removed) and C (not
            // selectable), the forward pass ends at null and the backward pass picks A. It must
            // run before curShape.Remove, since it walks from curShape's neighbours.
            while (newSelection != null && !newSelection.IsSelectable)
            {
                newSelection = newSelection.NextNode;
            }
            if (newSelection == null)
            {
                newSelection = curShape.PrevNode;
            }
            // When the forward pass already found a shape, that shape is selectable, so this loop
            // does nothing.
            while (newSelection != null && !newSelection.IsSelectable)
            {
                newSelection = newSelection.PrevNode;
            }
            mInsertIndex = curShape.ChildIndex;
            curShape.Remove();

            //  inform parent
            if (newSelection != null)
            {
                Operation.SelectionAfterDo = new Selection(newSelection);
            }
            else
            {
                Operation.SelectionAfterDo = new Selection();
            }
            cepv.OnShapeCollectionChanged(this);
        }
        //----------------------------------------------------------------------
        /// <summary>
        /// Override of Undo.
        /// Called by Operation.Undo.
        /// Reinsert the removed Shape.
        /// </summary>
        public override void Undo()
        {
            CaptureEditorPaneView cepv = CaptureEditorPaneView;
            // added in paneView
            Shape shape = Shape.CreateShape(mNode);
            cepv.Shapes.Insert(mInsertIndex, shape);
            XmlNodeWrapper.InsertChildAt(cepv.Shapes.XmlSource, mInsertSourceIndex, mNode);
            cepv.OnShapeCollectionChanged(this);
            Operation.SelectionAfterUndo = new Selection(shape);
        }
        //----------------------------------------------------------------------
        #endregion
        //----------------------------------------------------------------------
    }
}
