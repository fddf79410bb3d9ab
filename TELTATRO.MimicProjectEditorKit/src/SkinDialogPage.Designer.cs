namespace TELTATRO.MimicProjectEditorKit
{
    partial class SkinDialogPage 
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
    	private void InitializeComponent()
    	{
    		this.mEditSkin = new System.Windows.Forms.Button();
    		this.label1 = new System.Windows.Forms.Label();
    		this.sync_attribute_EmbeddedSkin_Enable = new System.Windows.Forms.CheckBox();
    		this.mPreview = new TELTATRO.MimicControlsKit.SkinPreviewControl();
    		this.SuspendLayout();
    		// 
    		// mEditSkin
    		// 
    		this.mEditSkin.Location = new System.Drawing.Point(15, 12);
    		this.mEditSkin.Name = "mEditSkin";
    		this.mEditSkin.Size = new System.Drawing.Size(145, 23);
    		this.mEditSkin.TabIndex = 8;
    		this.mEditSkin.Text = "Edit Skin...";
    		this.mEditSkin.UseVisualStyleBackColor = true;
    		// 
    		// label1
    		// 
    		this.label1.AutoSize = true;
    		this.label1.Location = new System.Drawing.Point(12, 50);
    		this.label1.Name = "label1";
    		this.label1.Size = new System.Drawing.Size(48, 13);
    		this.label1.TabIndex = 12;
    		this.label1.Text = "Preview:";
    		// 
    		// sync_attribute_EmbeddedSkin_Enable
    		// 
    		this.sync_attribute_EmbeddedSkin_Enable.AutoSize = true;
    		this.sync_attribute_EmbeddedSkin_Enable.Location = new System.Drawing.Point(166, 16);
    		this.sync_attribute_EmbeddedSkin_Enable.Name = "sync_attribute_EmbeddedSkin_Enable";
    		this.sync_attribute_EmbeddedSkin_Enable.Size = new System.Drawing.Size(210, 17);
    		this.sync_attribute_EmbeddedSkin_Enable.TabIndex = 13;
    		this.sync_attribute_EmbeddedSkin_Enable.Text = "Enable Embedded Toolbar (Flash Only)";
    		this.sync_attribute_EmbeddedSkin_Enable.UseVisualStyleBackColor = true;
    		this.sync_attribute_EmbeddedSkin_Enable.Visible = false;
    		// 
    		// mPreview
    		// 
    		this.mPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
    		            | System.Windows.Forms.AnchorStyles.Left) 
    		            | System.Windows.Forms.AnchorStyles.Right)));
    		this.mPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
    		this.mPreview.Location = new System.Drawing.Point(15, 81);
    		this.mPreview.Name = "mPreview";
    		this.mPreview.Sections = null;
    		this.mPreview.Size = new System.Drawing.Size(428, 254);
    		this.mPreview.TabIndex = 11;
    		// 
    		// SkinDialogPage
    		// 
    		this.ClientSize = new System.Drawing.Size(455, 347);
    		this.Controls.Add(this.sync_attribute_EmbeddedSkin_Enable);
    		this.Controls.Add(this.mPreview);
    		this.Controls.Add(this.mEditSkin);
    		this.Controls.Add(this.label1);
    		this.MinimizeBox = false;
    		this.MinimumSize = new System.Drawing.Size(434, 176);
    		this.Name = "SkinDialogPage";
    		this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
    		this.Text = "Skin";
    		this.ResumeLayout(false);
    		this.PerformLayout();
    	}

        #endregion

        private System.Windows.Forms.Button mEditSkin;
    	private TELTATRO.MimicControlsKit.SkinPreviewControl mPreview;
    	private System.Windows.Forms.Label label1;
    	private System.Windows.Forms.CheckBox sync_attribute_EmbeddedSkin_Enable;
    }
}
