/*
 * Reports where each save target was written. A two-column table lists each target's name and
 * saved path, and an image viewer below it previews a saved file. The constructor only stores the
 * result dictionary. OnDialogInit sets up the table and, outside preview mode, adds one row per
 * entry and creates the viewer on the first result. Selecting a row opens that row's path in the
 * viewer. The Open Folder button passes the selected row's folder to UA.TrySendFile. Dispose
 * releases the viewer, which is built in code rather than in InitializeComponent.
 */
using System.Collections.Generic;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.CapturePaletteViewerKit;
using TELTATRO.ImageViewerKit;

namespace TELTATRO.CaptureEditorKit
{
    public class SaveTargetsResultDialog : Dialog
    {
        #region Private Fields

        /// <summary>
        /// Keys are save targets and values are the locations they were saved to. Rows follow the
        /// dictionary's enumeration order.
        /// </summary>
        private readonly IDictionary<IUrl, IUrl> mResult;

		/// <summary>
		/// Stays null in preview mode or when the dictionary is empty. The selection handler and
		/// Dispose both check for null before using it.
		/// </summary>
		private ImageViewer mImageViewer;
        #endregion

        #region Editor Protocol

        public SaveTargetsResultDialog(IDictionary<IUrl, IUrl> saveTargetsResult)
        {
            InitializeComponent();
			// Nothing reads the dictionary until OnDialogInit runs.
			mResult = saveTargetsResult;
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The viewer is not registered in components, so it must be disposed explicitly
				// here.
				if (mImageViewer != null)
					mImageViewer.Dispose();
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

        #region SyncEvents

        protected override void OnAcceptInput(EventArgs e)
        {
            base.OnAcceptInput(e);
        }

        protected override bool OnControlClicked(Control c)
        {
            // Returns true whenever Open Folder is clicked, even if no row is selected.
            if (c == mOpenFolder)
            {
                if (mTable.SelectedRows.Count > 0)
                {
                    DataGridViewRow row = mTable.SelectedRows[0];
					// The path is read back from the Location cell's text, which AddRow filled
					// with the file-system path.
					IUrl location = new Url(GetCellValue(row.Cells["Location"]) as string);
					UA.TrySendFile("default", location.ToFolder());
                }
                return true;
            }
            return base.OnControlClicked(c);
        }

        protected override void OnDialogInit(EventArgs e)
        {
            base.OnDialogInit(e);

			// The table is read-only with single full-row selection, so SelectedRows[0] is the
			// only selected row.
			mTable.AllowUserToAddRows = false;
			mTable.AllowUserToDeleteRows = false;
			mTable.AllowUserToResizeRows = false;
			mTable.AllowUserToResizeColumns = true;

			mTable.BorderStyle = BorderStyle.Fixed3D;
			mTable.MultiSelect = false;
			mTable.RowHeadersVisible = false;
			mTable.BackgroundColor = Color.White;
            mTable.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

			DataGridViewTextBoxColumn nameColumn = new DataGridViewTextBoxColumn();
			// The column names "Profile" and "Location" are the keys used by row.Cells lookups.
			// Renaming a column breaks those lookups.
			nameColumn.Name = "Profile";
			nameColumn.HeaderText = "Profile";
			nameColumn.ReadOnly = true;
			nameColumn.Resizable = DataGridViewTriState.True;
			nameColumn.Width = 100;
			mTable.Columns.Add(nameColumn);

			DataGridViewTextBoxColumn resultColumn = new DataGridViewTextBoxColumn();
			resultColumn.Name = "Location";
			resultColumn.HeaderText = "Saved Location";
			resultColumn.ReadOnly = true;
			resultColumn.Resizable = DataGridViewTriState.True;
			// Fill gives this column whatever width remains after the 100-pixel Profile column.
			resultColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			mTable.Columns.Add(resultColumn);

            // The handler is attached before any rows are added.
            mTable.SelectionChanged += new EventHandler(mTable_SelectionChanged);


			
			// In preview mode the table keeps its columns but gets no rows, and no viewer is
			// created.
			if (!PreviewMode)
			{
				ClearList(mTable);
                foreach (KeyValuePair<IUrl, IUrl> entry in Result)
                {
                    IUrl targetUrl = entry.Key;
                    IUrl resultUrl = entry.Value;

					// Only the first entry creates the viewer. With three results, the first is
					// shown at once and the others appear when their rows are selected.
					if (mImageViewer == null)
                    {
						mImageViewer = new ImageViewer();
						mImageViewer.PreInitAsComponent();

						// Docked to fill mPanel with tool strips turned off. It is then
						// initialised on the first saved file and started.
						mImageViewer.Dock = DockStyle.Fill;
						mImageViewer.CanUseToolStrips = false;
						mPanel.Controls.Add(mImageViewer);

						mImageViewer.Init(resultUrl, null, true);
						mImageViewer.Run();
					}
					// Values must be in column order: target name without extension, then saved
					// path.
					AddRow(mTable, new Object[] { targetUrl.NameWithoutExtension, resultUrl.ToFileSystemPath() });
				}
			}
        }

        /// <summary>
        /// Does nothing until the viewer exists and a row is selected.
        /// </summary>
        void mTable_SelectionChanged(object sender, EventArgs e)
        {
			if (mImageViewer != null && mTable.SelectedRows.Count > 0)
			{
				DataGridViewRow row = mTable.SelectedRows[0];
				IUrl location = new Url(GetCellValue(row.Cells["Location"]) as string);
				if (mImageViewer.CurrentUrl != location)
				{
					mImageViewer.Open(location);
				}
			}
		}

        protected override void OnDialogVisible(EventArgs e)
        {
            base.OnDialogVisible(e);
        }

        protected override void OnSelectedIndexChanged(Control c)
        {
            base.OnSelectedIndexChanged(c);
        }

        protected override void OnTextEditingEnded(Control c)
        {
            base.OnTextEditingEnded(c);
        }

        protected override void OnUpdateUI(Control c)
        {
            base.OnUpdateUI(c);
        }

        protected override void OnValidateInput(CancelEventArgs e)
        {
            base.OnValidateInput(e);
        }

        #endregion

        #endregion

        #region Private Properties
        private IDictionary<IUrl, IUrl> Result
        {
            get { return mResult; }
        }
        #endregion
        private void InitializeComponent()
        {
            System.Drawing.StringFormat stringFormat1 = new System.Drawing.StringFormat();
            this.mTable = new TELTATRO.AppKit.CustomDataGridView();
            this.mOK = new System.Windows.Forms.Button();
            this.mPanel = new System.Windows.Forms.Panel();
            this.mOpenFolder = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.mTable)).BeginInit();
            this.SuspendLayout();
            // 
            // mTable
            // 
            this.mTable.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mTable.AutoCommitCheckBoxes = false;
            this.mTable.AutoPatchHeaderCellsWithNonBreakingSpaces = true;
            this.mTable.AutoSaveSettings = true;
            this.mTable.AutoSelectOnRightClick = true;
            this.mTable.BackgroundColor = System.Drawing.SystemColors.Window;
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
            stringFormat1.Alignment = System.Drawing.StringAlignment.Far;
            stringFormat1.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
            stringFormat1.LineAlignment = System.Drawing.StringAlignment.Center;
            stringFormat1.Trimming = System.Drawing.StringTrimming.Character;
            this.mTable.RowIndexFormat = stringFormat1;
            this.mTable.RowIndexFormatRightMargin = 5;
            this.mTable.SaveColumnOrder = true;
            this.mTable.Size = new System.Drawing.Size(460, 145);
            this.mTable.SupportsFind = false;
            this.mTable.SupportsReplace = false;
            this.mTable.SyncXml = false;
            this.mTable.SyncXmlChild = "Node";
            this.mTable.SyncXmlFromChildValues = false;
            this.mTable.SyncXmlRoot = "Root";
            this.mTable.TabIndex = 0;
            this.mTable.UpdateSelectedCheckBoxesInBulk = false;
            this.mTable.WithinInit = false;
            // 
            // mOK
            // 
            this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mOK.Location = new System.Drawing.Point(392, 629);
            this.mOK.Name = "mOK";
            this.mOK.Size = new System.Drawing.Size(80, 23);
            this.mOK.TabIndex = 3;
            this.mOK.Text = "OK";
            this.mOK.UseVisualStyleBackColor = true;
            // 
            // mPanel
            // 
            this.mPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mPanel.Location = new System.Drawing.Point(12, 163);
            this.mPanel.Name = "mPanel";
            this.mPanel.Size = new System.Drawing.Size(460, 460);
            this.mPanel.TabIndex = 1;
            // 
            // mOpenFolder
            // 
            this.mOpenFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mOpenFolder.Location = new System.Drawing.Point(280, 629);
            this.mOpenFolder.Name = "mOpenFolder";
            this.mOpenFolder.Size = new System.Drawing.Size(106, 23);
            this.mOpenFolder.TabIndex = 2;
            this.mOpenFolder.Text = "Open Folder";
            this.mOpenFolder.UseVisualStyleBackColor = true;
            // 
            // SaveTargetsResultDialog
            // 
            this.AcceptButton = this.mOK;
            this.ClientSize = new System.Drawing.Size(484, 664);
            this.Controls.Add(this.mOpenFolder);
            this.Controls.Add(this.mPanel);
            this.Controls.Add(this.mOK);
            this.Controls.Add(this.mTable);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(200, 150);
            this.Name = "SaveTargetsResultDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Targets Saved";
            ((System.ComponentModel.ISupportInitialize)(this.mTable)).EndInit();
            this.ResumeLayout(false);

        }

		private IContainer components;
		private CustomDataGridView mTable;
		private Button mOK;
		private Panel mPanel;
		private Button mOpenFolder;
    }
}
