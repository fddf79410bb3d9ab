namespace TELTATRO.CaptureEditorKit
{
  partial class AnnotationShapeDialogPage
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose( bool disposing )
    {
      if( disposing && ( components != null ) )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    #region Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.mLabelTipX = new System.Windows.Forms.Label();
      this.mLabelTipY = new System.Windows.Forms.Label();
      this.sync_attribute_TipX = new TELTATRO.AppKit.CustomNumericUpDown();
      this.sync_attribute_TipY = new TELTATRO.AppKit.CustomNumericUpDown();
      this.mPointerGroup = new System.Windows.Forms.GroupBox();
      this.mRadiusPixelsLabel = new System.Windows.Forms.Label();
      this.sync_attribute_CornerRadius = new TELTATRO.AppKit.CustomNumericUpDown();
      this.mLabelRadius = new System.Windows.Forms.Label();
      this.sync_attribute_CurvedPointer = new System.Windows.Forms.CheckBox();
      this.sync_attribute_CurveFactor = new TELTATRO.AppKit.CustomNumericUpDown();
      this.label20 = new System.Windows.Forms.Label();
      this.mTipYPixels = new System.Windows.Forms.Label();
      this.mTipXPixels = new System.Windows.Forms.Label();
      this.groupBox4 = new System.Windows.Forms.GroupBox();
      this.mPreview = new TELTATRO.CaptureEditorKit.EditorShapePreviewControl();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.label1 = new System.Windows.Forms.Label();
      this.sync_attribute_SideLength = new TELTATRO.ControlsKit.CssLengthControl();
      ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_TipX)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_TipY)).BeginInit();
      this.mPointerGroup.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_CornerRadius)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_CurveFactor)).BeginInit();
      this.groupBox4.SuspendLayout();
      this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      // 
      // mLabelTipX
      // 
      this.mLabelTipX.AutoSize = true;
      this.mLabelTipX.Location = new System.Drawing.Point( 12, 31 );
      this.mLabelTipX.Name = "mLabelTipX";
      this.mLabelTipX.Size = new System.Drawing.Size( 57, 13 );
      this.mLabelTipX.TabIndex = 0;
      this.mLabelTipX.Text = "X Position:";
      // 
      // mLabelTipY
      // 
      this.mLabelTipY.AutoSize = true;
      this.mLabelTipY.Location = new System.Drawing.Point( 12, 55 );
      this.mLabelTipY.Name = "mLabelTipY";
      this.mLabelTipY.Size = new System.Drawing.Size( 57, 13 );
      this.mLabelTipY.TabIndex = 3;
      this.mLabelTipY.Text = "Y Position:";
      // 
      // sync_attribute_TipX
      // 
      this.sync_attribute_TipX.DecimalValue = new decimal( new int[] {
            0,
            0,
            0,
            0} );
      this.sync_attribute_TipX.Location = new System.Drawing.Point( 81, 29 );
      this.sync_attribute_TipX.MultiPropertyValue = new decimal( new int[] {
            0,
            0,
            0,
            0} );
      this.sync_attribute_TipX.Name = "sync_attribute_TipX";
      this.sync_attribute_TipX.Size = new System.Drawing.Size( 50, 20 );
      this.sync_attribute_TipX.TabIndex = 1;
      // 
      // sync_attribute_TipY
      // 
      this.sync_attribute_TipY.DecimalValue = new decimal( new int[] {
            0,
            0,
            0,
            0} );
      this.sync_attribute_TipY.Location = new System.Drawing.Point( 81, 53 );
      this.sync_attribute_TipY.MultiPropertyValue = new decimal( new int[] {
            0,
            0,
            0,
            0} );
      this.sync_attribute_TipY.Name = "sync_attribute_TipY";
      this.sync_attribute_TipY.Size = new System.Drawing.Size( 50, 20 );
      this.sync_attribute_TipY.TabIndex = 4;
      // 
      // mPointerGroup
      // 
      this.mPointerGroup.Controls.Add( this.sync_attribute_CurvedPointer );
      this.mPointerGroup.Controls.Add( this.sync_attribute_CurveFactor );
      this.mPointerGroup.Controls.Add( this.label20 );
      this.mPointerGroup.Controls.Add( this.mTipYPixels );
      this.mPointerGroup.Controls.Add( this.mTipXPixels );
      this.mPointerGroup.Controls.Add( this.sync_attribute_TipX );
      this.mPointerGroup.Controls.Add( this.mLabelTipX );
      this.mPointerGroup.Controls.Add( this.mLabelTipY );
      this.mPointerGroup.Controls.Add( this.sync_attribute_TipY );
      this.mPointerGroup.Location = new System.Drawing.Point( 18, 12 );
      this.mPointerGroup.Name = "mPointerGroup";
      this.mPointerGroup.Size = new System.Drawing.Size( 204, 176 );
      this.mPointerGroup.TabIndex = 2;
      this.mPointerGroup.TabStop = false;
      this.mPointerGroup.Text = "Pointer";
      // 
      // mRadiusPixelsLabel
      // 
      this.mRadiusPixelsLabel.AutoSize = true;
      this.mRadiusPixelsLabel.Location = new System.Drawing.Point( 159, 31 );
      this.mRadiusPixelsLabel.Name = "mRadiusPixelsLabel";
      this.mRadiusPixelsLabel.Size = new System.Drawing.Size( 33, 13 );
      this.mRadiusPixelsLabel.TabIndex = 22;
      this.mRadiusPixelsLabel.Text = "pixels";
      // 
      // sync_attribute_CornerRadius
      // 
      this.sync_attribute_CornerRadius.DecimalValue = new decimal( new int[] {
            0,
            0,
            0,
            0} );
      this.sync_attribute_CornerRadius.Location = new System.Drawing.Point( 103, 29 );
      this.sync_attribute_CornerRadius.MultiPropertyValue = new decimal( new int[] {
            0,
            0,
            0,
            0} );
      this.sync_attribute_CornerRadius.Name = "sync_attribute_CornerRadius";
      this.sync_attribute_CornerRadius.Size = new System.Drawing.Size( 50, 20 );
      this.sync_attribute_CornerRadius.TabIndex = 21;
      // 
      // mLabelRadius
      // 
      this.mLabelRadius.AutoSize = true;
      this.mLabelRadius.Location = new System.Drawing.Point( 20, 31 );
      this.mLabelRadius.Name = "mLabelRadius";
      this.mLabelRadius.Size = new System.Drawing.Size( 77, 13 );
      this.mLabelRadius.TabIndex = 20;
      this.mLabelRadius.Text = "Corner Radius:";
      // 
      // sync_attribute_CurvedPointer
      // 
      this.sync_attribute_CurvedPointer.AutoSize = true;
      this.sync_attribute_CurvedPointer.Location = new System.Drawing.Point( 15, 103 );
      this.sync_attribute_CurvedPointer.Name = "sync_attribute_CurvedPointer";
      this.sync_attribute_CurvedPointer.Size = new System.Drawing.Size( 60, 17 );
      this.sync_attribute_CurvedPointer.TabIndex = 19;
      this.sync_attribute_CurvedPointer.Text = "Curved";
      this.sync_attribute_CurvedPointer.ThreeState = true;
      this.sync_attribute_CurvedPointer.UseVisualStyleBackColor = true;
      // 
      // sync_attribute_CurveFactor
      // 
      this.sync_attribute_CurveFactor.DecimalValue = new decimal( new int[] {
            0,
            0,
            0,
            0} );
      this.sync_attribute_CurveFactor.Location = new System.Drawing.Point( 89, 126 );
      this.sync_attribute_CurveFactor.Maximum = new decimal( new int[] {
            1000,
            0,
            0,
            0} );
      this.sync_attribute_CurveFactor.Minimum = new decimal( new int[] {
            1000,
            0,
            0,
            -2147483648} );
      this.sync_attribute_CurveFactor.MultiPropertyValue = new decimal( new int[] {
            0,
            0,
            0,
            0} );
      this.sync_attribute_CurveFactor.Name = "sync_attribute_CurveFactor";
      this.sync_attribute_CurveFactor.Size = new System.Drawing.Size( 50, 20 );
      this.sync_attribute_CurveFactor.TabIndex = 18;
      // 
      // label20
      // 
      this.label20.AutoSize = true;
      this.label20.Location = new System.Drawing.Point( 12, 128 );
      this.label20.Name = "label20";
      this.label20.Size = new System.Drawing.Size( 71, 13 );
      this.label20.TabIndex = 17;
      this.label20.Text = "Curve Factor:";
      // 
      // mTipYPixels
      // 
      this.mTipYPixels.AutoSize = true;
      this.mTipYPixels.Location = new System.Drawing.Point( 134, 55 );
      this.mTipYPixels.Name = "mTipYPixels";
      this.mTipYPixels.Size = new System.Drawing.Size( 33, 13 );
      this.mTipYPixels.TabIndex = 5;
      this.mTipYPixels.Text = "pixels";
      // 
      // mTipXPixels
      // 
      this.mTipXPixels.AutoSize = true;
      this.mTipXPixels.Location = new System.Drawing.Point( 134, 31 );
      this.mTipXPixels.Name = "mTipXPixels";
      this.mTipXPixels.Size = new System.Drawing.Size( 33, 13 );
      this.mTipXPixels.TabIndex = 2;
      this.mTipXPixels.Text = "pixels";
      // 
      // groupBox4
      // 
      this.groupBox4.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
                  | System.Windows.Forms.AnchorStyles.Left )
                  | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.groupBox4.Controls.Add( this.mPreview );
      this.groupBox4.Location = new System.Drawing.Point( 12, 194 );
      this.groupBox4.Name = "groupBox4";
      this.groupBox4.Size = new System.Drawing.Size( 565, 197 );
      this.groupBox4.TabIndex = 0;
      this.groupBox4.TabStop = false;
      this.groupBox4.Text = "Preview";
      // 
      // mPreview
      // 
      this.mPreview.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
                  | System.Windows.Forms.AnchorStyles.Left )
                  | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.mPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.mPreview.Location = new System.Drawing.Point( 6, 19 );
      this.mPreview.Name = "mPreview";
      this.mPreview.SimulatePrint = false;
      this.mPreview.Size = new System.Drawing.Size( 548, 156 );
      this.mPreview.TabIndex = 0;
      // 
      // groupBox1
      // 
      this.groupBox1.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                  | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.groupBox1.Controls.Add( this.sync_attribute_SideLength );
      this.groupBox1.Controls.Add( this.label1 );
      this.groupBox1.Controls.Add( this.mRadiusPixelsLabel );
      this.groupBox1.Controls.Add( this.sync_attribute_CornerRadius );
      this.groupBox1.Controls.Add( this.mLabelRadius );
      this.groupBox1.Location = new System.Drawing.Point( 228, 12 );
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size( 349, 176 );
      this.groupBox1.TabIndex = 3;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "Options";
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point( 20, 71 );
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size( 67, 13 );
      this.label1.TabIndex = 23;
      this.label1.Text = "Side Length:";
      // 
      // sync_attribute_SideLength
      // 
      this.sync_attribute_SideLength.BorderColor = System.Drawing.Color.LightGray;
      this.sync_attribute_SideLength.DefaultValue = "0";
      this.sync_attribute_SideLength.IncludeAsIs = true;
      this.sync_attribute_SideLength.IncludeAuto = false;
      this.sync_attribute_SideLength.IncludeDefault = true;
      this.sync_attribute_SideLength.IncludeInherit = false;
      this.sync_attribute_SideLength.IncludeNormal = false;
      this.sync_attribute_SideLength.IncludeNumber = false;
      this.sync_attribute_SideLength.IncludePercentage = true;
      this.sync_attribute_SideLength.Location = new System.Drawing.Point( 102, 71 );
      this.sync_attribute_SideLength.MinimumSize = new System.Drawing.Size( 90, 44 );
      this.sync_attribute_SideLength.Name = "sync_attribute_SideLength";
      this.sync_attribute_SideLength.Size = new System.Drawing.Size( 90, 44 );
      this.sync_attribute_SideLength.TabIndex = 29;
      this.sync_attribute_SideLength.Value = null;
      // 
      // AnnotationShapeDialogPage
      // 
      this.ClientSize = new System.Drawing.Size( 589, 403 );
      this.Controls.Add( this.groupBox1 );
      this.Controls.Add( this.groupBox4 );
      this.Controls.Add( this.mPointerGroup );
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size( 605, 439 );
      this.Name = "AnnotationShapeDialogPage";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
      this.Text = "Annotation";
      ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_TipX)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_TipY)).EndInit();
      this.mPointerGroup.ResumeLayout( false );
      this.mPointerGroup.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_CornerRadius)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_CurveFactor)).EndInit();
      this.groupBox4.ResumeLayout( false );
      this.groupBox1.ResumeLayout( false );
      this.groupBox1.PerformLayout();
      this.ResumeLayout( false );

    }

    #endregion

    private System.Windows.Forms.Label mLabelTipX;
    private System.Windows.Forms.Label mLabelTipY;
    private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_TipX;
    private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_TipY;
    private System.Windows.Forms.GroupBox mPointerGroup;
    private System.Windows.Forms.Label mTipYPixels;
    private System.Windows.Forms.Label mTipXPixels;
    private System.Windows.Forms.GroupBox groupBox4;
    private EditorShapePreviewControl mPreview;
    private System.Windows.Forms.CheckBox sync_attribute_CurvedPointer;
    private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_CurveFactor;
    private System.Windows.Forms.Label label20;
    private System.Windows.Forms.Label mRadiusPixelsLabel;
    private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_CornerRadius;
    private System.Windows.Forms.Label mLabelRadius;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.Label label1;
    private TELTATRO.ControlsKit.CssLengthControl sync_attribute_SideLength;
  }
}
