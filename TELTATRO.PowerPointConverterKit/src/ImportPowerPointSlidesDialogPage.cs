/*
 * Shows the slides of a PowerPoint presentation in a grid with checkboxes so the user can choose
 * which ones to import. When the page is activated, it compares the wizard's source path with the
 * one last loaded. If they differ, it clears the grid and starts a background thread that opens
 * the presentation, exports a bitmap thumbnail per slide to a temporary file, and collects each
 * slide's number, description and bitmap into mSlideList. When the thread finishes, UpdateTable
 * builds the rows from that list and the source path is recorded, so returning to the page with
 * the same source does not reload. Checking any Import cell enables Finish, and validation copies
 * the checked slides, zero-based, into the wizard's IncludeSlides.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;

namespace TELTATRO.PowerPointConverterKit
{
#region Public

	public class ImportPowerPointSlidesDialogPage: Dialog
	{

	#region Private

        /// <summary>
        /// Data for one row, filled by LoadInThread: Index is the slide's own number from
        /// PptSlide.SlideIndex (shown in the "#" column), ThumbnailUrl is the temporary bmp file
        /// and Thumbnail is the bitmap loaded from it. The page owns both the file and the bitmap
        /// and releases them in ClearTempFiles.
        /// </summary>
        private class Slide
        {
            public int Index;
            public string Description;
            public IUrl ThumbnailUrl;
            public Bitmap Thumbnail;
        }

        private System.ComponentModel.IContainer
            components;

        private TELTATRO.AppKit.CustomDataGridView
            mTable;

        private System.Windows.Forms.Button
            mSelectAll,
            mDeselectAll;

        private System.Windows.Forms.CheckBox
            mThumbnailsVisible;

		/// <summary>
		/// The 100x100 values are used only until a load; LoadInThread replaces width and height
		/// with a quarter of the slide size in pixels. The padding is added on both sides of row
		/// height and column width, so a 100-pixel thumbnail gives 100 + 2*6 = 112.
		/// </summary>
		private int
            mThumbnailWidth = 100,
            mThumbnailHeight = 100,
            mThumbnailPadding = 6;

		/// <summary>
		/// Filled by the background thread and read by UpdateTable once the thread finishes. It is
		/// emptied only through ClearTempFiles, so its bitmaps and files are always released before
		/// the list is cleared.
		/// </summary>
		private readonly List<Slide>
			mSlideList = new List<Slide>();

        private TELTATRO.MsPowerPointInteropKit.PptPresentation
            mPresentation;

        /// <summary>
        /// Source path of the slides now in the grid. It is set only when a load finishes, so after
        /// an aborted load the next activation loads again.
        /// </summary>
        private string
            mCurrentSourcePath;

        protected override void Dispose(bool disposing)
        {
            // Only an explicit dispose deletes the thumbnail files and disposes the bitmaps still
            // in mSlideList.
            if (disposing)
            {
                ClearTempFiles();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Drawing.StringFormat rowIndexFormat = new System.Drawing.StringFormat();
            this.mTable = new TELTATRO.AppKit.CustomDataGridView();
            this.mSelectAll = new System.Windows.Forms.Button();
            this.mDeselectAll = new System.Windows.Forms.Button();
            this.mThumbnailsVisible = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.mTable)).BeginInit();
            this.SuspendLayout();
            // 
            // mTable
            // 
            this.mTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.mTable.AutoCommitCheckBoxes = false;
            this.mTable.AutoPatchHeaderCellsWithNonBreakingSpaces = true;
            this.mTable.AutoSaveSettings = true;
            this.mTable.AutoSelectOnRightClick = true;
            this.mTable.BackgroundColor = System.Drawing.Color.White;
            this.mTable.BorderColor = System.Drawing.Color.DarkGray;
            this.mTable.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.mTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.mTable.DisplayRowIndeces = false;
            this.mTable.HandleClipboardCommands = true;
            this.mTable.ListValueColumn = null;
            this.mTable.Location = new System.Drawing.Point(12, 12);
            this.mTable.Name = "mTable";
            this.mTable.RemoveRowsOnDelete = false;
            this.mTable.RemoveSelectedRowsOnDelete = false;
            rowIndexFormat.Alignment = System.Drawing.StringAlignment.Far;
            rowIndexFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
            rowIndexFormat.LineAlignment = System.Drawing.StringAlignment.Center;
            rowIndexFormat.Trimming = System.Drawing.StringTrimming.Character;
            this.mTable.RowIndexFormat = rowIndexFormat;
            this.mTable.RowIndexFormatRightMargin = 5;
            this.mTable.SaveColumnOrder = true;
            this.mTable.Size = new System.Drawing.Size(501, 190);
            this.mTable.SupportsFind = false;
            this.mTable.SupportsReplace = false;
            this.mTable.SyncXml = false;
            this.mTable.SyncXmlChild = "Node";
            this.mTable.SyncXmlFromChildValues = false;
            this.mTable.SyncXmlRoot = "Root";
            this.mTable.TabIndex = 5;
            this.mTable.UpdateSelectedCheckBoxesInBulk = false;
            this.mTable.WithinInit = false;
            // 
            // mSelectAll
            // 
            this.mSelectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mSelectAll.Location = new System.Drawing.Point(12, 208);
            this.mSelectAll.Name = "mSelectAll";
            this.mSelectAll.Size = new System.Drawing.Size(75, 23);
            this.mSelectAll.TabIndex = 6;
            this.mSelectAll.Text = "Select All";
            this.mSelectAll.UseVisualStyleBackColor = true;
            // 
            // mDeselectAll
            // 
            this.mDeselectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mDeselectAll.Location = new System.Drawing.Point(93, 208);
            this.mDeselectAll.Name = "mDeselectAll";
            this.mDeselectAll.Size = new System.Drawing.Size(75, 23);
            this.mDeselectAll.TabIndex = 7;
            this.mDeselectAll.Text = "Deselect All";
            this.mDeselectAll.UseVisualStyleBackColor = true;
            // 
            // mThumbnailsVisible
            // 
            this.mThumbnailsVisible.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mThumbnailsVisible.AutoSize = true;
            this.mThumbnailsVisible.Location = new System.Drawing.Point(194, 212);
            this.mThumbnailsVisible.Name = "mThumbnailsVisible";
            this.mThumbnailsVisible.Size = new System.Drawing.Size(90, 17);
            this.mThumbnailsVisible.TabIndex = 9;
            this.mThumbnailsVisible.Text = "Show Images";
            this.mThumbnailsVisible.UseVisualStyleBackColor = true;
            // 
            // ImportPowerPointSlidesDialogPage
            // 
            this.ClientSize = new System.Drawing.Size(525, 243);
            this.Controls.Add(this.mThumbnailsVisible);
            this.Controls.Add(this.mDeselectAll);
            this.Controls.Add(this.mSelectAll);
            this.Controls.Add(this.mTable);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(533, 270);
            this.Name = "ImportPowerPointSlidesDialogPage";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Slides";
            ((System.ComponentModel.ISupportInitialize)(this.mTable)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        
	#endregion

	#region Public

		public ImportPowerPointSlidesDialogPage() 
            : base()
        {
            InitializeComponent();
        }

		protected override bool OnControlClicked(Control c)
		{
			// Both buttons set the Import cell of every row; clicks on any other control are
			// passed to the base class.
			if (c == mSelectAll)
			{
				mTable.CheckAllRows("Import", true);
				return true;
			}
			else if (c == mDeselectAll)
			{
				mTable.CheckAllRows("Import", false);
				return true;
			}
			return base.OnControlClicked(c);
		}

		protected override void OnDialogActivated(EventArgs e)
		{
			base.OnDialogActivated(e);

			if (PreviewMode)
			{
				return;
			}

            // This is the last page, so Next stays off; the Finish button is driven by
            // mTable_CellValueChanged instead.
            WizardDialog.WizardSubheading = "Select slides to import.";
            WizardDialog.SetNextPage(null);
            WizardDialog.NextButton.Enabled = false;

            // If this is the first time or we've changed the source, reload the slides.

            ImportPowerPointWizardDialog wizard = WizardDialog as ImportPowerPointWizardDialog;

            if (wizard != null)
            {
                // On first activation mCurrentSourcePath is still null, so a load starts whenever
                // the source has a path.
                if (wizard.Args.Source.ToFileSystemPath() != mCurrentSourcePath)
                {
                    // The thumbnail view is switched on for the new load, and these controls stay
                    // disabled until OnBackgroundThreadFinished turns them back on.
                    mThumbnailsVisible.Checked = true;
                    mThumbnailsVisible.Enabled = false;
                    mSelectAll.Enabled = false;
                    mDeselectAll.Enabled = false;

                    // The rows go first: the load disposes the thumbnails that they show.
                    mTable.Rows.Clear();
                    StartItemProgress(mTable, "Loading slides...");
                    StartBackgroundThread();
                }
                else
                {
                    // Same source as the last finished load: the rows and their check states are
                    // kept.
                    mSelectAll.Enabled = true;
                    mDeselectAll.Enabled = true;
                }
            }
		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);

            // Setup the table view.

            mTable.AllowUserToDeleteRows = false;
            mTable.AllowUserToResizeColumns = true;
            mTable.AllowUserToAddRows = false;
            mTable.AllowUserToResizeRows = true;
            mTable.BackgroundColor = Color.White;
            mTable.GridColor = mTable.BackgroundColor;
            mTable.MultiSelect = true;
            mTable.RowHeadersVisible = false;
            mTable.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            mTable.UpdateSelectedCheckBoxesInBulk = true;
                        
            // A read-only column that cannot be resized or sorted.
            DataGridViewTextBoxColumn dummyColumn = mTable.AddStandardTextColumn("Dummy", "", true);
            dummyColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            dummyColumn.Resizable = DataGridViewTriState.False;
            // As narrow as it goes: .NET takes 0 as MinimumWidth, Mono refuses it.
            dummyColumn.Width = dummyColumn.MinimumWidth;

            // The column name "Import" is the key used by CheckAllRows, validation and the cell
            // handlers.
            DataGridViewCheckBoxColumn importCheckBoxColumn = mTable.AddStandardCheckboxColumn("Import", "Import", false);
            importCheckBoxColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            importCheckBoxColumn.Width = 50;

            // Holds the slide number as a string; OnValidateInput parses it back to an integer.
            DataGridViewTextBoxColumn slideIndexColumn = mTable.AddStandardTextColumn("Index", "#", true);
            slideIndexColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            slideIndexColumn.Width = 20;

            DataGridViewTextBoxColumn slideTextColumn = mTable.AddStandardTextColumn("Description", "Description", true);
            slideTextColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            slideTextColumn.Width = 200;

            DataGridViewImageColumn thumbnailColumn = new DataGridViewImageColumn();
            thumbnailColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            thumbnailColumn.HeaderText = "Image";
            thumbnailColumn.Name = "Thumbnail";
            // Starts at the default width; UpdateTable resizes the column after each load.
            thumbnailColumn.Width = mThumbnailWidth;
            thumbnailColumn.Visible = true;
            thumbnailColumn.ReadOnly = true;

            mTable.Columns.Add(thumbnailColumn);

            mTable.AddFillerColumn();


            // hook up events

            mTable.CellClick += new DataGridViewCellEventHandler(mTable_CellClick);
            mTable.CurrentCellChanged += new EventHandler(mTable_CurrentCellChanged);
            mTable.CellValueChanged += new DataGridViewCellEventHandler(mTable_CellValueChanged);
		}

		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible(e);
		}

		protected override void OnSelectedIndexChanged(Control c)
		{
			base.OnSelectedIndexChanged(c);
		}

		protected override void OnUpdateUI(Control c)
		{
			base.OnUpdateUI(c);
		}

		protected override void OnValueChanged(Control c)
		{
			base.OnValueChanged(c);

            // Visible thumbnails need fixed rows tall enough for the image plus padding, so row
            // autosizing is turned off. Hidden thumbnails let rows size to their text.
            if (c == mThumbnailsVisible)
            {
                if (mThumbnailsVisible.Checked)
                {
                    mTable.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
                    foreach (DataGridViewRow row in mTable.Rows)
                    {
                        row.Height = mThumbnailHeight + 2 * mThumbnailPadding;
                    }
                    mTable.Columns["Thumbnail"].Visible = true;
                }
                else
                {
                    mTable.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;
                    mTable.Columns["Thumbnail"].Visible = false;
                }
            }
        }

		protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
		{
			// IncludeSlides is rebuilt from scratch. Each checked row's "#" is parsed with 0 as
			// the default, values not above 0 are skipped, and the rest are stored zero-based, so
			// "3" becomes 2.
			ImportPowerPointWizardDialog wizard = (ImportPowerPointWizardDialog)WizardDialog;
        
            wizard.Args.IncludeSlides.Clear();

            foreach (DataGridViewRow row in mTable.Rows)
            {
                if (Value.GetBooleanValue(row.Cells["Import"].Value))
                {
                    int index = Value.GetIntValue(row.Cells["Index"].Value, 0);
                    if (index > 0)
                    {
                        wizard.Args.IncludeSlides.Add(index - 1);
                    }
                }
            }

			base.OnValidateInput(e);
		}

		protected override void OnDoBackgroundThreadTask(EventArgs e)
		{
			base.OnDoBackgroundThreadTask(e);
			LoadInThread();
		}

		protected override void OnBackgroundThreadAborted(EventArgs e)
		{
			base.OnBackgroundThreadAborted(e);
            // mCurrentSourcePath is left unchanged, so the next activation starts the load again.
            StopItemProgress(mTable);
		}

		protected override void OnBackgroundThreadFinished(EventArgs e)
		{
			base.OnBackgroundThreadFinished(e);
            StopItemProgress(mTable);
			UpdateTable();
            mSelectAll.Enabled = true;
            mDeselectAll.Enabled = true;
            mThumbnailsVisible.Enabled = true;

            ImportPowerPointWizardDialog wizard = (ImportPowerPointWizardDialog)WizardDialog;
            // Recording the path lets a later activation with the same source skip the reload.
            mCurrentSourcePath = wizard.Args.Source.ToFileSystemPath();
        }

		private void mTable_CellClick(object sender, DataGridViewCellEventArgs e)
		{
            // Header clicks come with RowIndex -1 and are ignored.
            if ((e.RowIndex >= 0) && (e.RowIndex < mTable.RowCount))
            {
                if (e.ColumnIndex == mTable.Columns["Import"].Index)
                {
                    // Any click in the Import column toggles that row's checkbox here.
                    ToggleCheckedAt(mTable, e.RowIndex);
                }
            }
		}

        private void mTable_CurrentCellChanged(object sender, EventArgs e)
        {
            if ((mTable.CurrentCell != null) && (mTable.CurrentCell.ColumnIndex != mTable.Columns["Import"].Index))
            {
                // Deferred with BeginInvoke because DataGridView rejects setting CurrentCell from
                // inside CurrentCellChanged as a reentrant call.
                BeginInvoke(new MethodInvoker(CorrectCurrentCell));
            }
        }

        /// <summary>
        /// The scan stops at the first checked row. If no row is checked, including when the grid
        /// is empty, the finish action is cleared and Finish is disabled.
        /// </summary>
        private void mTable_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // How this works:
            // - If there is at least one row, and at least one row has "Import" set to true, then "import" is the finish action (which enables the "Finish button")

            foreach (DataGridViewRow row in mTable.Rows)
            {
                if (Value.GetBooleanValue(row.Cells["Import"].Value))
                {
                    WizardDialog.FinishAction = "import";
                    WizardDialog.FinishButton.Enabled = true;
                    return;
                }
            }

            WizardDialog.FinishAction = null;
            WizardDialog.FinishButton.Enabled = false;
        }

        private void CorrectCurrentCell()
        {
            // Checked again because the grid can change before the deferred call runs.
            if (mTable.CurrentCell.ColumnIndex != mTable.Columns["Import"].Index)
            {
                List<int> selectedRowIndeces = null;

                // When more than one row is selected, the row indexes are saved and reselected
                // after the current cell moves, so the multi-row selection stays.
                if (mTable.SelectedRows.Count > 1)
                {
                    selectedRowIndeces = new List<int>(mTable.SelectedRows.Count);
                    foreach (DataGridViewRow row in mTable.SelectedRows)
                    {
                        selectedRowIndeces.Add(row.Index);
                    }
                }

                // Stays on the same row but moves to its Import cell.
                mTable.CurrentCell = mTable.Rows[mTable.CurrentCell.RowIndex].Cells["Import"];

                if (selectedRowIndeces != null)
                {
                    foreach (int selectedRowIndex in selectedRowIndeces)
                    {
                        mTable.Rows[selectedRowIndex].Selected = true;
                    }
                }
            }
        }

		private void LoadInThread()
		{
            // Called on the background thread. Old thumbnails are released before the presentation
            // is opened.
            mPresentation = null;

            ClearTempFiles();

            ExecContext.ThrowOnAborted();
            // Progress starts at 1 of 200, then becomes (2i+1) of 2*count per slide; with 3 slides
            // that is 1/6, 3/6 and 5/6. Each ThrowOnAborted lets an abort stop the load before
            // opening or between slides.
            ExecContext.SetProgress(1, 200);
        
            ImportPowerPointWizardDialog wizard = (ImportPowerPointWizardDialog)WizardDialog;

            TELTATRO.MsPowerPointInteropKit.PptApplication application = new TELTATRO.MsPowerPointInteropKit.PptApplication();

            mPresentation = application.OpenPresentation(wizard.Args.Source, true);
        
            // For example, a 960x540 slide gives 240x135 thumbnails; UpdateTable uses these new
            // sizes for column width and row height.
            mThumbnailWidth = mPresentation.SlideWidthPx / 4;
            mThumbnailHeight = mPresentation.SlideHeightPx / 4;
        
            for (int i = 0; i < mPresentation.SlideCount; i++)
            {
                TELTATRO.MsPowerPointInteropKit.PptSlide slide = mPresentation.WrapSlide(i);
                
                ExecContext.ThrowOnAborted();
                ExecContext.SetProgress((i * 2) + 1, mPresentation.SlideCount * 2);

                Slide slideItem = new Slide();
                slideItem.Index = slide.SlideIndex;
                // Each slide is exported to a new temporary .bmp and then loaded. A Bitmap built
                // from a file keeps that file locked until it is disposed, which is why
                // ClearTempFiles disposes the bitmap before deleting the file.
                slideItem.ThumbnailUrl = Url.GenerateTemporary("bmp");

                slide.Export(slideItem.ThumbnailUrl, mThumbnailWidth, mThumbnailHeight);
                slideItem.Thumbnail = new Bitmap(slideItem.ThumbnailUrl.ToFileSystemPath());

                // The description is the text of the first shape, in shape order, that has
                // non-empty text; if no shape has text, the slide name is used.
                for (int j = 0; j < slide.ShapeCount; j++)
                {
                    TELTATRO.MsPowerPointInteropKit.PptShape shape = slide.WrapShape(j);
                    if (!String.IsNullOrEmpty(shape.Text))
                    {
                        slideItem.Description = shape.Text;
                        break;
                    }
                }

                if (String.IsNullOrEmpty(slideItem.Description))
                {
                    slideItem.Description = slide.Name;
                }

                mSlideList.Add(slideItem);
            }
		}

		private void UpdateTable()
		{
            mTable.BeginLoad();
            
            try
            {
                mTable.Rows.Clear();

                // Column width follows the thumbnail size from the last load, plus padding on both
                // sides.
                mTable.Columns["Thumbnail"].Width = mThumbnailWidth + (2 * mThumbnailPadding);

                foreach (Slide slide in mSlideList)
                {
                    DataGridViewRow row = AddRow(mTable);
                    row.Height = mThumbnailHeight + (2 * mThumbnailPadding);

                    // Every slide starts checked for import.
                    row.Cells["Import"].Value = true;
                    row.Cells["Thumbnail"].Value = slide.Thumbnail;
                    row.Cells["Index"].Value = Value.GetStringValue(slide.Index);
                    // Descriptions over 100 characters are cut to 97 characters plus "...", so 150
                    // characters become 100.
                    row.Cells["Description"].Value = (slide.Description.Length <= 100) ? slide.Description : slide.Description.Substring(0, 97) + "...";
                }
            }
            finally
            {
                mTable.EndLoad();
            }
        }

        private void ClearTempFiles()
        {
            // Runs both when the page is disposed and at the start of each background load; each
            // bitmap is disposed before its file is deleted.
            foreach (Slide slide in mSlideList)
            {
                slide.Thumbnail.Dispose();
                FileSystem.Shared.TryDeleteFile(slide.ThumbnailUrl);
            }

            mSlideList.Clear();
        }

	#endregion 

	}

#endregion

}
