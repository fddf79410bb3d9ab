using System.Collections.Generic;
using System.Windows.Forms;
 
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.AppKit;

using TELTATRO.CaptureEditorApi;
using TELTATRO.CaptureEditorApi.Ids;

namespace TELTATRO.CapturePaletteViewerKit
{
	///	<summary>
	///		The base clas for all
	///		<see cref="Change"/>s that apply
	///		to a <see cref="PaletteView"/>.
	///	</summary>
	/// 
	public class PaletteViewerChange : Change
	{
		/// <value>
		///   Gets the <see cref="PaletteView"/> associated with this
		///   <see cref="PaletteViewerChange"/>, which is the 
		///   <see cref="Change.Operation"/>'s 
		///   <see cref="ChangeSet.Originator"/> if that is is indeed 
		///   the <see cref="PaletteView"/> that created the <see cref="ChangeSet"/>, 
		///   <see langword="null"/> otherwise. 
		/// </value>
		///
		public	PaletteView		PaletteView
		{
			get { return Operation.Originator as PaletteView; }
		}
	}

	public class RemovePaletteViewerChange : PaletteViewerChange
	{
		public RemovePaletteViewerChange(ShapeNode src)
		{
			mNode = src;
		}

		public override void Do()
		{
			// Picks the replacement selection before removing the node, since its siblings are no
			// longer reachable once it is detached.
			PaletteView		gv = this.PaletteView;

			//
			//	Select sibiling after remove
			//	
			ShapeNode		newOne = mNode.NextNode;
			if (newOne == null)
				newOne = mNode.PrevNode;

			// Stores the position so that Undo puts the node back in the same place. Undoes have
			// to run in reverse order for the stored indexes to stay valid.
			mInsertIndex = mNode.ChildIndex;

			mNode.Remove();

			if (newOne != null) {
				// Set the selection after do
				Operation.SelectionAfterDo	= new Selection(newOne);
			} else {
				// When the removed node was the only one, the selection is left empty.
				Operation.SelectionAfterDo = new Selection();
			}


		}

		public override void Undo()
		{
			PaletteView			gv = Operation.Originator as PaletteView;
			PaletteViewer		dp = gv.PaletteViewer;

			// Undo relies on the originator being a PaletteView; any other originator makes gv
			// null and this call throws.
			gv.Nodes.Insert(mInsertIndex, mNode);

			// Set the selection after undo
			Operation.SelectionAfterUndo = new Selection(mNode);
		}

		private	ShapeNode		mNode;
		private	int mInsertIndex;
	}
}
