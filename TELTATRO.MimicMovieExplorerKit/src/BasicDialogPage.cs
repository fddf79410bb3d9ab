/*
 * Sets up a resizable dialog with one label and a text box that stretches in all four directions
 * as the window is resized. The constructor builds the designer layout, and the dialog lifecycle
 * overrides only pass through to the base Dialog.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMovieExplorerKit
{
	public class BasicDialogPage : Dialog
	{
		private System.ComponentModel.IContainer components;
		public BasicDialogPage()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// Clean up any resources being used.
		protected override void Dispose(bool disposing )
		{
			// Designer components are released only on an explicit dispose; a finalizer call
			// (disposing false) goes straight to the base.
			if ( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		private void InitializeComponent()
		{
            this.mLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.TextBox textBox1 = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            textBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            textBox1.Location = new System.Drawing.Point(65, 13);
            textBox1.Name = "sync_prop_name";
            textBox1.Size = new System.Drawing.Size(349, 20);
            textBox1.TabIndex = 3;
            // 
            // mLabel
            // 
            this.mLabel.AutoSize = true;
            this.mLabel.Location = new System.Drawing.Point(13, 16);
            this.mLabel.Name = "mLabel";
            this.mLabel.Size = new System.Drawing.Size(32, 14);
            this.mLabel.TabIndex = 2;
            this.mLabel.Text = "Label";
            // 
            // BasicDialogPage
            // 
            this.ClientSize = new System.Drawing.Size(426, 165);
            this.Controls.Add(textBox1);
            this.Controls.Add(this.mLabel);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(434, 176);
            this.Name = "BasicDialogPage";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Basic";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		private Label mLabel;
		#region standard_overrides
		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
		}
		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible(e);
		}
		protected override void OnAcceptInput(EventArgs e)
		{
			base.OnAcceptInput(e);
		}
		protected override void OnValidateInput(CancelEventArgs e)
		{
			base.OnValidateInput(e);
		}
		#endregion
	}
}
