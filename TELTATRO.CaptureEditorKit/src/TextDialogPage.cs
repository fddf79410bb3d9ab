/*
 * A dialog page for editing text styling: color, bold, italic, underline, font family, font size
 * and a start text. Font family and font size each pair a free-text box with a list, and the two
 * are kept in step both ways. Picking a list entry writes its value into the box, and typing in
 * the box selects the first list entry whose value starts with the typed text. The InSetControl
 * counter, shared by all four handlers, stops each update from firing the handler on the other
 * side. Validation rejects font sizes outside 0 to 1638.
 */
namespace TELTATRO.CaptureEditorKit
{
  using System.Windows.Forms;
  using System.Drawing;

  using System.ComponentModel;
  using TELTATRO.CssKit;
  using TELTATRO.ControlsKit;
  using TELTATRO.AppKit;
  using TELTATRO.CoreKit;
  using TELTATRO.CommonInterfacesKit;

  public class TextDialogPage : Dialog
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Label label2;
    private TELTATRO.ControlsKit.ColorToolStripDropDownButtonToolStrip sync_attribute_Color;
    private System.Windows.Forms.TextBox sync_attribute_innerText;
    private System.Windows.Forms.CheckBox sync_attribute_FontBold;
    private System.Windows.Forms.CheckBox sync_attribute_FontItalic;
    private FontFamilyListBox mFamilyList;
    private System.Windows.Forms.ListBox mSizeList;
    private System.Windows.Forms.TextBox sync_attribute_FontSize;
    private System.Windows.Forms.TextBox sync_attribute_FontFamily;
    private System.Windows.Forms.CheckBox sync_attribute_Underline;
    private System.Windows.Forms.Label label1;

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
      System.Drawing.StringFormat stringFormat1 = new System.Drawing.StringFormat();
      this.label2 = new System.Windows.Forms.Label();
      this.sync_attribute_Color = new TELTATRO.ControlsKit.ColorToolStripDropDownButtonToolStrip();
      this.sync_attribute_innerText = new System.Windows.Forms.TextBox();
      this.sync_attribute_FontBold = new System.Windows.Forms.CheckBox();
      this.sync_attribute_FontItalic = new System.Windows.Forms.CheckBox();
      this.mFamilyList = new TELTATRO.ControlsKit.FontFamilyListBox();
      this.mSizeList = new System.Windows.Forms.ListBox();
      this.sync_attribute_FontSize = new System.Windows.Forms.TextBox();
      this.sync_attribute_FontFamily = new System.Windows.Forms.TextBox();
      this.sync_attribute_Underline = new System.Windows.Forms.CheckBox();
      this.label1 = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(12, 18);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(34, 13);
      this.label2.TabIndex = 0;
      this.label2.Text = "Color:";
      // 
      // sync_attribute_Color
      // 
      this.sync_attribute_Color.AddAsIs = true;
      this.sync_attribute_Color.AddDefault = true;
      this.sync_attribute_Color.AddTransparent = false;
      this.sync_attribute_Color.AllowMerge = false;
      this.sync_attribute_Color.Color = ((TELTATRO.CssKit.CssColor)(System.Drawing.Color.Empty));
      this.sync_attribute_Color.ColorSource = null;
      this.sync_attribute_Color.Dock = System.Windows.Forms.DockStyle.None;
      this.sync_attribute_Color.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.sync_attribute_Color.Location = new System.Drawing.Point(47, 13);
      this.sync_attribute_Color.Name = "sync_attribute_Color";
      this.sync_attribute_Color.Size = new System.Drawing.Size(35, 25);
      this.sync_attribute_Color.TabIndex = 1;
      this.sync_attribute_Color.Text = "colorToolStripDropDownButtonToolStrip1";
      this.sync_attribute_Color.Value = null;
      // 
      // sync_attribute_innerText
      // 
      this.sync_attribute_innerText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.sync_attribute_innerText.Location = new System.Drawing.Point(12, 235);
      this.sync_attribute_innerText.Multiline = true;
      this.sync_attribute_innerText.Name = "sync_attribute_innerText";
      this.sync_attribute_innerText.Size = new System.Drawing.Size(402, 78);
      this.sync_attribute_innerText.TabIndex = 10;
      // 
      // sync_attribute_FontBold
      // 
      this.sync_attribute_FontBold.AutoSize = true;
      this.sync_attribute_FontBold.Location = new System.Drawing.Point(15, 41);
      this.sync_attribute_FontBold.Name = "sync_attribute_FontBold";
      this.sync_attribute_FontBold.Size = new System.Drawing.Size(47, 17);
      this.sync_attribute_FontBold.TabIndex = 4;
      this.sync_attribute_FontBold.Text = "Bold";
      this.sync_attribute_FontBold.UseVisualStyleBackColor = true;
      // 
      // sync_attribute_FontItalic
      // 
      this.sync_attribute_FontItalic.AutoSize = true;
      this.sync_attribute_FontItalic.Location = new System.Drawing.Point(15, 64);
      this.sync_attribute_FontItalic.Name = "sync_attribute_FontItalic";
      this.sync_attribute_FontItalic.Size = new System.Drawing.Size(48, 17);
      this.sync_attribute_FontItalic.TabIndex = 5;
      this.sync_attribute_FontItalic.Text = "Italic";
      this.sync_attribute_FontItalic.UseVisualStyleBackColor = true;
      // 
      // mFamilyList
      // 
      this.mFamilyList.AddAsIsItem = false;
      this.mFamilyList.AddDefaultItem = true;
      this.mFamilyList.AddGeneric = true;
      this.mFamilyList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.mFamilyList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
      this.mFamilyList.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
      this.mFamilyList.FormattingEnabled = true;
      this.mFamilyList.HotIndex = -1;
      this.mFamilyList.Location = new System.Drawing.Point(114, 38);
      this.mFamilyList.Name = "mFamilyList";
      this.mFamilyList.Size = new System.Drawing.Size(220, 174);
      stringFormat1.Alignment = System.Drawing.StringAlignment.Near;
      stringFormat1.FormatFlags = System.Drawing.StringFormatFlags.NoWrap;
      stringFormat1.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
      stringFormat1.LineAlignment = System.Drawing.StringAlignment.Near;
      stringFormat1.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
      this.mFamilyList.StringFormat = stringFormat1;
      this.mFamilyList.TabIndex = 7;
      this.mFamilyList.Value = null;
      // 
      // mSizeList
      // 
      this.mSizeList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.mSizeList.FormattingEnabled = true;
      this.mSizeList.IntegralHeight = false;
      this.mSizeList.Location = new System.Drawing.Point(340, 37);
      this.mSizeList.Name = "mSizeList";
      this.mSizeList.Size = new System.Drawing.Size(74, 174);
      this.mSizeList.TabIndex = 8;
      // 
      // sync_attribute_FontSize
      // 
      this.sync_attribute_FontSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.sync_attribute_FontSize.Location = new System.Drawing.Point(340, 11);
      this.sync_attribute_FontSize.Name = "sync_attribute_FontSize";
      this.sync_attribute_FontSize.Size = new System.Drawing.Size(74, 20);
      this.sync_attribute_FontSize.TabIndex = 3;
      // 
      // sync_attribute_FontFamily
      // 
      this.sync_attribute_FontFamily.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.sync_attribute_FontFamily.Location = new System.Drawing.Point(114, 11);
      this.sync_attribute_FontFamily.Name = "sync_attribute_FontFamily";
      this.sync_attribute_FontFamily.Size = new System.Drawing.Size(220, 20);
      this.sync_attribute_FontFamily.TabIndex = 2;
      // 
      // sync_attribute_Underline
      // 
      this.sync_attribute_Underline.AutoSize = true;
      this.sync_attribute_Underline.Location = new System.Drawing.Point(15, 87);
      this.sync_attribute_Underline.Name = "sync_attribute_Underline";
      this.sync_attribute_Underline.Size = new System.Drawing.Size(71, 17);
      this.sync_attribute_Underline.TabIndex = 6;
      this.sync_attribute_Underline.Text = "Underline";
      this.sync_attribute_Underline.UseVisualStyleBackColor = true;
      // 
      // label1
      // 
      this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(12, 219);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(56, 13);
      this.label1.TabIndex = 9;
      this.label1.Text = "Start Text:";
      // 
      // TextDialogPage
      // 
      this.ClientSize = new System.Drawing.Size(426, 325);
      this.Controls.Add(this.sync_attribute_Underline);
      this.Controls.Add(this.sync_attribute_FontFamily);
      this.Controls.Add(this.sync_attribute_FontSize);
      this.Controls.Add(this.mSizeList);
      this.Controls.Add(this.mFamilyList);
      this.Controls.Add(this.sync_attribute_FontItalic);
      this.Controls.Add(this.sync_attribute_FontBold);
      this.Controls.Add(this.sync_attribute_innerText);
      this.Controls.Add(this.sync_attribute_Color);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(434, 359);
      this.Name = "TextDialogPage";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
      this.Text = "Text";
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    public TextDialogPage()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Runs after the designer setup and replaces its family-list flags, so the list gets default
    /// and as-is entries but no generic ones. The size list gets a default entry, an as-is entry,
    /// then fixed point sizes from 6pt to 96pt. The handlers are attached only after both lists are
    /// filled, so filling them does not run the sync code.
    /// </summary>
    protected override void OnDialogInit(System.EventArgs e)
    {
      base.OnDialogInit(e);

      mFamilyList.AddDefaultItem = true;
      mFamilyList.AddAsIsItem = true;
      mFamilyList.AddGeneric = false;
      mFamilyList.LoadWithInstalledFonts();
      AddDefaultList(mSizeList);
      AddAsIsList(mSizeList);
      AddList(mSizeList, "6pt");
      AddList(mSizeList, "7pt");
      AddList(mSizeList, "8pt");
      AddList(mSizeList, "9pt");
      AddList(mSizeList, "10pt");
      AddList(mSizeList, "11pt");
      AddList(mSizeList, "12pt");
      AddList(mSizeList, "14pt");
      AddList(mSizeList, "16pt");
      AddList(mSizeList, "18pt");
      AddList(mSizeList, "20pt");
      AddList(mSizeList, "22pt");
      AddList(mSizeList, "24pt");
      AddList(mSizeList, "26pt");
      AddList(mSizeList, "28pt");
      AddList(mSizeList, "30pt");
      AddList(mSizeList, "36pt");
      AddList(mSizeList, "48pt");
      AddList(mSizeList, "96pt");

      sync_attribute_FontSize.TextChanged += new System.EventHandler(sync_attribute_FontSize_TextChanged);
      mSizeList.SelectedIndexChanged += new System.EventHandler(mSizeList_SelectedIndexChanged);
      sync_attribute_FontFamily.TextChanged += new System.EventHandler(sync_attribute_FontFamily_TextChanged);
      mFamilyList.SelectedIndexChanged += new System.EventHandler(mFamilyList_SelectedIndexChanged);

      // In preview mode the root dialog's property bag is not read. Otherwise the start text box
      // is disabled when the "prop/type" string equals "InputBox", ignoring case.
      if(!PreviewMode)
      {
        string type = RootDialog.PropertyBag.GetString(new PropertyPath("prop", "type"));
        sync_attribute_innerText.Enabled = !Value.EqualNoCaseStringValue(type, "InputBox");
      }
    }

