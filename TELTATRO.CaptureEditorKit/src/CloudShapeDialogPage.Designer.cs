namespace TELTATRO.CaptureEditorKit
{
    partial class CloudShapeDialogPage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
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
            this.mPreview = new EditorShapePreviewControl();
            this.mPointerGroup = new System.Windows.Forms.GroupBox();
            this.sync_attribute_TipBalloonStartWidth = new TELTATRO.ControlsKit.CssLengthControl();
            this.label3 = new System.Windows.Forms.Label();
            this.sync_attribute_CurveFactor = new TELTATRO.AppKit.CustomNumericUpDown();
            this.label20 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.sync_attribute_TipBalloonStartHeight = new TELTATRO.ControlsKit.CssLengthControl();
            this.label2 = new System.Windows.Forms.Label();
            this.sync_attribute_TipBalloonGap = new TELTATRO.ControlsKit.CssLengthControl();
            this.label4 = new System.Windows.Forms.Label();
            this.sync_prop_SegmentCoordinates = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.sync_attribute_TipBalloonWidthDecrement = new TELTATRO.ControlsKit.CssLengthControl();
            this.label6 = new System.Windows.Forms.Label();
            this.sync_attribute_TipBalloonHeightDecrement = new TELTATRO.ControlsKit.CssLengthControl();
            this.groupBox4.SuspendLayout();
            this.mPointerGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_CurveFactor)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox4
            // 
            this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox4.Controls.Add(this.mPreview);
            this.groupBox4.Location = new System.Drawing.Point(12, 364);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(455, 163);
            this.groupBox4.TabIndex = 0;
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
            this.mPreview.Size = new System.Drawing.Size(438, 138);
            this.mPreview.TabIndex = 0;
            // 
            // mPointerGroup
            // 
            this.mPointerGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mPointerGroup.Controls.Add(this.sync_attribute_TipBalloonHeightDecrement);
            this.mPointerGroup.Controls.Add(this.label6);
            this.mPointerGroup.Controls.Add(this.sync_attribute_TipBalloonWidthDecrement);
            this.mPointerGroup.Controls.Add(this.label5);
            this.mPointerGroup.Controls.Add(this.sync_prop_SegmentCoordinates);
            this.mPointerGroup.Controls.Add(this.label4);
            this.mPointerGroup.Controls.Add(this.sync_attribute_TipBalloonGap);
            this.mPointerGroup.Controls.Add(this.label2);
            this.mPointerGroup.Controls.Add(this.sync_attribute_TipBalloonStartHeight);
            this.mPointerGroup.Controls.Add(this.label1);
            this.mPointerGroup.Controls.Add(this.sync_attribute_TipBalloonStartWidth);
            this.mPointerGroup.Controls.Add(this.label3);
            this.mPointerGroup.Controls.Add(this.sync_attribute_CurveFactor);
            this.mPointerGroup.Controls.Add(this.label20);
            this.mPointerGroup.Location = new System.Drawing.Point(12, 12);
            this.mPointerGroup.Name = "mPointerGroup";
            this.mPointerGroup.Size = new System.Drawing.Size(455, 346);
            this.mPointerGroup.TabIndex = 3;
            this.mPointerGroup.TabStop = false;
            this.mPointerGroup.Text = "Tip";
            // 
            // sync_attribute_TipBalloonStartWidth
            // 
            this.sync_attribute_TipBalloonStartWidth.BorderColor = System.Drawing.Color.LightGray;
            this.sync_attribute_TipBalloonStartWidth.DefaultValue = "0";
            this.sync_attribute_TipBalloonStartWidth.IncludeAsIs = true;
            this.sync_attribute_TipBalloonStartWidth.IncludeAuto = false;
            this.sync_attribute_TipBalloonStartWidth.IncludeDefault = true;
            this.sync_attribute_TipBalloonStartWidth.IncludeInherit = false;
            this.sync_attribute_TipBalloonStartWidth.IncludeNormal = false;
            this.sync_attribute_TipBalloonStartWidth.IncludeNumber = false;
            this.sync_attribute_TipBalloonStartWidth.IncludePercentage = true;
            this.sync_attribute_TipBalloonStartWidth.Location = new System.Drawing.Point(343, 19);
            this.sync_attribute_TipBalloonStartWidth.MinimumSize = new System.Drawing.Size(90, 44);
            this.sync_attribute_TipBalloonStartWidth.Name = "sync_attribute_TipBalloonStartWidth";
            this.sync_attribute_TipBalloonStartWidth.Size = new System.Drawing.Size(90, 44);
            this.sync_attribute_TipBalloonStartWidth.TabIndex = 28;
            this.sync_attribute_TipBalloonStartWidth.Value = null;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(236, 22);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(101, 13);
            this.label3.TabIndex = 27;
            this.label3.Text = "Balloon Start Width:";
            // 
            // sync_attribute_CurveFactor
            // 
            this.sync_attribute_CurveFactor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.sync_attribute_CurveFactor.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.sync_attribute_CurveFactor.Location = new System.Drawing.Point(165, 312);
            this.sync_attribute_CurveFactor.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.sync_attribute_CurveFactor.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.sync_attribute_CurveFactor.MultiPropertyValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.sync_attribute_CurveFactor.Name = "sync_attribute_CurveFactor";
            this.sync_attribute_CurveFactor.Size = new System.Drawing.Size(50, 20);
            this.sync_attribute_CurveFactor.TabIndex = 18;
            // 
            // label20
            // 
            this.label20.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(88, 314);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(71, 13);
            this.label20.TabIndex = 17;
            this.label20.Text = "Curve Factor:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(236, 71);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(104, 13);
            this.label1.TabIndex = 29;
            this.label1.Text = "Balloon Start Height:";
            // 
            // sync_attribute_TipBalloonStartHeight
            // 
            this.sync_attribute_TipBalloonStartHeight.BorderColor = System.Drawing.Color.LightGray;
            this.sync_attribute_TipBalloonStartHeight.DefaultValue = "0";
            this.sync_attribute_TipBalloonStartHeight.IncludeAsIs = true;
            this.sync_attribute_TipBalloonStartHeight.IncludeAuto = false;
            this.sync_attribute_TipBalloonStartHeight.IncludeDefault = true;
            this.sync_attribute_TipBalloonStartHeight.IncludeInherit = false;
            this.sync_attribute_TipBalloonStartHeight.IncludeNormal = false;
            this.sync_attribute_TipBalloonStartHeight.IncludeNumber = false;
            this.sync_attribute_TipBalloonStartHeight.IncludePercentage = true;
            this.sync_attribute_TipBalloonStartHeight.Location = new System.Drawing.Point(343, 69);
            this.sync_attribute_TipBalloonStartHeight.MinimumSize = new System.Drawing.Size(90, 44);
            this.sync_attribute_TipBalloonStartHeight.Name = "sync_attribute_TipBalloonStartHeight";
            this.sync_attribute_TipBalloonStartHeight.Size = new System.Drawing.Size(90, 44);
            this.sync_attribute_TipBalloonStartHeight.TabIndex = 30;
            this.sync_attribute_TipBalloonStartHeight.Value = null;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(236, 142);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(68, 13);
            this.label2.TabIndex = 31;
            this.label2.Text = "Balloon Gap:";
            // 
            // sync_attribute_TipBalloonGap
            // 
            this.sync_attribute_TipBalloonGap.BorderColor = System.Drawing.Color.LightGray;
            this.sync_attribute_TipBalloonGap.DefaultValue = "0";
            this.sync_attribute_TipBalloonGap.IncludeAsIs = true;
            this.sync_attribute_TipBalloonGap.IncludeAuto = false;
            this.sync_attribute_TipBalloonGap.IncludeDefault = true;
            this.sync_attribute_TipBalloonGap.IncludeInherit = false;
            this.sync_attribute_TipBalloonGap.IncludeNormal = false;
            this.sync_attribute_TipBalloonGap.IncludeNumber = false;
            this.sync_attribute_TipBalloonGap.IncludePercentage = true;
            this.sync_attribute_TipBalloonGap.Location = new System.Drawing.Point(343, 140);
            this.sync_attribute_TipBalloonGap.MinimumSize = new System.Drawing.Size(90, 44);
            this.sync_attribute_TipBalloonGap.Name = "sync_attribute_TipBalloonGap";
            this.sync_attribute_TipBalloonGap.Size = new System.Drawing.Size(90, 44);
            this.sync_attribute_TipBalloonGap.TabIndex = 32;
            this.sync_attribute_TipBalloonGap.Value = null;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(18, 22);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(96, 13);
            this.label4.TabIndex = 33;
            this.label4.Text = "Clond Coordinates:";
            // 
            // sync_prop_SegmentCoordinates
            // 
            this.sync_prop_SegmentCoordinates.AcceptsReturn = true;
            this.sync_prop_SegmentCoordinates.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.sync_prop_SegmentCoordinates.Location = new System.Drawing.Point(21, 39);
            this.sync_prop_SegmentCoordinates.Multiline = true;
            this.sync_prop_SegmentCoordinates.Name = "sync_prop_SegmentCoordinates";
            this.sync_prop_SegmentCoordinates.Size = new System.Drawing.Size(194, 267);
            this.sync_prop_SegmentCoordinates.TabIndex = 34;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(236, 218);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(93, 13);
            this.label5.TabIndex = 35;
            this.label5.Text = "Width Decrement:";
            // 
            // sync_attribute_TipBalloonWidthDecrement
            // 
            this.sync_attribute_TipBalloonWidthDecrement.BorderColor = System.Drawing.Color.LightGray;
            this.sync_attribute_TipBalloonWidthDecrement.DefaultValue = "0";
            this.sync_attribute_TipBalloonWidthDecrement.IncludeAsIs = true;
            this.sync_attribute_TipBalloonWidthDecrement.IncludeAuto = false;
            this.sync_attribute_TipBalloonWidthDecrement.IncludeDefault = true;
            this.sync_attribute_TipBalloonWidthDecrement.IncludeInherit = false;
            this.sync_attribute_TipBalloonWidthDecrement.IncludeNormal = false;
            this.sync_attribute_TipBalloonWidthDecrement.IncludeNumber = false;
            this.sync_attribute_TipBalloonWidthDecrement.IncludePercentage = true;
            this.sync_attribute_TipBalloonWidthDecrement.Location = new System.Drawing.Point(343, 212);
            this.sync_attribute_TipBalloonWidthDecrement.MinimumSize = new System.Drawing.Size(90, 44);
            this.sync_attribute_TipBalloonWidthDecrement.Name = "sync_attribute_TipBalloonWidthDecrement";
            this.sync_attribute_TipBalloonWidthDecrement.Size = new System.Drawing.Size(90, 44);
            this.sync_attribute_TipBalloonWidthDecrement.TabIndex = 36;
            this.sync_attribute_TipBalloonWidthDecrement.Value = null;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(236, 267);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(96, 13);
            this.label6.TabIndex = 37;
            this.label6.Text = "Height Decrement:";
            // 
            // sync_attribute_TipBalloonHeightDecrement
            // 
            this.sync_attribute_TipBalloonHeightDecrement.BorderColor = System.Drawing.Color.LightGray;
            this.sync_attribute_TipBalloonHeightDecrement.DefaultValue = "0";
            this.sync_attribute_TipBalloonHeightDecrement.IncludeAsIs = true;
            this.sync_attribute_TipBalloonHeightDecrement.IncludeAuto = false;
            this.sync_attribute_TipBalloonHeightDecrement.IncludeDefault = true;
            this.sync_attribute_TipBalloonHeightDecrement.IncludeInherit = false;
            this.sync_attribute_TipBalloonHeightDecrement.IncludeNormal = false;
            this.sync_attribute_TipBalloonHeightDecrement.IncludeNumber = false;
            this.sync_attribute_TipBalloonHeightDecrement.IncludePercentage = true;
            this.sync_attribute_TipBalloonHeightDecrement.Location = new System.Drawing.Point(343, 263);
            this.sync_attribute_TipBalloonHeightDecrement.MinimumSize = new System.Drawing.Size(90, 44);
            this.sync_attribute_TipBalloonHeightDecrement.Name = "sync_attribute_TipBalloonHeightDecrement";
            this.sync_attribute_TipBalloonHeightDecrement.Size = new System.Drawing.Size(90, 44);
            this.sync_attribute_TipBalloonHeightDecrement.TabIndex = 38;
            this.sync_attribute_TipBalloonHeightDecrement.Value = null;
            // 
            // CloudShapeDialogPage
            // 
            this.ClientSize = new System.Drawing.Size(479, 539);
            this.Controls.Add(this.mPointerGroup);
            this.Controls.Add(this.groupBox4);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(495, 575);
            this.Name = "CloudShapeDialogPage";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Cloud";
            this.groupBox4.ResumeLayout(false);
            this.mPointerGroup.ResumeLayout(false);
            this.mPointerGroup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_CurveFactor)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox4;
        private EditorShapePreviewControl mPreview;
        private System.Windows.Forms.GroupBox mPointerGroup;
        private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_CurveFactor;
        private System.Windows.Forms.Label label20;
        private TELTATRO.ControlsKit.CssLengthControl sync_attribute_TipBalloonStartWidth;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox sync_prop_SegmentCoordinates;
        private System.Windows.Forms.Label label4;
        private TELTATRO.ControlsKit.CssLengthControl sync_attribute_TipBalloonGap;
        private System.Windows.Forms.Label label2;
        private TELTATRO.ControlsKit.CssLengthControl sync_attribute_TipBalloonStartHeight;
        private System.Windows.Forms.Label label1;
        private TELTATRO.ControlsKit.CssLengthControl sync_attribute_TipBalloonHeightDecrement;
        private System.Windows.Forms.Label label6;
        private TELTATRO.ControlsKit.CssLengthControl sync_attribute_TipBalloonWidthDecrement;
        private System.Windows.Forms.Label label5;

    }
}
