/*
 * Undoable change that appends a layer XML node to the view's collection source and builds a shape
 * collection for it at index -1. Undo removes both and disposes the collection.
 */
namespace TELTATRO.CaptureEditorKit
{
	using MoviePlayerKit;
	using System.Collections.Generic;
	using System.Xml;

	public class InsertLayerCaptureEditorChange : CaptureEditorChange
	{
		private XmlNode mLayer;
		private ShapeCollection mNewCollection;

		public InsertLayerCaptureEditorChange(XmlNode node)
		{
			mLayer = node;
		}

		public override void Do()
		{
			CaptureEditorPaneView view = this.CaptureEditorPaneView;
			CaptureEditor editor = view.CaptureEditor;

			// The selection is copied before the insert so that Undo can restore it, and after Do
			// the new layer becomes the selection.
			this.Operation.SelectionAfterUndo = view.Selection.Duplicate();

			view.Collections.XmlSource.AppendChild(mLayer);
			mNewCollection = view.Collections.InsertAt(-1, mLayer);

			this.Operation.SelectionAfterDo = mNewCollection;
			view.OnShapeCollectionChanged(this);
		}

		public override void Undo()
		{
			CaptureEditorPaneView view = this.Operation.Originator as CaptureEditorPaneView;

			// The collection leaves the view before its XML node is detached, and it is disposed
			// and cleared last.
			view.Collections.Remove(mNewCollection);
			mLayer.ParentNode.RemoveChild(mLayer);

			mNewCollection.Dispose();
			mNewCollection = null;

			view.OnShapeCollectionChanged(this);
		}
	}
}
