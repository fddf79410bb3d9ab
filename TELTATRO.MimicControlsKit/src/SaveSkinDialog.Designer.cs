namespace TELTATRO.MimicControlsKit 
{
    partial class SaveSkinDialog 
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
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
            this.mCancel = new System.Windows.Forms.Button();
            this.mOK = new System.Windows.Forms.Button();
            this.mFolders = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.mTemplates = new System.Windows.Forms.ListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.mBrowse = new System.Windows.Forms.Button();
            this.mTarget = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.mPreview = new TELTATRO.MimicControlsKit.SkinPreviewControl();
            this.SuspendLayout();
            // 
            // mCancel
            // 
            this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancel.Location = new System.Drawing.Point(592, 475);
            this.mCancel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
            this.mCancel.Name = "mCancel";
            this.mCancel.Size = new System.Drawing.Size(79, 23);
            this.mCancel.TabIndex = 10;
            this.mCancel.Text = "Cancel";
            // 
            // mOK
            // 
            this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mOK.Location = new System.Drawing.Point(510, 475);
            this.mOK.Name = "mOK";
            this.mOK.Size = new System.Drawing.Size(75, 23);
            this.mOK.TabIndex = 9;
            this.mOK.Text = "Save";
            // 
            // mFolders
            // 
            this.mFolders.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.mFolders.FormattingEnabled = true;
            this.mFolders.IntegralHeight = false;
            this.mFolders.Location = new System.Drawing.Point(13, 34);
            this.mFolders.Name = "mFolders";
            this.mFolders.Size = new System.Drawing.Size(231, 121);
            this.mFolders.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(88, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Template Folders";
            // 
            // mTemplates
            // 
            this.mTemplates.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mTemplates.FormattingEnabled = true;
            this.mTemplates.IntegralHeight = false;
            this.mTemplates.Location = new System.Drawing.Point(256, 34);
            this.mTemplates.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.mTemplates.Name = "mTemplates";
            this.mTemplates.Size = new System.Drawing.Size(415, 121);
            this.mTemplates.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(255, 13);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(56, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Templates";
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 179);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(48, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Preview:";
            // 
            // mBrowse
            // 
            this.mBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mBrowse.Location = new System.Drawing.Point(636, 441);
            this.mBrowse.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
            this.mBrowse.Name = "mBrowse";
            this.mBrowse.Size = new System.Drawing.Size(35, 20);
            this.mBrowse.TabIndex = 8;
            this.mBrowse.Text = "...";
            // 
            // mTarget
            // 
            this.mTarget.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mTarget.Location = new System.Drawing.Point(97, 441);
            this.mTarget.Name = "mTarget";
            this.mTarget.Size = new System.Drawing.Size(533, 20);
            this.mTarget.TabIndex = 7;
            // 
            // label6
            // 
            this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(8, 444);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(70, 13);
            this.label6.TabIndex = 6;
            this.label6.Text = "Save To File:";
            // 
            // mPreview
            // 
            this.mPreview.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.mPreview.Location = new System.Drawing.Point(16, 196);
            this.mPreview.Name = "mPreview";
            this.mPreview.Sections = null;
            this.mPreview.Size = new System.Drawing.Size(655, 224);
            this.mPreview.TabIndex = 5;
            // 
            // SaveSkinDialog
            // 
            this.ClientSize = new System.Drawing.Size(683, 508);
            this.Controls.Add(this.mPreview);
            this.Controls.Add(this.mBrowse);
            this.Controls.Add(this.mTarget);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.mTemplates);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.mFolders);
            this.Controls.Add(this.mOK);
            this.Controls.Add(this.mCancel);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(530, 544);
            this.Name = "SaveSkinDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Save Skin";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button mCancel;
        private System.Windows.Forms.Button mOK;
        private System.Windows.Forms.ListBox mFolders;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListBox mTemplates;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button mBrowse;
        private System.Windows.Forms.TextBox mTarget;
        private System.Windows.Forms.Label label6;
        private SkinPreviewControl mPreview;
    }
}
