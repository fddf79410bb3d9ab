/*
 * Undoable edit that moves a shape and its XML node to a spot relative to a target shape. Do
 * records where both sat, detaches them and inserts each beside the target with the same
 * InsertWhere, so the XML and the shape list stay in step. Undo puts both back at the recorded
 * indices, so it relies on Do having run first.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

using TELTATRO.XmlKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlFormatKit;
using TELTATRO.XmlTextApi;
using TELTATRO.XmlConditionsKit;
using TELTATRO.GradientEditorKit;
using TELTATRO.SpellCheckKit;
using TELTATRO.ImageViewerKit;
using TELTATRO.ControlsKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.AppKit;
using TELTATRO.CaptureControllerKit;
using TELTATRO.CapturePaletteViewerKit;
using TELTATRO.CaptureEditorApi;

namespace TELTATRO.CaptureEditorKit
{
  public class MoveCaptureEditorChange : CaptureEditorChange
  {
    #region Fields

    private Shape mNode;
    private Shape mTargetNode;
    private InsertWhere mWhere;
    private int mInsertIndex;
    private int mInsertSourceIndex;

    #endregion

    #region Constructors

    public MoveCaptureEditorChange( Shape src, Shape target, InsertWhere @where )
    {
      mNode = src;
      mTargetNode = target;
      mWhere = @where;
    }

    #endregion

    #region Methods

    public override void Do()
    {
      CaptureEditorPaneView view = this.Operation.Originator as CaptureEditorPaneView;
      CaptureEditor editor = view.CaptureEditor;
      XmlNode parent = mNode.XmlSource;
      // The XML node's position is read before it is removed. Undo reinserts the node under
      // view.Shapes.XmlSource at this index.
      mInsertSourceIndex = XmlNodeWrapper.GetChildIndex( parent );
      parent.ParentNode.RemoveChild( parent );
      // Read before view.Shapes.Remove, so Undo can restore the shape's old list position.
      mInsertIndex = mNode.ChildIndex;
      view.Shapes.Remove( mNode );

      XmlNode newParent = mTargetNode.XmlSource;
      XmlNodeWrapper.Insert( newParent, mWhere, parent );
      view.Shapes.Insert( mTargetNode, mWhere, mNode );
      Operation.SelectionAfterDo = new Selection( mNode );
    }

    public override void Undo()
    {
      CaptureEditorPaneView view = this.Operation.Originator as CaptureEditorPaneView;
      CaptureEditor editor = view.CaptureEditor;

      // The shape is first detached from where Do put it. Then both the list entry and the XML
      // node go back to their recorded spots.
      mNode.Remove();
      view.Shapes.Insert( mInsertIndex, mNode );
      mNode.XmlSource.ParentNode.RemoveChild( mNode.XmlSource );
      // The XML node is reinserted under the layer's Shapes element at its saved index.
      XmlNodeWrapper.InsertChildAt( view.Shapes.XmlSource, mInsertSourceIndex, mNode.XmlSource );
      Operation.SelectionAfterUndo = new Selection( mNode );
    }

    #endregion
  }
}
