/*
 * Builds a small resizable "Layer" dialog with a name text box and a "Hidden" check box inside an
 * "Options" group. Every dialog event is passed unchanged to the Dialog base class.
 */
using System;
using System.Windows.Forms;

using System.ComponentModel;

using TELTATRO.CoreKit;
using TELTATRO.CaptureControllerKit;
using TELTATRO.AppKit;

namespace TELTATRO.CaptureEditorKit
{
	public class LayerDialogPage : Dialog
	{
		#region Editor Protocol

		public LayerDialogPage()
		{
			InitializeComponent();

			// Set after InitializeComponent, so the controls exist before the help ID is assigned.
			HelpSystemCSHID = "CSHIDXXX";
		}

		#region SyncEvents

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
		}

		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible( e);
		}

		protected override void OnAcceptInput(EventArgs e)
		{
			base.OnAcceptInput(e);
		}

		protected override void OnValidateInput(CancelEventArgs e)
		{
			base.OnValidateInput(e);
		}

		protected override bool OnControlClicked(Control c)
		{
			return base.OnControlClicked(c);
		}

		#endregion

		#endregion

        protected override void Dispose(bool disposing)
        {
            // Only the explicit Dispose path releases the container. Disposal then continues in
            // the base class on both paths.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
			this.mImageTextGroupBox = new System.Windows.Forms.GroupBox();
			this.mScreenTipLabel = new System.Windows.Forms.Label();
			this.sync_attribute_Name = new System.Windows.Forms.TextBox();
			this.sync_attribute_Hidden = new System.Windows.Forms.CheckBox();
			this.mImageTextGroupBox.SuspendLayout();
			this.SuspendLayout();
			//
			// mImageTextGroupBox
			//
			this.mImageTextGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) |
			System.Windows.Forms.AnchorStyles.Right)));
			this.mImageTextGroupBox.Controls.Add(this.sync_attribute_Hidden);
			this.mImageTextGroupBox.Controls.Add(this.mScreenTipLabel);
			this.mImageTextGroupBox.Controls.Add(this.sync_attribute_Name);
			this.mImageTextGroupBox.Location = new System.Drawing.Point(12, 12);
			this.mImageTextGroupBox.Name = "mImageTextGroupBox";
			this.mImageTextGroupBox.Size = new System.Drawing.Size(375, 149);
			this.mImageTextGroupBox.TabIndex = 1;
			this.mImageTextGroupBox.TabStop = false;
			this.mImageTextGroupBox.Text = "Options";
			//
			// mScreenTipLabel
			//
			this.mScreenTipLabel.Location = new System.Drawing.Point(14, 32);
			this.mScreenTipLabel.Name = "mScreenTipLabel";
			this.mScreenTipLabel.Size = new System.Drawing.Size(85, 13);
			this.mScreenTipLabel.TabIndex = 3;
			this.mScreenTipLabel.Text = "Layer Name:";
			this.mScreenTipLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// sync_attribute_Name
			//
			this.sync_attribute_Name.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) |
			System.Windows.Forms.AnchorStyles.Right)));
			this.sync_attribute_Name.Location = new System.Drawing.Point(17, 48);
			this.sync_attribute_Name.Name = "sync_attribute_Name";
			this.sync_attribute_Name.Size = new System.Drawing.Size(338, 20);
			this.sync_attribute_Name.TabIndex = 4;
			//
			// sync_attribute_Hidden
			//
			this.sync_attribute_Hidden.AutoSize = true;
			this.sync_attribute_Hidden.Location = new System.Drawing.Point(17, 91);
			this.sync_attribute_Hidden.Name = "sync_attribute_Hidden";
			this.sync_attribute_Hidden.Size = new System.Drawing.Size(60, 17);
			this.sync_attribute_Hidden.TabIndex = 5;
			this.sync_attribute_Hidden.Text = "Hidden";
			this.sync_attribute_Hidden.UseVisualStyleBackColor = true;
			//
			// LayerDialogPage
			//
			this.ClientSize = new System.Drawing.Size(399, 380);
			this.Controls.Add(this.mImageTextGroupBox);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(415, 416);
			this.Name = "LayerDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Layer";
			this.mImageTextGroupBox.ResumeLayout(false);
			this.mImageTextGroupBox.PerformLayout();
			this.ResumeLayout(false);

        }

		private IContainer components;
		private GroupBox mImageTextGroupBox;
		private Label mScreenTipLabel;
		private TextBox sync_attribute_Name;
		private CheckBox sync_attribute_Hidden;
	}
}
