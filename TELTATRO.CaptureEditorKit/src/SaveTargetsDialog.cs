/*
 * A dialog listing every user profile with the output file it would produce for one source file,
 * so the user can tick which profiles to save. OnDialogInit builds the Title, Destination and Save
 * columns and hooks cell clicks. Outside preview mode it then loads each profile, works out its
 * output target, pre-ticks rows whose profile is among the last saved targets, and tags each row
 * with its profile and target. A click on a row toggles its tick, OnUpdateUI enables Save only
 * while at least one row is ticked, and TargetsToSave gathers the ticked rows' tags into a
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.CaptureEditorApi;

namespace TELTATRO.CaptureEditorKit
{
    public class SaveTargetsDialog : Dialog
    {
        private IContainer components;
        private readonly IUrl mSourceFile;
        private readonly String mCurrentProfileFileSystemPath;
        /// <summary>
        /// May be null, in which case no row starts ticked.
        /// </summary>
        private readonly ICollection<IUrl> mLastSavedTargets;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Drawing.StringFormat stringFormat1 = new System.Drawing.StringFormat();
			this.mTable = new global::TELTATRO.AppKit.CustomDataGridView();
			this.mOK = new System.Windows.Forms.Button();
			this.mCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.mTable)).BeginInit();
			this.SuspendLayout();
			// 
			// mTable
			// 
			this.mTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mTable.AutoPatchHeaderCellsWithNonBreakingSpaces = true;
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
			this.mTable.Size = new System.Drawing.Size(460, 161);
			this.mTable.SupportsFind = false;
			this.mTable.SupportsReplace = false;
			this.mTable.SyncXml = false;
			this.mTable.SyncXmlChild = "Node";
			this.mTable.SyncXmlFromChildValues = false;
			this.mTable.SyncXmlRoot = "Root";
			this.mTable.TabIndex = 2;
			this.mTable.WithinInit = false;
			// 
			// mOK
			// 
			this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mOK.Location = new System.Drawing.Point(306, 179);
			this.mOK.Name = "mOK";
			this.mOK.Size = new System.Drawing.Size(80, 23);
			this.mOK.TabIndex = 0;
			this.mOK.Text = "Save";
			this.mOK.UseVisualStyleBackColor = true;
			// 
			// mCancel
			// 
			this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancel.Location = new System.Drawing.Point(392, 179);
			this.mCancel.Name = "mCancel";
			this.mCancel.Size = new System.Drawing.Size(80, 23);
			this.mCancel.TabIndex = 1;
			this.mCancel.Text = "Cancel";
			this.mCancel.UseVisualStyleBackColor = true;
			// 
			// SaveTargetsDialog
			// 
			this.AcceptButton = this.mOK;
			this.CancelButton = this.mCancel;
			this.ClientSize = new System.Drawing.Size(484, 214);
			this.Controls.Add(this.mCancel);
			this.Controls.Add(this.mOK);
			this.Controls.Add(this.mTable);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(200, 150);
			this.Name = "SaveTargetsDialog";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Save To Targets";
			((System.ComponentModel.ISupportInitialize)(this.mTable)).EndInit();
			this.ResumeLayout(false);
        }

        #endregion

        private CustomDataGridView mTable;
        private Button mOK;
        private Button mCancel;


        private IUrl SourceFile
        {
            get
            {
                return this.mSourceFile;
            }
        }

        private String CurrentProfileFileSystemPath
        {
            get
            {
                return this.mCurrentProfileFileSystemPath;
            }
        }

        private ICollection<IUrl> LastSavedTargets
        {
            get
            {
                return this.mLastSavedTargets;
            }
        }

        /// <summary>
        /// Returns the IDictionary<output profile, output profile target> selected for save.
        /// The row Tags are set to KeyValuePair<output profile, output profile target> pairs.
        /// </summary>
        public IDictionary<IUrl, IUrl> TargetsToSave
        {
            get
            {
                // RowCount is an upper bound on the number of entries, since only ticked rows are
                // added.
                Dictionary<IUrl, IUrl> targets =
                    new Dictionary<IUrl, IUrl>(mTable.RowCount);
                foreach (DataGridViewRow row in mTable.Rows)
                {
                    // The Save cell is filled with a Boolean when each row is added, so the cast
                    // reads that tick state.
                    if ((bool)row.Cells["Save"].Value)
                    {
                        KeyValuePair<IUrl, IUrl> targetPair =
                            (KeyValuePair<IUrl, IUrl>)row.Tag;
                        IUrl profile = targetPair.Key;
                        IUrl target = targetPair.Value;
                        // Dictionary.Add throws ArgumentException if two ticked rows carry equal
                        // profile keys.
                        targets.Add(profile, target);
                    }
                }
                return targets;
            }
        }

		/// <summary>
		/// Passes null for all three arguments, so OnDialogInit throws InvalidOperationException
		/// unless the dialog is in preview mode.
		/// </summary>
		public SaveTargetsDialog()
            : this(null, null, null)
		{
        }

        public SaveTargetsDialog(
            IUrl sourceFile,
            String profileFileSystemPath,
            ICollection<IUrl> lastSavedTargets)
        {
			InitializeComponent();
            this.mSourceFile = sourceFile;
            this.mCurrentProfileFileSystemPath = profileFileSystemPath;
            this.mLastSavedTargets = lastSavedTargets;
        }

        // Input
        protected override void OnAcceptInput(EventArgs e)
        {
            base.OnAcceptInput(e);
        }

        protected override bool OnControlClicked(Control c)
        {
            return base.OnControlClicked(c);
        }

        protected override void OnDialogInit(EventArgs e)
        {
            base.OnDialogInit(e);
            
			mTable.AllowUserToAddRows = false;
			mTable.AllowUserToDeleteRows = false;
			mTable.AllowUserToResizeRows = false;
            mTable.AllowUserToResizeColumns = true;
            mTable.BorderStyle = BorderStyle.Fixed3D;
			mTable.MultiSelect = true;
			mTable.RowHeadersVisible = false;
            mTable.BackgroundColor = Color.White;
            mTable.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // Clearing first keeps repeated initialisation from stacking a second set of columns.
            mTable.Columns.Clear();

            DataGridViewTextBoxColumn profileColumn = new DataGridViewTextBoxColumn();
            profileColumn.Name = "Title";
            profileColumn.HeaderText = "Profile";
            profileColumn.ReadOnly = true;
            profileColumn.Resizable = DataGridViewTriState.True;
            profileColumn.Width = 100;
            mTable.Columns.Add(profileColumn);

            DataGridViewTextBoxColumn destinationColumn = new DataGridViewTextBoxColumn();
            destinationColumn.Name = "Destination";
            destinationColumn.HeaderText = "Target Destination";
            destinationColumn.ReadOnly = true;
            destinationColumn.Resizable = DataGridViewTriState.True;
            destinationColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            mTable.Columns.Add(destinationColumn);

            DataGridViewCheckBoxColumn saveColumn = new DataGridViewCheckBoxColumn();
            // TargetsToSave reads the tick state through this "Save" column name.
            saveColumn.Name = "Save";
            saveColumn.HeaderText = "Save";
            saveColumn.ReadOnly = false;
            saveColumn.Resizable = DataGridViewTriState.True;
            saveColumn.Width = 50;
            mTable.Columns.Add(saveColumn);

            // Removing before adding keeps the handler attached once however often init runs;
            // removing a handler that is not attached does nothing.
            mTable.CellClick -= new DataGridViewCellEventHandler(mTable_CellClick);
            mTable.CellClick += new DataGridViewCellEventHandler(mTable_CellClick);

            // In preview mode only the empty columns are shown and no source file is needed.
            if (this.PreviewMode) return;

            if (this.SourceFile == null)
            {
                throw new InvalidOperationException();
            }

            // Rows from an earlier init are removed before the profiles are listed again.
            ClearList(mTable);

            // Populate list of targets.
            UrlList userProfiles = CaptureProfileInterchange.GetUserProfiles();
            foreach (Url profile in userProfiles)
            {
                String profileTitle = profile.GetFileName();
                ProfileFile profileFile = new ProfileFile();
                profileFile.Load(profile);
                IUrl profileOutputFolder = profileFile.GetOutputFolder(this.SourceFile);
                // With an empty profile file name, the target is built from the output folder, the
                // source's name without extension and the export format; otherwise
                // ProfileFile.GenerateUniqueUrl picks the name from the profile's file name.
                IUrl profileOutputTarget = String.IsNullOrEmpty(profileFile.FileName)
                    ? new Url(profileOutputFolder, this.SourceFile.NameWithoutExtension, profileFile.ExportFormat)
                    : ProfileFile.GenerateUniqueUrl(profileOutputFolder, profileFile.FileName, profileFile.ExportFormat, true);
                String profileOutputTargetDestination = profileOutputTarget.ToFileSystemPath();
                Boolean save = false;
                if (this.LastSavedTargets != null)
                {
                    foreach (IUrl savedTarget in this.LastSavedTargets)
                    {
                        // Each saved target is compared with the profile's own URL, not its output
                        // target, so a row starts ticked when its profile was among those last
                        // saved.
                        if (profile.CompareTo(savedTarget) == 0)
                        {
                            save = true;
                            break;
                        }
                    }
                }
                DataGridViewRow row = AddRow(mTable, new object[] { profileTitle, profileOutputTargetDestination, save });
                // The tag keeps the profile and computed target together so TargetsToSave can
                // return them without recomputing.
                row.Tag = new KeyValuePair<IUrl, IUrl>(profile, profileOutputTarget);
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
            // Save is enabled only while the table has at least one ticked row: none ticked
            // disables it, one or more enables it.
            this.mOK.Enabled = this.CheckedCount(this.mTable) > 0;
        }

        protected override void OnValidateInput(CancelEventArgs e)
        {
            base.OnValidateInput(e);
        }

        private void mTable_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks report RowIndex -1 and are skipped; a click on any cell of a data row,
            // the read-only columns included, toggles that row's tick.
            if (e.RowIndex >= 0 && e.RowIndex < mTable.RowCount)
            {
                ToggleCheckedAt(mTable, e.RowIndex);
            }
        }

    }

}
