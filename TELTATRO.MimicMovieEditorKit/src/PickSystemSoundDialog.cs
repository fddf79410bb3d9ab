/*
 * Shows the sounds built into the viewers in a one-pick grid and records the chosen one as a Url.
 * On init it collects the .mp3 files under resources:Sounds/MoviePlayer, renames each into the
 * "system:" scheme, adds five fixed system sounds, sorts them and makes one row per sound with the
 * Url in the row's Tag. A selection copies that Tag into mUrl, which EnteredUrl exposes and
 * OnUpdateUI uses to enable Play and OK. Play, Stop, play-on-select and closing all drive the one
 * shared SoundPlayer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MoviePlayerKit;

namespace TELTATRO.MimicMovieEditorKit
{
  public class PickSystemSoundDialog : Dialog
  {
    private IContainer components = null;
    private Button mOK;
    private Button mCancel;
    private Label mLabel;
    private DataGridView mTable;
    private CheckBox mPlayOnSelect;
    private Button mPlay;
    private Button mStop;
    /// <summary>
    /// Chosen sound, null until a single row is selected or EnteredUrl is set; a null value
    /// disables Play and OK in OnUpdateUI.
    /// </summary>
    private IUrl mUrl;
    protected override void Dispose(bool disposing)
      {
      if(disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    //=-------------------------------------------------------------------------= 

    [System.Diagnostics.DebuggerStepThrough()]
    private void InitializeComponent()
    {
      this.mOK = new Button();
      this.mCancel = new Button();
      this.mLabel = new Label ();
      this.mTable = new DataGridView();
      this.mPlayOnSelect = new CheckBox();
      this.mPlay = new Button();
      this.mStop = new Button();
      ((System.ComponentModel.ISupportInitialize)(this.mTable)).BeginInit();
      this.SuspendLayout();
            
      this.mOK.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
      this.mOK.Location = new Point (257, 348);
      this.mOK.Name = "mOK";
      this.mOK.Size = new Size (75, 23);
      this.mOK.TabIndex = 0;
      this.mOK.Text = "OK";
      // 
      // mCancel
      // 
      this.mCancel.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
      this.mCancel.DialogResult = DialogResult.Cancel;
      this.mCancel.Location = new Point (339, 348);
      this.mCancel.Name = "mCancel";
      this.mCancel.Size = new Size (75, 23);
      this.mCancel.TabIndex = 1;
      this.mCancel.Text = "Cancel";
      // 
      // mLabel
      // 
      this.mLabel.Location = new Point (13, 13);
      this.mLabel.Name = "mLabel";
      this.mLabel.Size = new Size (335, 36);
      this.mLabel.TabIndex = 2;
      this.mLabel.Text = "These sounds are built into the TorbeTra Movie Viewer and the TorbeTra Help Viewer and will not make your movies larger.";
      // 
      // mTable
      // 
      this.mTable.AllowUserToAddRows = false;
      this.mTable.AllowUserToDeleteRows = false;
      this.mTable.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
        | AnchorStyles.Left) 
        | AnchorStyles.Right)));
      this.mTable.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.mTable.Location = new Point (16, 53);
      this.mTable.Name = "mTable";
      this.mTable.ReadOnly = true;
      this.mTable.Size = new Size (398, 256);
      this.mTable.TabIndex = 3;
      // 
      // mPlayOnSelect
      // 
      this.mPlayOnSelect.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
      this.mPlayOnSelect.AutoSize = true;
      this.mPlayOnSelect.Location = new Point (16, 315);
      this.mPlayOnSelect.Name = "mPlayOnSelect";
      this.mPlayOnSelect.Size = new Size (102, 17);
      this.mPlayOnSelect.TabIndex = 4;
      this.mPlayOnSelect.Text = "\"Play on select\"";
      this.mPlayOnSelect.UseVisualStyleBackColor = true;
      // 
      // mPlay
      // 
      this.mPlay.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
      this.mPlay.Location = new Point (16, 348);
      this.mPlay.Name = "mPlay";
      this.mPlay.Size = new Size (49, 23);
      this.mPlay.TabIndex = 5;
      this.mPlay.Text = "Play";
      this.mPlay.UseVisualStyleBackColor = true;
      // 
      // mStop
      // 
      this.mStop.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
      this.mStop.Location = new Point (71, 348);
      this.mStop.Name = "mStop";
      this.mStop.Size = new Size (49, 23);
      this.mStop.TabIndex = 6;
      this.mStop.Text = "Stop";
      this.mStop.UseVisualStyleBackColor = true;
      // 
      // PickSystemSoundDialog
      // 
      this.AcceptButton = this.mOK;
      this.CancelButton = this.mCancel;
      this.ClientSize = new Size (426, 383);
      this.Controls.Add (this.mStop);
      this.Controls.Add (this.mPlay);
      this.Controls.Add (this.mPlayOnSelect);
      this.Controls.Add (this.mTable);
      this.Controls.Add (this.mLabel);
      this.Controls.Add (this.mCancel);
      this.Controls.Add (this.mOK);
      this.MinimizeBox = false;
      this.MinimumSize = new Size (312, 254);
      this.Name = "PickSystemSoundDialog";
      this.SizeGripStyle = SizeGripStyle.Show;
      this.Text = "Pick System Sound";
      ((System.ComponentModel.ISupportInitialize)(this.mTable)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    public IUrl EnteredUrl
    {
      get
      {
        return mUrl;
      }
      set
      {
        mUrl = value;
      }
    }
    
    public PickSystemSoundDialog ()
    {
      InitializeComponent ();

      HelpSystemCSHID = "Pick_System_Sound_Dialog";

      SetControlProperty (mPlayOnSelect, "savevalue", true);
    }

    protected override void OnAcceptInput (EventArgs e)
    {
      base.OnAcceptInput (e);
    }

    protected override void OnClosed (EventArgs e)
    {
      // Stops the shared player before closing, so a sound started here does not keep playing
      // after the dialog is gone.
      SoundPlayer.Shared.Stop ();
      base.OnClosed (e);
    }

    protected override bool OnControlClicked (Control c)
    {
      if (c == mPlay)
      {
        // OnUpdateUI runs right after so Stop is enabled from the player's Stopped state;
        // returning true keeps the base class from handling this click too.
        SoundPlayer.Shared.Play (EnteredUrl, UA);
        OnUpdateUI (mPlay);
        return true;
      }
      else
      if (c == mStop)
      {
        SoundPlayer.Shared.Stop ();
        OnUpdateUI (mPlay);
        return true;
      }
      else
      {
        return base.OnControlClicked (c);
      }
    }

    protected override void OnDialogInit (EventArgs e)
    {
        base.OnDialogInit (e);

        // Only each collected file's Name is kept: a file "Chime.mp3" in this folder becomes
        // "system:Chime.mp3", the same scheme as the fixed sounds below.
        Url url = new Url ("resources:Sounds/MoviePlayer");
        UrlList urlList = FileSystem.Shared.CollectFiles (url, "*.mp3", FileTreeOperation.FilesOnly);
        UrlList internalUrlList = new UrlList ();
        foreach (Url internalUrl in urlList)
        {
          Url systemUrl = new Url ("system:" + internalUrl.Name);
          internalUrlList.Add (systemUrl);
        }
        
        // add internal system sounds
        internalUrlList.Add (new Url ("system:System Asterix.snd"));
        internalUrlList.Add (new Url ("system:System Beep.snd"));
        internalUrlList.Add (new Url ("system:System Hand.snd"));
        internalUrlList.Add (new Url ("system:System Exclamation.snd"));
        internalUrlList.Add (new Url ("system:System Question.snd"));

        // Sorting after the fixed sounds are added orders them together with the collected files
        // instead of leaving them at the end.
        internalUrlList.Sort ();

        mTable.AllowUserToDeleteRows = false;
        mTable.AllowUserToResizeColumns = false;
        mTable.AllowUserToAddRows = false;
        mTable.BorderStyle = BorderStyle.Fixed3D;
        mTable.AllowUserToResizeRows = false;
        mTable.MultiSelect = false;
        mTable.RowHeadersVisible = false;
        mTable.BackgroundColor = Color.White;
        mTable.GridColor = mTable.BackgroundColor;
        mTable.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        // Hooked here rather than in InitializeComponent, together with the rest of the grid
        // setup.
        mTable.CellDoubleClick += AcceptOnDoubleClick;

        {
          DataGridViewTextBoxColumn nameCol = 
            new DataGridViewTextBoxColumn ();
          nameCol.Name = "Sound";
          nameCol.HeaderText = "System Sound";
          nameCol.ReadOnly = true;
          nameCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
          mTable.Columns.Add (nameCol);
        }
        {
          // This empty column has Fill mode and takes the width left over by the name column,
          // which is sized to its cells.
          DataGridViewTextBoxColumn fillCol = 
            new DataGridViewTextBoxColumn ();
          fillCol.Name = "Filler";
          fillCol.HeaderText = "";
          fillCol.ReadOnly = true;
          fillCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
          mTable.Columns.Add (fillCol);
        }
        
        foreach (Url internalUrl in internalUrlList)
        {
          DataGridViewRow row = AddRow (mTable, internalUrl.GetFileName ());
          // OnSelectedIndexChanged reads the Url back from this Tag.
          row.Tag = internalUrl;
        }
    }

    protected override void OnDialogVisible (EventArgs e)
    {
        base.OnDialogVisible (e);

        mTable.Select ();
        // Runs the selection handler once on show, so a row the grid selects at that point already
        // sets mUrl and, with the checkbox on, plays.
        OnSelectedIndexChanged (mTable);
    }

    protected override void OnSelectedIndexChanged (Control c)
    {
      if (c == mTable)
      {
        // With no row selected, mUrl keeps its last value rather than going back to null.
        if (mTable.SelectedRows.Count == 1)
        {
          mUrl = mTable.SelectedRows [0].Tag as Url;
        }
        if (mPlayOnSelect.Checked)
        {
          // Goes through the Play branch of OnControlClicked, so button states are refreshed as
          // after a real Play click.
          OnControlClicked (mPlay);
        }
      }
      else
      {
        base.OnSelectedIndexChanged (c);
      }
    }

    protected override void OnUpdateUI (Control c)
    {
      base.OnUpdateUI (c);

      mPlay.Enabled = mUrl != null ? true : false;
      mStop.Enabled = !SoundPlayer.Shared.Stopped;
      EnableOkButton (mUrl != null ? true : false);
    }

    protected override void OnValidateInput (CancelEventArgs e)
    {
      base.OnValidateInput (e);
    }
  }
}
