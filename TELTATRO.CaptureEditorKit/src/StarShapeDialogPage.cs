/*
 * A dialog page for a star shape's options: tip count, dip length, curved sides and curve factor,
 * with a preview of a star. It adds no logic of its own beyond redrawing the preview on UI
 * updates. LineDecorationsDialogPage also adds it as one page of its symbol options dialog.
 */
using System;

namespace TELTATRO.CaptureEditorKit {
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;
  using TELTATRO.AppKit;
  using TELTATRO.CoreKit;
  using TELTATRO.MoviePlayerKit;

  /// <summary>
  /// Summary for StarShapeDialogPage.
  /// </summary>
  public class StarShapeDialogPage : Dialog {
    public StarShapeDialogPage() {
      InitializeComponent();
    }

    protected override void OnDialogInit(EventArgs e) {
      base.OnDialogInit(e);
    }

    protected override void OnDialogVisible(EventArgs e) {
      base.OnDialogVisible(e);
    }

    protected override void OnAcceptInput(EventArgs e) {
      base.OnAcceptInput(e);
    }

    protected override void OnValidateInput(CancelEventArgs e) {
      base.OnValidateInput(e);
    }

    protected override void OnUpdateUI(Control e) {
      // Skips the redraw while the router is updating after a focus change.
      if (CommandRouter.InChangedFocusUpdate) {
        return;
      }

      // In preview mode the preview control is not redrawn.
      if (this.PreviewMode == false) {
        mPreview.UpdatePreview("Star");
      }
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }

      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.groupBox4 = new System.Windows.Forms.GroupBox();
      this.mPreview = new TELTATRO.CaptureEditorKit.EditorShapePreviewControl();
      this.mPointerGroup = new System.Windows.Forms.GroupBox();
      this.label3 = new System.Windows.Forms.Label();
      this.sync_attribute_CurveFactor = new TELTATRO.AppKit.CustomNumericUpDown();
      this.label20 = new System.Windows.Forms.Label();
      this.sync_attribute_CurvedSides = new System.Windows.Forms.CheckBox();
      this.label1 = new System.Windows.Forms.Label();
      this.sync_attribute_TipCount = new TELTATRO.AppKit.CustomNumericUpDown();
      this.sync_attribute_DipLength = new TELTATRO.ControlsKit.CssLengthControl();
      this.groupBox4.SuspendLayout();
      this.mPointerGroup.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_CurveFactor)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_TipCount)).BeginInit();
      this.SuspendLayout();
      // 
      // groupBox4
      // 
      this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.groupBox4.Controls.Add(this.mPreview);
      this.groupBox4.Location = new System.Drawing.Point(12, 157);
      this.groupBox4.Name = "groupBox4";
      this.groupBox4.Size = new System.Drawing.Size(565, 234);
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
      this.mPreview.Size = new System.Drawing.Size(548, 209);
      this.mPreview.TabIndex = 0;
      // 
      // mPointerGroup
      // 
      this.mPointerGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.mPointerGroup.Controls.Add(this.sync_attribute_DipLength);
      this.mPointerGroup.Controls.Add(this.label3);
      this.mPointerGroup.Controls.Add(this.sync_attribute_TipCount);
      this.mPointerGroup.Controls.Add(this.label1);
      this.mPointerGroup.Controls.Add(this.sync_attribute_CurvedSides);
      this.mPointerGroup.Controls.Add(this.sync_attribute_CurveFactor);
      this.mPointerGroup.Controls.Add(this.label20);
      this.mPointerGroup.Location = new System.Drawing.Point(12, 12);
      this.mPointerGroup.Name = "mPointerGroup";
      this.mPointerGroup.Size = new System.Drawing.Size(565, 139);
      this.mPointerGroup.TabIndex = 3;
      this.mPointerGroup.TabStop = false;
      this.mPointerGroup.Text = "Options";
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(13, 58);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(62, 13);
      this.label3.TabIndex = 27;
      this.label3.Text = "Dip Length:";
      // 
      // sync_attribute_CurveFactor
      // 
      this.sync_attribute_CurveFactor.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
      this.sync_attribute_CurveFactor.Location = new System.Drawing.Point(299, 51);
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
      this.label20.AutoSize = true;
      this.label20.Location = new System.Drawing.Point(222, 53);
      this.label20.Name = "label20";
      this.label20.Size = new System.Drawing.Size(71, 13);
      this.label20.TabIndex = 17;
      this.label20.Text = "Curve Factor:";
      // 
      // sync_attribute_CurvedSides
      // 
      this.sync_attribute_CurvedSides.AutoSize = true;
      this.sync_attribute_CurvedSides.Location = new System.Drawing.Point(225, 30);
      this.sync_attribute_CurvedSides.Name = "sync_attribute_CurvedSides";
      this.sync_attribute_CurvedSides.Size = new System.Drawing.Size(89, 17);
      this.sync_attribute_CurvedSides.TabIndex = 19;
      this.sync_attribute_CurvedSides.Text = "Curved Sides";
      this.sync_attribute_CurvedSides.ThreeState = true;
      this.sync_attribute_CurvedSides.UseVisualStyleBackColor = true;
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(13, 31);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(56, 13);
      this.label1.TabIndex = 20;
      this.label1.Text = "Tip Count:";
      // 
      // sync_attribute_TipCount
      // 
      this.sync_attribute_TipCount.DecimalValue = new decimal(new int[] {
            3,
            0,
            0,
            0});
      this.sync_attribute_TipCount.Location = new System.Drawing.Point(90, 29);
      this.sync_attribute_TipCount.Minimum = new decimal(new int[] {
            3,
            0,
            0,
            0});
      this.sync_attribute_TipCount.MultiPropertyValue = new decimal(new int[] {
            3,
            0,
            0,
            0});
      this.sync_attribute_TipCount.Name = "sync_attribute_TipCount";
      this.sync_attribute_TipCount.Size = new System.Drawing.Size(58, 20);
      this.sync_attribute_TipCount.TabIndex = 21;
      this.sync_attribute_TipCount.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
      // 
      // sync_attribute_DipLength
      // 
      this.sync_attribute_DipLength.BorderColor = System.Drawing.Color.LightGray;
      this.sync_attribute_DipLength.DefaultValue = "0";
      this.sync_attribute_DipLength.IncludeAsIs = true;
      this.sync_attribute_DipLength.IncludeAuto = false;
      this.sync_attribute_DipLength.IncludeDefault = true;
      this.sync_attribute_DipLength.IncludeInherit = false;
      this.sync_attribute_DipLength.IncludeNormal = false;
      this.sync_attribute_DipLength.IncludeNumber = false;
      this.sync_attribute_DipLength.IncludePercentage = true;
      this.sync_attribute_DipLength.Location = new System.Drawing.Point(90, 58);
      this.sync_attribute_DipLength.MinimumSize = new System.Drawing.Size(90, 44);
      this.sync_attribute_DipLength.Name = "sync_attribute_DipLength";
      this.sync_attribute_DipLength.Size = new System.Drawing.Size(90, 44);
      this.sync_attribute_DipLength.TabIndex = 28;
      this.sync_attribute_DipLength.Value = null;
      // 
      // StarShapeDialogPage
      // 
      this.ClientSize = new System.Drawing.Size(589, 403);
      this.Controls.Add(this.mPointerGroup);
      this.Controls.Add(this.groupBox4);
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(605, 439);
      this.Name = "StarShapeDialogPage";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
      this.Text = "Star";
      this.groupBox4.ResumeLayout(false);
      this.mPointerGroup.ResumeLayout(false);
      this.mPointerGroup.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_CurveFactor)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_TipCount)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.GroupBox groupBox4;
    private EditorShapePreviewControl mPreview;
    private System.Windows.Forms.GroupBox mPointerGroup;
    /// <summary>
    /// The designer sets the minimum and the starting value to 3, so fewer than three tips cannot
    /// be entered.
    /// </summary>
    private CustomNumericUpDown sync_attribute_TipCount;
    private System.Windows.Forms.Label label1;
    /// <summary>
    /// ThreeState lets the box show a third, indeterminate state besides checked and unchecked.
    /// </summary>
    private System.Windows.Forms.CheckBox sync_attribute_CurvedSides;
    /// <summary>
    /// The designer sets the range to -1000 through 1000: the last int of the minimum has the
    /// decimal sign bit set, so that limit is negative 1000.
    /// </summary>
    private CustomNumericUpDown sync_attribute_CurveFactor;
    private System.Windows.Forms.Label label20;
    /// <summary>
    /// Accepts length and percentage input, with "0" as its default value.
    /// </summary>
    private TELTATRO.ControlsKit.CssLengthControl sync_attribute_DipLength;
    private System.Windows.Forms.Label label3;
  }
}