    private void mFamilyList_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      // A nonzero counter means this selection change was caused by another handler's update, so
      // it is ignored.
      if (InSetControl > 0)
        return;

      // If the list's value is a MultiplePropertyValue or null, the text box is cleared; otherwise
      // it shows the value's string.
      object ctrl = GetControl(mFamilyList);
      
      // The counter is raised around the Text assignment so the TextChanged event it fires returns
      // at once.
      InSetControl++;
      if (ctrl is MultiplePropertyValue) sync_attribute_FontFamily.Text = "";
      else if (ctrl != null) sync_attribute_FontFamily.Text = ctrl.ToString();
      else sync_attribute_FontFamily.Text = "";
      InSetControl--;
    }

    /// <summary>
    /// Works like the family handler, writing to the size text box.
    /// </summary>
    private void mSizeList_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      if (InSetControl > 0)
        return;

      object ctrl = GetControl(mSizeList);

      InSetControl++;
      if (ctrl is MultiplePropertyValue) sync_attribute_FontSize.Text = "";
      else if (ctrl != null) sync_attribute_FontSize.Text = ctrl.ToString();
      else sync_attribute_FontSize.Text = "";
      InSetControl--;

    }

    private void sync_attribute_FontFamily_TextChanged(object sender, System.EventArgs e)
    {
      if (InSetControl > 0)
        return;
      InSetControl++;

      // Items are searched in list order with a case-sensitive StartsWith, and the first match is
      // selected. Empty text matches the first item whose Value is not null. If nothing matches,
      // the current selection stays as it is.
      string txt = (sender as Control).Text;
      foreach (object obj in mFamilyList.Items)
      {
        DialogItem dlgItem = obj as DialogItem;
        if (dlgItem.Value != null && dlgItem.Value.ToString().StartsWith(txt))
        {
          mFamilyList.SelectedItem = obj;
          break;
        }
      }

      InSetControl--;
    }

    /// <summary>
    /// Works like the family text handler. Typing "1" picks "10pt" before "11pt" unless an earlier
    /// entry also matches.
    /// </summary>
    private void sync_attribute_FontSize_TextChanged(object sender, System.EventArgs e)
    {
      if (InSetControl > 0)
        return;
      InSetControl++;

      string txt = (sender as Control).Text;
      foreach (object obj in mSizeList.Items)
      {
        DialogItem dlgItem = obj as DialogItem;

        if (dlgItem.Value != null && dlgItem.Value.ToString().StartsWith(txt))
        {
          mSizeList.SelectedItem = obj;
          break;
        }
      }

      InSetControl--;
    }

    protected override void OnDialogVisible(System.EventArgs e)
    {
      base.OnDialogVisible(e);
    }

    protected override void OnAcceptInput(System.EventArgs e)
    {
      base.OnAcceptInput(e);
    }

    protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
    {
      base.OnValidateInput(e);
      // If the base validation has already failed, the size check is skipped.
      if (e.Cancel) return;

      // Sizes from 0 through 1638 pass, so 1638 is accepted and 1639 is not. When the check fails,
      // the error is reported through UA, the size box is marked, and the dialog stays open.
      Value val = new Value(sync_attribute_FontSize.Text);
      if (val.NumberValue < 0.0F || val.NumberValue > 1638.0F)
      {
        string msg = "Invalid font size";
        this.UA.ReportException(msg);
        ShowValidationError(sync_attribute_FontSize);
        e.Cancel = true;
      }
    }
  }

}
