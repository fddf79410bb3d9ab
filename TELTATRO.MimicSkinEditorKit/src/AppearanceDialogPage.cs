/*
 * Hosts the page that holds three option checkboxes and buttons to import or export a whole skin.
 * Clicks on the two buttons are intercepted in OnControlClicked and sent to ImportSkin or
 * ExportSkin, and each of those runs its own modal dialog. The import path hands the picked skin's
 * root XML to RunOperation under the "skin" property path. MimicSkinEditor.SetProperty handles
 * that same path by replacing the document's root content.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlStylesKit;
using TELTATRO.MimicControlsKit;
using TELTATRO.MimicProjectKit;

namespace TELTATRO.MimicSkinEditorKit
{
	public class AppearanceDialogPage : Dialog
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.CheckBox sync_attribute_ToolbarAtTop;
		private System.Windows.Forms.CheckBox sync_attribute_ToolbarAtBottom;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button mExport;
		private System.Windows.Forms.Button mImport;
		private System.Windows.Forms.CheckBox sync_attribute_CenterScreenProgressBar;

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
			this.sync_attribute_ToolbarAtTop = new System.Windows.Forms.CheckBox();
			this.sync_attribute_ToolbarAtBottom = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.sync_attribute_CenterScreenProgressBar = new System.Windows.Forms.CheckBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.mExport = new System.Windows.Forms.Button();
			this.mImport = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// sync_attribute_ToolbarAtTop
			// 
			this.sync_attribute_ToolbarAtTop.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			 | System.Windows.Forms.AnchorStyles.Right)));
			this.sync_attribute_ToolbarAtTop.AutoSize = true;
			this.sync_attribute_ToolbarAtTop.Location = new System.Drawing.Point(15, 28);
			this.sync_attribute_ToolbarAtTop.Name = "sync_attribute_ToolbarAtTop";
			this.sync_attribute_ToolbarAtTop.Size = new System.Drawing.Size(115, 17);
			this.sync_attribute_ToolbarAtTop.TabIndex = 10;
			this.sync_attribute_ToolbarAtTop.Text = "Toolbar At Top      ";
			// 
			// sync_attribute_ToolbarAtBottom
			// 
			this.sync_attribute_ToolbarAtBottom.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			 | System.Windows.Forms.AnchorStyles.Right)));
			this.sync_attribute_ToolbarAtBottom.AutoSize = true;
			this.sync_attribute_ToolbarAtBottom.Location = new System.Drawing.Point(15, 51);
			this.sync_attribute_ToolbarAtBottom.Name = "sync_attribute_ToolbarAtBottom";
			this.sync_attribute_ToolbarAtBottom.Size = new System.Drawing.Size(129, 17);
			this.sync_attribute_ToolbarAtBottom.TabIndex = 13;
			this.sync_attribute_ToolbarAtBottom.Text = "Toolbar At Bottom      ";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.sync_attribute_CenterScreenProgressBar);
			this.groupBox1.Controls.Add(this.sync_attribute_ToolbarAtBottom);
			this.groupBox1.Controls.Add(this.sync_attribute_ToolbarAtTop);
			this.groupBox1.Location = new System.Drawing.Point(12, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(388, 127);
			this.groupBox1.TabIndex = 14;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Options";
			// 
			// sync_attribute_CenterScreenProgressBar
			// 
			this.sync_attribute_CenterScreenProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			 | System.Windows.Forms.AnchorStyles.Right)));
			this.sync_attribute_CenterScreenProgressBar.Location = new System.Drawing.Point(15, 74);
			this.sync_attribute_CenterScreenProgressBar.Name = "sync_attribute_CenterScreenProgressBar";
			this.sync_attribute_CenterScreenProgressBar.Size = new System.Drawing.Size(220, 17);
			this.sync_attribute_CenterScreenProgressBar.TabIndex = 14;
			this.sync_attribute_CenterScreenProgressBar.Text = "Center Screen Progress Bar ";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.mExport);
			this.groupBox2.Controls.Add(this.mImport);
			this.groupBox2.Location = new System.Drawing.Point(12, 145);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(388, 108);
			this.groupBox2.TabIndex = 15;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Import / Export";
			// 
			// mExport
			// 
			this.mExport.Location = new System.Drawing.Point(23, 62);
			this.mExport.Name = "mExport";
			this.mExport.Size = new System.Drawing.Size(129, 23);
			this.mExport.TabIndex = 1;
			this.mExport.Text = "Export Skin...";
			this.mExport.UseVisualStyleBackColor = true;
			// 
			// mImport
			// 
			this.mImport.Location = new System.Drawing.Point(23, 33);
			this.mImport.Name = "mImport";
			this.mImport.Size = new System.Drawing.Size(129, 23);
			this.mImport.TabIndex = 0;
			this.mImport.Text = "Import Skin...";
			this.mImport.UseVisualStyleBackColor = true;
			// 
			// AppearanceDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(412, 292);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(420, 299);
			this.Name = "AppearanceDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Basic";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Looks up the owning editor through CommandRouter and casts it. A null result stays null,
		/// but an editor of another type throws InvalidCastException.
		/// </summary>
		public MimicSkinEditor Editor
		{
			get
			{
				return(MimicSkinEditor)CommandRouter.FindEditor(this);
			}
		}

		public AppearanceDialogPage()
		{
			InitializeComponent();
		}


		protected override void OnAcceptInput (EventArgs e) {
			base.OnAcceptInput(e);
		}

		/// <summary>
		/// Returning true marks the click as handled, so base.OnControlClicked is only reached for
		/// controls other than the two skin buttons.
		/// </summary>
		protected override bool OnControlClicked (Control c) {
			if (c == mExport) {
				ExportSkin();
				return true;
			}
			if (c == mImport) {
				ImportSkin();
				return true;
			}
			return base.OnControlClicked (c);
		}

		protected override void OnDialogInit (EventArgs e) {
			base.OnDialogInit (e);
		}

		protected override void OnDialogVisible (EventArgs e) {
			base.OnDialogVisible (e);
		}

		protected override void OnSetPath (PropertyPath path,object val) {
			base.OnSetPath (path,val);
		}

		protected override void OnUpdateUI (Control c) {
			base.OnUpdateUI (c);
		}

		/// <summary>
		/// A cancelled pick returns before anything is read. Otherwise the skin file's root element
		/// is passed as one OuterXml string, with "Import" as the operation label.
		/// </summary>
		protected void ImportSkin () {
			using (PickSkinDialog dlg = new PickSkinDialog()) {
				DialogResult ds = dlg.Run(this);
				if (ds == DialogResult.Cancel) {
					return;
				}
				RunOperation(new DialogPropertyPath("skin"),dlg.AquireSkinFile().Root.OuterXml,"Import");
			}
		}
		/// <summary>
		/// The editor's current skin file is given to the dialog before Run, so it is in place when
		/// the dialog shows.
		/// </summary>
		protected void ExportSkin () {
			using (SaveSkinDialog dlg = new SaveSkinDialog()) {
				dlg.SkinFileToExport = this.Editor.SkinFile;
				DialogResult ds = dlg.Run(this);
				if (ds == DialogResult.Cancel) {
					return;
				}
			}
		}

	}
}
