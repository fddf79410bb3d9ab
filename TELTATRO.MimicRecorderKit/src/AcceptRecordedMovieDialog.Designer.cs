namespace TELTATRO.MimicRecorderKit
{
    partial class AcceptRecordedMovieDialog
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button mOK;
        private System.Windows.Forms.Button mCancel;
        private System.Windows.Forms.Label mLabel;
        private System.Windows.Forms.ComboBox mName;
        private System.Windows.Forms.GroupBox mPreviewBox;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mOK = new System.Windows.Forms.Button();
            this.mCancel = new System.Windows.Forms.Button();
            this.mLabel = new System.Windows.Forms.Label();
            this.mName = new System.Windows.Forms.ComboBox();
            this.mPreviewBox = new System.Windows.Forms.GroupBox();
            this.SuspendLayout();
            // 
            // mOK
            // 
            this.mOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.mOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.mOK.Location = new System.Drawing.Point(245, 257);
            this.mOK.Name = "mOK";
            this.mOK.Size = new System.Drawing.Size(82, 23);
            this.mOK.TabIndex = 0;
            this.mOK.Text = "OK";
            // 
            // mCancel
            // 
            this.mCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancel.Location = new System.Drawing.Point(333, 257);
            this.mCancel.Name = "mCancel";
            this.mCancel.Size = new System.Drawing.Size(82, 23);
            this.mCancel.TabIndex = 1;
            this.mCancel.Text = "Cancel";
            // 
            // mLabel
            // 
            this.mLabel.AutoSize = true;
            this.mLabel.Location = new System.Drawing.Point(13, 13);
            this.mLabel.Name = "mLabel";
            this.mLabel.Size = new System.Drawing.Size(194, 13);
            this.mLabel.TabIndex = 4;
            this.mLabel.Text = "Please enter a name for the new movie:";
            // 
            // mName
            // 
            this.mName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.mName.FormattingEnabled = true;
            this.mName.Location = new System.Drawing.Point(16, 30);
            this.mName.Name = "mName";
            this.mName.Size = new System.Drawing.Size(399, 21);
            this.mName.TabIndex = 5;
            // 
            // mPreviewBox
            // 
            this.mPreviewBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.mPreviewBox.Location = new System.Drawing.Point(16, 58);
            this.mPreviewBox.Name = "mPreviewBox";
            this.mPreviewBox.Size = new System.Drawing.Size(399, 193);
            this.mPreviewBox.TabIndex = 6;
            this.mPreviewBox.TabStop = false;
            // 
            // AcceptRecordedMovieDialog
            // 
            this.ClientSize = new System.Drawing.Size(427, 293);
            this.Controls.Add(this.mPreviewBox);
            this.Controls.Add(this.mName);
            this.Controls.Add(this.mLabel);
            this.Controls.Add(this.mCancel);
            this.Controls.Add(this.mOK);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(434, 214);
            this.Name = "AcceptRecordedMovieDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Accept Recorded Movie";
            this.AcceptButton = this.mOK;
            this.CancelButton = this.mCancel;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
