/*
 * Dialog page for line dash settings, with a pattern combo box, a cap list, an offset length
 * control and a shape preview. OnDialogInit fills the pattern and cap controls through AddList
 * from item lists supplied by CaptureEditorApi. OnUpdateUI redraws the preview as a polyline,
 * except in preview mode or during a focus-change update. The other overrides just forward to the
 * base Dialog.
 */
namespace TELTATRO.CaptureEditorKit
{
	using AppKit;
	using ControlsKit;
	using CoreKit;
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;

	public class LineDashDialogPage : TELTATRO.AppKit.Dialog
	{
		/// <summary>
		/// InitializeComponent never assigns this, so it stays null and the null check in Dispose
		/// skips it.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.GroupBox groupBox4;
		private TELTATRO.CaptureEditorKit.EditorShapePreviewControl mPreview;
		private System.Windows.Forms.Label label4;
		private TELTATRO.ControlsKit.CssLengthControl sync_ndattribute_LineDashOffset;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ListBox sync_ndattribute_LineDashCap;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox sync_ndattribute_LineDashPattern;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.label4 = new System.Windows.Forms.Label();
			this.sync_ndattribute_LineDashOffset = new TELTATRO.ControlsKit.CssLengthControl();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.sync_ndattribute_LineDashPattern = new System.Windows.Forms.ComboBox();
			this.sync_ndattribute_LineDashCap = new System.Windows.Forms.ListBox();
			this.mPreview = new TELTATRO.CaptureEditorKit.EditorShapePreviewControl();
			this.groupBox4.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox4
			// 
			this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox4.Controls.Add(this.mPreview);
			this.groupBox4.Location = new System.Drawing.Point(12, 190);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(565, 201);
			this.groupBox4.TabIndex = 0;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Preview";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(22, 80);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(57, 13);
			this.label4.TabIndex = 23;
			this.label4.Text = "Dash Cap:";
			// 
			// sync_ndattribute_LineDashOffset
			// 
			this.sync_ndattribute_LineDashOffset.BorderColor = System.Drawing.Color.LightGray;
			this.sync_ndattribute_LineDashOffset.DefaultValue = "0";
			this.sync_ndattribute_LineDashOffset.IncludeAsIs = true;
			this.sync_ndattribute_LineDashOffset.IncludeAuto = false;
			this.sync_ndattribute_LineDashOffset.IncludeDefault = true;
			this.sync_ndattribute_LineDashOffset.IncludeInherit = false;
			this.sync_ndattribute_LineDashOffset.IncludeNormal = false;
			this.sync_ndattribute_LineDashOffset.IncludeNumber = false;
			this.sync_ndattribute_LineDashOffset.IncludePercentage = true;
			this.sync_ndattribute_LineDashOffset.Location = new System.Drawing.Point(333, 80);
			this.sync_ndattribute_LineDashOffset.MinimumSize = new System.Drawing.Size(90, 44);
			this.sync_ndattribute_LineDashOffset.Name = "sync_ndattribute_LineDashOffset";
			this.sync_ndattribute_LineDashOffset.Size = new System.Drawing.Size(90, 44);
			this.sync_ndattribute_LineDashOffset.TabIndex = 22;
			this.sync_ndattribute_LineDashOffset.Value = null;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(261, 80);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(66, 13);
			this.label1.TabIndex = 20;
			this.label1.Text = "Dash Offset:";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.sync_ndattribute_LineDashPattern);
			this.groupBox1.Controls.Add(this.sync_ndattribute_LineDashCap);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.sync_ndattribute_LineDashOffset);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Location = new System.Drawing.Point(12, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(565, 172);
			this.groupBox1.TabIndex = 26;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Dash Patterns";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(22, 37);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(72, 13);
			this.label2.TabIndex = 32;
			this.label2.Text = "Dash Pattern:";
			// 
			// sync_ndattribute_LineDashPattern
			// 
			this.sync_ndattribute_LineDashPattern.FormattingEnabled = true;
			this.sync_ndattribute_LineDashPattern.Location = new System.Drawing.Point(105, 34);
			this.sync_ndattribute_LineDashPattern.Name = "sync_ndattribute_LineDashPattern";
			this.sync_ndattribute_LineDashPattern.Size = new System.Drawing.Size(318, 21);
			this.sync_ndattribute_LineDashPattern.TabIndex = 31;
			// 
			// sync_ndattribute_LineDashCap
			// 
			this.sync_ndattribute_LineDashCap.FormattingEnabled = true;
			this.sync_ndattribute_LineDashCap.IntegralHeight = false;
			this.sync_ndattribute_LineDashCap.Location = new System.Drawing.Point(105, 80);
			this.sync_ndattribute_LineDashCap.Name = "sync_ndattribute_LineDashCap";
			this.sync_ndattribute_LineDashCap.Size = new System.Drawing.Size(118, 77);
			this.sync_ndattribute_LineDashCap.TabIndex = 24;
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
			this.mPreview.Size = new System.Drawing.Size(548, 176);
			this.mPreview.TabIndex = 0;
			// 
			// LineDashDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(589, 403);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox4);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(605, 439);
			this.Name = "LineDashDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Dash Options";
			this.groupBox4.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		public LineDashDialogPage()
		{
			InitializeComponent();
		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);

			// Only the pattern and cap controls get item lists here. The offset control keeps its
			// InitializeComponent setup: a default of "0", with percentages allowed.
			this.AddList(sync_ndattribute_LineDashPattern, new CaptureEditorApi.LineDashStyleDialogItemList(true, true), true);
			this.AddList(sync_ndattribute_LineDashCap, new CaptureEditorApi.LineDashCapDialogItemList(true, true), true);
		}

		/// <summary>
		/// Pass-through override, so visibility handling comes entirely from the base Dialog, as do
		/// accept, validate and click handling below.
		/// </summary>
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
			// Returns early during a changed-focus update, so moving focus between fields does not
			// redraw the preview.
			if (CommandRouter.InChangedFocusUpdate)
				return;

			// In preview mode the preview control is left unchanged.
			if (!this.PreviewMode)
				mPreview.UpdatePreview("Polyline");
		}

		protected override bool OnControlClicked(Control c)
		{
			return base.OnControlClicked(c);
		}
	}
}
