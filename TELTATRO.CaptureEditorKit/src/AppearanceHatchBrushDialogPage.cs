/*
 * Edits a background hatch brush. The top group holds a list of hatch styles and a line-color
 * picker, and the bottom group holds a shape preview. At dialog init the color picker gets a
 * transparent choice and the style list is filled through AddList. After that, each UI update
 * request from the base Dialog redraws the preview as a rectangle.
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
	public class AppearanceHatchBrushDialogPage : Dialog
	{
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Label label2;
		private TELTATRO.ControlsKit.ColorToolStripDropDownButtonToolStrip sync_attribute_BackgroundHatchLineColor;


		#region Form Events


		private System.Windows.Forms.GroupBox mTopSplitPane;
		private System.Windows.Forms.ListBox sync_attribute_BackgroundHatchStyle;

		private EditorShapePreviewControl mPreview;
		private System.Windows.Forms.GroupBox mBottomSplitPane;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.label2 = new System.Windows.Forms.Label();
			this.sync_attribute_BackgroundHatchLineColor = new TELTATRO.ControlsKit.ColorToolStripDropDownButtonToolStrip();
			this.mTopSplitPane = new System.Windows.Forms.GroupBox();
			this.sync_attribute_BackgroundHatchStyle = new System.Windows.Forms.ListBox();
			this.mPreview = new TELTATRO.CaptureEditorKit.EditorShapePreviewControl();
			this.mBottomSplitPane = new System.Windows.Forms.GroupBox();
			this.mTopSplitPane.SuspendLayout();
			this.mBottomSplitPane.SuspendLayout();
			this.SuspendLayout();
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(250, 35);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(89, 13);
			this.label2.TabIndex = 24;
			this.label2.Text = "Hatch Line Color:";
			this.sync_attribute_BackgroundHatchLineColor.AddAsIs = true;
			this.sync_attribute_BackgroundHatchLineColor.AddDefault = true;
			this.sync_attribute_BackgroundHatchLineColor.AddTransparent = false;
			this.sync_attribute_BackgroundHatchLineColor.AllowMerge = false;
			this.sync_attribute_BackgroundHatchLineColor.Color = ((TELTATRO.CssKit.CssColor)(Color.Empty));
			this.sync_attribute_BackgroundHatchLineColor.ColorSource = null;
			this.sync_attribute_BackgroundHatchLineColor.Dock = System.Windows.Forms.DockStyle.None;
			this.sync_attribute_BackgroundHatchLineColor.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.sync_attribute_BackgroundHatchLineColor.Location = new System.Drawing.Point(253, 60);
			this.sync_attribute_BackgroundHatchLineColor.Name = "sync_attribute_BackgroundHatchLineColor";
			this.sync_attribute_BackgroundHatchLineColor.Size = new System.Drawing.Size(35, 25);
			this.sync_attribute_BackgroundHatchLineColor.TabIndex = 27;
			this.sync_attribute_BackgroundHatchLineColor.TabStop = true;
			this.sync_attribute_BackgroundHatchLineColor.Text = "colorToolStripDropDownButtonToolStrip1";
			this.sync_attribute_BackgroundHatchLineColor.Value = null;
			this.mTopSplitPane.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.mTopSplitPane.Controls.Add(this.sync_attribute_BackgroundHatchStyle);
			this.mTopSplitPane.Controls.Add(this.sync_attribute_BackgroundHatchLineColor);
			this.mTopSplitPane.Controls.Add(this.label2);
			this.mTopSplitPane.Location = new System.Drawing.Point(12, 12);
			this.mTopSplitPane.Name = "mTopSplitPane";
			this.mTopSplitPane.Size = new System.Drawing.Size(430, 286);
			this.mTopSplitPane.TabIndex = 1;
			this.mTopSplitPane.TabStop = false;
			this.mTopSplitPane.Text = "Hatch Brush";
			this.sync_attribute_BackgroundHatchStyle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)));
			this.sync_attribute_BackgroundHatchStyle.FormattingEnabled = true;
			this.sync_attribute_BackgroundHatchStyle.Location = new System.Drawing.Point(18, 29);
			this.sync_attribute_BackgroundHatchStyle.Name = "sync_attribute_BackgroundHatchStyle";
			this.sync_attribute_BackgroundHatchStyle.Size = new System.Drawing.Size(209, 238);
			this.sync_attribute_BackgroundHatchStyle.TabIndex = 26;
			this.mPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.mPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mPreview.Location = new System.Drawing.Point(6, 19);
			this.mPreview.Name = "mPreview";
			this.mPreview.SimulatePrint = false;
			this.mPreview.Size = new System.Drawing.Size(418, 135);
			this.mPreview.TabIndex = 43;
			this.mBottomSplitPane.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.mBottomSplitPane.Controls.Add(this.mPreview);
			this.mBottomSplitPane.Location = new System.Drawing.Point(12, 306);
			this.mBottomSplitPane.Name = "mBottomSplitPane";
			this.mBottomSplitPane.Size = new System.Drawing.Size(430, 160);
			this.mBottomSplitPane.TabIndex = 44;
			this.mBottomSplitPane.TabStop = false;
			this.mBottomSplitPane.Text = "Preview";
			this.ClientSize = new System.Drawing.Size(454, 478);
			this.Controls.Add(this.mBottomSplitPane);
			this.Controls.Add(this.mTopSplitPane);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(462, 512);
			this.Name = "AppearanceHatchBrushDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Hatch Brush";
			this.mTopSplitPane.ResumeLayout(false);
			this.mTopSplitPane.PerformLayout();
			this.mBottomSplitPane.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		public AppearanceHatchBrushDialogPage()
		{
			InitializeComponent();

		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);

			// The designer sets AddTransparent to false, so the transparent entry only appears
			// because it is switched on here at init.
			sync_attribute_BackgroundHatchLineColor.AddTransparent = true;

			// The style list is empty after InitializeComponent and gets its items only here, from
			// a HatchStyleDialogItemList.
			this.AddList(sync_attribute_BackgroundHatchStyle, new TELTATRO.CaptureEditorApi.HatchStyleDialogItemList(true, true), true);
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

		protected override bool OnControlClicked(Control e)
		{

			return base.OnControlClicked(e);
		}

		/// <summary>
		/// The preview is not redrawn while a changed-focus update is running.
		/// </summary>
		protected override void OnUpdateUI(Control e)
		{
			// do not update when in change command...
			if (CommandRouter.InChangedFocusUpdate)
				return;

			// In PreviewMode the preview control is left as it is.
			if (!this.PreviewMode)
			{
				mPreview.UpdatePreview("Rectangle");
			}
		}

		#endregion
	}
}
