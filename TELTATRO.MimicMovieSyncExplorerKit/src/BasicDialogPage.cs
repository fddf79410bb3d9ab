/*
 * Defines a resizable dialog with one label and one text box that stretches with the window, and
 * its lifecycle overrides only hand on to the base Dialog.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMovieSyncExplorerKit {
	public class BasicDialogPage : Dialog {

		System.ComponentModel.IContainer components = null;
		private Label mLabel;

		public BasicDialogPage( ) {
			InitializeComponent( );
		}

		protected override void OnDialogInit( EventArgs e ) {
			base.OnDialogInit( e );
		}

		protected override void OnDialogVisible( EventArgs e ) {
			base.OnDialogVisible( e );
		}

		protected override void OnAcceptInput( EventArgs e ) {
			base.OnAcceptInput( e );
		}
		
		protected override void OnValidateInput( CancelEventArgs e ) {
			base.OnValidateInput( e );
		}


		protected override void Dispose( bool disposing ) {
			if (disposing && (components != null)) {
				components.Dispose( );
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The text box is held only in a local variable, so once this returns it can be reached
		/// only through Controls, under its Name.
		/// </summary>
		private void InitializeComponent( ) {
			this.mLabel = new System.Windows.Forms.Label();
			System.Windows.Forms.TextBox textBox1 = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// sync_prop_name
			// 
			textBox1.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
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

	}
}
