/*
 * Builds the zoom-effect dialog's controls and their layout. A top-level checkbox turns the effect
 * on, an Options group holds numeric inputs and a line-colour picker, and a Preview group holds a
 * shape preview anchored on all four sides so it grows with the window. The constructor in the
 * other part calls InitializeComponent before anything else uses these fields.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.ControlsKit;
using TELTATRO.CommonDialogsKit;
using TELTATRO.XmlKit;
using TELTATRO.XmlFormatKit;
using TELTATRO.XmlFormatKit.Conditions;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.XmlConditionsKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CssKit;
using TELTATRO.ImageViewerKit;
using TELTATRO.CapturePaletteViewerKit;

namespace TELTATRO.CaptureEditorKit
{
	public partial class ZoomEffectDialogPage : Dialog
	{
		protected override void Dispose(bool disposing)
		{
			// Only the managed path disposes the component container; finalizer-driven calls skip
			// straight to the base class.
			if (disposing && ( components != null ))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// BeginInit/EndInit on the numeric inputs and the paired Suspend/ResumeLayout calls defer
		/// value and layout processing until every property is set.
		/// </summary>
		private void InitializeComponent()
		{
			this.label3 = new System.Windows.Forms.Label();
			this.sync_attribute_ZoomEffectMoveXFactor = new TELTATRO.AppKit.CustomNumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.sync_attribute_ZoomEffectMoveYFactor = new TELTATRO.AppKit.CustomNumericUpDown();
			this.sync_attribute_EnableZoomEffect = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.sync_attribute_ZoomEffectLineColor = new TELTATRO.ControlsKit.ColorToolStripDropDownButtonToolStrip();
			this.label5 = new System.Windows.Forms.Label();
			this.sync_attribute_ZoomEffectLineWidth = new TELTATRO.AppKit.CustomNumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this.sync_attribute_ZoomEffectFactor = new TELTATRO.AppKit.CustomNumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.mPreview = new TELTATRO.CapturePaletteViewerKit.ShapePreviewControl();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_ZoomEffectMoveXFactor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_ZoomEffectMoveYFactor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_ZoomEffectLineWidth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_ZoomEffectFactor)).BeginInit();
			this.groupBox4.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(10, 62);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(81, 13);
			this.label3.TabIndex = 5;
			this.label3.Text = "X Offset Factor:";
			// 
			// sync_attribute_ZoomEffectMoveXFactor
			// 
			this.sync_attribute_ZoomEffectMoveXFactor.DecimalValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
			this.sync_attribute_ZoomEffectMoveXFactor.Location = new System.Drawing.Point(102, 60);
			this.sync_attribute_ZoomEffectMoveXFactor.MultiPropertyValue = ((object)(new decimal(new int[] {
			0,
			0,
			0,
			0})));
			this.sync_attribute_ZoomEffectMoveXFactor.Name = "sync_attribute_ZoomEffectMoveXFactor";
			this.sync_attribute_ZoomEffectMoveXFactor.Size = new System.Drawing.Size(61, 20);
			this.sync_attribute_ZoomEffectMoveXFactor.TabIndex = 6;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(10, 86);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(81, 13);
			this.label4.TabIndex = 9;
			this.label4.Text = "Y Offset Factor:";
			// 
			// sync_attribute_ZoomEffectMoveYFactor
			// 
			this.sync_attribute_ZoomEffectMoveYFactor.DecimalValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
			this.sync_attribute_ZoomEffectMoveYFactor.Location = new System.Drawing.Point(102, 84);
			this.sync_attribute_ZoomEffectMoveYFactor.MultiPropertyValue = ((object)(new decimal(new int[] {
			0,
			0,
			0,
			0})));
			this.sync_attribute_ZoomEffectMoveYFactor.Name = "sync_attribute_ZoomEffectMoveYFactor";
			this.sync_attribute_ZoomEffectMoveYFactor.Size = new System.Drawing.Size(61, 20);
			this.sync_attribute_ZoomEffectMoveYFactor.TabIndex = 10;
			// 
			// sync_attribute_EnableZoomEffect
			// 
			this.sync_attribute_EnableZoomEffect.AutoSize = true;
			this.sync_attribute_EnableZoomEffect.Location = new System.Drawing.Point(15, 12);
			this.sync_attribute_EnableZoomEffect.Name = "sync_attribute_EnableZoomEffect";
			this.sync_attribute_EnableZoomEffect.Size = new System.Drawing.Size(120, 17);
			this.sync_attribute_EnableZoomEffect.TabIndex = 0;
			this.sync_attribute_EnableZoomEffect.Text = "Enable Zoom Effect";
			this.sync_attribute_EnableZoomEffect.UseVisualStyleBackColor = true;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(184, 50);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(57, 13);
			this.label2.TabIndex = 7;
			this.label2.Text = "Line Color:";
			// 
			// sync_attribute_ZoomEffectLineColor
			// 
			this.sync_attribute_ZoomEffectLineColor.AddAsIs = true;
			this.sync_attribute_ZoomEffectLineColor.AddDefault = true;
			this.sync_attribute_ZoomEffectLineColor.AddTransparent = false;
			this.sync_attribute_ZoomEffectLineColor.AllowMerge = false;
			this.sync_attribute_ZoomEffectLineColor.Color = System.Drawing.Color.Empty;
			this.sync_attribute_ZoomEffectLineColor.ColorSource = null;
			this.sync_attribute_ZoomEffectLineColor.Dock = System.Windows.Forms.DockStyle.None;
			this.sync_attribute_ZoomEffectLineColor.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.sync_attribute_ZoomEffectLineColor.Location = new System.Drawing.Point(266, 50);
			this.sync_attribute_ZoomEffectLineColor.Name = "sync_attribute_ZoomEffectLineColor";
			this.sync_attribute_ZoomEffectLineColor.Size = new System.Drawing.Size(35, 25);
			this.sync_attribute_ZoomEffectLineColor.TabIndex = 8;
			this.sync_attribute_ZoomEffectLineColor.TabStop = true;
			this.sync_attribute_ZoomEffectLineColor.Text = "colorToolStripDropDownButtonToolStrip1";
			this.sync_attribute_ZoomEffectLineColor.Value = null;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(184, 24);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(61, 13);
			this.label5.TabIndex = 2;
			this.label5.Text = "Line Width:";
			// 
			// sync_attribute_ZoomEffectLineWidth
			// 
			this.sync_attribute_ZoomEffectLineWidth.DecimalValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
			this.sync_attribute_ZoomEffectLineWidth.Location = new System.Drawing.Point(266, 22);
			this.sync_attribute_ZoomEffectLineWidth.MultiPropertyValue = ((object)(new decimal(new int[] {
			0,
			0,
			0,
			0})));
			this.sync_attribute_ZoomEffectLineWidth.Name = "sync_attribute_ZoomEffectLineWidth";
			this.sync_attribute_ZoomEffectLineWidth.Size = new System.Drawing.Size(61, 20);
			this.sync_attribute_ZoomEffectLineWidth.TabIndex = 3;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(10, 24);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(70, 13);
			this.label6.TabIndex = 0;
			this.label6.Text = "Zoom Factor:";
			// 
			// sync_attribute_ZoomEffectFactor
			// 
			this.sync_attribute_ZoomEffectFactor.DecimalValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
			this.sync_attribute_ZoomEffectFactor.Location = new System.Drawing.Point(102, 22);
			this.sync_attribute_ZoomEffectFactor.MultiPropertyValue = ((object)(new decimal(new int[] {
			0,
			0,
			0,
			0})));
			this.sync_attribute_ZoomEffectFactor.Name = "sync_attribute_ZoomEffectFactor";
			this.sync_attribute_ZoomEffectFactor.Size = new System.Drawing.Size(61, 20);
			this.sync_attribute_ZoomEffectFactor.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(333, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(33, 13);
			this.label1.TabIndex = 4;
			this.label1.Text = "pixels";
			// 
			// mPreview
			// 
			this.mPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.mPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mPreview.Location = new System.Drawing.Point(6, 19);
			this.mPreview.Name = "mPreview";
			this.mPreview.SimulatePrint = false;
			this.mPreview.Size = new System.Drawing.Size(367, 195);
			this.mPreview.TabIndex = 0;
			// 
			// groupBox4
			// 
			this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox4.Controls.Add(this.mPreview);
			this.groupBox4.Location = new System.Drawing.Point(12, 169);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(379, 220);
			this.groupBox4.TabIndex = 2;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Preview";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.sync_attribute_ZoomEffectLineColor);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.sync_attribute_ZoomEffectLineWidth);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.sync_attribute_ZoomEffectFactor);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.sync_attribute_ZoomEffectMoveXFactor);
			this.groupBox1.Controls.Add(this.sync_attribute_ZoomEffectMoveYFactor);
			this.groupBox1.Location = new System.Drawing.Point(12, 35);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(379, 128);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Options";
			// 
			// ZoomEffectDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(426, 401);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.sync_attribute_EnableZoomEffect);
			this.Controls.Add(this.groupBox1);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(434, 435);
			this.Name = "ZoomEffectDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Zoom Effect";
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_ZoomEffectMoveXFactor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_ZoomEffectMoveYFactor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_ZoomEffectLineWidth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_ZoomEffectFactor)).EndInit();
			this.groupBox4.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// Disposed in Dispose when not null.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label3;
		private CustomNumericUpDown sync_attribute_ZoomEffectMoveXFactor;
		private System.Windows.Forms.Label label4;
		private CustomNumericUpDown sync_attribute_ZoomEffectMoveYFactor;
		private System.Windows.Forms.CheckBox sync_attribute_EnableZoomEffect;
		private System.Windows.Forms.Label label2;
		private ColorToolStripDropDownButtonToolStrip sync_attribute_ZoomEffectLineColor;
		private System.Windows.Forms.Label label5;
		private CustomNumericUpDown sync_attribute_ZoomEffectLineWidth;
		private System.Windows.Forms.Label label6;
		private CustomNumericUpDown sync_attribute_ZoomEffectFactor;
		private System.Windows.Forms.Label label1;
		private TELTATRO.CapturePaletteViewerKit.ShapePreviewControl mPreview;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.GroupBox groupBox1;
    }
}
