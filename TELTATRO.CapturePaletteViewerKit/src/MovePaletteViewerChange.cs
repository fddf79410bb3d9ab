/*
 * Records moving one palette node before or after a target node as an undoable change. Do removes
 * the node and reinserts it beside the target. Undo puts it back at its old index. Each step then
 * selects the moved node.
 */
using System.Windows.Forms;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.AppKit.Help;
using TELTATRO.XmlKit;

using CAPService = TELTATRO.MoviePlayerKit.Services;
			
namespace TELTATRO.CapturePaletteViewerKit
{		
	public class MovePaletteViewerChange : PaletteViewerChange
	{
		#region Fields

		private ShapeNode		mNode;
		private ShapeNode		mTargetNode;
		private InsertWhere		mWhere;
		private int				mInsertIndex;
		#endregion
		#region Ctor

		public MovePaletteViewerChange(ShapeNode src, ShapeNode target, InsertWhere where)
		{
			mNode = src;
			mTargetNode = target;
			mWhere = where;
		}
		
		#endregion
		#region Methods

		public override void Do()
		{
			PaletteView view = PaletteView;
			
			// This is the position before removal. Undo reads it, so Do must run first.
			mInsertIndex = mNode.ChildIndex;
			view.Nodes.Remove(mNode);
			view.Nodes.Insert(mTargetNode, mWhere, mNode);
			
			Operation.SelectionAfterDo = new Selection(mNode);
		}
		
		public override void Undo()
		{
			PaletteView view = Operation.Originator as PaletteView;
			mNode.Remove();
			// Removing and then inserting at the saved index restores the old order exactly,
			// because the list is back to the size it had when the index was taken.
			view.Nodes.Insert(mInsertIndex, mNode);
			Operation.SelectionAfterUndo = new Selection(mNode);
		}
		
		#endregion
	}
}
