namespace TELTATRO.MimicCompilerKit
{
    partial class CompileTargetsDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose (bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose ();
            }
            base.Dispose (disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent ()
        {
            System.Drawing.StringFormat stringFormat1 = new System.Drawing.StringFormat ();
            this.mTable = new TELTATRO.AppKit.CustomDataGridView ();
            this.mOK = new System.Windows.Forms.Button ();
            this.mCancel = new System.Windows.Forms.Button ();
            ((System.ComponentModel.ISupportInitialize)(this.mTable)).BeginInit ();
            this.SuspendLayout ();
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
            this.mTable.Location = new System.Drawing.Point (12, 12);
            this.mTable.Name = "mTable";
            this.mTable.RemoveRowsOnDelete = false;
            this.mTable.RemoveSelectedRowsOnDelete = false;
            stringFormat1.Alignment = System.Drawing.StringAlignment.Far;
            stringFormat1.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
            stringFormat1.LineAlignment = System.Drawing.StringAlignment.Center;
            stringFormat1.Trimming = System.Drawing.StringTrimming.Character;
            this.mTable.RowIndexFormat = stringFormat1;
            this.mTable.RowIndexFormatRightMargin = 5;
            this.mTable.Size = new System.Drawing.Size (260, 161);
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
            this.mOK.Location = new System.Drawing.Point (106, 179);
            this.mOK.Name = "mOK";
            this.mOK.Size = new System.Drawing.Size (80, 23);
            this.mOK.TabIndex = 0;
            this.mOK.Text = "Build";
            this.mOK.UseVisualStyleBackColor = true;
            //
            // mCancel
            //
            this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mCancel.Location = new System.Drawing.Point (192, 179);
            this.mCancel.Name = "mCancel";
            this.mCancel.Size = new System.Drawing.Size (80, 23);
            this.mCancel.TabIndex = 1;
            this.mCancel.Text = "Cancel";
            this.mCancel.UseVisualStyleBackColor = true;
            //
            // CompileTargetsDialog
            //
            this.ClientSize = new System.Drawing.Size (284, 214);
            this.Controls.Add (this.mCancel);
            this.Controls.Add (this.mOK);
            this.Controls.Add (this.mTable);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size (200, 150);
            this.Name = "CompileTargetsDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Build Targets";
            ((System.ComponentModel.ISupportInitialize)(this.mTable)).EndInit ();
            this.ResumeLayout (false);
        }

        #endregion

        private TELTATRO.AppKit.CustomDataGridView mTable;
        private System.Windows.Forms.Button mOK;
        private System.Windows.Forms.Button mCancel;
    }
}
