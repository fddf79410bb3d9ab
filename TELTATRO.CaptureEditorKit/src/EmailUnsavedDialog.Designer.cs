using System.ComponentModel;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CaptureEditorKit
{
    public partial class EmailUnsavedDialog : Dialog
    {
        private IContainer components = null;

        private System.Windows.Forms.Button mOK;
        private System.Windows.Forms.Button mCancel;
        private System.Windows.Forms.ListBox mList;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox mName;


        override protected void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mOK = new System.Windows.Forms.Button();
            this.mCancel = new System.Windows.Forms.Button();
            this.mList = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.mName = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // mOK
            // 
            this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.mOK.Location = new System.Drawing.Point(162, 153);
            this.mOK.Name = "mOK";
            this.mOK.Size = new System.Drawing.Size(76, 23);
            this.mOK.TabIndex = 0;
            this.mOK.Text = "OK";
            // 
            // mCancel
            // 
            this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancel.Location = new System.Drawing.Point(244, 153);
            this.mCancel.Name = "mCancel";
            this.mCancel.Size = new System.Drawing.Size(79, 23);
            this.mCancel.TabIndex = 1;
            this.mCancel.Text = "Cancel";
            // 
            // mList
            // 
            this.mList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mList.FormattingEnabled = true;
            this.mList.IntegralHeight = false;
            this.mList.Location = new System.Drawing.Point(13, 29);
            this.mList.Margin = new System.Windows.Forms.Padding(3, 3, 2, 3);
            this.mList.Name = "mList";
            this.mList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.mList.Size = new System.Drawing.Size(311, 71);
            this.mList.TabIndex = 3;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(88, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Select file format:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 115);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(94, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Optional file name:";
            // 
            // mName
            // 
            this.mName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mName.FormattingEnabled = true;
            this.mName.Location = new System.Drawing.Point(114, 112);
            this.mName.Name = "mName";
            this.mName.Size = new System.Drawing.Size(210, 21);
            this.mName.TabIndex = 6;
            // 
            // EmailUnsavedDialog
            // 
            this.ClientSize = new System.Drawing.Size(335, 189);
            this.Controls.Add(this.mName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.mList);
            this.Controls.Add(this.mCancel);
            this.Controls.Add(this.mOK);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(303, 219);
            this.Name = "EmailUnsavedDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Email Unsaved Document";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #region VB Members

        public string FileName
        {
            get { return mName.Text; }
            set { mName.Text = value; }
        }

        public string FileFormat
        {
            get { return GetControlString(mList); }
            set { SetControl(mList, value); }
        }
        #endregion
    }
}
