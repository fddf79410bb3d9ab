/*
 * Offers a dialog for editing toolbar JavaScript in a fixed-width multiline text box, with a
 * button to load the text from a file. The Load click goes to LoadFile, which picks a file, reads
 * it and puts its text into the box. Read failures are reported instead of being thrown.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.MimicSkinEditorKit
{
	public class ToolbarScriptDialog : Dialog
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button mOK;
		private System.Windows.Forms.Button mCancel;
		private System.Windows.Forms.TextBox mScript;
		private System.Windows.Forms.Button mLoad;

		/// <summary>
		/// Exposes the text box control itself, not a copy of its text, so callers read and write
		/// the script through it.
		/// </summary>
		public System.Windows.Forms.TextBox Script
		{
			get
			{
				return mScript;
			}
		}

		public ToolbarScriptDialog()
		{
			InitializeComponent();
			this.HelpSystemCSHID = "Toolbar_JavaScript_Dialog";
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
		private void InitializeComponent() {
			this.mOK = new System.Windows.Forms.Button();
			this.mCancel = new System.Windows.Forms.Button();
			this.mScript = new System.Windows.Forms.TextBox();
			this.mLoad = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// mOK
			// 
			this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mOK.Location = new System.Drawing.Point(430, 407);
			this.mOK.Name = "mOK";
			this.mOK.Size = new System.Drawing.Size(75, 23);
			this.mOK.TabIndex = 2;
			this.mOK.Text = "OK";
			// 
			// mCancel
			// 
			this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancel.Location = new System.Drawing.Point(511, 407);
			this.mCancel.Name = "mCancel";
			this.mCancel.Size = new System.Drawing.Size(75, 23);
			this.mCancel.TabIndex = 3;
			this.mCancel.Text = "Cancel";
			// 
			// mScript
			// 
			this.mScript.AcceptsReturn = true;
			this.mScript.AcceptsTab = true;
			this.mScript.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			 | System.Windows.Forms.AnchorStyles.Left) 
			 | System.Windows.Forms.AnchorStyles.Right)));
			this.mScript.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte) (0)));
			this.mScript.Location = new System.Drawing.Point(12, 13);
			this.mScript.Multiline = true;
			this.mScript.Name = "mScript";
			this.mScript.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.mScript.Size = new System.Drawing.Size(574, 380);
			this.mScript.TabIndex = 0;
			this.mScript.WordWrap = false;
			// 
			// mLoad
			// 
			this.mLoad.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mLoad.Location = new System.Drawing.Point(12, 407);
			this.mLoad.Name = "mLoad";
			this.mLoad.Size = new System.Drawing.Size(88, 23);
			this.mLoad.TabIndex = 1;
			this.mLoad.Text = "Load File...";
			this.mLoad.UseVisualStyleBackColor = true;
			// 
			// ToolbarScriptDialog
			// 
			this.ClientSize = new System.Drawing.Size(598, 442);
			this.Controls.Add(this.mLoad);
			this.Controls.Add(this.mScript);
			this.Controls.Add(this.mCancel);
			this.Controls.Add(this.mOK);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(291, 269);
			this.Name = "ToolbarScriptDialog";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Toolbar JavaScript";
			this.TopMost = true;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// The filter comes out as "JavaScript Files (*.js)|*.js|All Files (*.*)|*.*". The dialog's
		/// remembered state under "PickJavaScriptFile" is restored before showing and stored right
		/// after, even when the user cancels.
		/// </summary>
		protected void LoadFile () {
			OpenFileDialog dlgOpen = new OpenFileDialog();

			dlgOpen.CheckFileExists = true;
			dlgOpen.RestoreDirectory = true;

			string t = "*.js";
			dlgOpen.Filter = "";
			dlgOpen.Filter += string.Format("JavaScript Files ({0})|{0}",t);
			dlgOpen.Filter += string.Format("|All Files (*.*)|*.*");
			using (dlgOpen) {
				RestoreNamedFileDialog(dlgOpen,"PickJavaScriptFile");

				DialogResult rs = dlgOpen.ShowDialog();
				StoreNamedFileDialog(dlgOpen,"PickJavaScriptFile");
				if (rs != DialogResult.OK) {
					return;
				}

				Url url = new Url(dlgOpen.FileName);
				// Any exception from reading is recorded on ExecContext and reported as "Failed to
				// read file". The text box then keeps its old text.
				try {
					string value = FileSystem.Shared.ReadStringFromDisk(url);
					SetMultilineText(mScript,value);
				}
				catch (Exception ex) {
					ExecContext.LastException = ex;
					UA.ReportLastException("Failed to read file",ExecContext);
				}
			}
		}

		protected override void LoadFromPropertyBag (PropertyBag bag) {
			base.LoadFromPropertyBag (bag);
		}

		protected override bool OnControlClicked (Control c) {
			if (c == mLoad) {
				LoadFile();
				return true;
			}
			return base.OnControlClicked (c);
		}

		/// <summary>
		/// The help ID is set again before base.OnDialogInit, so it is in place while the base init
		/// runs.
		/// </summary>
		protected override void OnDialogInit (EventArgs e) {
			this.HelpSystemCSHID = "Toolbar_JavaScript_Dialog";
			base.OnDialogInit (e);
		}

		/// <summary>
		/// This override does not call the base class, so the base per-control UI update never runs
		/// for this dialog.
		/// </summary>
		protected override void OnUpdateUI (Control c) {
		}

		public override void SaveToPropertyBag (PropertyBag bag) {
			base.SaveToPropertyBag (bag);
		}
	}
}
