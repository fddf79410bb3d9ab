/*
 * Lists the image files of a texture folder in a grid with a drag handle, a preview and a name. It
 * expects to sit directly inside a TextureView, which it reaches through Parent. Open scans the
 * folder for files with known image extensions. For each file it builds a FillStyle from the
 * folder-relative and full URL, keeps it in the row's Tag and shows a fixed-size preview. A
 * missing folder or a folder with no images gets a note instead. Dragging from the handle column
 * selects that row alone and copies the view's selection to the shared dragboard as a copy drag.
 * Gaining focus makes this view the current one for texture interchange.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.ControlsKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;


namespace TELTATRO.GradientEditorKit {
	#region TextureViewDataGridView
	public class TextureViewDataGridView : CustomDataGridView {
		public new TextureView TextureView {
			// A direct cast of Parent, so it throws if the grid is placed in anything other than a
			// TextureView.
			get { return (TextureView) Parent; }
		}
		
		public TextureViewDataGridView () {
			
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
				this.TextureView.CopyTo (Pasteboard.SharedDragboard);
				DoDragDrop (Pasteboard.SharedDragboard.DataObject, DragDropEffects.Copy);
			} catch (Exception) {
				mDragging = false;
				throw;
			}
		}

		protected override void OnCellDoubleClick (DataGridViewCellEventArgs e)
		{
			// Unlike the palette grid, double-clicking here starts no properties command.
			base.OnCellDoubleClick (e);
		}

		protected override void OnGotFocus (EventArgs e)
		{
			base.OnGotFocus (e);
			TexturePaletteInterchange.CurrentTextureView = this.TextureView;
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
		public void Open (IUrl folder) {
			this.BeginLoad ();
			this.Rows.Clear ();

			// The preview mode is read once, so every row in this load uses the same shape.
			PreviewShapeType previewMode = this.TextureView.PreviewMode;

			// A folder that does not exist gets the missing-palette note and no scan. An existing
			// folder with no images gets the empty note.
			if (!folder.DoesDirectoryExist ())
				SetEmptyNote (this.TextureView.PaletteMissingMessage);
				
			else {
				ResetEmptyNote ();
				
				// The known image extensions are joined with semicolons, then turned into a
				// pattern list. Only files are collected, not folders.
				UrlList imageFiles = FileSystem.Shared.CollectFiles (
				folder, Url.ExtensionListToPatternList (Url.KnownImageFileExtensions.Save (";")), FileTreeOperation.FilesOnly);

				// Every preview is 100 by 50, which fits the Preview column's 100-pixel width.
				Size previewSize = new Size (100, 50);
				foreach (IUrl media in imageFiles) {
					DataGridViewRow newRow = this.Rows [this.Rows.Add ()];
					// The relative URL is computed against the folder taken as a folder, and the
					// FillStyle keeps both it and the full media URL.
					IUrl relative = media.ToRelative (folder.ToFolder ());
					FillStyle tile = new FillStyle (relative, media);
					newRow.Tag = tile;
					
					newRow.Cells ["DragSource"].Value = ExternalImageManager.Shared.GetImage (new Url ("resources:\\Images\\GradientEditor\\DragSource.bmp"));
					newRow.Cells ["DragSource"].Style.SelectionBackColor = Color.White;
					newRow.Cells ["Preview"].Value = ExternalImageManager.Shared.GetTexturePreview (media, previewSize, previewMode);
					newRow.Cells ["Name"].Value = media.Name;
					// Every row is the same height: 50 plus 20 gives 70 pixels.
					newRow.Height = previewSize.Height + 20;
				}
				if (imageFiles.Count == 0)
					SetEmptyNote (this.TextureView.PaletteEmptyMessage);
			}

			this.EndLoad ();
		}
		#endregion
	}
	#endregion
}
