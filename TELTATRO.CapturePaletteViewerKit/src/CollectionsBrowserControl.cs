/*
 * Shows palette collection files in a table on the left and the selected collection's shapes in a
 * PaletteView on the right. LoadCollections fills the table from three sources: .capal files in
 * the resources gallery folder, factory palettes and user palettes. It then restores the selection
 * saved in a registry section keyed by ShapeType and loads that collection. Later selection
 * changes call LoadCollection, which opens the row's URL in the palette view and saves it as the
 * new selection.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.MoviePlayerKit;

using TELTATRO.CaptureEditorApi;

namespace TELTATRO.CapturePaletteViewerKit
{
	public class CollectionsBrowserControl : CustomControlBase
	{


		private CustomSplitContainer mSplitter;
		private CustomDataGridView mFolderTable;
		private PaletteView mPaletteView;
        /// <summary>
        /// True only while LoadCollections runs, so selection changes caused by adding rows or
        /// restoring the saved row do not each trigger a load; the collection is loaded once at the
        /// end instead.
        /// </summary>
        private bool mInLoading;
        /// <summary>
        /// Picks the registry subsection and is handed to the palette view; it is read during
        /// loading, so set it before calling LoadCollections.
        /// </summary>
        private string mShapeType;


        public CustomDataGridView FolderTable
        {
            get
            {
                return this.mFolderTable;
            }
        }
        public PaletteView PaletteView
        {
            get
            {
                return this.mPaletteView;
            }
        }
        public Shape SelectedShape
        {
            get
            {
                return this.mPaletteView.SelectedShape;
            }
        }
        public String ShapeType
        {
            get
            {
                return this.mShapeType;
            }
            set
            {
                this.mShapeType = value;
            }
        }

		public CollectionsBrowserControl()
		{
			this.SuspendLayout();

			this.mSplitter = new CustomSplitContainer();
			this.mSplitter.Dock = DockStyle.Fill;
			this.Controls.Add(this.mSplitter);

			this.mFolderTable = new CustomDataGridView();
			this.mFolderTable.Dock = DockStyle.Fill;
			this.mSplitter.Panel1.Controls.Add(this.mFolderTable);

            // FOLDER TABLE

			this.mFolderTable.AllowUserToDeleteRows = false;
			this.mFolderTable.AllowUserToResizeColumns = false;
			this.mFolderTable.AllowUserToAddRows = false;
			this.mFolderTable.AllowUserToResizeRows = false;
			this.mFolderTable.BorderStyle = BorderStyle.Fixed3D;
			this.mFolderTable.MultiSelect = false;
			this.mFolderTable.RowHeadersVisible = false;
			this.mFolderTable.BackgroundColor = Color.White;
			// Grid lines are drawn in the background colour, which hides them.
			this.mFolderTable.GridColor = this.mFolderTable.BackgroundColor;
			this.mFolderTable.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.mFolderTable.SelectionChanged += new EventHandler(mFolderTable_SelectionChanged);

			DataGridViewTextBoxColumn fileColumn = new DataGridViewTextBoxColumn();
			fileColumn.Name = "File";
			fileColumn.HeaderText = "Collection";
			fileColumn.ReadOnly = true;
			fileColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			this.mFolderTable.Columns.Add(fileColumn);

			// This column takes the remaining width, so the Collection column can size to its
			// content while the rows still span the panel.
			DataGridViewTextBoxColumn fillerColumn = new DataGridViewTextBoxColumn();
			fillerColumn.Name = "Filler";
			fillerColumn.HeaderText = "";
			fillerColumn.ReadOnly = true;
			fillerColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			this.mFolderTable.Columns.Add(fillerColumn);

			// PALETTE

			this.mPaletteView = new PaletteView();
			this.mPaletteView.Dock = DockStyle.Fill;
			this.mPaletteView.PaletteEmptyMessage = "(collection is empty)";
			this.mPaletteView.PaletteOnErrorMessage = "(collection failed to load)";
			this.mPaletteView.NothingLoadedMessage = "(no collection is selected)";
			this.mPaletteView.ScaleToSize = new Size(0, 40);
            this.mPaletteView.EnableCaptions = true;
			this.mPaletteView.BorderStyle = BorderStyle.FixedSingle;
			this.mPaletteView.SelectMode = true;
			this.mSplitter.Panel2.Controls.Add(this.mPaletteView);

			this.ResumeLayout();
		}

		void mFolderTable_SelectionChanged(object sender, EventArgs e)
		{
			if (this.mInLoading)
				return;

			this.LoadCollection();
		}

		public void LoadCollections()
		{
			mInLoading = true;

			UrlList list = new UrlList();
			IUrl folder = new Url("resources:Gallery/Palettes");
            TELTATRO.CoreKit.FileSystem.Shared.CollectFiles(folder, list, "*.capal", FileTreeOperation.DontRecurseDir);
			foreach (Url url in list)
			{
				int i = this.mFolderTable.Rows.Add();
				DataGridViewRow row = this.mFolderTable.Rows[i];
				row.Cells["File"].Value = url.GetFileName();
				row.Tag = url;
				// Only gallery-folder entries get this tag; LoadCollection checks it to open them
				// read-only, while factory and user palettes stay editable.
				url.Tag = "system";
			}

			foreach (Url url in CapturePaletteInterchange.GetFactoryPalettes())
			{
				int i = this.mFolderTable.Rows.Add();
				DataGridViewRow row = this.mFolderTable.Rows[i];
				row.Cells["File"].Value = url.GetFileName();
				row.Tag = url;
			}
			foreach (Url url in CapturePaletteInterchange.GetUserPalettes())
			{
				int i = this.mFolderTable.Rows.Add();
				DataGridViewRow row = this.mFolderTable.Rows[i];
				row.Cells["File"].Value = url.GetFileName();
				row.Tag = url;
			}

			using (Registry registry = this.GetRegistry())
			{
				// The saved URL is matched against each row's Tag with Url.Equals; if nothing was
				// saved or no row matches, the grid keeps whatever selection it already has.
				String selected = (String)registry.GetString("SelectedFolder", null);
				if (selected != null)
				{
					Url selectedUrl = new Url(selected);
					foreach (DataGridViewRow row in mFolderTable.Rows)
					{
						Url folderUrl = row.Tag as Url;
						if (folderUrl != null && folderUrl.Equals(selectedUrl))
						{
							// Clearing first leaves the matched row as the only entry in
							// SelectedRows, which LoadCollection reads at index 0.
							this.mFolderTable.ClearSelection();
							row.Selected = true;
							break;
						}
					}
				}
				// Called directly because mInLoading made the selection handler return early.
				this.LoadCollection();
			}

			this.mInLoading = false;
        }

		protected TELTATRO.CoreKit.Registry GetRegistry()
		{
			String path = this.mShapeType;
			if (path == null)
				path = "Generic";

			// For example, ShapeType "Line" gives "ShapeCollections/Line" and null gives
			// "ShapeCollections/Generic"; both callers dispose the returned Registry through
			// using.
			return new Registry(Registry.Shared, "ShapeCollections/" + path);
        }

		protected void LoadCollection()
		{
			// With no selected row, the palette view keeps its current content and nothing is
			// saved.
			if (this.mFolderTable.SelectedRows.Count > 0)
			{
				Url url = this.mFolderTable.SelectedRows[0].Tag as Url;
				// The Tag is the Url stored by LoadCollections; a "system" tag on that Url makes
				// the view read-only.
				this.mPaletteView.ReadOnly =
					Value.EqualStringValue(url.Tag, "system");
				this.mPaletteView.ShapeType = mShapeType;
				// ReadOnly and ShapeType are assigned before TryOpen. Its result is not checked,
				// so the URL is saved as the selection even when the collection fails to load.
				this.mPaletteView.TryOpen(url);
				this.mPaletteView.SelectFirstVisible();

				using (Registry registry = this.GetRegistry())
				{
					registry.Set("SelectedFolder", url.ToString());
				}
			}
		}
	}
}
