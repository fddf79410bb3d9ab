/*
 * A dialog page for a shape's time span, where a checkbox enables the span and the start time and
 * length are entered either in seconds or as a percentage of the frame's time length. Both pairs
 * of spin boxes sit at the same positions. The seconds pair is shown by default, and OnDialogInit
 * swaps in the percent pair when the page was built with showPercent set. OnUpdateUI enables the
 * seconds inputs and their labels only while the checkbox is ticked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

using TELTATRO.AppKit;
using TELTATRO.ControlsKit;

namespace TELTATRO.MimicMovieEditorKit
{
	public class ShapeTimeSpanDialogPage : Dialog
	{
		private IContainer components = null;
		private Label label1;
		private Label label2;
		private CustomNumericUpDown sync_attribute_StartTimeSeconds;
		private CustomNumericUpDown sync_attribute_TimeLengthSeconds;
		private Label label3;
		private Label label4;
		private CheckBox sync_attribute_TimeSpanned;
		private Label label5;
		private CustomNumericUpDown sync_attribute_TimeLengthPercent;
		private CustomNumericUpDown sync_attribute_StartTimePercent;
		private Label label6;
		private Label label7;
		/// <summary>
		/// Fixed at construction and read only in OnDialogInit, so the choice between seconds and
		/// percent cannot change once the page exists.
		/// </summary>
		private readonly bool mShowPercent;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.sync_attribute_StartTimeSeconds = new TELTATRO.AppKit.CustomNumericUpDown();
			this.sync_attribute_TimeLengthSeconds = new TELTATRO.AppKit.CustomNumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.sync_attribute_TimeSpanned = new System.Windows.Forms.CheckBox();
			this.label5 = new System.Windows.Forms.Label();
			this.sync_attribute_TimeLengthPercent = new TELTATRO.AppKit.CustomNumericUpDown();
			this.sync_attribute_StartTimePercent = new TELTATRO.AppKit.CustomNumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_StartTimeSeconds)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_TimeLengthSeconds)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_TimeLengthPercent)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_StartTimePercent)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(38, 48);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(58, 13);
			this.label1.TabIndex = 4;
			this.label1.Text = "Start Time:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(38, 74);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(43, 13);
			this.label2.TabIndex = 5;
			this.label2.Text = "Length:";
			// 
			// sync_attribute_StartTimeSeconds
			// 
			this.sync_attribute_StartTimeSeconds.DecimalPlaces = 1;
			this.sync_attribute_StartTimeSeconds.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_StartTimeSeconds.Location = new System.Drawing.Point(124, 46);
			this.sync_attribute_StartTimeSeconds.MultiPropertyValue = ((object)(new decimal(new int[] {
            0,
            0,
            0,
            0})));
			this.sync_attribute_StartTimeSeconds.Name = "sync_attribute_StartTimeSeconds";
			this.sync_attribute_StartTimeSeconds.Size = new System.Drawing.Size(76, 20);
			this.sync_attribute_StartTimeSeconds.TabIndex = 2;
			this.sync_attribute_StartTimeSeconds.Maximum = decimal.MaxValue;
			// 
			// sync_attribute_TimeLengthSeconds
			// 
			this.sync_attribute_TimeLengthSeconds.DecimalPlaces = 1;
			this.sync_attribute_TimeLengthSeconds.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_TimeLengthSeconds.Location = new System.Drawing.Point(124, 72);
			this.sync_attribute_TimeLengthSeconds.MultiPropertyValue = ((object)(new decimal(new int[] {
            0,
            0,
            0,
            0})));
			this.sync_attribute_TimeLengthSeconds.Name = "sync_attribute_TimeLengthSeconds";
			this.sync_attribute_TimeLengthSeconds.Size = new System.Drawing.Size(76, 20);
			this.sync_attribute_TimeLengthSeconds.TabIndex = 3;
			this.sync_attribute_TimeLengthSeconds.Maximum = decimal.MaxValue;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(206, 48);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(47, 13);
			this.label3.TabIndex = 8;
			this.label3.Text = "seconds";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(206, 74);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(47, 13);
			this.label4.TabIndex = 9;
			this.label4.Text = "seconds";
			// 
			// sync_attribute_TimeSpanned
			// 
			this.sync_attribute_TimeSpanned.AutoSize = true;
			this.sync_attribute_TimeSpanned.Location = new System.Drawing.Point(18, 12);
			this.sync_attribute_TimeSpanned.Name = "sync_attribute_TimeSpanned";
			this.sync_attribute_TimeSpanned.Size = new System.Drawing.Size(78, 17);
			this.sync_attribute_TimeSpanned.TabIndex = 1;
			this.sync_attribute_TimeSpanned.Text = "Time span:";
			this.sync_attribute_TimeSpanned.UseVisualStyleBackColor = true;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(15, 117);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(315, 13);
			this.label5.TabIndex = 10;
			this.label5.Text = "(Animation effects will only take effect when time span is enabled)";
			// 
			// sync_attribute_TimeLengthPercent
			// 
			this.sync_attribute_TimeLengthPercent.DecimalPlaces = 1;
			this.sync_attribute_TimeLengthPercent.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_TimeLengthPercent.Location = new System.Drawing.Point(124, 72);
			this.sync_attribute_TimeLengthPercent.MultiPropertyValue = ((object)(new decimal(new int[] {
            0,
            0,
            0,
            0})));
			this.sync_attribute_TimeLengthPercent.Name = "sync_attribute_TimeLengthPercent";
			this.sync_attribute_TimeLengthPercent.Size = new System.Drawing.Size(76, 20);
			this.sync_attribute_TimeLengthPercent.TabIndex = 12;
			this.sync_attribute_TimeLengthPercent.Visible = false;
			// 
			// sync_attribute_StartTimePercent
			// 
			this.sync_attribute_StartTimePercent.DecimalPlaces = 1;
			this.sync_attribute_StartTimePercent.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_StartTimePercent.Location = new System.Drawing.Point(124, 46);
			this.sync_attribute_StartTimePercent.MultiPropertyValue = ((object)(new decimal(new int[] {
            0,
            0,
            0,
            0})));
			this.sync_attribute_StartTimePercent.Name = "sync_attribute_StartTimePercent";
			this.sync_attribute_StartTimePercent.Size = new System.Drawing.Size(76, 20);
			this.sync_attribute_StartTimePercent.TabIndex = 11;
			this.sync_attribute_StartTimePercent.Visible = false;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(206, 74);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(110, 13);
			this.label6.TabIndex = 14;
			this.label6.Text = "% of frame time length";
			this.label6.Visible = false;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(206, 48);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(110, 13);
			this.label7.TabIndex = 13;
			this.label7.Text = "% of frame time length";
			this.label7.Visible = false;
			// 
			// ShapeTimeSpanDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(426, 165);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.sync_attribute_TimeLengthPercent);
			this.Controls.Add(this.sync_attribute_StartTimePercent);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.sync_attribute_TimeSpanned);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.sync_attribute_TimeLengthSeconds);
			this.Controls.Add(this.sync_attribute_StartTimeSeconds);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(362, 180);
			this.Name = "ShapeTimeSpanDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Time Span";
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_StartTimeSeconds)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_TimeLengthSeconds)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_TimeLengthPercent)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_StartTimePercent)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		public ShapeTimeSpanDialogPage()
			: this(false)
		{
		}

		public ShapeTimeSpanDialogPage(bool showPercent)
		{
			this.mShowPercent = showPercent;
			InitializeComponent();
		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
			if (mShowPercent)
			{
				sync_attribute_StartTimeSeconds.Visible = false;
				sync_attribute_TimeLengthSeconds.Visible = false;
				label3.Visible = false;
				label4.Visible = false;

				sync_attribute_StartTimePercent.Visible = true;
				sync_attribute_TimeLengthPercent.Visible = true;
				label6.Visible = true;
				label7.Visible = true;
			}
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

		protected override void OnValueChanged(Control c)
		{
			base.OnValueChanged(c);
		}

		/// <summary>
		/// Only the seconds spin boxes and their labels follow the checkbox; the percent boxes and
		/// their labels keep whatever enabled state they had.
		/// </summary>
		protected override void OnUpdateUI(Control e)
		{
			label1.Enabled = sync_attribute_TimeSpanned.Checked;
			label2.Enabled = sync_attribute_TimeSpanned.Checked;
			label3.Enabled = sync_attribute_TimeSpanned.Checked;
			label4.Enabled = sync_attribute_TimeSpanned.Checked;
			sync_attribute_StartTimeSeconds.Enabled = sync_attribute_TimeSpanned.Checked;
			sync_attribute_TimeLengthSeconds.Enabled = sync_attribute_TimeSpanned.Checked;
		}
	}
}
