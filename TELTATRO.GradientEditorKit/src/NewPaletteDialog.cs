/*
 * Asks for a new palette name and, during validation, turns it into a file location in a My
 * Palettes folder under the user's documents path. Names that fail file-name checks, or that point
 * at an existing palette file, are rejected so the user can try again. The caller runs the dialog
 * and, unless it was cancelled, reads EnteredUrl for the path to create. PaletteName is the raw
 * text of the box. EnteredUrl is computed only inside OnValidateInput, so it holds nothing useful
 * until validation has run.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.GradientEditorKit
{
	public class NewPaletteDialog : Dialog
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button mOK;
		private System.Windows.Forms.Button mCancel;
		private System.Windows.Forms.Label mLabel;
		private System.Windows.Forms.TextBox mName;

		public string PaletteName {
			get { return mName.Text;	}
			set { mName.Text = value;	}
		}

		private IUrl mUrl;
		public IUrl EnteredUrl {
			get { return mUrl;	}
			set { mUrl = value;	}
		}

		public NewPaletteDialog() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.HelpSystemCSHID = "CSHIDXXX";
		}
		protected override void OnDialogInit (EventArgs e) {
			base.OnDialogInit (e);
		}
		protected override void OnDialogVisible (EventArgs e) {
			base.OnDialogVisible (e);
			// Focus goes to the name box once the dialog is shown, so the user can start typing
			// right away.
			mName.Select ();
		}
		protected override void OnAcceptInput(EventArgs e) {
			base.OnAcceptInput (e);
		}
		protected override void OnValidateInput(CancelEventArgs e) {
			// A name that fails the file-name check cancels acceptance before any path is built,
			// so mUrl keeps its earlier value.
			if (!ValidateFileName(mName, "Palette name", false)) {
				e.Cancel = true;
				return;
			}
			
			// Example: the name Warm gives a My Palettes/Warm file in the user documents path,
			// with the PaletteFile extension applied.
			IUrl url = new Url (Url.UserDocumentsPath);
			url = url.AddFolder ("My Palettes");
			url = url.AddFile (mName.Text);
			url = url.ToExtension (PaletteFile.Extension);
			// mUrl is stored before the existence check, so after a clash EnteredUrl still holds
			// the path that was refused.
			mUrl = url;

			if (url.DoesFileExist ()) {
				// The full file-system path is placed in the message so the user can see which
				// file already exists.
				UA.Format ("The palette {0} already exists.\n\nPlease enter another name.", url.ToFileSystemPath ());
				UA.ReportException ();
				ShowValidationError (mName);
				e.Cancel = true;
				return;
			}
			
			base.OnValidateInput (e);
		}
		protected override void Dispose (bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose ();
				}
			}
			base.Dispose (disposing);
		}
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.mOK = new System.Windows.Forms.Button();
			this.mCancel = new System.Windows.Forms.Button();
			this.mLabel = new System.Windows.Forms.Label();
			this.mName = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// mOK
			// 
			this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mOK.Location = new System.Drawing.Point(257, 107);
			this.mOK.Name = "mOK";
			this.mOK.TabIndex = 0;
			this.mOK.Text = "OK";
			// 
			// mCancel
			// 
			this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancel.Location = new System.Drawing.Point(339, 107);
			this.mCancel.Name = "mCancel";
			this.mCancel.TabIndex = 1;
			this.mCancel.Text = "Cancel";
			// 
			// mLabel
			// 
			this.mLabel.AutoSize = true;
			this.mLabel.Location = new System.Drawing.Point(13, 13);
			this.mLabel.Name = "mLabel";
			this.mLabel.Size = new System.Drawing.Size(211, 14);
			this.mLabel.TabIndex = 2;
			this.mLabel.Text = "Enter a name for the palette:";
			// 
			// mName
			// 
			this.mName.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.mName.Location = new System.Drawing.Point(14, 38);
			this.mName.Name = "mName";
			this.mName.Size = new System.Drawing.Size(400, 20);
			this.mName.TabIndex = 3;

			this.AcceptButton = this.mOK;
			this.CancelButton = this.mCancel;
			this.ClientSize = new System.Drawing.Size(426, 142);
			this.Controls.Add(this.mName);
			this.Controls.Add(this.mLabel);
			this.Controls.Add(this.mCancel);
			this.Controls.Add(this.mOK);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(333, 142);
			this.Name = "NewPaletteDialog";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "New Palette";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
