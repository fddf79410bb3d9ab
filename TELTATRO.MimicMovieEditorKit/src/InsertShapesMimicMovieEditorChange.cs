/*
 * Inserts a list of shapes next to or inside a target shape as an undoable change. It edits the
 * frame's XML and, when that frame is the one shown in the pane, the pane's live shape collection
 * too. Do records the frame and the target XML on its first run, so a redo reuses them. Undo
 * detaches each shape's XML again.
 */
using System.Collections.Generic;
using System.Xml;
using TELTATRO.MimicProjectKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicMovieEditorKit {
///<summary>
///</summary>
public class InsertShapesMimicMovieEditorChange : MimicMovieEditorChange {
    /// <summary>
    /// Shapes to insert; Do moves their XmlSource nodes into the document and Undo detaches them.
    /// </summary>
    readonly List<Shape> mFragment;
    readonly Shape mTargetNode;
    MimicFrameFile mFrame;
    XmlNode mTargetXml;
    InsertWhere mWhere;

    ///<summary>
    ///</summary>
    public InsertShapesMimicMovieEditorChange(List<Shape> fragment, Shape target, InsertWhere where) {
        mFragment = fragment;
        mTargetNode = target;
        mWhere = where;
    }

    ///<summary>
    ///</summary>
    public override void Do() {
        var pane = (MimicMovieEditorPaneView)Operation.Originator;
        MimicFrameFile currentFrame = pane.Movie.CurrentFrameElement;

        // Only the first Do captures the frame and the target XML, so a redo after a frame switch
        // still edits the original frame's XML.
        if ( mFrame == null ) {
            mFrame = currentFrame;
            // With no target shape, the shapes go in as children of the pane's shape root XML,
            // whatever mode was passed.
            if ( mTargetNode == null ) {
                mTargetXml = pane.Shapes.XmlSource;
                mWhere = InsertWhere.AsChildAfterTarget;
            }
            else {
                mTargetXml = mTargetNode.XmlSource;
            }
        }

        // Taken before inserting, so Undo brings back the selection the user had.
        Operation.SelectionAfterUndo = pane.Selection.Duplicate();

        bool infusionDone = false;
        foreach ( Shape shape in mFragment ) {
            XmlNodeWrapper.Insert( mTargetXml, mWhere, shape.XmlSource );
            Shape toInsert = shape;
            // The live collection is touched only when the recorded frame is the one shown;
            // otherwise only the XML changes.
            if ( mFrame == currentFrame ) {
                // A shape disposed by an earlier Undo is rebuilt from its XML before it goes back
                // into the pane.
                toInsert = shape.Disposed ? Shape.CreateShape( shape.XmlSource ) : shape;
                infusionDone = pane.Shapes.TryInsert( mTargetNode, mWhere, toInsert );
            }
            if ( infusionDone ) {
                Operation.SelectionAfterDo = new Selection( toInsert );
            }
        }

        // If the final TryInsert failed or the frame is not shown, the selection stays as it was.
        if ( !infusionDone ) {
            Operation.SelectionAfterDo = pane.Selection.Duplicate();
        }

        if ( mFrame == currentFrame ) {
            pane.OnShapeCollectionChanged( this );
        }
    }

    ///<summary>
    ///</summary>
    public override void Undo() {
        var pane = (MimicMovieEditorPaneView)Operation.Originator;
        MimicFrameFile currentFrame = pane.Movie.CurrentFrameElement;

        foreach ( Shape parent in mFragment ) {
            XmlNode copy = parent.XmlSource;
            if ( mFrame == currentFrame ) {
                pane.Shapes.Remove( parent.XmlSource );
            }
            // The XML node is detached in every case, whether or not the frame is shown.
            copy.ParentNode.RemoveChild( copy );
        }

        pane.OnShapeCollectionChanged( this );
    }
}

} // namespace
