/*
 * Shows a shape preview in one group box, with an Update check box on the group's top edge. When
 * the base Dialog requests a UI update for a control, the preview is redrawn through
 * UpdatePreview. The redraw happens only if no changed-focus update is running, the page is not in
 * PreviewMode and Update is checked.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using TELTATRO.XmlKit;
using TELTATRO.CaptureCompilerKit;
using TELTATRO.CoreKit;
using TELTATRO.CssKit;
using TELTATRO.AppKit;
using TELTATRO.ControlsKit;
using TELTATRO.SpellCheckKit;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.XmlFormatKit;
using TELTATRO.CapturePaletteViewerKit;
using TELTATRO.CommonDialogsKit;
using TELTATRO.XmlTextApi;
using TELTATRO.MoviePlayerKit;
using TELTATRO.ImageViewerKit;
using System.Reflection.Emit;
using System.Windows.Forms.Design;

namespace TELTATRO.CaptureEditorKit
{
	public class PreviewShapeDialogPage : Dialog
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.GroupBox groupBox4;

		private EditorShapePreviewControl mPreview;
		private System.Windows.Forms.CheckBox registry_Update;

		public PreviewShapeDialogPage()
		{
			InitializeComponent();

		}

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

		protected override void OnUpdateUI(Control e)
		{
			// do not update when in change command...
			if (CommandRouter.InChangedFocusUpdate)
				return;

			// An update request without a control never redraws the preview.
			if (e == null)
				return;

			if (!this.PreviewMode)
				UpdatePreview();
		}

		/// <summary>
		/// The Update check box gates every redraw, so unchecking it freezes the preview at its
		/// last drawn state.
		/// </summary>
		protected void UpdatePreview()
		{
			if (registry_Update.Checked)
				mPreview.UpdatePreview();
		}

		protected override void Dispose(bool disposing)
		{
			// The components container is disposed only on an explicit Dispose, never from the
			// finalizer path.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.mPreview = new TELTATRO.CaptureEditorKit.EditorShapePreviewControl();
			this.registry_Update = new System.Windows.Forms.CheckBox();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox4.Controls.Add(this.registry_Update);
			this.groupBox4.Controls.Add(this.mPreview);
			this.groupBox4.Location = new System.Drawing.Point(12, 12);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(486, 103);
			this.groupBox4.TabIndex = 0;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Preview";
			this.mPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.mPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mPreview.Location = new System.Drawing.Point(6, 19);
			this.mPreview.Name = "mPreview";
			this.mPreview.SimulatePrint = false;
			this.mPreview.Size = new System.Drawing.Size(469, 78);
			this.mPreview.TabIndex = 0;
			this.registry_Update.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.registry_Update.AutoSize = true;
			this.registry_Update.Location = new System.Drawing.Point(414, 0);
			this.registry_Update.Name = "registry_Update";
			this.registry_Update.Size = new System.Drawing.Size(61, 17);
			this.registry_Update.TabIndex = 1;
			this.registry_Update.Text = "Update";
			this.registry_Update.UseVisualStyleBackColor = true;
			this.ClientSize = new System.Drawing.Size(510, 127);
			this.Controls.Add(this.groupBox4);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(526, 135);
			this.Name = "PreviewShapeDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Preview";
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
