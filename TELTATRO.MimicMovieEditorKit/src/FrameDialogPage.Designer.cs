using System.ComponentModel;
using System.Windows.Forms;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMovieEditorKit
{
    partial class FrameDialogPage
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label mLabel;
        private System.Windows.Forms.NumericUpDown sync_attribute_TimeSpanSeconds;
        private System.Windows.Forms.Label label1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mLabel = new System.Windows.Forms.Label();
            this.sync_attribute_TimeSpanSeconds = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_TimeSpanSeconds)).BeginInit();
            this.SuspendLayout();
            // 
            // mLabel
            // 
            this.mLabel.AutoSize = true;
            this.mLabel.Location = new System.Drawing.Point(13, 16);
            this.mLabel.Name = "mLabel";
            this.mLabel.Size = new System.Drawing.Size(183, 13);
            this.mLabel.TabIndex = 2;
            this.mLabel.Text = "Specify the display time for this frame:";
            // 
            // sync_attribute_TimeSpanSeconds
            // 
            this.sync_attribute_TimeSpanSeconds.Location = new System.Drawing.Point(16, 43);
            this.sync_attribute_TimeSpanSeconds.Name = "sync_attribute_TimeSpanSeconds";
            this.sync_attribute_TimeSpanSeconds.Size = new System.Drawing.Size(82, 20);
            this.sync_attribute_TimeSpanSeconds.TabIndex = 3;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(102, 45);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(47, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "seconds";
            // 
            // FrameDialogPage
            // 
            this.ClientSize = new System.Drawing.Size(292, 106);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.sync_attribute_TimeSpanSeconds);
            this.Controls.Add(this.mLabel);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(308, 142);
            this.Name = "FrameDialogPage";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Basic";
            ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_TimeSpanSeconds)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
