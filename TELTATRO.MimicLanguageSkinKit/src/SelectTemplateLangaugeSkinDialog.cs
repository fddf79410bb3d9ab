/*
 * A modal picker that lists language skins so the user can choose one as the template for a new
 * custom skin. ManageLangaugeSkinsDialog.SelectTemplate runs it and reads SelectedUrl afterwards.
 * OnDialogInit builds the same three-column grid, and LoadCurrent fills it, tagging each row with
 * its Url. OnUpdateUI enables OK from the selection, and a double-click on a row routes to OK.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.XmlStylesEditorKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicLanguageSkinKit
{
  public class SelectTemplateLangaugeSkinDialog : Dialog
  {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button mCancel;
    private TELTATRO.AppKit.CustomDataGridView mCurrent;
    private System.Windows.Forms.Button mOK;
    private System.Windows.Forms.Label label1;
    private UrlList mFileList = new UrlList();

    public UrlList FileList
    {
      get
      {
        return mFileList;
      }
    }

    /// <summary>
    /// Returns the tag of the first selected row, in SelectedRows order, that holds an IUrl, or
    /// null if none does. Because MultiSelect is on, any further selected rows are ignored.
    /// </summary>
    public IUrl SelectedUrl
    {
      get
      {
        foreach (DataGridViewRow dgvr in mCurrent.SelectedRows)
        {
          if (dgvr.Tag is IUrl)
          {
            return (IUrl)dgvr.Tag;
          }
        }
        return null;
      }
    }

    public SelectTemplateLangaugeSkinDialog()
      : base()
    {
      InitializeComponent();
      base.HelpSystemCSHID = "Select_Template_Language_Skin_Dialog";
    }

    protected void mCurrent_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
      if (e.RowIndex < 0)
      {
        return;
      }
      // A double-click on a row behaves like pressing OK, but only while OK is enabled.
      if (mOK.Enabled)
      {
        OnControlClicked(mOK);
      }
    }

    protected override bool OnControlClicked(Control c)
    {
      return base.OnControlClicked(c);
    }

    protected override void OnDialogInit(EventArgs e)
    {
      base.OnDialogInit(e);

      mCurrent.BackgroundColor = Color.White;
      mCurrent.GridColor = Color.White;
      mCurrent.AllowUserToAddRows = false;
      mCurrent.AllowUserToDeleteRows = false;
      mCurrent.AllowUserToOrderColumns = false;
      mCurrent.AllowUserToResizeColumns = true;
      mCurrent.AllowUserToResizeRows = false;
      mCurrent.MultiSelect = true;
      mCurrent.RowHeadersVisible = false;
      mCurrent.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
      mCurrent.CellContentDoubleClick += new DataGridViewCellEventHandler(mCurrent_CellContentDoubleClick);


      DataGridViewTextBoxColumn col1 = new DataGridViewTextBoxColumn();
      col1.Name = "Language";
      // The header reuses the dialog caption, "Select Template Language Skin".
      col1.HeaderText = this.Text;
      col1.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
      col1.Resizable = DataGridViewTriState.False;
      col1.ReadOnly = true;
      mCurrent.Columns.Add(col1);

      DataGridViewTextBoxColumn col2 = new DataGridViewTextBoxColumn();
      col2.Name = "Path";
      col2.HeaderText = "Path";
      col2.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
      col2.Resizable = DataGridViewTriState.True;
      col2.ReadOnly = true;
      mCurrent.Columns.Add(col2);

      DataGridViewTextBoxColumn col3 = new DataGridViewTextBoxColumn();
      col3.Name = "Filler";
      col3.HeaderText = "";
      // The empty Fill column absorbs the remaining width.
      col3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
      col3.Resizable = DataGridViewTriState.False;
      col3.ReadOnly = true;
      mCurrent.Columns.Add(col3);

      LoadCurrent();
    }

    protected override void OnSelectedIndexChanged(Control c)
    {
      if (c == mCurrent)
      {
        return;
      }
      base.OnSelectedIndexChanged(c);
    }

    protected override void OnUpdateUI(Control c)
    {
      base.OnUpdateUI(c);

      // OK requires the first selected row to carry a tag, so an empty selection keeps it
      // disabled.
      mOK.Enabled =
        mCurrent.SelectedRows.Count > 0 &&
        mCurrent.SelectedRows[0].Tag != null;
    }

    protected void LoadCurrent()
    {
      base.ClearList(mCurrent);

      mFileList = 
        MimicProject.GetLangaugeSkins();
      // This uses the list's own Sort rather than SortOnTitle, and no Title is set, so row order
      // need not follow the language names shown. The Path cell is never filled and stays empty.
      mFileList.Sort();
      foreach (Url url in mFileList)
      {
        DataGridViewRow dgvr =
          base.AddRow(mCurrent,
            url.Name,
            "");
        dgvr.Tag = url;
        DataGridViewTextBoxCell c1 =
          dgvr.Cells[0]
            as DataGridViewTextBoxCell;

        // The first cell, first filled with the file name by AddRow, is replaced with the full
        // language name.
        c1.Value =
          XmlLanguageManager.Shared.GetFullName(
            url.GetFileName());
      }
    }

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
      this.mCancel = new System.Windows.Forms.Button();
      this.mCurrent = new TELTATRO.AppKit.CustomDataGridView();
      this.mOK = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.mCurrent)).BeginInit();
      this.SuspendLayout();
      // 
      // mCancel
      // 
      this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.mCancel.Location = new System.Drawing.Point(354, 329);
      this.mCancel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
      this.mCancel.Name = "mCancel";
      this.mCancel.Size = new System.Drawing.Size(79, 23);
      this.mCancel.TabIndex = 9;
      this.mCancel.Text = "Cancel";
      // 
      // mCurrent
      // 
      this.mCurrent.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.mCurrent.BackgroundColor = System.Drawing.Color.White;
      this.mCurrent.BorderColor = System.Drawing.Color.DarkGray;
      this.mCurrent.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.mCurrent.Location = new System.Drawing.Point(12, 46);
      this.mCurrent.Name = "mCurrent";
      this.mCurrent.Size = new System.Drawing.Size(421, 267);
      this.mCurrent.TabIndex = 26;
      this.mCurrent.Text = "dataGridView1";
      // 
      // mOK
      // 
      this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.mOK.Location = new System.Drawing.Point(267, 329);
      this.mOK.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
      this.mOK.Name = "mOK";
      this.mOK.Size = new System.Drawing.Size(81, 23);
      this.mOK.TabIndex = 34;
      this.mOK.Text = "OK";
      // 
      // label1
      // 
      this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.label1.Location = new System.Drawing.Point(13, 9);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(420, 19);
      this.label1.TabIndex = 36;
      this.label1.Text = "Select the language skin to use as a template for the new one:";
      // 
      // SelectTemplateLangaugeSkinDialog
      // 
      this.AcceptButton = this.mOK;
      this.ClientSize = new System.Drawing.Size(445, 362);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.mOK);
      this.Controls.Add(this.mCurrent);
      this.Controls.Add(this.mCancel);
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(315, 226);
      this.Name = "SelectTemplateLangaugeSkinDialog";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
      this.Text = "Select Template Language Skin";
      ((System.ComponentModel.ISupportInitialize)(this.mCurrent)).EndInit();
      this.ResumeLayout(false);
    }
  }
}
