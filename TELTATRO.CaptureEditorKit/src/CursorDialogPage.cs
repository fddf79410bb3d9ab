/*
 * Dialog page that lets the user choose a shape's cursor from a list and shows the result in a
 * preview. OnDialogInit fills the list from the Cursor elements of a resource file. The preview is
 * rebuilt on init, when the page becomes visible, and whenever the list selection changes, except
 * that init and visibility skip it in PreviewMode.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml;

using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CapturePaletteViewerKit;

using TELTATRO.CoreKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlKit;
using TELTATRO.XmlFormatKit;
using C=TELTATRO.CaptureEditorApi.SharedCommandIds;

namespace TELTATRO.CaptureEditorKit
{
  /// <summary>
  /// Dialog for cursor page.
  /// </summary>
  public class CursorDialogPage : Dialog
  {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.ListBox sync_attribute_Cursor;
    private ShapePreviewControl mPreview;

    protected override void Dispose( bool disposing )
    {
        if(disposing && components != null)
      {
            components.Dispose();
        }
        base.Dispose(disposing );
    }

    private void InitializeComponent()
    {
      this.label7 = new System.Windows.Forms.Label();
      this.sync_attribute_Cursor = new System.Windows.Forms.ListBox();
      this.mPreview = new TELTATRO.CapturePaletteViewerKit.ShapePreviewControl();
      this.SuspendLayout();
      // 
      // label7
      // 
      this.label7.AutoSize = true;
      this.label7.Location = new System.Drawing.Point(12, 9);
      this.label7.Name = "label7";
      this.label7.Size = new System.Drawing.Size(45, 13);
      this.label7.TabIndex = 0;
      this.label7.Text = "Cursors:";
      // 
      // sync_attribute_Cursor
      // 
      this.sync_attribute_Cursor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
      this.sync_attribute_Cursor.FormattingEnabled = true;
      this.sync_attribute_Cursor.Location = new System.Drawing.Point(15, 25);
      this.sync_attribute_Cursor.Name = "sync_attribute_Cursor";
      this.sync_attribute_Cursor.Size = new System.Drawing.Size(184, 264);
      this.sync_attribute_Cursor.TabIndex = 1;
      // 
      // mPreview
      // 
      this.mPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.mPreview.Location = new System.Drawing.Point(206, 25);
      this.mPreview.Name = "mPreview";
      this.mPreview.Size = new System.Drawing.Size(118, 111);
      this.mPreview.TabIndex = 2;
      // 
      // CursorDialogPage
      // 
      this.ClientSize = new System.Drawing.Size(426, 301);
      this.Controls.Add(this.mPreview);
      this.Controls.Add(this.sync_attribute_Cursor);
      this.Controls.Add(this.label7);
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(434, 176);
      this.Name = "CursorDialogPage";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
      this.Text = "Cursor";
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    public CursorDialogPage()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
    }

    protected override void OnDialogInit(EventArgs e)
    {
      base.OnDialogInit(e);
      Url url = new Url("resources:Misc/Cursors.xml");
      XmlDocument doc = new XmlDocument();
      // Only direct children named "Cursor" that carry a "Name" attribute are listed; those
      // without a name are skipped.
      XmlDocumentWrapper.Load(doc, url);
      foreach (XmlNode node in doc.DocumentElement.ChildNodes)
      {
        if (node.Name == "Cursor")
        {
          string name = XmlNodeWrapper.GetAttributeString(node, "Name", null);
          if (name != null)
          {
            AddList(this.sync_attribute_Cursor, name);
          }
        }
      }
      if (!PreviewMode)
      {
        UpdatePreview();
      }
    }

    protected override void OnSelectedIndexChanged(Control e)
    {
      if (e == this.sync_attribute_Cursor)
      {
        UpdatePreview();
      }
      else
        base.OnSelectedIndexChanged(e);
    }
    protected override void OnDialogVisible(EventArgs e)
    {
      base.OnDialogVisible(e);
      if (!PreviewMode)
      {
        UpdatePreview();
      }
    }
    protected override void OnAcceptInput(EventArgs e)
    {
      base.OnAcceptInput(e);
    }
    protected override void OnValidateInput(CancelEventArgs e)
    {
      base.OnValidateInput (e);
    }

    /// <summary>
    /// RootDialog.Caller must be a CaptureEditorPaneView, otherwise the cast throws
    /// InvalidCastException. The root dialog's pending bag is read before the "Cursor" attribute is
    /// set, so the list selection overrides any cursor stored in the bag, and Reinit then applies
    /// the updated attributes.
    /// </summary>
    protected void UpdatePreview()
    {
      CaptureEditorPaneView rootview = ((CaptureEditorPaneView)RootDialog.Caller);
      mPreview.SetShapeType("Cursor");
      mPreview.BackColor = Color.DarkGray;
      // Shares the pane's VariableFormatter so that the preview shape formats variables the same
      // way as the document.
      mPreview.Shape.Shapes.VariableFormatter = rootview.Shapes.VariableFormatter;
      mPreview.Shape.ReadBag(this.RootDialog.NewPropertyBag);
      mPreview.Shape.SetSourceAttribute("Cursor", GetControlString(this.sync_attribute_Cursor));
      mPreview.Shape.Reinit();
    }
  }
}
