/*
 * A dialog page for the symbols drawn along a line: symbol type, width, height and the gap between
 * symbols, with a polyline preview. On each UI update the gap control is enabled only for symbol
 * types that support a gap, and the preview is redrawn. The options button opens a nested
 * properties dialog of shape pages that edit the root dialog's combined property bag. Any changes
 * from that dialog are applied as a single operation.
 */
using System;

namespace TELTATRO.CaptureEditorKit {
  using System.ComponentModel;
  using System.Windows.Forms;
  using TELTATRO.AppKit;
  using TELTATRO.CaptureEditorApi;
  using TELTATRO.CoreKit;
  using TELTATRO.MoviePlayerKit;

  /// <summary>
  /// Summary for LineDecorationsDialogPage.
  /// </summary>
  public class LineDecorationsDialogPage : Dialog {
    public LineDecorationsDialogPage() {
      InitializeComponent();
    }

    protected override void OnDialogInit(EventArgs e) {
      base.OnDialogInit(e);
      // Fills the symbol list box with the line symbol choices before the page is shown.
      AddList(sync_attribute_LineSymbol, new LineSymbolDialogItemList(true, true), true);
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
      // While the router is updating after a focus change, the page changes neither control state
      // nor the preview.
      if (CommandRouter.InChangedFocusUpdate) {
        return;
      }

      if (PreviewMode == false) {
        // The selected symbol type decides whether a gap applies; for example, a type that
        // PolygonShape.SupportsLineSymbolGap rejects disables the distance control.
        string type = GetControlString(sync_attribute_LineSymbol);

        sync_attribute_LineSymbolGap.Enabled = PolygonShape.SupportsLineSymbolGap(type);

        mPreview.UpdatePreview("Polyline");
      }
    }

