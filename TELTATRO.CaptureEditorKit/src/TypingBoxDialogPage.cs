/*
 * Dialog page for TypingBox shapes with a text box for the start text and one for the typed text.
 * Every event and bag override just calls the base implementation, except NormalizeBagValue.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CapturePaletteViewerKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CaptureEditorKit
{
  /// <summary>
  /// A dialog for TypingBox shapes
  /// </summary>
  public class TypingBoxDialogPage: Dialog
  {
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// The components container is disposed only when disposing is true and the container exists,
    /// and the base Dialog always disposes afterwards.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }

      base.Dispose(disposing);
    }

    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox sync_attribute_innerText;
    private System.Windows.Forms.TextBox sync_attribute_TypedText;

    private void InitializeComponent()
    {
      this.label7 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.sync_attribute_innerText = new System.Windows.Forms.TextBox();
      this.sync_attribute_TypedText = new System.Windows.Forms.TextBox();
      this.SuspendLayout();
      // 
      // label7
      // 
      this.label7.AutoSize = true;
      this.label7.Location = new System.Drawing.Point(12, 18);
      this.label7.Name = "label7";
      this.label7.Size = new System.Drawing.Size(56, 13);
      this.label7.TabIndex = 35;
      this.label7.Text = "Start Text:";
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(12, 51);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(64, 13);
      this.label1.TabIndex = 36;
      this.label1.Text = "Typed Text:";
      // 
      // sync_attribute_innerText
      // 
      this.sync_attribute_innerText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.sync_attribute_innerText.Location = new System.Drawing.Point(89, 15);
      this.sync_attribute_innerText.Name = "sync_attribute_innerText";
      this.sync_attribute_innerText.Size = new System.Drawing.Size(325, 20);
      this.sync_attribute_innerText.TabIndex = 37;
      // 
      // sync_attribute_TypedText
      // 
      this.sync_attribute_TypedText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.sync_attribute_TypedText.Location = new System.Drawing.Point(89, 48);
      this.sync_attribute_TypedText.Name = "sync_attribute_TypedText";
      this.sync_attribute_TypedText.Size = new System.Drawing.Size(325, 20);
      this.sync_attribute_TypedText.TabIndex = 38;
      // 
      // TypingBoxDialogPage
      // 
      this.ClientSize = new System.Drawing.Size(426, 301);
      this.Controls.Add(this.sync_attribute_TypedText);
      this.Controls.Add(this.sync_attribute_innerText);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.label7);
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(434, 176);
      this.Name = "TypingBoxDialogPage";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
      this.Text = "Typing Box";
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    public TypingBoxDialogPage()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
    }
    protected override void OnDialogInit(System.EventArgs e)
    {
      base.OnDialogInit(e);

    }
    protected override void OnSelectedIndexChanged(Control e)
    {
      base.OnSelectedIndexChanged(e);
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
    protected override void LoadFromPropertyBag(PropertyBag bag)
    {
      base.LoadFromPropertyBag(bag);
    }
    public override void SaveToPropertyBag(PropertyBag bag)
    {
      base.SaveToPropertyBag(bag);
    }
    /// <summary>
    /// Returns every bag value unchanged and does not call the base implementation, so values from
    /// this page reach the bag as they were given.
    /// </summary>
    protected override object NormalizeBagValue(PropertyPath path, object val)
    {
      return val;
    }
  }
}
