/*
 * Provides a gradient document editor built on a properties editor. It sets up a dialog with a
 * preview page at the bottom and Basic and Advanced pages. A GradientFile owns the XML document,
 * and property reads, writes and defaults go to that file first, then fall back to the base
 * editor. On the Advanced page, each UI update asks the bottom preview page to refresh its UI tree
 * from that page.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using TELTATRO.CaptureEditorApi;
using TELTATRO.AppKit;
using TELTATRO.ControlsKit;
using TELTATRO.CoreKit;
using TELTATRO.MoviePlayerKit;

namespace TELTATRO.GradientEditorKit
{
  public class GradientEditor : PropertiesEditor
  {
    /// <summary>
    /// StartupPage must equal the name given to AddPage for the basic page, so the dialog opens on
    /// it. The preview page becomes BottomPage, the page that
    /// GradientAdvancedDialogPage.UpdatePreview later refreshes.
    /// </summary>
    protected override void LoadPropertyPages()
    {
      StartupPage = "Basic";

      PropertiesDialog.BottomPage = new GradientPreviewDialogPage();
      PropertiesDialog.AddPage(new GradientBasicDialogPage(), "Basic");
      PropertiesDialog.AddPage(new GradientAdvancedDialogPage(), "Advanced");

      PropertiesDialog.EnableSplitter = true;
      PropertiesDialog.Splitter.AutoChangeLayout = false;
    }

    public override void OnFileRenamedOutside(RenamedEventArgs e)
    {
      base.OnFileRenamedOutside(e);
    }

    public override void OnMainThreadFileSetEvent(FileSetEventArgs e)
    {
      base.OnMainThreadFileSetEvent(e);
    }

    /// <summary>
    /// A new GradientFile is created on every open. If the file exists, the base loads Document and
    /// the gradient file reads from it. Otherwise Document is set to the new file's own
    /// XmlDocument, so a missing path starts a new gradient instead of failing.
    /// </summary>
    protected override void Open1(IUrl url)
    {
      mGradientFile = new GradientFile();
      if (url.DoesFileExist())
      {
        base.Open1(url);
        mGradientFile.LoadDocument(Document);
      }
      else
      {
        Document = mGradientFile.XmlDocument;
      }
    }

    public GradientEditor()
    {
      HideExtension = true;
      HelpSystemCSHID = "CSHIDXXX";
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }

    public override void Init()
    {
      base.Init();
    }

    protected override void InitSaveFileDialog(SaveFileDialog dlg)
    {
      Dialog.AddFilterExtensionList(dlg, "Gradient File", "mcgrad");
      Dialog.AddFilterAll(dlg);
      dlg.FilterIndex = 1;
      dlg.RestoreDirectory = true;
    }

    public override bool OnCommand(CommandContext cc)
    {
      return (base.OnCommand(cc));
    }

    protected override void BuildStandardToolStripItems(ToolStrip strip)
    {
      base.BuildStandardToolStripItems(strip);
    }

    public override string RegistryRoot
    {
      get { return "GradientEditor"; }
    }

    public override string TypeLabel => "Gradient";

    /// <summary>
    /// The setter keeps Document in step with the file. A non-null value puts its XmlDocument into
    /// Document, and null clears both.
    /// </summary>
    public GradientFile GradientFile
    {
      get
      {
        return mGradientFile;
      }

      set
      {
        if (value != null)
        {
          Document = value.XmlDocument;
          mGradientFile = value;
        }
        else
        {
          Document = null;
          mGradientFile = value;
        }
      }
    }

    GradientFile mGradientFile;
    PaletteFile mPaletteFile;

    /// <summary>
    /// A non-null default from the gradient file wins. A null result, or no file loaded, falls back
    /// to the base default.
    /// </summary>
    public override object GetDefaultValue(PropertyPath path, object defValue)
    {
      if (mGradientFile != null)
      {
        var v = GradientFile.GetDefaultValue(path, defValue);
        if (v != null)
          return v;
      }

      return base.GetDefaultValue(path, defValue);
    }

    /// <summary>
    /// Expects GradientFile to be set, as Open1 or the setter does. When the file accepts the path,
    /// the dialog control bound to that path is updated with the same value; otherwise the base
    /// editor stores it.
    /// </summary>
    public override void SetProperty(PropertyPath path, object value)
    {
      if (GradientFile.OnSetProperty(path, value))
        PropertiesDialog.SetControl(path, value);
      else
        base.SetProperty(path, value);
    }

    /// <summary>
    /// Same order as SetProperty: the file's OnGetProperty result is returned when it reports
    /// success, and the base lookup is used otherwise.
    /// </summary>
    public override object TryGetProperty(PropertyPath path, object defValue)
    {
      object r = null;
      if (GradientFile.OnGetProperty(path, defValue, out r))
        return r;
      else
        return base.TryGetProperty(path, defValue);
    }

  }

  /// <summary>
  /// Dialog page for advanced gradient options. Its controls are created in InitializeComponent,
  /// and any UI update on the page refreshes the bottom preview page.
  /// </summary>
  public class GradientAdvancedDialogPage : Dialog
  {
    System.ComponentModel.IContainer components;
    GroupBox mTopSplitPane;
    /// <summary>
    /// The four track bars on this page range from 0 to 100, as set in InitializeComponent.
    /// </summary>
    TrackBar sync_attribute_GradientShapeScale;
    TrackBar sync_attribute_GradientShapeFocus;
    Label label19;
    Label label18;
    CheckBox sync_attribute_GradientEnableTriangularShape;
    CheckBox sync_attribute_GradientEnableSigmaBellShape;
    CheckBox sync_attribute_GradientEnableFocusScales;
    Label label17;
    Label label20;
    TrackBar sync_attribute_GradientFocusScaleV;
    TrackBar sync_attribute_GradientFocusScaleH;
    Label label22;
    /// <summary>
    /// Both scale boxes show 3 decimals, go up to 10 and step by 0.1. The increment's flags word
    /// 65536 puts a scale of 1 in bits 16 to 23, so the stored 1 means 1/10.
    /// </summary>
    NumericUpDown sync_attribute_GradientScaleTransformX;
    NumericUpDown sync_attribute_GradientScaleTransformY;
    Label label21;
    ComboBox sync_attribute_GradientWrapMode;
    Label label1;
    TELTATRO.ControlsKit.CssLengthControl sync_attribute_GradientTranslateTransformY;
    Label label2;
    TELTATRO.ControlsKit.CssLengthControl sync_attribute_GradientTranslateTransformX;
    Label label8;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      mTopSplitPane = new GroupBox();
      this.sync_attribute_GradientTranslateTransformY = new TELTATRO.ControlsKit.CssLengthControl();
      this.label2 = new System.Windows.Forms.Label();
      this.sync_attribute_GradientTranslateTransformX = new TELTATRO.ControlsKit.CssLengthControl();
      this.label8 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.label21 = new System.Windows.Forms.Label();
      this.sync_attribute_GradientWrapMode = new System.Windows.Forms.ComboBox();
      this.sync_attribute_GradientScaleTransformY = new System.Windows.Forms.NumericUpDown();
      this.sync_attribute_GradientScaleTransformX = new System.Windows.Forms.NumericUpDown();
      this.label22 = new System.Windows.Forms.Label();
      this.sync_attribute_GradientEnableFocusScales = new System.Windows.Forms.CheckBox();
      this.label17 = new System.Windows.Forms.Label();
      this.label20 = new System.Windows.Forms.Label();
      this.sync_attribute_GradientFocusScaleV = new System.Windows.Forms.TrackBar();
      this.sync_attribute_GradientFocusScaleH = new System.Windows.Forms.TrackBar();
      this.sync_attribute_GradientEnableSigmaBellShape = new System.Windows.Forms.CheckBox();
      this.sync_attribute_GradientEnableTriangularShape = new System.Windows.Forms.CheckBox();
      this.label19 = new System.Windows.Forms.Label();
      this.label18 = new System.Windows.Forms.Label();
      this.sync_attribute_GradientShapeScale = new System.Windows.Forms.TrackBar();
      this.sync_attribute_GradientShapeFocus = new System.Windows.Forms.TrackBar();
      mTopSplitPane.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_GradientScaleTransformY)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_GradientScaleTransformX)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_GradientFocusScaleV)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_GradientFocusScaleH)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_GradientShapeScale)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_GradientShapeFocus)).BeginInit();
      this.SuspendLayout();
      // 
      // mTopSplitPane
      // 
      mTopSplitPane.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      mTopSplitPane.Controls.Add(this.sync_attribute_GradientTranslateTransformY);
      mTopSplitPane.Controls.Add(this.label2);
      mTopSplitPane.Controls.Add(this.sync_attribute_GradientTranslateTransformX);
      mTopSplitPane.Controls.Add(this.label8);
      mTopSplitPane.Controls.Add(this.label1);
      mTopSplitPane.Controls.Add(this.label21);
      mTopSplitPane.Controls.Add(this.sync_attribute_GradientWrapMode);
      mTopSplitPane.Controls.Add(this.sync_attribute_GradientScaleTransformY);
      mTopSplitPane.Controls.Add(this.sync_attribute_GradientScaleTransformX);
      mTopSplitPane.Controls.Add(this.label22);
      mTopSplitPane.Controls.Add(this.sync_attribute_GradientEnableFocusScales);
      mTopSplitPane.Controls.Add(this.label17);
      mTopSplitPane.Controls.Add(this.label20);
      mTopSplitPane.Controls.Add(this.sync_attribute_GradientFocusScaleV);
      mTopSplitPane.Controls.Add(this.sync_attribute_GradientFocusScaleH);
      mTopSplitPane.Controls.Add(this.sync_attribute_GradientEnableSigmaBellShape);
      mTopSplitPane.Controls.Add(this.sync_attribute_GradientEnableTriangularShape);
      mTopSplitPane.Controls.Add(this.label19);
      mTopSplitPane.Controls.Add(this.label18);
      mTopSplitPane.Controls.Add(this.sync_attribute_GradientShapeScale);
      mTopSplitPane.Controls.Add(this.sync_attribute_GradientShapeFocus);
      mTopSplitPane.Location = new System.Drawing.Point(12, 12);
      mTopSplitPane.MinimumSize = new System.Drawing.Size(597, 262);
      mTopSplitPane.Name = "mTopSplitPane";
      mTopSplitPane.Size = new System.Drawing.Size(597, 262);
      mTopSplitPane.TabIndex = 14;
      mTopSplitPane.TabStop = false;
      mTopSplitPane.Text = "Options";
      // 
      // sync_attribute_GradientTranslateTransformY
      // 
      this.sync_attribute_GradientTranslateTransformY.BorderColor = System.Drawing.Color.LightGray;
      this.sync_attribute_GradientTranslateTransformY.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
      this.sync_attribute_GradientTranslateTransformY.DefaultUnit = TELTATRO.CoreKit.Unit.None;
      this.sync_attribute_GradientTranslateTransformY.DefaultValue = "0";
      this.sync_attribute_GradientTranslateTransformY.IncludeAsIs = true;
      this.sync_attribute_GradientTranslateTransformY.IncludeAuto = false;
      this.sync_attribute_GradientTranslateTransformY.IncludeDefault = true;
      this.sync_attribute_GradientTranslateTransformY.IncludeInherit = false;
      this.sync_attribute_GradientTranslateTransformY.IncludeNormal = false;
      this.sync_attribute_GradientTranslateTransformY.IncludeNumber = false;
      this.sync_attribute_GradientTranslateTransformY.IncludePercentage = false;
      this.sync_attribute_GradientTranslateTransformY.Location = new System.Drawing.Point(488, 175);
      this.sync_attribute_GradientTranslateTransformY.MinimumSize = new System.Drawing.Size(90, 44);
      this.sync_attribute_GradientTranslateTransformY.Name = "sync_attribute_GradientTranslateTransformY";
      this.sync_attribute_GradientTranslateTransformY.Size = new System.Drawing.Size(90, 44);
      this.sync_attribute_GradientTranslateTransformY.TabIndex = 72;
      this.sync_attribute_GradientTranslateTransformY.Value = null;
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(485, 159);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(17, 13);
      this.label2.TabIndex = 71;
      this.label2.Text = "Y:";
      // 
      // sync_attribute_GradientTranslateTransformX
      // 
      this.sync_attribute_GradientTranslateTransformX.BorderColor = System.Drawing.Color.LightGray;
      this.sync_attribute_GradientTranslateTransformX.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
      this.sync_attribute_GradientTranslateTransformX.DefaultUnit = TELTATRO.CoreKit.Unit.None;
      this.sync_attribute_GradientTranslateTransformX.DefaultValue = "0";
      this.sync_attribute_GradientTranslateTransformX.IncludeAsIs = true;
      this.sync_attribute_GradientTranslateTransformX.IncludeAuto = false;
      this.sync_attribute_GradientTranslateTransformX.IncludeDefault = true;
      this.sync_attribute_GradientTranslateTransformX.IncludeInherit = false;
      this.sync_attribute_GradientTranslateTransformX.IncludeNormal = false;
      this.sync_attribute_GradientTranslateTransformX.IncludeNumber = false;
      this.sync_attribute_GradientTranslateTransformX.IncludePercentage = false;
      this.sync_attribute_GradientTranslateTransformX.Location = new System.Drawing.Point(375, 175);
      this.sync_attribute_GradientTranslateTransformX.MinimumSize = new System.Drawing.Size(90, 44);
      this.sync_attribute_GradientTranslateTransformX.Name = "sync_attribute_GradientTranslateTransformX";
      this.sync_attribute_GradientTranslateTransformX.Size = new System.Drawing.Size(90, 44);
      this.sync_attribute_GradientTranslateTransformX.TabIndex = 70;
      this.sync_attribute_GradientTranslateTransformX.Value = null;
      // 
      // label8
      // 
      this.label8.AutoSize = true;
      this.label8.Location = new System.Drawing.Point(372, 159);
      this.label8.Name = "label8";
      this.label8.Size = new System.Drawing.Size(17, 13);
      this.label8.TabIndex = 69;
      this.label8.Text = "X:";
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(329, 159);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(38, 13);
      this.label1.TabIndex = 68;
      this.label1.Text = "Offset:";
      // 
      // label21
      // 
      this.label21.AutoSize = true;
      this.label21.Location = new System.Drawing.Point(324, 32);
      this.label21.Name = "label21";
      this.label21.Size = new System.Drawing.Size(66, 13);
      this.label21.TabIndex = 67;
      this.label21.Text = "Wrap Mode:";
      // 
      // sync_attribute_GradientWrapMode
      // 
      this.sync_attribute_GradientWrapMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.sync_attribute_GradientWrapMode.FormattingEnabled = true;
      this.sync_attribute_GradientWrapMode.Location = new System.Drawing.Point(416, 29);
      this.sync_attribute_GradientWrapMode.Name = "sync_attribute_GradientWrapMode";
      this.sync_attribute_GradientWrapMode.Size = new System.Drawing.Size(124, 21);
      this.sync_attribute_GradientWrapMode.TabIndex = 66;
      // 
      // sync_attribute_GradientScaleTransformY
      // 
      this.sync_attribute_GradientScaleTransformY.DecimalPlaces = 3;
      this.sync_attribute_GradientScaleTransformY.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
      this.sync_attribute_GradientScaleTransformY.Location = new System.Drawing.Point(416, 106);
      this.sync_attribute_GradientScaleTransformY.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
      this.sync_attribute_GradientScaleTransformY.Name = "sync_attribute_GradientScaleTransformY";
      this.sync_attribute_GradientScaleTransformY.Size = new System.Drawing.Size(71, 20);
      this.sync_attribute_GradientScaleTransformY.TabIndex = 65;
      // 
      // sync_attribute_GradientScaleTransformX
      // 
      this.sync_attribute_GradientScaleTransformX.DecimalPlaces = 3;
      this.sync_attribute_GradientScaleTransformX.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
      this.sync_attribute_GradientScaleTransformX.Location = new System.Drawing.Point(328, 106);
      this.sync_attribute_GradientScaleTransformX.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
      this.sync_attribute_GradientScaleTransformX.Name = "sync_attribute_GradientScaleTransformX";
      this.sync_attribute_GradientScaleTransformX.Size = new System.Drawing.Size(71, 20);
      this.sync_attribute_GradientScaleTransformX.TabIndex = 64;
      // 
      // label22
      // 
      this.label22.AutoSize = true;
      this.label22.Location = new System.Drawing.Point(325, 82);
      this.label22.Name = "label22";
      this.label22.Size = new System.Drawing.Size(37, 13);
      this.label22.TabIndex = 63;
      this.label22.Text = "Scale:";
      // 
      // sync_attribute_GradientEnableFocusScales
      // 
      this.sync_attribute_GradientEnableFocusScales.AutoSize = true;
      this.sync_attribute_GradientEnableFocusScales.Location = new System.Drawing.Point(24, 158);
      this.sync_attribute_GradientEnableFocusScales.Name = "sync_attribute_GradientEnableFocusScales";
      this.sync_attribute_GradientEnableFocusScales.Size = new System.Drawing.Size(129, 17);
      this.sync_attribute_GradientEnableFocusScales.TabIndex = 59;
      this.sync_attribute_GradientEnableFocusScales.Text = "Enable Focus Scales:";
      this.sync_attribute_GradientEnableFocusScales.UseVisualStyleBackColor = true;
      // 
      // label17
      // 
      this.label17.AutoSize = true;
      this.label17.Location = new System.Drawing.Point(68, 216);
      this.label17.Name = "label17";
      this.label17.Size = new System.Drawing.Size(45, 13);
      this.label17.TabIndex = 58;
      this.label17.Text = "Vertical:";
      // 
      // label20
      // 
      this.label20.AutoSize = true;
      this.label20.Location = new System.Drawing.Point(68, 185);
      this.label20.Name = "label20";
      this.label20.Size = new System.Drawing.Size(57, 13);
      this.label20.TabIndex = 57;
      this.label20.Text = "Horizontal:";
      // 
      // sync_attribute_GradientFocusScaleV
      // 
      this.sync_attribute_GradientFocusScaleV.Location = new System.Drawing.Point(125, 211);
      this.sync_attribute_GradientFocusScaleV.Maximum = 100;
      this.sync_attribute_GradientFocusScaleV.Name = "sync_attribute_GradientFocusScaleV";
      this.sync_attribute_GradientFocusScaleV.Size = new System.Drawing.Size(149, 45);
      this.sync_attribute_GradientFocusScaleV.TabIndex = 56;
      this.sync_attribute_GradientFocusScaleV.TickStyle = System.Windows.Forms.TickStyle.None;
      // 
      // sync_attribute_GradientFocusScaleH
      // 
      this.sync_attribute_GradientFocusScaleH.Location = new System.Drawing.Point(125, 181);
      this.sync_attribute_GradientFocusScaleH.Maximum = 100;
      this.sync_attribute_GradientFocusScaleH.Name = "sync_attribute_GradientFocusScaleH";
      this.sync_attribute_GradientFocusScaleH.Size = new System.Drawing.Size(149, 45);
      this.sync_attribute_GradientFocusScaleH.TabIndex = 55;
      this.sync_attribute_GradientFocusScaleH.TickStyle = System.Windows.Forms.TickStyle.None;
      // 
      // sync_attribute_GradientEnableSigmaBellShape
      // 
      this.sync_attribute_GradientEnableSigmaBellShape.AutoSize = true;
      this.sync_attribute_GradientEnableSigmaBellShape.Location = new System.Drawing.Point(24, 55);
      this.sync_attribute_GradientEnableSigmaBellShape.Name = "sync_attribute_GradientEnableSigmaBellShape";
      this.sync_attribute_GradientEnableSigmaBellShape.Size = new System.Drawing.Size(148, 17);
      this.sync_attribute_GradientEnableSigmaBellShape.TabIndex = 54;
      this.sync_attribute_GradientEnableSigmaBellShape.Text = "Enable Sigma Bell Shape:";
      this.sync_attribute_GradientEnableSigmaBellShape.UseVisualStyleBackColor = true;
      // 
      // sync_attribute_GradientEnableTriangularShape
      // 
      this.sync_attribute_GradientEnableTriangularShape.AutoSize = true;
      this.sync_attribute_GradientEnableTriangularShape.Location = new System.Drawing.Point(24, 32);
      this.sync_attribute_GradientEnableTriangularShape.Name = "sync_attribute_GradientEnableTriangularShape";
      this.sync_attribute_GradientEnableTriangularShape.Size = new System.Drawing.Size(146, 17);
      this.sync_attribute_GradientEnableTriangularShape.TabIndex = 53;
      this.sync_attribute_GradientEnableTriangularShape.Text = "Enable Triangular Shape:";
      this.sync_attribute_GradientEnableTriangularShape.UseVisualStyleBackColor = true;
      // 
      // label19
      // 
      this.label19.AutoSize = true;
      this.label19.Location = new System.Drawing.Point(68, 112);
      this.label19.Name = "label19";
      this.label19.Size = new System.Drawing.Size(37, 13);
      this.label19.TabIndex = 52;
      this.label19.Text = "Scale:";
      // 
      // label18
      // 
      this.label18.AutoSize = true;
      this.label18.Location = new System.Drawing.Point(68, 82);
      this.label18.Name = "label18";
      this.label18.Size = new System.Drawing.Size(39, 13);
      this.label18.TabIndex = 51;
      this.label18.Text = "Focus:";
      // 
      // sync_attribute_GradientShapeScale
      // 
      this.sync_attribute_GradientShapeScale.Location = new System.Drawing.Point(113, 107);
      this.sync_attribute_GradientShapeScale.Maximum = 100;
      this.sync_attribute_GradientShapeScale.Name = "sync_attribute_GradientShapeScale";
      this.sync_attribute_GradientShapeScale.Size = new System.Drawing.Size(161, 45);
      this.sync_attribute_GradientShapeScale.TabIndex = 50;
      this.sync_attribute_GradientShapeScale.TickStyle = System.Windows.Forms.TickStyle.None;
      // 
      // sync_attribute_GradientShapeFocus
      // 
      this.sync_attribute_GradientShapeFocus.Location = new System.Drawing.Point(113, 78);
      this.sync_attribute_GradientShapeFocus.Maximum = 100;
      this.sync_attribute_GradientShapeFocus.Name = "sync_attribute_GradientShapeFocus";
      this.sync_attribute_GradientShapeFocus.Size = new System.Drawing.Size(161, 45);
      this.sync_attribute_GradientShapeFocus.TabIndex = 49;
      this.sync_attribute_GradientShapeFocus.TickStyle = System.Windows.Forms.TickStyle.None;
      // 
      // GradientAdvancedDialogPage
      // 
      this.ClientSize = new System.Drawing.Size(621, 286);
      this.Controls.Add(mTopSplitPane);
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(518, 267);
      this.Name = "GradientAdvancedDialogPage";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
      this.Text = "Advanced";
      mTopSplitPane.ResumeLayout(false);
      mTopSplitPane.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_GradientScaleTransformY)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_GradientScaleTransformX)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_GradientFocusScaleV)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_GradientFocusScaleH)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_GradientShapeScale)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_GradientShapeFocus)).EndInit();
      this.ResumeLayout(false);

    }

    /// <summary>
    /// Casts the caller editor. An editor of another type makes the cast throw
    /// InvalidCastException.
    /// </summary>
    public GradientEditor Editor => (GradientEditor)(FindCallerEditor());

    public GradientAdvancedDialogPage()
    {
      InitializeComponent();
    }

    protected override void OnAcceptInput(EventArgs e)
    {
      base.OnAcceptInput(e);
    }

    protected override bool OnControlClicked(Control c)
    {
      return (base.OnControlClicked(c));
    }

    protected override void OnDialogInit(EventArgs e)
    {
      base.OnDialogInit(e);

      // The wrap mode drop-down is filled here, after base initialisation, because the designer
      // code leaves its item list empty.
      AddList(sync_attribute_GradientWrapMode, new WrapModeDialogItemList(false, false), true);
    }

    protected override void OnDialogVisible(EventArgs e)
    {
      base.OnDialogVisible(e);
    }

    protected override void OnSelectedIndexChanged(Control c)
    {
      base.OnSelectedIndexChanged(c);
    }

    protected override void OnTextChanged(Control c)
    {
      base.OnTextChanged(c);
    }

    protected override void OnUpdateUI(Control c)
    {
      base.OnUpdateUI(c);

      // No preview refresh happens while CommandRouter.InChangedFocusUpdate is true. Every other
      // UI update on this page refreshes the preview.
      if (CommandRouter.InChangedFocusUpdate) return;
      UpdatePreview();
    }

    protected override void OnValueChanged(Control c)
    {
      base.OnValueChanged(c);
    }

    /// <summary>
    /// Passes this page to the BottomPage set in GradientEditor.LoadPropertyPages, so the preview
    /// rebuilds from it.
    /// </summary>
    protected void UpdatePreview()
    {
      PropertiesDialog.BottomPage.UpdateUITree(this);
    }
  }

}