    protected override bool OnControlClicked(Control c) {
      if (c == mSymbolOptions) {
        using (PropertiesDialog dialog = new PropertiesDialog()) {
          dialog.InitLocalizedStrings();
          dialog.Text = "Line Symbol Options";
          dialog.HelpSystemCSHID = "CSHIDXXX";
          // The nested pages read and edit the root dialog's combined bag, so they start from the
          // values this page's dialog already holds.
          dialog.PropertyBag = RootDialog.CombinedNewAndPropertyBag;

          TriangleShapeDialogPage triangle = new TriangleShapeDialogPage();
          dialog.AddPage(triangle);

          StarShapeDialogPage star = new StarShapeDialogPage();
          dialog.AddPage(star);

          XagonShapeDialogPage xagon = new XagonShapeDialogPage();
          dialog.AddPage(xagon);

          QuadrilateralShapeDialogPage quad = new QuadrilateralShapeDialogPage();
          dialog.AddPage(quad);

          RectangleCoreShapeDialogPage rect = new RectangleCoreShapeDialogPage();
          dialog.AddPage(rect);

          AppearanceInnerDialogPage appearance = new AppearanceInnerDialogPage();
          dialog.AddPage(appearance);

          var result = dialog.Run(this);

          // On Cancel the click still counts as handled, but nothing is applied.
          if (result == DialogResult.Cancel) {
            return true;
          }

          // Only properties changed in the nested dialog are applied, as one operation named "Set
          // Symbol Options"; if nothing changed, no operation runs.
          if (dialog.NewPropertyBag.Count > 0) {
            RunOperation(dialog.NewPropertyBag, "Set Symbol Options");
          }
        }
        // Returning true marks the click as handled; clicks on any other control go to the base
        // class.
        return true;
      }
      return base.OnControlClicked(c);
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
      this.label4 = new System.Windows.Forms.Label();
      this.sync_attribute_LineSymbolGap = new TELTATRO.ControlsKit.CssLengthControl();
      this.label1 = new System.Windows.Forms.Label();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.mSymbolOptions = new System.Windows.Forms.Button();
      this.label8 = new System.Windows.Forms.Label();
      this.sync_attribute_LineSymbol = new System.Windows.Forms.ListBox();
      this.label7 = new System.Windows.Forms.Label();
      this.sync_attribute_LineSymbolHeight = new TELTATRO.ControlsKit.CssLengthControl();
      this.sync_attribute_LineSymbolWidth = new TELTATRO.ControlsKit.CssLengthControl();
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
      this.groupBox4.Location = new System.Drawing.Point(12, 290);
      this.groupBox4.Name = "groupBox4";
      this.groupBox4.Size = new System.Drawing.Size(565, 157);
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
      this.mPreview.Size = new System.Drawing.Size(548, 116);
      this.mPreview.TabIndex = 0;
      // 
      // label4
      // 
      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(21, 28);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(44, 13);
      this.label4.TabIndex = 23;
      this.label4.Text = "Symbol:";
      // 
      // sync_attribute_LineSymbolGap
      // 
      this.sync_attribute_LineSymbolGap.BorderColor = System.Drawing.Color.LightGray;
      this.sync_attribute_LineSymbolGap.DefaultValue = "0";
      this.sync_attribute_LineSymbolGap.IncludeAsIs = true;
      this.sync_attribute_LineSymbolGap.IncludeAuto = false;
      this.sync_attribute_LineSymbolGap.IncludeDefault = true;
      this.sync_attribute_LineSymbolGap.IncludeInherit = false;
      this.sync_attribute_LineSymbolGap.IncludeNormal = false;
      this.sync_attribute_LineSymbolGap.IncludeNumber = false;
      this.sync_attribute_LineSymbolGap.IncludePercentage = true;
      this.sync_attribute_LineSymbolGap.Location = new System.Drawing.Point(340, 150);
      this.sync_attribute_LineSymbolGap.MinimumSize = new System.Drawing.Size(90, 44);
      this.sync_attribute_LineSymbolGap.Name = "sync_attribute_LineSymbolGap";
      this.sync_attribute_LineSymbolGap.Size = new System.Drawing.Size(90, 44);
      this.sync_attribute_LineSymbolGap.TabIndex = 22;
      this.sync_attribute_LineSymbolGap.Value = null;
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(295, 134);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(139, 13);
      this.label1.TabIndex = 20;
      this.label1.Text = "Distance Between Symbols:";
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.mSymbolOptions);
      this.groupBox1.Controls.Add(this.label8);
      this.groupBox1.Controls.Add(this.sync_attribute_LineSymbol);
      this.groupBox1.Controls.Add(this.label4);
      this.groupBox1.Controls.Add(this.label7);
      this.groupBox1.Controls.Add(this.sync_attribute_LineSymbolGap);
      this.groupBox1.Controls.Add(this.label1);
      this.groupBox1.Controls.Add(this.sync_attribute_LineSymbolHeight);
      this.groupBox1.Controls.Add(this.sync_attribute_LineSymbolWidth);
      this.groupBox1.Location = new System.Drawing.Point(12, 12);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(565, 272);
      this.groupBox1.TabIndex = 26;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "Symbols";
      // 
      // mSymbolOptions
      // 
      this.mSymbolOptions.Location = new System.Drawing.Point(24, 232);
      this.mSymbolOptions.Name = "mSymbolOptions";
      this.mSymbolOptions.Size = new System.Drawing.Size(136, 23);
      this.mSymbolOptions.TabIndex = 30;
      this.mSymbolOptions.Text = "Symbol Options...";
      this.mSymbolOptions.UseVisualStyleBackColor = true;
      // 
      // label8
      // 
      this.label8.AutoSize = true;
      this.label8.Location = new System.Drawing.Point(297, 81);
      this.label8.Name = "label8";
      this.label8.Size = new System.Drawing.Size(41, 13);
      this.label8.TabIndex = 29;
      this.label8.Text = "Height:";
      // 
      // sync_attribute_LineSymbol
      // 
      this.sync_attribute_LineSymbol.FormattingEnabled = true;
      this.sync_attribute_LineSymbol.IntegralHeight = false;
      this.sync_attribute_LineSymbol.Location = new System.Drawing.Point(24, 44);
      this.sync_attribute_LineSymbol.Name = "sync_attribute_LineSymbol";
      this.sync_attribute_LineSymbol.Size = new System.Drawing.Size(236, 182);
      this.sync_attribute_LineSymbol.TabIndex = 24;
      // 
      // label7
      // 
      this.label7.AutoSize = true;
      this.label7.Location = new System.Drawing.Point(296, 29);
      this.label7.Name = "label7";
      this.label7.Size = new System.Drawing.Size(38, 13);
      this.label7.TabIndex = 28;
      this.label7.Text = "Width:";
      // 
      // sync_attribute_LineSymbolHeight
      // 
      this.sync_attribute_LineSymbolHeight.BorderColor = System.Drawing.Color.LightGray;
      this.sync_attribute_LineSymbolHeight.DefaultValue = "0";
      this.sync_attribute_LineSymbolHeight.IncludeAsIs = true;
      this.sync_attribute_LineSymbolHeight.IncludeAuto = false;
      this.sync_attribute_LineSymbolHeight.IncludeDefault = true;
      this.sync_attribute_LineSymbolHeight.IncludeInherit = false;
      this.sync_attribute_LineSymbolHeight.IncludeNormal = false;
      this.sync_attribute_LineSymbolHeight.IncludeNumber = false;
      this.sync_attribute_LineSymbolHeight.IncludePercentage = true;
      this.sync_attribute_LineSymbolHeight.Location = new System.Drawing.Point(340, 77);
      this.sync_attribute_LineSymbolHeight.MinimumSize = new System.Drawing.Size(90, 44);
      this.sync_attribute_LineSymbolHeight.Name = "sync_attribute_LineSymbolHeight";
      this.sync_attribute_LineSymbolHeight.Size = new System.Drawing.Size(90, 44);
      this.sync_attribute_LineSymbolHeight.TabIndex = 27;
      this.sync_attribute_LineSymbolHeight.Value = null;
      // 
      // sync_attribute_LineSymbolWidth
      // 
      this.sync_attribute_LineSymbolWidth.BorderColor = System.Drawing.Color.LightGray;
      this.sync_attribute_LineSymbolWidth.DefaultValue = "0";
      this.sync_attribute_LineSymbolWidth.IncludeAsIs = true;
      this.sync_attribute_LineSymbolWidth.IncludeAuto = false;
      this.sync_attribute_LineSymbolWidth.IncludeDefault = true;
      this.sync_attribute_LineSymbolWidth.IncludeInherit = false;
      this.sync_attribute_LineSymbolWidth.IncludeNormal = false;
      this.sync_attribute_LineSymbolWidth.IncludeNumber = false;
      this.sync_attribute_LineSymbolWidth.IncludePercentage = true;
      this.sync_attribute_LineSymbolWidth.Location = new System.Drawing.Point(340, 27);
      this.sync_attribute_LineSymbolWidth.MinimumSize = new System.Drawing.Size(90, 44);
      this.sync_attribute_LineSymbolWidth.Name = "sync_attribute_LineSymbolWidth";
      this.sync_attribute_LineSymbolWidth.Size = new System.Drawing.Size(90, 44);
      this.sync_attribute_LineSymbolWidth.TabIndex = 26;
      this.sync_attribute_LineSymbolWidth.Value = null;
      // 
      // LineDecorationsDialogPage
      // 
      this.ClientSize = new System.Drawing.Size(589, 459);
      this.Controls.Add(this.groupBox1);
      this.Controls.Add(this.groupBox4);
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(605, 439);
      this.Name = "LineDecorationsDialogPage";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
      this.Text = "Line Decorations";
      this.groupBox4.ResumeLayout(false);
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.GroupBox groupBox4;
    private EditorShapePreviewControl mPreview;
    private System.Windows.Forms.Label label4;
    /// <summary>
    /// Enabled or disabled in OnUpdateUI according to the selected symbol type.
    /// </summary>
    private TELTATRO.ControlsKit.CssLengthControl sync_attribute_LineSymbolGap;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.ListBox sync_attribute_LineSymbol;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.Label label7;
    private TELTATRO.ControlsKit.CssLengthControl sync_attribute_LineSymbolHeight;
    private TELTATRO.ControlsKit.CssLengthControl sync_attribute_LineSymbolWidth;
    /// <summary>
    /// Handled in OnControlClicked, which opens the symbol options dialog.
    /// </summary>
    private System.Windows.Forms.Button mSymbolOptions;
  }
}
