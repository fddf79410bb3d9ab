namespace TELTATRO.CaptureEditorKit {
partial class InnerShadowDialogPage
{
	///<summary>
	///Required designer variable.
	///</summary>
	private System.ComponentModel.IContainer components = null;

	///<summary>
	/// Clean up any resources being used.
	///</summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	#region Windows Form Designer generated code

	///<summary>
	///Required method for Designer support - do not modify
	///the contents of this method with the code editor.
	///</summary>
	private void InitializeComponent()
	{
        this.label3 = new System.Windows.Forms.Label();
        this.label4 = new System.Windows.Forms.Label();
        this.sync_attribute_EnableInnerShadow = new System.Windows.Forms.CheckBox();
        this.label1 = new System.Windows.Forms.Label();
        this.sync_attribute_InnerShadowTransparencyPercentage = new TELTATRO.AppKit.CustomNumericUpDown();
        this.label2 = new System.Windows.Forms.Label();
        this.sync_attribute_InnerShadowColor = new TELTATRO.ControlsKit.ColorToolStripDropDownButtonToolStrip();
        this.groupBox4 = new System.Windows.Forms.GroupBox();
        this.mPreview = new TELTATRO.CaptureEditorKit.EditorShapePreviewControl();
        this.groupBox1 = new System.Windows.Forms.GroupBox();
        this.sync_attribute_InnerShadowDY = new TELTATRO.ControlsKit.CssLengthControl();
        this.sync_attribute_InnerShadowDX = new TELTATRO.ControlsKit.CssLengthControl();
        this.sync_attribute_InnerShadowWidth = new TELTATRO.ControlsKit.CssLengthControl();
        this.label9 = new System.Windows.Forms.Label();
        this.read_attribute_InnerShadowTransparencyPercentage = new System.Windows.Forms.TrackBar();
        this.label5 = new System.Windows.Forms.Label();
        ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_InnerShadowTransparencyPercentage)).BeginInit();
        this.groupBox4.SuspendLayout();
        this.groupBox1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.read_attribute_InnerShadowTransparencyPercentage)).BeginInit();
        this.SuspendLayout();
        // 
        // label3
        // 
        this.label3.AutoSize = true;
        this.label3.Location = new System.Drawing.Point(216, 142);
        this.label3.Name = "label3";
        this.label3.Size = new System.Drawing.Size(89, 13);
        this.label3.TabIndex = 17;
        this.label3.Text = "Left/Right Offset:";
        // 
        // label4
        // 
        this.label4.AutoSize = true;
        this.label4.Location = new System.Drawing.Point(216, 209);
        this.label4.Name = "label4";
        this.label4.Size = new System.Drawing.Size(88, 13);
        this.label4.TabIndex = 19;
        this.label4.Text = "Up/Down Offset:";
        // 
        // sync_attribute_EnableInnerShadow
        // 
        this.sync_attribute_EnableInnerShadow.AutoSize = true;
        this.sync_attribute_EnableInnerShadow.Location = new System.Drawing.Point(16, 22);
        this.sync_attribute_EnableInnerShadow.Name = "sync_attribute_EnableInnerShadow";
        this.sync_attribute_EnableInnerShadow.Size = new System.Drawing.Size(128, 17);
        this.sync_attribute_EnableInnerShadow.TabIndex = 21;
        this.sync_attribute_EnableInnerShadow.Text = "Enable Inner Shadow";
        this.sync_attribute_EnableInnerShadow.UseVisualStyleBackColor = true;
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
        // sync_attribute_InnerShadowTransparencyPercentage
        // 
        this.sync_attribute_InnerShadowTransparencyPercentage.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
        this.sync_attribute_InnerShadowTransparencyPercentage.Location = new System.Drawing.Point(222, 46);
        this.sync_attribute_InnerShadowTransparencyPercentage.MultiPropertyValue = ((object)(new decimal(new int[] {
            0,
            0,
            0,
            0})));
        this.sync_attribute_InnerShadowTransparencyPercentage.Name = "sync_attribute_InnerShadowTransparencyPercentage";
        this.sync_attribute_InnerShadowTransparencyPercentage.Size = new System.Drawing.Size(50, 20);
        this.sync_attribute_InnerShadowTransparencyPercentage.TabIndex = 25;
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
        // sync_attribute_InnerShadowColor
        // 
        this.sync_attribute_InnerShadowColor.AddAsIs = true;
        this.sync_attribute_InnerShadowColor.AddDefault = true;
        this.sync_attribute_InnerShadowColor.AddTransparent = false;
        this.sync_attribute_InnerShadowColor.AllowMerge = false;
        this.sync_attribute_InnerShadowColor.Color = global::System.Drawing.Color.Empty;
        this.sync_attribute_InnerShadowColor.ColorSource = null;
        this.sync_attribute_InnerShadowColor.Dock = System.Windows.Forms.DockStyle.None;
        this.sync_attribute_InnerShadowColor.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
        this.sync_attribute_InnerShadowColor.Location = new System.Drawing.Point(87, 42);
        this.sync_attribute_InnerShadowColor.Name = "sync_attribute_InnerShadowColor";
        this.sync_attribute_InnerShadowColor.Size = new System.Drawing.Size(35, 25);
        this.sync_attribute_InnerShadowColor.TabIndex = 24;
        this.sync_attribute_InnerShadowColor.TabStop = true;
        this.sync_attribute_InnerShadowColor.Text = "colorToolStripDropDownButtonToolStrip1";
        this.sync_attribute_InnerShadowColor.Value = null;
        // 
        // groupBox4
        // 
        this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
        this.groupBox4.Controls.Add(this.mPreview);
        this.groupBox4.Location = new System.Drawing.Point(11, 308);
        this.groupBox4.Name = "groupBox4";
        this.groupBox4.Size = new System.Drawing.Size(471, 157);
        this.groupBox4.TabIndex = 45;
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
        this.mPreview.Size = new System.Drawing.Size(459, 132);
        this.mPreview.TabIndex = 43;
        // 
        // groupBox1
        // 
        this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
        this.groupBox1.Controls.Add(this.sync_attribute_InnerShadowDY);
        this.groupBox1.Controls.Add(this.sync_attribute_InnerShadowDX);
        this.groupBox1.Controls.Add(this.sync_attribute_InnerShadowWidth);
        this.groupBox1.Controls.Add(this.label9);
        this.groupBox1.Controls.Add(this.read_attribute_InnerShadowTransparencyPercentage);
        this.groupBox1.Controls.Add(this.label5);
        this.groupBox1.Controls.Add(this.sync_attribute_EnableInnerShadow);
        this.groupBox1.Controls.Add(this.label3);
        this.groupBox1.Controls.Add(this.sync_attribute_InnerShadowColor);
        this.groupBox1.Controls.Add(this.label2);
        this.groupBox1.Controls.Add(this.label4);
        this.groupBox1.Controls.Add(this.sync_attribute_InnerShadowTransparencyPercentage);
        this.groupBox1.Controls.Add(this.label1);
        this.groupBox1.Location = new System.Drawing.Point(12, 12);
        this.groupBox1.Name = "groupBox1";
        this.groupBox1.Size = new System.Drawing.Size(470, 295);
        this.groupBox1.TabIndex = 20;
        this.groupBox1.TabStop = false;
        this.groupBox1.Text = "Inner Shadow";
        // 
        // sync_attribute_InnerShadowDY
        // 
        this.sync_attribute_InnerShadowDY.BorderColor = System.Drawing.Color.LightGray;
        this.sync_attribute_InnerShadowDY.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
        this.sync_attribute_InnerShadowDY.DefaultUnit = TELTATRO.CoreKit.Unit.Point;
        this.sync_attribute_InnerShadowDY.DefaultValue = "0";
        this.sync_attribute_InnerShadowDY.IncludeAsIs = true;
        this.sync_attribute_InnerShadowDY.IncludeAuto = false;
        this.sync_attribute_InnerShadowDY.IncludeDefault = true;
        this.sync_attribute_InnerShadowDY.IncludeInherit = false;
        this.sync_attribute_InnerShadowDY.IncludeNormal = false;
        this.sync_attribute_InnerShadowDY.IncludeNumber = false;
        this.sync_attribute_InnerShadowDY.IncludePercentage = true;
        this.sync_attribute_InnerShadowDY.Location = new System.Drawing.Point(311, 207);
        this.sync_attribute_InnerShadowDY.MinimumSize = new System.Drawing.Size(90, 44);
        this.sync_attribute_InnerShadowDY.Name = "sync_attribute_InnerShadowDY";
        this.sync_attribute_InnerShadowDY.Size = new System.Drawing.Size(90, 44);
        this.sync_attribute_InnerShadowDY.TabIndex = 34;
        this.sync_attribute_InnerShadowDY.Value = null;
        // 
        // sync_attribute_InnerShadowDX
        // 
        this.sync_attribute_InnerShadowDX.BorderColor = System.Drawing.Color.LightGray;
        this.sync_attribute_InnerShadowDX.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
        this.sync_attribute_InnerShadowDX.DefaultUnit = TELTATRO.CoreKit.Unit.Point;
        this.sync_attribute_InnerShadowDX.DefaultValue = "0";
        this.sync_attribute_InnerShadowDX.IncludeAsIs = true;
        this.sync_attribute_InnerShadowDX.IncludeAuto = false;
        this.sync_attribute_InnerShadowDX.IncludeDefault = true;
        this.sync_attribute_InnerShadowDX.IncludeInherit = false;
        this.sync_attribute_InnerShadowDX.IncludeNormal = false;
        this.sync_attribute_InnerShadowDX.IncludeNumber = false;
        this.sync_attribute_InnerShadowDX.IncludePercentage = true;
        this.sync_attribute_InnerShadowDX.Location = new System.Drawing.Point(311, 139);
        this.sync_attribute_InnerShadowDX.MinimumSize = new System.Drawing.Size(90, 44);
        this.sync_attribute_InnerShadowDX.Name = "sync_attribute_InnerShadowDX";
        this.sync_attribute_InnerShadowDX.Size = new System.Drawing.Size(90, 44);
        this.sync_attribute_InnerShadowDX.TabIndex = 33;
        this.sync_attribute_InnerShadowDX.Value = null;
        // 
        // sync_attribute_InnerShadowWidth
        // 
        this.sync_attribute_InnerShadowWidth.BorderColor = System.Drawing.Color.LightGray;
        this.sync_attribute_InnerShadowWidth.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
        this.sync_attribute_InnerShadowWidth.DefaultUnit = TELTATRO.CoreKit.Unit.Point;
        this.sync_attribute_InnerShadowWidth.DefaultValue = "0";
        this.sync_attribute_InnerShadowWidth.IncludeAsIs = true;
        this.sync_attribute_InnerShadowWidth.IncludeAuto = false;
        this.sync_attribute_InnerShadowWidth.IncludeDefault = true;
        this.sync_attribute_InnerShadowWidth.IncludeInherit = false;
        this.sync_attribute_InnerShadowWidth.IncludeNormal = false;
        this.sync_attribute_InnerShadowWidth.IncludeNumber = false;
        this.sync_attribute_InnerShadowWidth.IncludePercentage = true;
        this.sync_attribute_InnerShadowWidth.Location = new System.Drawing.Point(74, 135);
        this.sync_attribute_InnerShadowWidth.MinimumSize = new System.Drawing.Size(90, 44);
        this.sync_attribute_InnerShadowWidth.Name = "sync_attribute_InnerShadowWidth";
        this.sync_attribute_InnerShadowWidth.Size = new System.Drawing.Size(90, 44);
        this.sync_attribute_InnerShadowWidth.TabIndex = 32;
        this.sync_attribute_InnerShadowWidth.Value = null;
        // 
        // label9
        // 
        this.label9.AutoSize = true;
        this.label9.Location = new System.Drawing.Point(13, 139);
        this.label9.Name = "label9";
        this.label9.Size = new System.Drawing.Size(38, 13);
        this.label9.TabIndex = 29;
        this.label9.Text = "Width:";
        // 
        // read_attribute_InnerShadowTransparencyPercentage
        // 
        this.read_attribute_InnerShadowTransparencyPercentage.LargeChange = 10;
        this.read_attribute_InnerShadowTransparencyPercentage.Location = new System.Drawing.Point(135, 72);
        this.read_attribute_InnerShadowTransparencyPercentage.Maximum = 100;
        this.read_attribute_InnerShadowTransparencyPercentage.Name = "read_attribute_InnerShadowTransparencyPercentage";
        this.read_attribute_InnerShadowTransparencyPercentage.Size = new System.Drawing.Size(186, 45);
        this.read_attribute_InnerShadowTransparencyPercentage.TabIndex = 26;
        this.read_attribute_InnerShadowTransparencyPercentage.Tag = "autosync:sync_attribute_InnerShadowTransparencyPercentage";
        this.read_attribute_InnerShadowTransparencyPercentage.TickFrequency = 5;
        this.read_attribute_InnerShadowTransparencyPercentage.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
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
        // InnerShadowDialogPage
        // 
        this.ClientSize = new System.Drawing.Size(499, 477);
        this.Controls.Add(this.groupBox1);
        this.Controls.Add(this.groupBox4);
        this.MinimizeBox = false;
        this.MinimumSize = new System.Drawing.Size(385, 414);
        this.Name = "InnerShadowDialogPage";
        this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
        this.Text = "Inner Shadow";
        ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_InnerShadowTransparencyPercentage)).EndInit();
        this.groupBox4.ResumeLayout(false);
        this.groupBox1.ResumeLayout(false);
        this.groupBox1.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.read_attribute_InnerShadowTransparencyPercentage)).EndInit();
        this.ResumeLayout(false);

	}
	#endregion

	private System.Windows.Forms.Label label3;
	private System.Windows.Forms.Label label4;
	private System.Windows.Forms.CheckBox sync_attribute_EnableInnerShadow;
	private System.Windows.Forms.Label label1;
	private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_InnerShadowTransparencyPercentage;
	private System.Windows.Forms.Label label2;
	private TELTATRO.ControlsKit.ColorToolStripDropDownButtonToolStrip sync_attribute_InnerShadowColor;
	private System.Windows.Forms.GroupBox groupBox4;
	private EditorShapePreviewControl mPreview;
	private System.Windows.Forms.GroupBox groupBox1;
	private System.Windows.Forms.Label label5;
	private System.Windows.Forms.TrackBar read_attribute_InnerShadowTransparencyPercentage;
	private System.Windows.Forms.Label label9;
	private TELTATRO.ControlsKit.CssLengthControl sync_attribute_InnerShadowDX;
	private TELTATRO.ControlsKit.CssLengthControl sync_attribute_InnerShadowWidth;
	private TELTATRO.ControlsKit.CssLengthControl sync_attribute_InnerShadowDY;
}
}
