/*
 * Shows the gradients of a palette in a grid with a narrow drag handle, a preview image, a name
 * and a comment. It expects to sit directly inside a PaletteView, which it reaches through Parent.
 * Open fills the rows from a PaletteFile and keeps each PaletteFileEntry in its row's Tag. When
 * the view reports an error, the palette is empty, or nothing is loaded, it shows a note instead.
 * Pressing the mouse on the handle selects just that row, copies the view's selection to the
 * shared dragboard and starts a copy drag. Double-clicking asks the view to edit properties.
 * Gaining focus makes this view the current one for gradient interchange.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.ControlsKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;


namespace TELTATRO.GradientEditorKit {
	#region PaletteViewDataGridView
	public class PaletteViewDataGridView : CustomDataGridView {
		public new PaletteView PaletteView {
			// A direct cast of Parent, so it throws if the grid is placed in anything other than a
			// PaletteView.
			get { return (PaletteView) Parent; }
		}
		
		public PaletteViewDataGridView () {
			
			this.SetupStandardList ();
			this.Dock = DockStyle.Fill;
			this.HandleClipboardCommands = false;

			DataGridViewImageColumn column = new DataGridViewImageColumn ();
			column.HeaderText = "";
			column.Name = "DragSource";
			column.Width = 12;
			this.Columns.Add (column);

			DataGridViewImageColumn previewColumn = new DataGridViewImageColumn ();
			previewColumn.HeaderText = "Preview";
			previewColumn.Name = "Preview";
			previewColumn.Width = 100;
			this.Columns.Add (previewColumn);

			this.AddStandardTextColumn ("Name", "Name");
			this.AddStandardTextColumn ("Comment", "Comment");

			this.AddFillerColumn ();
		}

		protected override void Dispose (bool disposing) {
			base.Dispose (disposing);
		}
		
		#region Eventing
		/// <summary>
		/// Set when a drag starts from the handle column, and reset only if starting the drag
		/// throws.
		/// </summary>
		private bool mDragging;

		protected override void OnCellMouseDown (DataGridViewCellMouseEventArgs e)
		{
			// Clicks outside the handle column, and clicks on the header row (index below 0), keep
			// normal grid behaviour.
			if (e.ColumnIndex != this.Columns ["DragSource"].Index || e.RowIndex < 0) {
				base.OnCellMouseDown (e);
				return;
			}
			
			try {
				mDragging = true;
				// The clicked row becomes the only selection, and the grid repaints before the
				// copy, so the drag carries exactly that row.
				this.ClearSelection ();
				this.Rows [e.RowIndex].Selected = true;
				this.Update ();
				this.PaletteView.CopyTo (Pasteboard.SharedDragboard);
				DoDragDrop (Pasteboard.SharedDragboard.DataObject, DragDropEffects.Copy);
			} catch (Exception) {
				mDragging = false;
				throw;
			}
		}

		protected override void OnCellDoubleClick (DataGridViewCellEventArgs e)
		{
			base.OnCellDoubleClick (e);
			// The view is passed as both target and source of the properties command.
			CommandRouter.TryInvoke (this.PaletteView, this.PaletteView, new EditPropertiesCommand ());
		}

		protected override void OnGotFocus (EventArgs e)
		{
			base.OnGotFocus (e);
			GradientPaletteInterchange.CurrentPaletteView = this.PaletteView;
		}

		protected override void OnDragDrop (DragEventArgs e)
		{
			base.OnDragDrop (e);
		}

		protected override void OnDragEnter (DragEventArgs e)
		{
			base.OnDragEnter (e);
		}

		protected override void OnDragLeave (EventArgs e)
		{
			base.OnDragLeave (e);
		}
	
		protected override void OnDragOver (DragEventArgs e)
		{
			// The effect is reset to None before the base handler runs, so the grid offers no drop
			// unless the base sets another effect.
			e.Effect = DragDropEffects.None;
			base.OnDragOver (e);
		
		}

		protected override void OnGiveFeedback (GiveFeedbackEventArgs e)
		{
			base.OnGiveFeedback (e);
		}
		#endregion
		#region Public
		public void Open (PaletteFile doc) {
			// Row building sits between BeginLoad and EndLoad, and every call rebuilds all rows
			// from scratch.
			this.BeginLoad ();
			this.Rows.Clear ();

			// An error message takes priority: the file is not listed even when it is non-null. A
			// null file without an error gets the nothing-loaded note.
			if (this.PaletteView.PaletteErrorMessage != null) {
				SetEmptyNote (this.PaletteView.PaletteErrorMessage);
				
			} else if (doc != null) {
				ResetEmptyNote ();
				
				foreach (PaletteFileEntry gradient in doc.Gradients) {

					// Each entry is cleared before its preview is taken in the view's current
					// PreviewMode.
					gradient.Clear ();
					
					DataGridViewRow row = this.Rows [this.Rows.Add ()];
					row.Tag = gradient;
					
					row.Cells ["DragSource"].Value = ExternalImageManager.Shared.GetImage (new Url ("resources:\\Images\\GradientEditor\\DragSource.bmp"));
					row.Cells ["DragSource"].Style.SelectionBackColor = Color.White;
					row.Cells ["Preview"].Value = gradient.GetPreview (this.PaletteView.PreviewMode);
					row.Cells ["Name"].Value = gradient.Name;
					row.Cells ["Comment"].Value = gradient.Comment;
					// A row is 20 pixels taller than its preview; a 50-pixel preview gives a
					// 70-pixel row.
					row.Height = gradient.Preview.Height + 20;
				}
				// ResetEmptyNote has already run, so a palette with no gradients switches to the
				// empty-palette note.
				if (doc.Gradients.Count == 0)
					SetEmptyNote (this.PaletteView.PaletteEmptyMessage);

			} else
				SetEmptyNote (this.PaletteView.NothingLoadedMessage);

			this.EndLoad ();
		}
		#endregion
	}
	#endregion
}
