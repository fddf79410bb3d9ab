namespace TELTATRO.CaptureEditorKit
{
	using MoviePlayerKit;
	using System.Xml;

	/// <summary>
	/// Removes a layer (a ShapeCollection and its Shapes element); undo puts both back where they
	/// were and makes the layer current again.
	/// </summary>
	public class RemoveLayerCaptureEditorChange : CaptureEditorChange
	{
		private ShapeCollection mLayer;
		private int mIndex;
		private XmlNode mParent;
		private XmlNode mNextSibling;

		public RemoveLayerCaptureEditorChange(ShapeCollection layer)
		{
			mLayer = layer;
		}

		public override void Do()
		{
			CaptureEditorPaneView view = this.CaptureEditorPaneView;
			this.Operation.SelectionAfterUndo = mLayer;

			XmlNode node = mLayer.XmlSource;
			mParent = node.ParentNode;
			mNextSibling = node.NextSibling;
			mParent.RemoveChild(node);
			mIndex = view.Collections.IndexOf(mLayer);
			view.Collections.Remove(mLayer);

			// The layer now current takes the selection (an empty one in it).
			this.Operation.SelectionAfterDo = view.Collections.CurrentShapes;
			view.OnShapeCollectionChanged(this);
		}

		public override void Undo()
		{
			CaptureEditorPaneView view = this.CaptureEditorPaneView;
			mParent.InsertBefore(mLayer.XmlSource, mNextSibling);
			view.Collections.Insert(mIndex, mLayer);
			view.Collections.CurrentShapes = mLayer;
			view.OnShapeCollectionChanged(this);
		}
	}
}
