/*
 * Builds the targets page's layout: a grid anchored on all four sides so it grows with the page,
 * its label, and New, Remove and Edit buttons along the bottom. It also holds the settable dialog
 * factory, output folder and source URL.
 */
using System.ComponentModel;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicCompilerKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicControlsKit
{
    public partial class TargetsDialogPage : Dialog
    {
        private global::System.ComponentModel.IContainer components;

        private CustomDataGridView mTable;
        private Label mTableLabel;
        private Button mNewTarget;
        private Button mRemoveTarget;
        private Button mEditTarget;
        /// <summary>
        /// Factory for the target properties dialog; the constructor installs a default, and
        /// replacing it changes which dialog RunTargetPropertiesDialog shows.
        /// </summary>
        private CreateTargetPropertiesDialogDelegate mCreateTargetPropertiesDialog;
        private IUrl mOutputFolder;
        private IUrl mSourceUrl;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Drawing.StringFormat rowIndexFormat = new System.Drawing.StringFormat();
            this.mTable = new TELTATRO.AppKit.CustomDataGridView();
            this.mTableLabel = new System.Windows.Forms.Label();
            this.mNewTarget = new System.Windows.Forms.Button();
            this.mRemoveTarget = new System.Windows.Forms.Button();
            this.mEditTarget = new System.Windows.Forms.Button();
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
            this.mTable.Location = new System.Drawing.Point(12, 25);
            this.mTable.Name = "mTable";
            this.mTable.RemoveRowsOnDelete = false;
            this.mTable.RemoveSelectedRowsOnDelete = false;
            rowIndexFormat.Alignment = System.Drawing.StringAlignment.Far;
            rowIndexFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
            rowIndexFormat.LineAlignment = System.Drawing.StringAlignment.Center;
            rowIndexFormat.Trimming = System.Drawing.StringTrimming.Character;
            this.mTable.RowIndexFormat = rowIndexFormat;
            this.mTable.RowIndexFormatRightMargin = 5;
            this.mTable.Size = new System.Drawing.Size(472, 248);
            this.mTable.SupportsFind = false;
            this.mTable.SupportsReplace = false;
            this.mTable.SyncXml = false;
            this.mTable.SyncXmlChild = "Node";
            this.mTable.SyncXmlFromChildValues = false;
            this.mTable.SyncXmlRoot = "Root";
            this.mTable.TabIndex = 1;
            this.mTable.WithinInit = false;
            // 
            // mTableLabel
            // 
            this.mTableLabel.AutoSize = true;
            this.mTableLabel.Location = new System.Drawing.Point(12, 7);
            this.mTableLabel.Name = "mTableLabel";
            this.mTableLabel.Size = new System.Drawing.Size(46, 13);
            this.mTableLabel.TabIndex = 0;
            this.mTableLabel.Text = "Targets:";
            // 
            // mNewTarget
            // 
            this.mNewTarget.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mNewTarget.Location = new System.Drawing.Point(12, 279);
            this.mNewTarget.Name = "mNewTarget";
            this.mNewTarget.Size = new System.Drawing.Size(100, 23);
            this.mNewTarget.TabIndex = 2;
            this.mNewTarget.Text = "New...";
            this.mNewTarget.UseVisualStyleBackColor = true;
            // 
            // mRemoveTarget
            // 
            this.mRemoveTarget.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mRemoveTarget.Location = new System.Drawing.Point(118, 279);
            this.mRemoveTarget.Name = "mRemoveTarget";
            this.mRemoveTarget.Size = new System.Drawing.Size(100, 23);
            this.mRemoveTarget.TabIndex = 3;
            this.mRemoveTarget.Text = "Remove";
            this.mRemoveTarget.UseVisualStyleBackColor = true;
            // 
            // mEditTarget
            // 
            this.mEditTarget.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mEditTarget.Location = new System.Drawing.Point(224, 279);
            this.mEditTarget.Name = "mEditTarget";
            this.mEditTarget.Size = new System.Drawing.Size(100, 23);
            this.mEditTarget.TabIndex = 4;
            this.mEditTarget.Text = "Edit...";
            this.mEditTarget.UseVisualStyleBackColor = true;
            // 
            // TargetsDialogPage
            // 
            this.ClientSize = new System.Drawing.Size(496, 314);
            this.Controls.Add(this.mEditTarget);
            this.Controls.Add(this.mRemoveTarget);
            this.Controls.Add(this.mNewTarget);
            this.Controls.Add(this.mTableLabel);
            this.Controls.Add(this.mTable);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(504, 350);
            this.Name = "TargetsDialogPage";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Targets";
            ((System.ComponentModel.ISupportInitialize)(this.mTable)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public CreateTargetPropertiesDialogDelegate CreateTargetPropertiesDialog
        {
            get { return this.mCreateTargetPropertiesDialog; }
            set { this.mCreateTargetPropertiesDialog = value; }
        }

        /// <summary>
        /// When set, UpdateTable derives from it the default folder shown for targets with no
        /// Folder attribute.
        /// </summary>
        public IUrl OutputFolder
        {
            get { return this.mOutputFolder; }
            set { this.mOutputFolder = value; }
        }

        public IUrl SourceUrl
        {
            get { return this.mSourceUrl; }
            set { this.mSourceUrl = value; }
        }
    }
}
