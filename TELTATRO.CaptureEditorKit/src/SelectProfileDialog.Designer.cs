using System.ComponentModel;
using System.Windows.Forms;

namespace TELTATRO.CaptureEditorKit
{
    public partial class SelectProfileDialog : TELTATRO.AppKit.Dialog
    {
        private IContainer components = null;

        private System.Windows.Forms.Button mOK;
        private System.Windows.Forms.Button mCancel;
        System.Windows.Forms.ComboBox mProfile;
        System.Windows.Forms.ListBox mShapeMode;
        System.Windows.Forms.CheckBox mShapesOnBottom;
        System.Windows.Forms.Label mLabel;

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
            this.mProfile = new System.Windows.Forms.ComboBox();
            this.mShapeMode = new System.Windows.Forms.ListBox();
            this.mShapesOnBottom = new System.Windows.Forms.CheckBox();
            this.mLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mOK
            // 
            this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mOK.Location = new System.Drawing.Point(150, 168);
            this.mOK.Name = "mOK";
            this.mOK.Size = new System.Drawing.Size(80, 23);
            this.mOK.TabIndex = 0;
            this.mOK.Text = "Apply";
            this.mOK.UseVisualStyleBackColor = true;
            // 
            // mCancel
            // 
            this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancel.Location = new System.Drawing.Point(236, 168);
            this.mCancel.Name = "mCancel";
            this.mCancel.Size = new System.Drawing.Size(80, 23);
            this.mCancel.TabIndex = 1;
            this.mCancel.Text = "Cancel";
            this.mCancel.UseVisualStyleBackColor = true;
            // 
            // mProfile
            // 
            this.mProfile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mProfile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mProfile.FormattingEnabled = true;
            this.mProfile.Location = new System.Drawing.Point(12, 12);
            this.mProfile.Name = "mProfile";
            this.mProfile.Size = new System.Drawing.Size(304, 21);
            this.mProfile.TabIndex = 18;
            // 
            // mShapeMode
            // 
            this.mShapeMode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mShapeMode.FormattingEnabled = true;
            this.mShapeMode.Location = new System.Drawing.Point(12, 39);
            this.mShapeMode.Name = "mShapeMode";
            this.mShapeMode.Size = new System.Drawing.Size(304, 69);
            this.mShapeMode.TabIndex = 22;
            // 
            // mShapesOnBottom
            // 
            this.mShapesOnBottom.AutoSize = true;
            this.mShapesOnBottom.Location = new System.Drawing.Point(13, 115);
            this.mShapesOnBottom.Name = "mShapesOnBottom";
            this.mShapesOnBottom.Size = new System.Drawing.Size(216, 17);
            this.mShapesOnBottom.TabIndex = 23;
            this.mShapesOnBottom.Text = "Put profile shapes beneath other shapes";
            this.mShapesOnBottom.UseVisualStyleBackColor = true;
            // 
            // mLabel
            // 
            this.mLabel.AutoSize = true;
            this.mLabel.Location = new System.Drawing.Point(12, 135);
            this.mLabel.Name = "mLabel";
            this.mLabel.Size = new System.Drawing.Size(303, 13);
            this.mLabel.TabIndex = 24;
            this.mLabel.Text = "(By default, profile shapes will be on the top layer of the image.)";
            // 
            // SelectProfileDialog
            // 
            this.AcceptButton = this.mOK;
            this.CancelButton = this.mCancel;
            this.ClientSize = new System.Drawing.Size(328, 202);
            this.Controls.Add(this.mLabel);
            this.Controls.Add(this.mShapesOnBottom);
            this.Controls.Add(this.mShapeMode);
            this.Controls.Add(this.mProfile);
            this.Controls.Add(this.mCancel);
            this.Controls.Add(this.mOK);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(344, 238);
            this.Name = "SelectProfileDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Apply Profile";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

    }
}
