/*
 * Lists the language skins in a grid and lets the user open one for editing or send selected
 * custom skins to the Recycle Bin. Existing factory skins appear bold, and existing custom skins
 * appear italic with their path. OnDialogInit builds three columns and then calls LoadCurrent,
 * which tags each row with its Url. OnUpdateUI, OpenFile and RemoveFiles all work from the tags on
 * the selected rows. Opening a skin whose file is missing goes through InstallFile, which asks for
 * a template through SelectTemplateLangaugeSkinDialog and copies it to the custom location before
 * an open command is routed to the caller.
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
  public class ManageLangaugeSkinsDialog : Dialog
  {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button mCancel;
    private TELTATRO.AppKit.CustomDataGridView mCurrent;
    private System.Windows.Forms.Button mRemove;
    private System.Windows.Forms.Button mOpen;
    private System.Windows.Forms.Label label1;
    /// <summary>
    /// LoadCurrent replaces this list during OnDialogInit, so a value assigned through the setter
    /// before the dialog initializes is discarded.
    /// </summary>
    private UrlList mFileList = new UrlList();

    public UrlList FileList
    {
      get
      {
        return mFileList;
      }
      set
      {
        mFileList = value;
      }
    }

    public ManageLangaugeSkinsDialog()
      : base()
    {
      InitializeComponent();
      base.HelpSystemCSHID = "Language_Skins_Dialog";
    }

    /// <summary>
    /// A negative row index means the header was clicked. A double-click on a row acts as Open, but
    /// only while OnUpdateUI has left Open enabled.
    /// </summary>
    protected void mCurrent_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
      if (e.RowIndex < 0)
      {
        return;
      }
      if (mOpen.Enabled)
      {
        OnControlClicked(mOpen);
      }
    }

    /// <summary>
    /// Remove and Open are handled here and reported as consumed. Every other control, Close
    /// included, falls through to the base Dialog.
    /// </summary>
    protected override bool OnControlClicked(Control c)
    {
      if (c == mRemove)
      {
        RemoveFiles();
        return true;
      }
      if (c == mOpen)
      {
        OpenFile();
        return true;
      }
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
      // The first column header reuses the dialog caption, which InitializeComponent sets to
      // "Language Skins".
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

      // This empty Fill column takes the leftover width, so the two AllCells columns keep their
      // content width.
      DataGridViewTextBoxColumn col3 = new DataGridViewTextBoxColumn();
      col3.Name = "Filler";
      col3.HeaderText = "";
      col3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
      col3.Resizable = DataGridViewTriState.False;
      col3.ReadOnly = true;
      mCurrent.Columns.Add(col3);

      // Rows are loaded only after the columns exist, because LoadCurrent addresses cells by index
      // 0 and by the "Path" name.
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

      // Remove is enabled when at least one selected row holds a custom skin. Open only checks
      // that the first selected row has a tag. For example, selecting one factory skin and one
      // custom skin enables both buttons.
      int customUrlCount = 0;
      foreach (DataGridViewRow dgvr in mCurrent.SelectedRows)
      {
        Url url =
          dgvr.Tag as Url;
        if (url == null)
        {
          continue;
        }
        if (MimicProject.IsCustomLanguageSkin(url))
        {
          ++customUrlCount;
        }
      }

      mRemove.Enabled = customUrlCount > 0;
      mOpen.Enabled = 
        mCurrent.SelectedRows.Count > 0 && 
        mCurrent.SelectedRows[0].Tag != null;
    }

    /// <summary>
    /// The skin's file name is mapped into the custom skin location, and a file already there is
    /// returned without prompting. Otherwise the user picks a template, which is copied to that
    /// location. A cancelled pick or a failed copy returns null, which makes OpenFile stop.
    /// </summary>
    protected IUrl InstallFile(IUrl url)
    {
      IUrl userUrl =
        MimicProject.GetCustomLanguageSkinUrl(
          url.GetFileName());

      if (userUrl.DoesFileExist())
      {
        return userUrl;
      }

      IUrl template =
        SelectTemplate(userUrl);
      if (template == null)
      {
        return null;
      }

      if (!FileSystem.Shared.TryCopyFile(template, userUrl))
      {
        return null;
      }
      UA.Format(
        "Created Language Skin file {0}",
        userUrl.ToFileSystemPath());
      UA.ConfirmOK();
      return userUrl;
    }

    protected void LoadCurrent()
    {
      base.ClearList(mCurrent);

      // Each Title is set to the full language name derived from the file name, so SortOnTitle
      // orders rows by the name the grid displays.
      mFileList = 
        MimicProject.GetAllLangaugeSkins();
      foreach (Url url in mFileList)
      {
        url.Title =
          XmlLanguageManager.Shared.GetFullName(
            url.GetFileName());        
      }
      mFileList.SortOnTitle();
      foreach (Url url in mFileList)
      {
        // The row starts with the file name and an empty path. The first cell is then overwritten
        // with the title.
        DataGridViewRow dgvr =
          base.AddRow(mCurrent,
            url.Name,
            "");
        dgvr.Tag = url;
        DataGridViewTextBoxCell c1 =
          dgvr.Cells[0]
            as DataGridViewTextBoxCell;
        c1.Value =
          url.Title;

        bool isCustom =
          MimicProject.IsCustomLanguageSkin(url);

        // A non-custom skin with an existing file is shown bold with an empty path. A custom skin
        // with an existing file is shown italic with its full path. A skin whose file is missing
        // keeps the default style and an empty path. Assigning c1.Style to the Path cell gives it
        // the same font.
        if (!isCustom &&
          url.DoesFileExist())
        {
          c1.Style.Font =
            new Font(this.Font, FontStyle.Bold);
          dgvr.Cells["Path"].Style =
            c1.Style;
        }
        else if (isCustom &&
          url.DoesFileExist())
        {
          c1.Style.Font =
            new Font(this.Font, FontStyle.Italic);
          dgvr.Cells["Path"].Style =
            c1.Style;
          dgvr.Cells["Path"].Value =
            url.ToFileSystemPath();
        }
      }
    }

    protected void OpenFile()
    {
      // Every selected row is opened in turn, and missing files are installed first. If an install
      // is cancelled or fails, the method returns at once: later rows are skipped, earlier rows
      // stay opened, and the dialog stays open.
      foreach (DataGridViewRow dgvr in mCurrent.SelectedRows)
      {
        Url url = dgvr.Tag as Url;
        if (url == null)
        {
          continue;
        }
        IUrl installed = url;
        if (!url.DoesFileExist())
        {
          installed = InstallFile(url);
          if (installed == null)
          {
            return;
          }
        }
        FileOpenThisFileCommand cmd =
          new FileOpenThisFileCommand(installed);
        CommandRouter.TryInvoke(
          Caller as IResponder,
          this,
          cmd);
      }
      // The dialog closes with OK only after every selected row has been routed.
      CloseDialog(DialogResult.OK);
    }

    protected void RemoveFiles()
    {
      // One confirmation covers the whole selection. Cancelling leaves both the files and the grid
      // untouched.
      UA.Format(
        "Confirm sending the selected custom user defined " +
        "Language Skin(s) to the Recycle Bin?");
      if (!UA.ConfirmOKCancel())
      {
        return;
      }

      foreach (DataGridViewRow dgvr in mCurrent.SelectedRows)
      {
        Url url = dgvr.Tag as Url;
        if (url == null)
        {
          continue;
        }
        // Only custom skins are recycled, and selected factory skins are skipped without notice.
        if (MimicProject.IsCustomLanguageSkin(url))
        {
          UA.TryRecycleFile(url);
        }
      }

      // The grid is reloaded and the button states recomputed, because recycled rows disappear and
      // the selection changes.
      LoadCurrent();
      OnUpdateUI(mCurrent);
    }

    /// <summary>
    /// Returns null on Cancel. Otherwise it returns the picker's SelectedUrl, which is itself null
    /// when no selected row carries a Url.
    /// </summary>
    protected IUrl SelectTemplate(IUrl url)
    {
      using (SelectTemplateLangaugeSkinDialog f = new SelectTemplateLangaugeSkinDialog())
      {
        DialogResult dr = f.Run(this);
        if (dr == DialogResult.Cancel)
        {
          return null;
        }
        return f.SelectedUrl;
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
      this.mRemove = new System.Windows.Forms.Button();
      this.mOpen = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.mCurrent)).BeginInit();
      this.SuspendLayout();
      // 
      // mCancel
      // 
      this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.mCancel.Location = new System.Drawing.Point(354, 442);
      this.mCancel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
      this.mCancel.Name = "mCancel";
      this.mCancel.Size = new System.Drawing.Size(79, 23);
      this.mCancel.TabIndex = 9;
      this.mCancel.Text = "Close";
      // 
      // mCurrent
      // 
      this.mCurrent.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.mCurrent.BackgroundColor = System.Drawing.Color.White;
      this.mCurrent.BorderColor = System.Drawing.Color.DarkGray;
      this.mCurrent.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.mCurrent.Location = new System.Drawing.Point(12, 90);
      this.mCurrent.Name = "mCurrent";
      this.mCurrent.Size = new System.Drawing.Size(421, 346);
      this.mCurrent.TabIndex = 26;
      this.mCurrent.Text = "dataGridView1";
      // 
      // mRemove
      // 
      this.mRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.mRemove.Location = new System.Drawing.Point(16, 442);
      this.mRemove.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
      this.mRemove.Name = "mRemove";
      this.mRemove.Size = new System.Drawing.Size(154, 23);
      this.mRemove.TabIndex = 28;
      this.mRemove.Text = "Remove User Defined File...";
      // 
      // mOpen
      // 
      this.mOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.mOpen.Location = new System.Drawing.Point(176, 442);
      this.mOpen.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
      this.mOpen.Name = "mOpen";
      this.mOpen.Size = new System.Drawing.Size(149, 23);
      this.mOpen.TabIndex = 34;
      this.mOpen.Text = "Open File For Editing";
      // 
      // label1
      // 
      this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.label1.Location = new System.Drawing.Point(13, 9);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(420, 67);
      this.label1.TabIndex = 36;
      this.label1.Text = "Mimic uses 'Language Skins' to localize the Skins when generating Flash output. Language Skins below in bold are factory installed. Language Skins in italics are user defined.";
      // 
      // ManageLangaugeSkinsDialog
      // 
      this.ClientSize = new System.Drawing.Size(445, 475);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.mRemove);
      this.Controls.Add(this.mOpen);
      this.Controls.Add(this.mCurrent);
      this.Controls.Add(this.mCancel);
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(438, 258);
      this.Name = "ManageLangaugeSkinsDialog";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
      this.Text = "Language Skins";
      ((System.ComponentModel.ISupportInitialize)(this.mCurrent)).EndInit();
      this.ResumeLayout(false);
    }
  }
}
