/*
 * Dialog page for editing a light effect: one checkbox turns it on or off, and the colour,
 * transparency, centre X/Y and intensity controls sit beside it in one group box. A second group
 * box shows a shape preview. Each trackbar's Tag names a numeric box after "autosync:". OnUpdateUI
 * ties the enabled state of the dependent controls to the checkbox and refreshes the preview
 * unless PreviewMode is set.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CssKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CaptureEditorKit
{
	public class LightEffectDialogPage : Dialog
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		#region Construction
		public LightEffectDialogPage() : this(false)
		{
		}

		/// <summary>
		/// Passing true hides only the preview group box; OnUpdateUI still calls
		/// mPreview.UpdatePreview when PreviewMode is false.
		/// </summary>
		public LightEffectDialogPage(bool hidePreview)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			if (hidePreview)
				groupBox4.Visible = false;
		}
		#endregion

		#region Dialog Events

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);

			// Bounds the transparency box to 0–100 after the base init runs, matching the
			// transparency trackbar's Maximum of 100.
			sync_attribute_LightEffectTransparencyPercentage.Minimum = 0;
			sync_attribute_LightEffectTransparencyPercentage.Maximum = 100;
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

		protected void UpdatePreview()
		{
			mPreview.UpdatePreview();
		}

		protected override void OnUpdateUI(Control e)
		{
			// Returns early during a focus-change update, so neither enabled states nor the
			// preview change then.
			if (CommandRouter.InChangedFocusUpdate)
				return;

			// Five controls follow the checkbox; both intensity controls are not in this list and
			// stay as they are.
			sync_attribute_LightEffectCenterX.Enabled = sync_attribute_EnableLightEffect.Checked;
			sync_attribute_LightEffectCenterY.Enabled = sync_attribute_EnableLightEffect.Checked;

			sync_attribute_LightEffectColor.Enabled = sync_attribute_EnableLightEffect.Checked;
			sync_attribute_LightEffectTransparencyPercentage.Enabled = sync_attribute_EnableLightEffect.Checked;
			read_attribute_LightEffectTransparencyPercentage.Enabled = sync_attribute_EnableLightEffect.Checked;

			if (!PreviewMode)
				UpdatePreview();
		}

		#endregion


		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The components container is disposed only on an explicit Dispose, not from a
			// finalizer.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion Dispose

		#region Windows Form Designer generated code

		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.CheckBox sync_attribute_EnableLightEffect;

		private System.Windows.Forms.Label label1;
		private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_LightEffectTransparencyPercentage;

		private System.Windows.Forms.Label label2;
		private TELTATRO.ControlsKit.ColorToolStripDropDownButtonToolStrip sync_attribute_LightEffectColor;

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label5;
		private TELTATRO.ControlsKit.CssLengthControl sync_attribute_LightEffectCenterX;
		private TELTATRO.ControlsKit.CssLengthControl sync_attribute_LightEffectCenterY;
		/// <summary>
		/// The decimal constructor scale of 1 in Increment gives 0.1, so the box runs 0 to 1 in 0.1
		/// steps with two decimals, while its trackbar spans 0–100 with ConvertToPercent set.
		/// </summary>
		private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_LightEffectFactor;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TrackBar read_attribute_LightEffectTransparencyPercentage;
		private System.Windows.Forms.GroupBox groupBox4;
		private EditorShapePreviewControl mPreview;
		private CustomTrackBar read_attribute_LightEffectFactor;

		private void InitializeComponent()
		{
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.sync_attribute_EnableLightEffect = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.sync_attribute_LightEffectTransparencyPercentage = new TELTATRO.AppKit.CustomNumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.sync_attribute_LightEffectColor = new TELTATRO.ControlsKit.ColorToolStripDropDownButtonToolStrip();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.sync_attribute_LightEffectFactor = new TELTATRO.AppKit.CustomNumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this.read_attribute_LightEffectTransparencyPercentage = new System.Windows.Forms.TrackBar();
			this.sync_attribute_LightEffectCenterY = new TELTATRO.ControlsKit.CssLengthControl();
			this.sync_attribute_LightEffectCenterX = new TELTATRO.ControlsKit.CssLengthControl();
			this.label5 = new System.Windows.Forms.Label();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.mPreview = new TELTATRO.CaptureEditorKit.EditorShapePreviewControl();
			this.read_attribute_LightEffectFactor = new TELTATRO.AppKit.CustomTrackBar();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_LightEffectTransparencyPercentage)).BeginInit();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_LightEffectFactor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.read_attribute_LightEffectTransparencyPercentage)).BeginInit();
			this.groupBox4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.read_attribute_LightEffectFactor)).BeginInit();
			this.SuspendLayout();
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(14, 131);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(51, 13);
			this.label3.TabIndex = 17;
			this.label3.Text = "Center X:";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(14, 199);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(51, 13);
			this.label4.TabIndex = 19;
			this.label4.Text = "Center Y:";
			// 
			// sync_attribute_EnableLightEffect
			// 
			this.sync_attribute_EnableLightEffect.AutoSize = true;
			this.sync_attribute_EnableLightEffect.Location = new System.Drawing.Point(16, 22);
			this.sync_attribute_EnableLightEffect.Name = "sync_attribute_EnableLightEffect";
			this.sync_attribute_EnableLightEffect.Size = new System.Drawing.Size(116, 17);
			this.sync_attribute_EnableLightEffect.TabIndex = 21;
			this.sync_attribute_EnableLightEffect.Text = "Enable Light Effect";
			this.sync_attribute_EnableLightEffect.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(141, 48);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(75, 13);
			this.label1.TabIndex = 22;
			this.label1.Text = "Transparency:";
			// 
			// sync_attribute_LightEffectTransparencyPercentage
			// 
			this.sync_attribute_LightEffectTransparencyPercentage.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_LightEffectTransparencyPercentage.Location = new System.Drawing.Point(222, 46);
			this.sync_attribute_LightEffectTransparencyPercentage.MultiPropertyValue = ((object)(new decimal(new int[] {
            0,
            0,
            0,
            0})));
			this.sync_attribute_LightEffectTransparencyPercentage.Name = "sync_attribute_LightEffectTransparencyPercentage";
			this.sync_attribute_LightEffectTransparencyPercentage.Size = new System.Drawing.Size(50, 20);
			this.sync_attribute_LightEffectTransparencyPercentage.TabIndex = 25;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(13, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(34, 13);
			this.label2.TabIndex = 24;
			this.label2.Text = "Color:";
			// 
			// sync_attribute_LightEffectColor
			// 
			this.sync_attribute_LightEffectColor.AddAsIs = true;
			this.sync_attribute_LightEffectColor.AddDefault = true;
			this.sync_attribute_LightEffectColor.AddTransparent = false;
			this.sync_attribute_LightEffectColor.AllowMerge = false;
			this.sync_attribute_LightEffectColor.Color = System.Drawing.Color.Empty;
			this.sync_attribute_LightEffectColor.ColorSource = null;
			this.sync_attribute_LightEffectColor.Dock = System.Windows.Forms.DockStyle.None;
			this.sync_attribute_LightEffectColor.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.sync_attribute_LightEffectColor.Location = new System.Drawing.Point(87, 42);
			this.sync_attribute_LightEffectColor.Name = "sync_attribute_LightEffectColor";
			this.sync_attribute_LightEffectColor.Size = new System.Drawing.Size(35, 25);
			this.sync_attribute_LightEffectColor.TabIndex = 24;
			this.sync_attribute_LightEffectColor.TabStop = true;
			this.sync_attribute_LightEffectColor.Text = "colorToolStripDropDownButtonToolStrip1";
			this.sync_attribute_LightEffectColor.Value = null;
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.read_attribute_LightEffectFactor);
			this.groupBox1.Controls.Add(this.sync_attribute_LightEffectFactor);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.read_attribute_LightEffectTransparencyPercentage);
			this.groupBox1.Controls.Add(this.sync_attribute_LightEffectCenterY);
			this.groupBox1.Controls.Add(this.sync_attribute_LightEffectCenterX);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.sync_attribute_EnableLightEffect);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.sync_attribute_LightEffectColor);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.sync_attribute_LightEffectTransparencyPercentage);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Location = new System.Drawing.Point(12, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(511, 261);
			this.groupBox1.TabIndex = 20;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Light Effect";
			// 
			// sync_attribute_LightEffectFactor
			// 
			this.sync_attribute_LightEffectFactor.DecimalPlaces = 2;
			this.sync_attribute_LightEffectFactor.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_LightEffectFactor.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.sync_attribute_LightEffectFactor.Location = new System.Drawing.Point(384, 131);
			this.sync_attribute_LightEffectFactor.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.sync_attribute_LightEffectFactor.MultiPropertyValue = ((object)(new decimal(new int[] {
            0,
            0,
            0,
            0})));
			this.sync_attribute_LightEffectFactor.Name = "sync_attribute_LightEffectFactor";
			this.sync_attribute_LightEffectFactor.Size = new System.Drawing.Size(61, 20);
			this.sync_attribute_LightEffectFactor.TabIndex = 37;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(256, 133);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(49, 13);
			this.label6.TabIndex = 36;
			this.label6.Text = "Intensity:";
			// 
			// read_attribute_LightEffectTransparencyPercentage
			// 
			this.read_attribute_LightEffectTransparencyPercentage.LargeChange = 10;
			this.read_attribute_LightEffectTransparencyPercentage.Location = new System.Drawing.Point(144, 66);
			this.read_attribute_LightEffectTransparencyPercentage.Maximum = 100;
			this.read_attribute_LightEffectTransparencyPercentage.Name = "read_attribute_LightEffectTransparencyPercentage";
			this.read_attribute_LightEffectTransparencyPercentage.Size = new System.Drawing.Size(186, 45);
			this.read_attribute_LightEffectTransparencyPercentage.TabIndex = 35;
			this.read_attribute_LightEffectTransparencyPercentage.Tag = "autosync:sync_attribute_LightEffectTransparencyPercentage";
			this.read_attribute_LightEffectTransparencyPercentage.TickFrequency = 5;
			this.read_attribute_LightEffectTransparencyPercentage.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			// 
			// sync_attribute_LightEffectCenterY
			// 
			this.sync_attribute_LightEffectCenterY.BorderColor = System.Drawing.Color.LightGray;
			this.sync_attribute_LightEffectCenterY.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_LightEffectCenterY.DefaultUnit = TELTATRO.CoreKit.Unit.Percentage;
			this.sync_attribute_LightEffectCenterY.DefaultValue = "0";
			this.sync_attribute_LightEffectCenterY.IncludeAsIs = true;
			this.sync_attribute_LightEffectCenterY.IncludeAuto = false;
			this.sync_attribute_LightEffectCenterY.IncludeDefault = true;
			this.sync_attribute_LightEffectCenterY.IncludeInherit = false;
			this.sync_attribute_LightEffectCenterY.IncludeNormal = false;
			this.sync_attribute_LightEffectCenterY.IncludeNumber = false;
			this.sync_attribute_LightEffectCenterY.IncludePercentage = true;
			this.sync_attribute_LightEffectCenterY.Location = new System.Drawing.Point(71, 199);
			this.sync_attribute_LightEffectCenterY.MinimumSize = new System.Drawing.Size(90, 44);
			this.sync_attribute_LightEffectCenterY.Name = "sync_attribute_LightEffectCenterY";
			this.sync_attribute_LightEffectCenterY.Size = new System.Drawing.Size(90, 44);
			this.sync_attribute_LightEffectCenterY.TabIndex = 34;
			this.sync_attribute_LightEffectCenterY.Value = null;
			// 
			// sync_attribute_LightEffectCenterX
			// 
			this.sync_attribute_LightEffectCenterX.BorderColor = System.Drawing.Color.LightGray;
			this.sync_attribute_LightEffectCenterX.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_LightEffectCenterX.DefaultUnit = TELTATRO.CoreKit.Unit.Percentage;
			this.sync_attribute_LightEffectCenterX.DefaultValue = "0";
			this.sync_attribute_LightEffectCenterX.IncludeAsIs = true;
			this.sync_attribute_LightEffectCenterX.IncludeAuto = false;
			this.sync_attribute_LightEffectCenterX.IncludeDefault = true;
			this.sync_attribute_LightEffectCenterX.IncludeInherit = false;
			this.sync_attribute_LightEffectCenterX.IncludeNormal = false;
			this.sync_attribute_LightEffectCenterX.IncludeNumber = false;
			this.sync_attribute_LightEffectCenterX.IncludePercentage = true;
			this.sync_attribute_LightEffectCenterX.Location = new System.Drawing.Point(71, 131);
			this.sync_attribute_LightEffectCenterX.MinimumSize = new System.Drawing.Size(90, 44);
			this.sync_attribute_LightEffectCenterX.Name = "sync_attribute_LightEffectCenterX";
			this.sync_attribute_LightEffectCenterX.Size = new System.Drawing.Size(90, 44);
			this.sync_attribute_LightEffectCenterX.TabIndex = 33;
			this.sync_attribute_LightEffectCenterX.Value = null;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(278, 48);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(43, 13);
			this.label5.TabIndex = 26;
			this.label5.Text = "percent";
			// 
			// groupBox4
			// 
			this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox4.Controls.Add(this.mPreview);
			this.groupBox4.Location = new System.Drawing.Point(12, 279);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(511, 142);
			this.groupBox4.TabIndex = 46;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Preview";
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
			this.mPreview.Size = new System.Drawing.Size(499, 117);
			this.mPreview.TabIndex = 43;
			// 
			// read_attribute_LightEffectFactor
			// 
			this.read_attribute_LightEffectFactor.LargeChange = 10;
			this.read_attribute_LightEffectFactor.Location = new System.Drawing.Point(259, 157);
			this.read_attribute_LightEffectFactor.Maximum = 100;
			this.read_attribute_LightEffectFactor.Name = "read_attribute_LightEffectFactor";
			this.read_attribute_LightEffectFactor.Size = new System.Drawing.Size(186, 45);
			this.read_attribute_LightEffectFactor.TabIndex = 38;
			this.read_attribute_LightEffectFactor.Tag = "autosync:sync_attribute_LightEffectFactor";
			this.read_attribute_LightEffectFactor.TickFrequency = 5;
			this.read_attribute_LightEffectFactor.ConvertToPercent = true;
			this.read_attribute_LightEffectFactor.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			// 
			// LightEffectDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(535, 433);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox1);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(385, 414);
			this.Name = "LightEffectDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Light Effect";
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_LightEffectTransparencyPercentage)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_LightEffectFactor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.read_attribute_LightEffectTransparencyPercentage)).EndInit();
			this.groupBox4.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.read_attribute_LightEffectFactor)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion Windows Form Designer generated code
	}
}
